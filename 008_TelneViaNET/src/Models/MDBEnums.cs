/*
 * Shared enumerations for the MDB layer: class and column kinds, database providers and versions,
 * security, mail, menus, scheduling and network settings, plus one small interface. Several enums
 * start at Unrecognized or Unknown = -1, so 0 is a real member there and default(T) is not the
 * unknown case. System.ComponentModel is imported for the Description labels on
 * EnumTipoOperazioneDB.
 */
using System.ComponentModel;

namespace TelneVia
{
	public enum CustomType
	{
		Class = 1,
		Column = 2,
	}

	public enum EApplication
	{
		LeoWeb = 1,
		Fluo = 2,
		DBWGest = 3,
		_3wCore = 4,
		LicenseChecker = 5,
		IxrarixProject = 6,
		SniffyWeb = 7,
		_3wGIS = 8,
		Sol = 9,
		Gipsi = 10,
		Palmi = 11,
		Taski = 12,
		Ricki = 13,
		Dori = 14,
		Mappi = 15,
		MDBManager = 16,
		GISPak = 17,
		DBViewer = 18,
	}

	public enum EClassType
	{
		/// <summary>
		/// Block = 0 is the value of an unset EClassType; an unrecognized kind must be set to -1
		/// explicitly.
		/// </summary>
		Unrecognized = -1,
		Block = 0,
		Polyline = 1,
		Polygon = 2,
		MPolygon = 3,
		Data = 4,
		Other = 5,
		Redline = 6,
	}

	public enum EColumnDataType
	{
		Unrecognized = -1,
		Char = 0,
		Int = 1,
		Float = 2,
		Memo = 3,
		DateTime = 4,
		Date = 5,
		Time = 6,
		Document = 7,
		SqlGeometry = 8,
		Boolean = 9,
		Image = 10,
		edtLink = 11,
	}

	public enum EColumnDefaultValue
	{
		None = 0,
		UserDefined = 1,
		Inc = 2,
		Cal = 3,
		CalSql = 4,
		Width = 5,
		Height = 6,
		Diameter = 7,
		Length = 8,
		ZS = 9,
		ZE = 10,
		Rotation = 11,
		XScale = 12,
		YScale = 13,
		ZScale = 14,
		X = 15,
		Y = 16,
		Z = 17,
		Area = 18,
		Perimeter = 19,
		Block = 20,
		Length2D = 21,
		CID = 22,
		Attribute = 23,
		LLX = 24,
		LLY = 25,
		URX = 26,
		URY = 27,
		MapName = 28,
		Geometry = 29,
		NDoc = 30,
		InitSql = 31,
		ToolTip = 32,
		NNote = 33,
		RotationDegrees = 34,
		HText = 35,
		Layer = 36,
		ObjectType = 37,
		TextString = 38,
	}

	public enum EColumnVisualizationType
	{
		ComboBox = 0,
		Text = 1,
		TagBox = 2,
	}

	public enum EDbProvider
	{
		/// <summary>
		/// Unknown = -1 leaves MSAccess as the zero default; odbc_mssql = 7 is a separate value
		/// from MSSqlServer = 1.
		/// </summary>
		Unknown = -1,
		MSAccess = 0,
		MSSqlServer = 1,
		Oracle = 2,
		PostgreSql = 3,
		MySql = 4,
		Shape = 5,
		SQLite = 6,
		odbc_mssql = 7,
	}

	public enum EDbVersion
	{
		Unknown = -1,
		/// <summary>
		/// Members are numbered in ascending version order, so a numeric comparison such as version
		/// &gt;= Sql2012 also matches every later entry.
		/// </summary>
		Sql2000 = 0,
		Sql2005 = 1,
		Sql2008 = 2,
		Sql2012 = 3,
		Sql2014Plus = 4,
	}

	public enum EDetailAction
	{
		View = 0,
		Edit = 1,
		New = 2,
		Copy = 3,
		CreateLink = 4,
	}

	public enum EDocumentPermission
	{
		Denied = 1,
		View = 2,
		Edit = 3,
	}

	public enum EDocumentsMode
	{
		Folder = 0,
		Plone = 1,
		FolderAndPlone = 2,
	}

	public enum EFilterColumnType
	{
		Edit = 0,
		Combobox = 1,
		LookUp = 2,
	}

	public enum EFilterType
	{
		Unrecognized = -1,
		Simple = 1,
		Parametrized = 2,
	}

	public enum EGiorniSettimana
	{
		/// <summary>
		/// Monday = 1 through Sunday = 7, unlike System.DayOfWeek, where Sunday is 0 and Monday is
		/// 1; converting between the two needs an explicit mapping.
		/// </summary>
		Lunedi = 1,
		Martedi = 2,
		Mercoledi = 3,
		Giovedi = 4,
		Venerdi = 5,
		Sabato = 6,
		Domenica = 7,
	}

	public enum EMail_Attachment_Type
	{
		File = 0,
		Link = 1,
	}

	public enum EMail_State
	{
		/// <summary>
		/// ToSend = 0 is also the value of an unset EMail_State.
		/// </summary>
		ToSend = 0,
		Sent = 1,
		SentWithErrors = 2,
		Canceled = 3,
	}

	public enum EMail_Type
	{
		Normal_Text = 0,
		HTML = 1,
	}

	public enum ENetworkElevationType
	{
		Database = 0,
		Geometry = 1,
	}

	public enum ENetworkLengthType
	{
		Database = 0,
		Geometry = 1,
	}

	public enum ENetworkType
	{
		Unrecognized = -1,
		Pipe = 0,
		TerminalNode = 1,
		ProgressiveNode = 2,
		Area = 3,
	}

	public enum EObjectSort
	{
		Desc = 0,
		Asc = 1,
		Custom = 2,
	}

	public enum EParamType
	{
		Lookup = 0,
		Edit = 1,
		ComboBox = 2,
	}

	public enum EPermissionsObject
	{
		User = 0,
		UserGroup = 1,
	}

	public enum ERecordPosition
	{
		First = 0,
		Middle = 1,
		Last = 2,
		Absent = 3,
	}

	public enum EReportParameterType
	{
		Long = 0,
		Double = 1,
		String = 2,
		DateTime = 3,
	}

	public enum ESchedulerLegendType
	{
		Container = 1,
		LeftSide = 2,
	}

	public enum ESecurityState
	{
		Denied = 0,
		Allowed = 1,
		Undefined = 2,
	}

	public enum ESecurityType
	{
		/// <summary>
		/// The values after All = 0 are powers of two (1, 2, 4, 8). ViewEdit has its own bit and is
		/// not View | Edit, which would be 6.
		/// </summary>
		All = 0,
		Forbidden = 1,
		View = 2,
		Edit = 4,
		ViewEdit = 8,
	}

	public enum ESorting
	{
		KeyDesc = 0,
		KeyAsc = 1,
	}

	public enum EStringOperation
	{
		Contains = 0,
		StartsWith = 1,
		EndsWith = 2,
	}

	public enum EnumTipoOperazioneDB
	{
		/// <summary>
		/// Each operation carries an uppercase DescriptionAttribute label, e.g. Modify is "MODIFY"
		/// and Deleted is "DELETED".
		/// </summary>
		[Description("CREATED")]
		Created = 0,
		[Description("MODIFY")]
		Modify = 1,
		[Description("DELETED")]
		Deleted = 2,
	}

	/// <summary>
	/// An interface among the enums, exposing only a read-only Count and an IsInitialized flag.
	/// </summary>
	public interface SOLVIRIOParameters
	{
		int Count { get; }
		bool IsInitialized { get; }
	}

	public enum MDBConfigOrigin
	{
		LicenseChecker = 1,
		ConfigDBTable = 2,
		ConfigLCTable = 3,
		ApplicationConfig = 4,
	}

	public enum MDB_DBColumn_CustomType
	{
		NotSet = 0,
		Geometry = 1,
	}

	public enum MenuElementDeviceType
	{
		All = 1,
		Desktop = 2,
		Mobile = 3,
	}

	public enum MenuElementOption
	{
		Expanded = 1,
		Collapsed = 2,
		Toolbar = 3,
	}

	public enum MenuElementType
	{
		Elemento = 1,
		Separatore = 2,
		Toolbar = 3,
		Bottone = 4,
		Dropdown = 5,
		Label = 6,
		Checkbox = 7,
		RadiobuttonList = 8,
		Font = 9,
		/// <summary>
		/// MenuNode = 0 is declared last but is the enum's default value; the other kinds run from
		/// 1 to 9.
		/// </summary>
		MenuNode = 0,
	}

	public enum ParseType
	{
		Order = 0,
		Invisible = 1,
		Sort = 2,
		Group = 3,
		Summary = 4,
		Width = 5,
	}

	/// <summary>
	/// Internal, so only this assembly can use it.
	/// </summary>
	internal enum PasswordCharacterType
	{
		LowerChar = 0,
		UpperChar = 1,
		Number = 2,
		Symbol = 3,
	}

	public enum SortType
	{
		ASC = 0,
		DESC = 1,
	}
}
