/*
 * Holds the report layer: a sort order for report layout bands, table-mapped rows for reports and
 * report parameters, the report documents stored in the $$SubReports table, and the custom
 * parameter collection. A parameter is global when its stored report id is null, which is held in
 * memory as report id 0, and otherwise belongs to one report; the per-report collection loads that
 * report's rows first and then the globals. Edits go out through GetDataTable and come back
 * through FromEditSessionDataTable, which records removed IDs for Save to delete. At print time
 * FillForReport sets the values and GetParameterDataSourceForReport turns them into a one-row
 * table with prefixed column names.
 */
using System;
using System.Linq;
using System.Data;
using System.Xml.Linq;
using System.Collections.Generic;


namespace TelneVia
{
	#region OTHER CLASSES

	/// <summary>
	/// A node of a report layout tree; instances sort by band kind first and then by name.
	/// </summary>
	public class ReportComponent : IComparable<ReportComponent>
	{
		public int Id {get;}
		public string Name {get;}
		public string ControlType {get;}

		/// <summary>
		/// Band kinds in the order they sort; the position in this list is the sort key used by
		/// CompareTo.
		/// </summary>
		static readonly List<string> ReportComponentOrder = new List<string>
		{
			"TopMarginBand",
			"ReportHeaderBand",
			"PageHeaderBand",
			"GroupHeaderBand",
			"DetailBand",
			"DetailReportBand",
			"GroupFooterBand",
			"PageFooterBand",
			"ReportFooterBand",
			"BottomMarginBand",
		};

		/// <summary>
		/// Child nodes; nothing in this class fills or sorts this list.
		/// </summary>
		public List<ReportComponent> Children = new List<ReportComponent>();

		public ReportComponent(int id, string name, string controlType)
		{
			Id = id;
			Name = name;
			ControlType = controlType;
		}
		/// <summary>
		/// Reads the Ref, Name and ControlType attributes; a missing attribute throws on .Value,
		/// and a Ref that is not an integer makes int.Parse throw.
		/// </summary>
		public ReportComponent(XElement e) : this(int.Parse(e.Attribute("Ref").Value), e.Attribute("Name").Value, e.Attribute("ControlType").Value)
		{}

		/// <summary>
		/// A ControlType missing from the order list gets index -1, so it sorts before every known
		/// band. For example, PageHeaderBand (2) against DetailBand (4) returns -2, and two
		/// DetailBand nodes are ordered by Name.
		/// </summary>
		public int CompareTo(ReportComponent other)
		{
			var order = ReportComponentOrder.IndexOf(ControlType);
			var otherOrder = ReportComponentOrder.IndexOf(other.ControlType);

			return order == otherOrder ? Name.CompareTo(other.Name) : order - otherOrder;
		}
	}
	#endregion


	#region REPORTS


	//- TABELLA FISICA $$Report
	[MDB_DBClass_Def(TableName = "$$Reports",
							KeyFieldName = "ID")]
	public class MDB_Reports : MDB_DBClass
	{
		[MDB_DBColumn] public int ID { get; set; }
		[MDB_DBColumn(Size = 255)] public string Name { get; set; }
		[MDB_DBColumn(Size = 255)] public string Description { get; set; }
		[MDB_DBColumn(Size = 5)] public string ClassCode { get; set; }
		[MDB_DBColumn] public int? Layout { get; set; }
		[MDB_DBColumn] public int? PrintOrientation { get; set; }
		[MDB_DBColumn] public string Columns { get; set; }
		[MDB_DBColumn] public string LinkColumns { get; set; }
		[MDB_DBColumn(Size = 255)] public string LinkName { get; set; }
		[MDB_DBColumn] public string Report { get; set; }
		[MDB_DBColumn] public bool? DefaultWeb { get; set; }
		[MDB_DBColumn] public int? ParentID { get; set; }
		[MDB_DBColumn] public string Filter { get; set; }
		[MDB_DBColumn] public string Errore { get; set; }
		[MDB_DBColumn(Size = 10)] public string ID_MODULO { get; set; }
		[MDB_DBColumn] public bool? ERROR_OPEN { get; set; }
		[MDB_DBColumn] public int? FilterID { get; set; }
		[MDB_DBColumn] public string SortExpression { get; set; }
		[MDB_DBColumn(Size = 50)] public string TableName { get; set; }
		[MDB_DBColumn] public bool Simple { get; set; }
		[MDB_DBColumn] public bool Enabled { get; set; }
		[MDB_DBColumn] public bool is_on_query { get; set; }
		[MDB_DBColumn] public bool Standard { get; set; }
		[MDB_DBColumn(Size = 150)] public string Codice { get; set; }
		[MDB_DBColumn] public string note { get; set; }

		/// <summary>
		/// Both constructors call Initialize(this) so the column mapping is set up whether or not
		/// an application is passed.
		/// </summary>
		public MDB_Reports() : base()
		{
			Initialize(this);
		}
		public MDB_Reports(MDBApplication p_Application) : base(p_Application)
		{
			Initialize(this);
		}
	} //- End class MDB_Reports
	#endregion


	#region REPORT DOCUMENTS
	/// <summary>
	/// One row of $$SubReports, linking a report to a document category, a document type and a size
	/// type.
	/// </summary>
	public class MDBReportDocument
	{

		#region MEMBER VARIABLES
		private MDBApplication m_Application;
		private int m_nReportDocumentId;
		private int m_ReportId;
		private MDBReport _Report;
		private int m_CategoryId;
		private MDBDocumentCategory _Category;
		private int m_TypeId;
		private MDBDocumentType _Type;
		private int m_SizeType;
		#endregion


		#region CONSTRUCTORs
		/// <summary>
		/// Each id read from the row is resolved at once through the application's report and
		/// document catalog lookups, so the row must refer to a report, category and type that
		/// those lookups can find. Any failure is rethrown as an MDBException.
		/// </summary>
		public MDBReportDocument(MDBApplication a_Application, System.Data.DataRow a_Row)
		{
			m_Application = a_Application;
			try
			{
				m_nReportDocumentId = MDBUtilities.ToInt(a_Row["id"]);
				m_ReportId = MDBUtilities.ToInt(a_Row["parent_id"]);
				_Report = m_Application.Reports[m_ReportId];

				m_CategoryId = MDBUtilities.ToInt(a_Row["category_id"]);
				_Category = m_Application.DocumentCatalog.Categories[m_CategoryId];

				m_TypeId = MDBUtilities.ToInt(a_Row["type_id"]);
				_Type = m_Application.DocumentCatalog.Types[m_TypeId];

				m_SizeType = MDBUtilities.ToInt(a_Row["sizetype"]);
			}
			catch (MDBException ex)
			{
				throw new MDBException(this, "[MDBReportDocument] can't read Subreport ", ex);
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "[MDBReportDocument] can't read Subreport ", ex);
			}
		}
		#endregion


		#region ACCESSORs
		/// <summary>
		/// The private setters below also copy the object's ID into the matching id field;
		/// CreateReportDocument relies on this, because the insert map is built from those id
		/// fields.
		/// </summary>
		public MDBDocumentCategory ReportDocumentCategory
		{
			get { return _Category;	}
			private set { _Category = value; m_CategoryId = _Category.ID; }
		}
		public MDBDocumentType ReportDocumentType
		{
			get { return _Type; }
			private set { _Type = value; m_TypeId = _Type.ID; }
		}
		public int ReportDocumentSize
		{
			get { return m_SizeType; }
			private set { m_SizeType = value; }
		}
		public MDBReport Report
		{
			get { return _Report; }
			private set { _Report = value; m_ReportId = _Report.ID; }
		}
		public int ID
		{
			get { return m_nReportDocumentId; }
			private set { m_nReportDocumentId = value; }
		}
		#endregion


		#region MANAGERs
		/// <summary>
		/// Fills this instance and inserts it as a new $$SubReports row, then adds it to the
		/// in-memory document list of its report. The new ID is the table's max ID plus 1, or 1
		/// when the table is empty and max returns DBNull; with IDs 3 and 7 present, the new row
		/// gets 8.
		/// </summary>
		public MDBReportDocument CreateReportDocument(MDBApplication a_Application, MDBReport a_Report, MDBDocumentCategory a_DocumentCategory, MDBDocumentType a_DocumentType, int a_SizeType)
		{
			try
			{
				m_Application = a_Application;
				// The assignments must run before the map is built, since the map reads
				// m_ReportId, m_CategoryId and m_TypeId, which only these setters update.
				Report = a_Report;
				ReportDocumentCategory = a_DocumentCategory;
				ReportDocumentSize = a_SizeType;
				ReportDocumentType = a_DocumentType;

				string sql = string.Format("select max({0}) from {1}", a_Application.DbProvider.ValidateName("ID"), a_Application.DbProvider.ValidateName("$$SubReports"));
				int Max = 1;
				object val = a_Application.DbProvider.ExecuteScalar(sql);
				if (val != System.DBNull.Value)
					Max = (int)val + 1;

				this.ID = Max;
		
				MDBMap fm = new MDBMap();
				fm.Add("ID", Max);
				fm.Add("Parent_ID", m_ReportId);
				fm.Add("Category_ID", m_CategoryId);
				fm.Add("Type_ID", m_TypeId);
				fm.Add("SizeType", m_SizeType);
				m_Application.DbProvider.ExecuteInsert("$$SubReports", fm);
		
				// Looks the report up again by id and adds this document to its Documents, so the
				// in-memory report stays in step with the inserted row.
				m_Application.Reports[m_ReportId].Documents.Add(this);
						
				return this;
			}
			catch (MDBException ex)
			{
				throw new MDBException("[MDBReportDocument] can't create a new MDBReportDocument", ex);
			}
			catch (Exception ex)
			{
				throw new MDBException("[MDBReportDocument] can't create a new MDBReportDocument", ex);
			}
		}
		#endregion
		
	}; // - class MDBReportDocument
	
	/// <summary>
	/// All documents of one report, keyed by document ID.
	/// </summary>
	public class MDBReportDocuments : MDBCollection<MDBReportDocument>
	{
		#region MEMBER VARIABLES
		private MDBApplication m_Application;
		#endregion


		#region CONSTRUCTORs
		/// <summary>
		/// Loads the $$SubReports rows whose Parent_ID equals the report id and builds a document
		/// from each, which resolves its report, category and type as it is built.
		/// </summary>
		public MDBReportDocuments(MDBApplication a_Application, int a_nReportId)
		{
			m_Application = a_Application;
			try
			{
				MDBTable tab = new MDBTable(m_Application, "$$SubReports", false);
				MDBMap fm = new MDBMap();
				fm.Add("Parent_ID = {0}", a_nReportId);

				System.Data.DataRow[] t = tab.Filter(fm);
				foreach (DataRow row in t)
				{
					Add(new MDBReportDocument(a_Application, row));
				}
			}
			catch (MDBException ex)
			{
				throw new MDBException("[MDBReportDocuments]: can't read SubReports from database", ex);
			}
			catch (Exception ex)
			{
				throw new MDBException("[MDBReportDocuments]: can't read SubReports from database", ex);
			}
		}
		#endregion


		#region ACCESSORs
		/// <summary>
		/// Linear scan that returns a new collection, empty when nothing matches; the test uses ==
		/// on the category objects.
		/// </summary>
		public MDBCollection<MDBReportDocument> GetItemByCategory(MDBDocumentCategory a_DocumentCategory)
		{
			MDBCollection<MDBReportDocument> list = new MDBCollection<MDBReportDocument>();
			foreach (var reportDocument in this)
			{
				if (reportDocument.ReportDocumentCategory == a_DocumentCategory)
					list.Add(reportDocument);
			}
			return list;
		}
		/// <summary>
		/// Same scan as GetItemByCategory, matching on the document type with ==.
		/// </summary>
		public MDBCollection<MDBReportDocument> GetItemByType(MDBDocumentType a_DocumentType)
		{
			MDBCollection<MDBReportDocument> list = new MDBCollection<MDBReportDocument>();
			foreach (var reportDocument in this)
			{
				if (reportDocument.ReportDocumentType == a_DocumentType)
					list.Add(reportDocument);
			}
			return list;
		}

		public MDBApplication Application { get { return m_Application; } }

		#endregion

		/// <summary>
		/// The collection keys each document by its ID as a string.
		/// </summary>
		protected override string GetIndexingProperty(MDBReportDocument a_Element)
		{
			return a_Element.ID.ToString();
		}

	}; //- class MDBReportDocuments
	#endregion

	// Classi che gestiscono la serie parametri personalizzati dei report
	// EReportParameterType: una sola dichiarazione, in Models/MDBEnums.cs

	public class MDBReportParameter
	{
		/// <summary>
		/// Table that stores both global and report parameters.
		/// </summary>
		public static string ParametersTableName = "$$reports_parameters";
		/// <summary>
		/// DataSourceName prefixes: globals get G_, report parameters get R_, so a global and a
		/// report parameter with the same name still give different column names.
		/// </summary>
		public static string GlobalParameterPrefix = "G_";
		public static string ReportParameterPrefix = "R_";
		/// <summary>
		/// Table name of the data source built by GetParameterDataSourceForReport.
		/// </summary>
		public static string ReportDataSourceName = "_Parameters";

		MDBApplication _App;
		/// <summary>
		/// -1 means not saved yet, so Save inserts instead of updating.
		/// </summary>
		int _ID = -1;
		/// <summary>
		/// -1 means no report assigned, and Save then does nothing; 0 means global.
		/// </summary>
		int _ReportId = -1;
		/// <summary>
		/// Report the parameter is being used for; the report_nome and report_descrizione globals
		/// resolve against it.
		/// </summary>
		int _CurrentReportId;

		string _Name;
		string _Description;
		EReportParameterType _DataType;
		object _DefaultValue;
		object _Value;

		bool _Global;

		public MDBReportParameter(MDBApplication a_Application)
		{
			_App = a_Application;
		}
		/// <summary>
		/// Unlike ReportID, this constructor takes the global flag as given and does not derive it
		/// from the report id.
		/// </summary>
		public MDBReportParameter(MDBApplication a_Application, int a_ReportId, string a_Name, string a_Description, EReportParameterType a_Datatype, object a_DefaultValue, int a_ID = -1, bool a_bGlobal = false)
		{
			_App = a_Application;
			_ID = a_ID;
			_ReportId = a_ReportId;
			_Name = a_Name;
			_Description = a_Description;
			_DataType = a_Datatype;
			_DefaultValue = a_DefaultValue;
			_Global = a_bGlobal;
		}
		/// <summary>
		/// Builds a parameter from a stored row. A null id_report becomes 0 and so marks the
		/// parameter as global. A datatype text other than the four listed leaves _DataType at the
		/// enum's default value.
		/// </summary>
		public MDBReportParameter(MDBApplication a_Application, MDB_ReportParameters a_Parameters, int a_ReportId)
		{
			_App = a_Application;
			_CurrentReportId = a_ReportId;
			_ID = a_Parameters.id;
			_ReportId = a_Parameters.id_report.GetValueOrDefault();
			_Name = a_Parameters.name;
			_Description = a_Parameters.description;
			switch (a_Parameters.datatype)
			{
			case "Long":
				_DataType = EReportParameterType.Long;
				break;

			case "Double":
				_DataType = EReportParameterType.Double;
				break;

			case "String":
				_DataType = EReportParameterType.String;
				break;

			case "DateTime":
				_DataType = EReportParameterType.DateTime;
				break;
			}
			_DefaultValue = a_Parameters.defaultvalue;
			_Global = _ReportId == 0;
		}
		public int ID
		{
			get { return _ID; }
			set { _ID = value; }
		}
		public int ReportID
		{
			get { return _ReportId; }
			// Setting the report id also resets the global flag, so 0 makes the parameter global
			// and any other value makes it report-specific.
			set
			{
				_ReportId = value;
				_Global = _ReportId == 0;
			}
		}
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}
		public EReportParameterType DataType
		{
			get { return _DataType; }
			set { _DataType = value; }
		}
		public object DefaultValue
		{
			get { return _DefaultValue; }
			set { _DefaultValue = value; }
		}
		public object Value
		{
			get { return _Value; }
			set { _Value = value; }
		}
		public bool Global
		{
			get { return _Global; }
		}

		/// <summary>
		/// Write-only; used by the collection when it rebuilds parameters from an edit table.
		/// </summary>
		public int CurrentReportId { set { _CurrentReportId = value; } }

		/// <summary>
		/// Skips parameters with report id -1. Report id 0 is written as a null id_report, the
		/// global marker. An ID of -1 inserts a new row, and any other ID updates the row with that
		/// id. The default value is stored as text through MDBReportParameters.Serialize.
		/// </summary>
		public void Save()
		{
			if (_ReportId == -1)
				return;

			MDBMap fm = new MDBMap();
			fm.Add("id_report", (_ReportId == 0) ? (int?)null : _ReportId);
			fm.Add("name", _Name);
			fm.Add("description", _Description);
			fm.Add("datatype", _DataType.ToString());
			fm.Add("defaultvalue", MDBReportParameters.Serialize(_DefaultValue, _DataType));
			if (_ID != -1)
			{
				MDBMap wfm = new MDBMap();
				wfm.Add("id", _ID);

				_App.DbProvider.UpdateFields(ParametersTableName, fm, wfm);
			}
			else
			{
				_App.DbProvider.ExecuteInsert(ParametersTableName, fm);
			}
		}

		/// <summary>
		/// Maps the parameter type to the CLR type of its data-source column; any type not listed
		/// falls back to string.
		/// </summary>
		public System.Type SolveDataType()
		{
			switch (_DataType)
			{
			case EReportParameterType.Long:
				return typeof(Int64);

			case EReportParameterType.Double:
				return typeof(double);

			case EReportParameterType.String:
				return typeof(string);

			case EReportParameterType.DateTime:
				return typeof(DateTime);
			}

			return typeof(string);
		}

		/// <summary>
		/// Returns the default when a_bDefault is true and the current value otherwise, after
		/// resolving special cases. For numbers an empty default or value is replaced by 0, and the
		/// field itself is changed. For a global string in default mode, known names return live
		/// data such as the report's name or application config values. Placeholder texts are then
		/// expanded: &lt;user&gt; for strings, and &lt;now&gt; or an empty text for dates.
		/// </summary>
		public object SolveValue(bool a_bDefault = true)
		{
			switch (_DataType)
			{
			case EReportParameterType.Long:
			case EReportParameterType.Double:
				if (a_bDefault && string.IsNullOrEmpty(_DefaultValue?.ToString()))
				{
					_DefaultValue = 0;
				}
				else if (!a_bDefault && string.IsNullOrEmpty(_Value?.ToString()))
				{
					_Value = 0;
				}
				break;

			case EReportParameterType.String:
				if (Global && a_bDefault)
				{
					switch (_Name)
					{
					case "report_nome":
						// Uses _CurrentReportId, so this returns null unless the collection set
						// the report being printed and that report can be found.
						return MDBReports.GetReport(_App, _CurrentReportId)?.Name;
					case "report_descrizione":
						return MDBReports.GetReport(_App, _CurrentReportId)?.Description;
					case "cliente_logo":
						return $"{_App.GetConfigValue("applicationUrl")}/images/Login/logo_cliente.png";
					case "cliente_denominazione":
						return _App.GetConfigValue("clientName");
					case "cliente_indirizzo":
					case "cliente_indirizzo_sede":
						return _App.GetConfigValue("cliente_indirizzo");
					case "cliente_codice_identificativo_creditore":
						return _App.GetConfigValue("cliente_codice_identificativo_creditore");
					case "cliente_email":
						return _App.GetConfigValue("cliente_email");
					case "cliente_codfiscale":
						return _App.GetConfigValue("cliente_codfiscale");
					case "cliente_cbill":
						return _App.GetConfigValue("cliente_cbill");
					case "cliente_contocorrente":
						return _App.GetConfigValue("cliente_contocorrente");
					case "cliente_info1":
						return _App.GetConfigValue("cliente_info1");
					case "cliente_info2":
						return _App.GetConfigValue("cliente_info2");
					case "cliente_colore_principale":
						var mainClientColor = _App.GetConfigValue("ClientMainColor");
						// Falls back to a fixed colour when the config value is missing or empty;
						// the secondary colour below does the same.
						if (string.IsNullOrEmpty(mainClientColor))
							mainClientColor = "#cccccc";
						return mainClientColor;
					case "cliente_colore_secondario":
						var secondaryClientColor = _App.GetConfigValue("ClientSecondaryColor");
						if (string.IsNullOrEmpty(secondaryClientColor))
							secondaryClientColor = "#4c4947";
						return secondaryClientColor;
					case "applicazione_logo":
						return $"{_App.GetConfigValue("applicationUrl")}/images/Login/logo_applicazione.png";
					case "applicazione_logo_nome":
						return $"{_App.GetConfigValue("applicationUrl")}/images/menu/logo_applicazione.png";
					case "applicazione_logo_bianco":
						return $"https://content.vendor.example/loghi/{_App.GetConfigValue("applicationTitle")}_white.png";
					case "applicazione_nome":
						return _App.GetConfigValue("ApplicationTitle");
					case "applicazione_descrizione":
						return _App.GetConfigValue("ApplicationSubTitle");
					case "utente":
						// Uses the logged-in application user only when both CurrentUser and
						// ApplicationName are set, and the operating system account name
						// otherwise.
						if (_App.CurrentUser != null && _App.ApplicationName != null)
							return _App.CurrentUser.Name;
						else
							return Environment.UserName;
					case "ixrarix_logo":
						// These three names return a fixed value only when no default is stored;
						// with a stored default they break out and go on to the placeholder check
						// below.
						if (!MDBUtilities.ToStringNotNull(_DefaultValue).HasValue()) return "https://content.vendor.example/loghi/vendor.png";
						break;
					case "ixrarix_logo_bianco":
						if (!MDBUtilities.ToStringNotNull(_DefaultValue).HasValue()) return "https://content.vendor.example/loghi/vendor_white.png";
						break;
					case "ixrarix_denominazione":
						if (!MDBUtilities.ToStringNotNull(_DefaultValue).HasValue()) return "Sample Software S.r.l.";
						break;
					}
				}

				// The placeholder check only works on a string, so a non-string value skips it and
				// is returned unchanged.
				var sVal = (a_bDefault? _DefaultValue : _Value) as string;
				switch (sVal)
				{
				case "<user>":
					return Environment.UserName;
				}

				break;

			case EReportParameterType.DateTime:
				var sdVal = (a_bDefault? _DefaultValue : _Value) as string;
				switch (sdVal)
				{
				case "<now>":
					return DateTime.Now;
				// An empty date text resolves to null, which the data-source builder turns into
				// DBNull.
				case "":
					return null;
				}
				break;
			}

			if (!a_bDefault)
				return _Value;
			return _DefaultValue;
		}

		/// <summary>
		/// Deletes the stored row with this id straight away, without touching any in-memory
		/// collection.
		/// </summary>
		public static void Delete(MDBApplication a_Application, int a_ID)
		{
			MDBMap fm = new MDBMap("id", a_ID);
			a_Application.DbProvider.Delete(ParametersTableName, fm);
		}

		/// <summary>
		/// For example, a global named cliente_email gives G_cliente_email, and a report parameter
		/// named anno gives R_anno.
		/// </summary>
		public string DataSourceName { get => (_Global ? GlobalParameterPrefix : ReportParameterPrefix) + _Name; }
	}

	/// <summary>
	/// Mapped to the $$reports_parameters table with id as key; a null id_report marks a global
	/// parameter.
	/// </summary>
	[MDB_DBClass_Def(TableName = "$$reports_parameters",
							KeyFieldName = "id")]
	public class MDB_ReportParameters : MDB_DBClass
	{
		[MDB_DBColumn] public int id { get; set; }
		[MDB_DBColumn] public int? id_report { get; set; }
		[MDB_DBColumn(Size = 255)] public string name { get; set; }
		[MDB_DBColumn(Size = 255)] public string description { get; set; }
		[MDB_DBColumn(Size = 50)] public string datatype { get; set; }
		[MDB_DBColumn] public string defaultvalue { get; set; }

		public MDB_ReportParameters() : base()
		{
			Initialize(this);
		}
		public MDB_ReportParameters(MDBApplication p_Application) : base(p_Application)
		{
			Initialize(this);
		}
	}

	/// <summary>
	/// The parameters available to one report, or only the globals when it is built without a
	/// report id. _DeletedIDs collects IDs removed during an edit, which the next Save deletes.
	/// </summary>
	public class MDBReportParameters : MDBCollection<MDBReportParameter>
	{
		MDBApplication _App;
		List<int> _DeletedIDs;
		protected int _ReportId;

	/// <summary>
	/// Globals-only collection; _ReportId stays 0, so the globals get 0 as their current report.
	/// </summary>
	public MDBReportParameters(MDBApplication a_Application)
		{
			_App = a_Application;

			_DeletedIDs = new List<int>();
			FetchGlobalParameters();
		}

		/// <summary>
		/// Loads this report's rows, then every global. Each parameter gets this report id as its
		/// current report, so report-dependent globals resolve against it.
		/// </summary>
		public MDBReportParameters(MDBApplication a_Application, int a_ReportId)
		{
			_App = a_Application;

			_ReportId = a_ReportId;

			// The report id goes through ValidateValue and the column and table names through
			// ValidateName, so the provider formats them for its own SQL.
			string sql = string.Format("SELECT {0}, {1}, {2}, {3}, {4}, {5} FROM {6} WHERE {1} = {7}",
				_App.DbProvider.ValidateName("id"),
				_App.DbProvider.ValidateName("id_report"),
				_App.DbProvider.ValidateName("name"),
				_App.DbProvider.ValidateName("description"),
				_App.DbProvider.ValidateName("datatype"),
				_App.DbProvider.ValidateName("defaultvalue"),
				_App.DbProvider.ValidateName(MDBReportParameter.ParametersTableName),
				_App.DbProvider.ValidateValue(a_ReportId));
			foreach (var reportParameter in _App.DbProvider.GetData<MDB_ReportParameters>(sql).ToList())
				Add(new MDBReportParameter(_App, reportParameter, _ReportId));

			FetchGlobalParameters();
			_DeletedIDs = new List<int>();
		}

		/// <summary>
		/// Adds every parameter whose id_report is null; both constructors call it, so globals are
		/// always part of the collection.
		/// </summary>
		void FetchGlobalParameters()
		{
			string sql = string.Format("SELECT {0}, {1}, {2}, {3}, {4}, {5} FROM {6} WHERE {1} IS NULL",
				_App.DbProvider.ValidateName("id"),
				_App.DbProvider.ValidateName("id_report"),
				_App.DbProvider.ValidateName("name"),
				_App.DbProvider.ValidateName("description"),
				_App.DbProvider.ValidateName("datatype"),
				_App.DbProvider.ValidateName("defaultvalue"),
				_App.DbProvider.ValidateName(MDBReportParameter.ParametersTableName));
			foreach (var reportParameter in _App.DbProvider.GetData<MDB_ReportParameters>(sql).ToList())
				Add(new MDBReportParameter(_App, reportParameter, _ReportId));
		}

		/// <summary>
		/// Saves only the parameters in the requested scope, report ones by default and globals
		/// when a_bGlobals is true. It then deletes every recorded removed ID and empties that
		/// list, so each removed ID is deleted once.
		/// </summary>
		public void Save(bool a_bGlobals = false)
		{
			foreach (var parameter in this)
			{
				if (a_bGlobals == parameter.Global)
					parameter.Save();
			}

			foreach (var id in _DeletedIDs)
			{
				MDBReportParameter.Delete(_App, id);
			}
			_DeletedIDs.Clear();
		}

		/// <summary>
		/// Restituisce la collezione di parametri sotto forma di DataTable
		/// </summary>
		public DataTable GetDataTable()
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("id", typeof(int));
			dt.Columns["id"].DefaultValue = -1;
			dt.Columns.Add("id_report", typeof(int));
			dt.Columns["id_report"].DefaultValue = -1;
			dt.Columns.Add("name", typeof(string));
			dt.Columns["name"].AllowDBNull = false;
			dt.Columns.Add("description", typeof(string));
			dt.Columns.Add("datatype", typeof(int));
			dt.Columns["datatype"].AllowDBNull = false;
			dt.Columns.Add("defaultvalue", typeof(object));
			dt.Columns.Add("value", typeof(object));
			dt.Columns.Add("global", typeof(bool));

			UniqueConstraint uq = new UniqueConstraint(new DataColumn[] { dt.Columns["id_report"], dt.Columns["name"] });
			dt.Constraints.Add(uq);

			foreach (var param in this)
			{
				var row = dt.NewRow();
				row["id"] = param.ID;
				row["id_report"] = param.ReportID;
				row["name"] = param.Name;
				row["description"] = param.Description;
				row["datatype"] = param.DataType;
				row["defaultvalue"] = param.DefaultValue;
				row["value"] = param.Value;
				row["global"] = param.Global;

				dt.Rows.Add(row);
			}

			return dt;
		}

		/// <summary>
		/// Replaces the collection with the edited rows. Outside value-only mode it first records
		/// every ID of the edited scope as deleted and removes each ID still present in the table,
		/// so only the dropped rows are deleted by the next Save. Clear empties both scopes, so
		/// only the table's rows remain.
		/// </summary>
		public void FromEditSessionDataTable(DataTable a_dtParameters, bool a_bValueOnlyMode, bool a_bGlobal)
		{
			if (!a_bValueOnlyMode)
				_DeletedIDs = (from param in this where param.Global == a_bGlobal select param.ID).ToList();
			Clear();

			foreach (DataRow row in a_dtParameters.Rows)
			{
				var param = new MDBReportParameter(_App);
				// The casts need int values in id, id_report and datatype, as GetDataTable gives;
				// a DBNull there throws. A DBNull default becomes an empty string through
				// ToString.
				param.ID = (int)row["id"];
				_DeletedIDs.Remove(param.ID);

				param.ReportID = (int)row["id_report"];
				param.Name = row["name"].ToString();
				param.Description = row["description"].ToString();
				param.DataType = (EReportParameterType)row["datatype"];
				param.DefaultValue = row["defaultvalue"].ToString();
				param.Value = row["value"];

				param.CurrentReportId = _ReportId;
				Add(param);
			}
		}

		/// <summary>
		/// Sets the values of globals from the first dictionary and of report parameters from the
		/// second, matched by name. A name missing from a given dictionary sets Value to null, and
		/// a null dictionary leaves that scope as it was.
		/// </summary>
		public void FillForReport(Dictionary<string, object> a_GlobalParamValues, Dictionary<string, object> a_ReportParamValues)
		{
			if (a_GlobalParamValues != null)
			{
				var params_ = from par in this where par.Global == true select par;
				foreach (var param in params_)
				{
					object val;
					a_GlobalParamValues.TryGetValue(param.Name, out val);
					param.Value = val;
				}
			}

			if (a_ReportParamValues != null)
			{
				var params_ = from par in this where par.Global == false select par;
				foreach (var param in params_)
				{
					object val;
					a_ReportParamValues.TryGetValue(param.Name, out val);
					param.Value = val;
				}
			}
		}

		/// <summary>
		/// Moves report parameters to another report in memory only; globals keep report id 0 and
		/// nothing is stored until Save.
		/// </summary>
		public void AssignReport(int a_ReportId)
		{
			_ReportId = a_ReportId;
			foreach (var param in this)
			{
				if (!param.Global)
					param.ReportID = a_ReportId;
			}
		}

		/// <summary>
		/// Sets report parameter IDs to -1 so the next Save inserts them as new rows and leaves the
		/// originals as they are.
		/// </summary>
		public void MarkAsCopy()
		{
			foreach (var param in this)
			{
				if (!param.Global)
					param.ID = -1;
			}
		}

		/// <summary>
		/// Deletes the stored rows of all report parameters at once; globals and the in-memory list
		/// are left as they are.
		/// </summary>
		public void Delete()
		{
			foreach (var param in this)
			{
				if (!param.Global)
					MDBReportParameter.Delete(_App, param.ID);
			}
		}

		/// <summary>
		/// Builds one column per parameter, typed by SolveDataType and named by DataSourceName, and
		/// one row of values. Two parameters with the same data-source name would make Columns.Add
		/// throw.
		/// </summary>
		public DataTable GetParameterDataSourceForReport()
		{
			DataTable dt = new DataTable(MDBReportParameter.ReportDataSourceName);

			foreach (var param in this)
			{
				dt.Columns.Add(param.DataSourceName, param.SolveDataType());
			}

			var row = dt.NewRow();
			foreach (var param in this)
			{
				// Uses the resolved default when the value is null or empty and the resolved value
				// otherwise; a null result is stored as DBNull.
				row[param.DataSourceName] = param.SolveValue(param.Value == null || string.IsNullOrEmpty(param.Value.ToString())) ?? DBNull.Value;
			}
			dt.Rows.Add(row);

			return dt;
		}

		/// <summary>
		/// Converts text to the parameter type. Text that cannot be converted gives DBNull.Value,
		/// for example "12a" as Long, and a type not listed gives null.
		/// </summary>
		public static object ParseValue(string a_sValue, EReportParameterType a_Type)
		{
			object val = null;

			try
			{
				switch (a_Type)
				{
				case EReportParameterType.Long:
					val = Convert.ToInt64(a_sValue); 
					break;

				case EReportParameterType.Double:
					val = Convert.ToDouble(a_sValue);
					break;

				case EReportParameterType.String:
					val = a_sValue;
					break;
				case EReportParameterType.DateTime:
					val = Convert.ToDateTime(a_sValue);
					break;
				}
			}
			catch (Exception)
			{ val = DBNull.Value; }

			return val;
		}

		/// <summary>
		/// Null or empty gives an empty string. Dates are parsed and written with ToStringITA, and
		/// if parsing fails the original text is stored unchanged.
		/// </summary>
		public static string Serialize(object a_Value, EReportParameterType a_Type)
		{
			if (a_Value == null || string.IsNullOrEmpty(a_Value.ToString()))
				return string.Empty;
			try
			{
				switch (a_Type)
				{
				case EReportParameterType.Long:
				case EReportParameterType.Double:
				case EReportParameterType.String:
					return a_Value.ToString();
				case EReportParameterType.DateTime:
					return DateTime.Parse(a_Value.ToString()).ToStringITA();
				}
			}
			catch (Exception)
			{
				return a_Value.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Loads the origin report's parameters, plus the globals, and points the report ones at
		/// the destination. With a_bKeepOriginal their IDs become -1, so Save inserts copies;
		/// without it Save updates the existing rows and moves them. Save saves only report
		/// parameters here.
		/// </summary>
		public static void MoveParameters(MDBApplication a_Application, int a_iOriginReport, int a_iDestinationReport, bool a_bKeepOriginal)
		{
			MDBReportParameters parameters = new MDBReportParameters(a_Application, a_iOriginReport);
			if (a_bKeepOriginal)
			{
				foreach (var par in parameters)
				{
					if (!par.Global)
					{ par.ID = -1; }
				}
			}
			parameters.AssignReport(a_iDestinationReport);
			parameters.Save();
		}

		#region ACCESSORs
		/// <summary>
		/// Matches the parameter's own ID, not a report id.
		/// </summary>
		public MDBReportParameter GetItemByID(int a_nReportID)
		{
			return Find(a_nReportID);
		}
		#endregion

		/// <summary>
		/// Linear search; returns whatever the base Find gives when no parameter has this ID.
		/// </summary>
		internal MDBReportParameter Find(int a_nReportParameterID)
		{
			return Find(delegate (MDBReportParameter ReportParameter)
			{
				if (a_nReportParameterID == GetIdProperty(ReportParameter))
					return true;

				return false;
			});
		}

		/// <summary>
		/// The collection keys each parameter by its ID as a string, so unsaved parameters all
		/// share the key -1.
		/// </summary>
		protected override string GetIndexingProperty(MDBReportParameter a_Element)
		{
			return a_Element.ID.ToString();
		}

		protected int GetIdProperty(MDBReportParameter a_ReportParameter)
		{
			return a_ReportParameter.ID;
		}

		public void Clear()
		{
			base.Clear();
		}
	}; //- class MDBReportParameters
}
