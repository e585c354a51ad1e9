/*
 * Holds one class definition read from a row of the $$Lista metadata table and keeps that row in
 * step: each writable property sends its new value to the row matched by CodificaElemento through
 * UpdateField before changing its cached field. Related data (class columns, key columns, filters,
 * permissions, lookup tables) is loaded on first use and cached in fields. Each sync/async pair
 * shares one private method taking p_sync, and the sync wrapper blocks on it. CreateClass computes
 * a code and order number, inserts the row and registers the new instance. MovePrevious and
 * MoveNext swap OrderNumber with a neighbour, and ExportToFileAsync writes the class rows to
 * files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Dapper;
using System.Data.Common;
using TelneVia.DbProviderModels;

namespace TelneVia
{
	public class MDBClass
	{
		#region MEMBERS --------------------------------------------------------

		/// <summary>
		/// Owning application, set once by the constructor; every query, name quoting
		/// (Vn/ValidateName) and value quoting (Vv/ValidateValue) in this class goes through its
		/// DbProvider.
		/// </summary>
		private MDBApplication m_Application = null;
		private MDBClassDataProvider m_DataProvider = null;
		private MDBFilters m_Filters = null;
		/// <summary>
		/// Subset of the class table's columns whose names are listed in $$ListaCampi; filled by
		/// FillClassColumnsAsync and refilled whenever it is null or still empty.
		/// </summary>
		private MDBColumns m_ClassColumns = null;
		private MDBTable m_Table = null;
		private MDBReports m_Report = null;
		/// <summary>
		/// Public, yet also the backing field of the GridLayouts property, which creates it on
		/// first read if it is still null.
		/// </summary>
		public MDBGridLayouts m_GridLayouts = null;
		private MDBClassLayouts m_ClassLayouts = null;
		private MDBClassLayout m_ClassLayout = null;
		/// <summary>
		/// Cached on the first GetPermissions call with the application's current user at that
		/// moment; later calls return the same object.
		/// </summary>
		private MDBUser.MDBClassPermissions m_Permissions = null;

		#region primary fields
		private string m_sCode = null;
		private string m_sDescription = null;
		private string m_sADETableName = null;
		private string m_sTopology = null;
		private string m_sDescriptionTemplate = null;
		private string m_sTooltipFields = null;
		private bool m_bVisibile;
		/// <summary>
		/// Starts empty rather than null so that SplitLayers can append to it and the LayerNames
		/// getter can split it even when NomeLayer holds nothing.
		/// </summary>
		private string m_sLayerNames = string.Empty;
		/// <summary>
		/// Receives the NomeLayer entries written as &lt;...&gt;; same empty start as the plain
		/// layer list.
		/// </summary>
		private string m_sWildcharLayerNames = string.Empty;
		/// <summary>
		/// Comma-separated list, split by ADEKeyFieldNames.
		/// </summary>
		private string m_sADE_ID_FieldNames = null;
		/// <summary>
		/// Comma-separated key field names from NomeCampoID, resolved against the class columns by
		/// GetKeyColumnsAsync.
		/// </summary>
		private string m_sKeyFieldNames = null;
		private string m_sBlockNames = null;
		private string m_sTableName = null;
		private bool m_bVisibleInMapGuide;
		private string m_sAdditionalServices = null;
		/// <summary>
		/// OrderNumber of the row; IsFirst, IsLast and the Move methods compare it with the other
		/// classes of the same service.
		/// </summary>
		private int m_nPosition;
		private string m_sDefStyleXML = null;
		/// <summary>
		/// Read from the Provider column; IsSpatial is true only when it equals 1.
		/// </summary>
		private int m_nProvider = 0;
		#endregion

		#region calculated fields
		/// <summary>
		/// Parsed from the Tipo column by MapType; written back in its short text form by the Type
		/// setter.
		/// </summary>
		private EClassType m_eType = EClassType.Unrecognized;
		/// <summary>
		/// Cache of the NomeCampo values from $$ListaCampi for this class table.
		/// </summary>
		private List<string> m_ColumnsListaCampi = null;
		#endregion

		#region collections
		private MDBColumns m_KeyColumns = null;
		private MDBColumns m_DescriptionColumns = null;
		private MDBColumns m_TooltipColumns = null;
		private MDBDocumentCategories m_DocumentCategories = null;
		/// <summary>
		/// Group permission rows for the current user, loaded once by tbGroupPermission.
		/// </summary>
		private DataTable m_tbGroupPermission = null;
		/// <summary>
		/// Cache of table names referenced by column default value queries, built by
		/// GetLookupTablesAsync.
		/// </summary>
		private List<string> m_LookupTables = null;
		#endregion

		#endregion

		#region CONSTRUCTORS ---------------------------------------------------
		/// <summary>
		/// Stores only the application; CreateClass uses it and then assigns the fields directly
		/// instead of reading a DataRow.
		/// </summary>
		internal MDBClass(MDBApplication a_Application)
		{
			m_Application = a_Application;
		}

		/// <summary>
		/// Reads every field by column name; a missing column makes the DataRow indexer throw, and
		/// that or any other failure is rethrown as an MDBException. DBNull values become empty
		/// strings through ToString, so the string fields are empty rather than null after loading.
		/// </summary>
		public MDBClass(MDBApplication a_Application, DataRow a_Row) :
			this(a_Application)
		{
			try
			{
				m_sCode = a_Row["CodificaElemento"].ToString();
				m_sDescription = a_Row["Descrizione"].ToString();
				m_sTableName = a_Row["NomeTabella"].ToString();
				m_sADETableName = a_Row["NomeTabADE"].ToString();
				m_sTopology = a_Row["Topology"].ToString();
				m_sDescriptionTemplate = a_Row["ExportDesc"].ToString();
				m_sTooltipFields = a_Row["TooltipFields"].ToString();
				m_eType = MapType(a_Row["Tipo"].ToString());
				m_sADE_ID_FieldNames = a_Row["NomeCampoIdADE"].ToString();
				m_sKeyFieldNames = a_Row["NomeCampoID"].ToString();
				m_sBlockNames = a_Row["NomeBlk"].ToString();
				// DBNull means visible; a bool is taken as is; any other value is converted to
				// Int16, where 0 gives false and anything else true (a stored 1 gives true).
				m_bVisibile = a_Row["Visibile"] == DBNull.Value ? true : a_Row["Visibile"] is bool ? (bool)a_Row["Visibile"] : Convert.ToInt16(a_Row["Visibile"]) == 0 ? false : true;
				m_sAdditionalServices = a_Row["Services"].ToString();
				m_sDefStyleXML = a_Row["DefStyleXML"].ToString();
				m_nPosition = MDBUtilities.ToInt(a_Row["OrderNumber"]);
				m_nProvider = MDBUtilities.ToInt(a_Row["Provider"]);
				// Same decoding as Visibile: DBNull defaults to true, numeric 0 to false.
				m_bVisibleInMapGuide = a_Row["VisibleInMapGuide"] == DBNull.Value ? true : a_Row["VisibleInMapGuide"] is bool ? (bool)a_Row["VisibleInMapGuide"] : Convert.ToInt16(a_Row["VisibleInMapGuide"]) == 0 ? false : true;
				// Runs last and appends into the two layer fields, which still hold their empty
				// initial values here.
				SplitLayers(a_Row["NomeLayer"].ToString());
			}
			catch (Exception e)
			{
				throw new MDBException(this, "class loading error.", e);
			}
		}

		/// <summary>
		/// Delegates to the DataRow constructor using the row exposed by the MDB_Lista object, so
		/// the same column rules apply.
		/// </summary>
		public MDBClass(MDBApplication a_Application, MDB_Lista a_obj) :
			this(a_Application, a_obj.GetDataRow())
		{
		}
		#endregion

		/// <summary>
		/// Builds the next free code for a service: its two-character code plus a three-digit
		/// sequence. The max CodificaElemento among rows starting with the service code is read; no
		/// rows gives "001", otherwise characters 2..4 are parsed and incremented. Example: service
		/// "AB" with max "AB007" gives 7, then "AB008". Past 999 the D3 format yields four digits,
		/// such as "AB1000".
		/// </summary>
		static private string CalculateCode(string a_sCode, MDBApplication a_Application)
		{
			var _db = a_Application.DbProvider;
			string sSql = null;
			// PostgreSQL has no left(), so the two-character prefix is taken with
			// substring(...,1,2); both branches compare it with the quoted service code.
			if (a_Application.TypeProvider == EDbProvider.PostgreSql)
				sSql = string.Format("select max({0}) from {1} where substring({2}, 1, 2)={4}", _db.ValidateName("CodificaElemento"), _db.ValidateName("$$Lista"), _db.ValidateName("CodificaElemento"), _db.ValidateName("CodificaElemento"), _db.ValidateValue(a_sCode));
			else
				sSql = string.Format("select max({0}) from {1} where left({2},2)={3}", _db.ValidateName("CodificaElemento"), _db.ValidateName("$$Lista"), _db.ValidateName("CodificaElemento"), _db.ValidateValue(a_sCode));

			try
			{
				// A null result would make GetType throw; that surfaces as the wrapped
				// MDBException below.
				object objMax = a_Application.DbProvider.ExecuteScalar(sSql);
				if (objMax.GetType() == typeof(DBNull))
					return a_sCode + "001";
				// max() compares the codes as strings; with a fixed two-character prefix and three
				// zero-padded digits, the largest string also has the largest number, so parsing
				// it gives the current highest sequence.
				int nMax = int.Parse(objMax.ToString().Substring(2, 3));
				return string.Format("{0}{1:D3}", a_sCode, nMax + 1);
			}
			catch (MDBException e)
			{
				throw new MDBException("[MDBClass]: calculating code error.", e);
			}
			catch (Exception e)
			{
				throw new MDBException("[MDBClass]: calculating code error.", e);
			}
		}

		/// <summary>
		/// Returns the OrderNumber for a new class of the service: 0 when $$Lista has no
		/// OrderNumber column or no matching rows, otherwise the current maximum plus one (max 4
		/// gives 5).
		/// </summary>
		static private int CalculateOrderNumber(string a_sCode, MDBApplication a_Application)
		{
			try
			{
				MDBTable l_DBTable = a_Application.GetTable("$$Lista", false);
				// A missing column means ordering is not used, so 0 is returned without querying.
				if (l_DBTable.GetColumns()["OrderNumber"] == null)
					return 0;

				DbBaseProvider _db = a_Application.DbProvider;
				string sSql = null;
				// The PostgreSQL branch compares the two characters starting at position
				// char_length-2 of the code (positions 3 and 4 of a five-character code), while
				// the other branch compares the two leading characters.
				if (a_Application.TypeProvider == EDbProvider.PostgreSql)
					sSql = string.Format("select max({0}) from {1} where substring({2},char_length({3})-2,2)={4}", _db.ValidateName("OrderNumber"), _db.ValidateName("$$Lista"), _db.ValidateName("CodificaElemento"), _db.ValidateName("CodificaElemento"), _db.ValidateValue(a_sCode));
				else
					sSql = string.Format("select max({0}) from {1} where left({2},2)={3}", _db.ValidateName("OrderNumber"), _db.ValidateName("$$Lista"), _db.ValidateName("CodificaElemento"), _db.ValidateValue(a_sCode));

				var objMax = a_Application.DbProvider.ExecuteScalar(sSql);
				if (objMax.GetType() == typeof(DBNull))
					return 0;
				return int.Parse(objMax.ToString()) + 1;
			}
			catch (MDBException e)
			{
				throw new MDBException("[MDBClass]: calculate order number error.", e);
			}
			catch (Exception e)
			{
				// Failures that are not MDBException are rethrown here as a plain Exception,
				// unlike CalculateCode, which always wraps them in MDBException.
				throw new Exception("[MDBClass]: calculate order number error.", e);
			}
		}

		#region INTERNAL METHODS -----------------------------------------------
		/// <summary>
		/// Splits the NomeLayer value at commas into plain and wildcard lists. Example:
		/// "A,&lt;B*&gt;,C" gives plain "A,C" and wildcard "&lt;B*&gt;". Empty entries such as the
		/// middle of "A,,C" are skipped. Values are appended to the current fields, and the
		/// constructor is the only caller.
		/// </summary>
		private void SplitLayers(string a_sField)
		{
			if (string.IsNullOrEmpty(a_sField))
				return;

			try
			{
				foreach (string sLayerName in a_sField.Split(','))
				{
					if (string.IsNullOrEmpty(sLayerName))
						continue;

					// An entry counts as a wildcard only when it both starts with '<' and ends
					// with '>'; "<B" stays in the plain list.
					if (sLayerName[0] == '<' && sLayerName[sLayerName.Length - 1] == '>')
						m_sWildcharLayerNames += sLayerName + ",";
					else
						m_sLayerNames += sLayerName + ",";
				}
				//to remove last char ',' - for void strings not an issue !
				if (m_sWildcharLayerNames != null)
					m_sWildcharLayerNames = m_sWildcharLayerNames.TrimEnd(',');
				// Each entry was added with a trailing comma; TrimEnd removes the last one and
				// leaves an empty list as "".
				if (m_sLayerNames != null)
					m_sLayerNames = m_sLayerNames.TrimEnd(',');
			}
			catch (Exception e)
			{
				throw new MDBException(this, "layers reading error.", e);
			}
		}

		/// <summary>
		/// Case-insensitive through ToUpper, so "blk" and "BLK" both give Block; null and unknown
		/// codes give Unrecognized.
		/// </summary>
		static private EClassType MapType(string a_sType)
		{
			if (a_sType == null)
				return EClassType.Unrecognized;
			switch (a_sType.ToUpper())
			{
				case "BLK":
					return EClassType.Block;
				case "PL":
					return EClassType.Polyline;
				case "PG":
					return EClassType.Polygon;
				case "MPG":
					return EClassType.MPolygon;
				case "DAT":
					return EClassType.Data;
				case "OTH":
					return EClassType.Other;
				case "RDL":
					return EClassType.Redline;
				default:
					return EClassType.Unrecognized;
			}
		}

		/// <summary>
		/// Inverse of the string overload; Unrecognized falls to the default and returns "", which
		/// CreateClass and the Type setter reject.
		/// </summary>
		static private string MapType(EClassType a_eType)
		{
			switch (a_eType)
			{
				case EClassType.Block:
					return "BLK";
				case EClassType.Polyline:
					return "PL";
				case EClassType.Polygon:
					return "PG";
				case EClassType.MPolygon:
					return "MPG";
				case EClassType.Data:
					return "DAT";
				case EClassType.Other:
					return "OTH";
				case EClassType.Redline:
					return "RDL";
				default:
					return "";
			}
		}

		/// <summary>
		/// Writes one column of the $$Lista row whose CodificaElemento equals the current m_sCode.
		/// Setters call it before changing their field, so if the write throws the cached value
		/// stays as it was.
		/// </summary>
		private void UpdateField(string a_sField, object a_Value)
		{
			try
			{
				m_Application.DbProvider.UpdateField("$$Lista", a_sField, a_Value, m_Application.DbProvider.ValidateName("CodificaElemento") + "=" + m_Application.DbProvider.ValidateValue(m_sCode));
			}
			catch (MDBException e)
			{
				throw new MDBException(this, "can't update field [" + a_sField + "] in table [$$Lista].", e);
			}
			catch (Exception e)
			{
				throw new MDBException(this, "can't update field [" + a_sField + "] in table [$$Lista].", e);
			}
		}
		/// <summary>
		/// Builds a new MDBFilters for the class code and type on every call; it neither reads nor
		/// fills the m_Filters cache.
		/// </summary>
		public MDBFilters GetFiltersByType(int type)
		{
			return new MDBFilters(this.m_Application, this.m_sCode, type);
		}

		/// <summary>
		/// Keeps the table columns whose FieldName matches a $$ListaCampi name, ignoring case, in
		/// the table's column order. With p_sync true each call takes its synchronous branch.
		/// </summary>
		private async Task FillClassColumnsAsync(bool p_sync)
		{
			if (m_ClassColumns == null || m_ClassColumns.Count == 0)
			{
				// The empty collection is assigned before loading, so if a query throws it stays
				// empty and the next GetColumns call tries again.
				m_ClassColumns = new MDBColumns(m_Application);
				MDBColumns AllColumns;
				if (p_sync)
					AllColumns = Table.GetColumns();
				else
					AllColumns = await Table.GetColumnsAsync();
				foreach (var Column in AllColumns)
				{
					List<String> listaCampi;
					// Called once per column, but the name list is cached after the first call, so
					// only the first iteration queries $$ListaCampi.
					if (p_sync)
						listaCampi = GetColumnsListaCampi();
					else
						listaCampi = await GetColumnsListaCampiAsync();

					if (listaCampi.Exists(p => p.ToLower() == Column.FieldName.ToLower()))
						m_ClassColumns.Add(Column);
				}
			}
		}

		private Task FillClassColumnsAsync()
		{
			return FillClassColumnsAsync(false);
		}

		private void FillClassColumns()
		{
			// With p_sync true no awaited call is left incomplete, so the task has already
			// finished when GetResult reads it.
			FillClassColumnsAsync(true).GetAwaiter().GetResult();
		}
		#endregion

		#region STATIC METHODS -------------------------------------------------
		/// <summary>
		/// Validates the inputs, inserts a $$Lista row with the computed code, description, type,
		/// table, key columns, visibility flag and order number, then builds the instance and adds
		/// it to the service and the application. A null a_IDColumns or a_Service throws, and that
		/// is wrapped like every other failure as "can't create class".
		/// </summary>
		static public MDBClass CreateClass(MDBService a_Service, string a_sDescription, EClassType a_eType, MDBTable a_Table, MDBColumns a_IDColumns, MDBApplication a_Application)
		{
			try
			{

				// Collects column-value pairs for the single $$Lista insert.
				MDBMap oMap = new MDBMap();

				//creates code (calculating it)
				string sCode = CalculateCode(a_Service.Code, a_Application);
				// The code query runs before the description is checked, so an empty description
				// still costs one query but inserts nothing.
				oMap.Add("CodificaElemento", sCode);

				//creates description
				if (string.IsNullOrEmpty(a_sDescription))
					throw new MDBException("[MDBClass]: can't create class with empty description.");
				oMap.Add("Descrizione", a_sDescription);

				//creates type
				string sType = MapType(a_eType);
				// Unrecognized maps to "" and is refused here rather than stored.
				if (string.IsNullOrEmpty(sType))
					throw new MDBException("[MDBClass]: can't create class with unknown type.");
				oMap.Add("Tipo", sType);

				//creates table
				if (a_Table == null)
					throw new MDBException("[MDBClass]: can't create class with unknown type.");
				// The table name stored here is what the DataRow constructor later reads back as
				// NomeTabella.
				oMap.Add("NomeTabella", a_Table.Name);

				//creates ID columns
				if (a_IDColumns.Count == 0)
					throw new MDBException("[MDBClass]: can't create class with no key columns.");
				string sKeyColumns = string.Empty;
				// Key names are joined as "K1,K2," and trimmed to "K1,K2", the same format
				// NomeCampoID is parsed with later.
				foreach (MDBColumn oColumn in a_IDColumns)
					sKeyColumns += oColumn.Name + ",";
				oMap.Add("NomeCampoID", sKeyColumns.TrimEnd(','));
				// New classes are stored with this visibility flag set to false; the in-memory
				// m_bVisibleInMapGuide is not set and stays false.
				oMap.Add("VisibleInMapGuide", false);

				//creates order number
				int nOrderNumber = -1;
				// Uses the service code, so numbering continues from the highest position among
				// that service's classes.
				nOrderNumber = CalculateOrderNumber(a_Service.Code, a_Application);
				oMap.Add("OrderNumber", nOrderNumber);

				//insert $$Lista record
				a_Application.DbProvider.ExecuteInsert("$$Lista", oMap);

				// Built after the insert; an exception from here on is wrapped and rethrown, but
				// the inserted row is not removed in this method.
				MDBClass oClass = new MDBClass(a_Application);
				oClass.m_Table = a_Table;
				oClass.m_sTableName = a_Table.Name;
				oClass.m_sCode = sCode;
				oClass.m_sKeyFieldNames = sKeyColumns.TrimEnd(',');
				oClass.m_eType = a_eType;
				oClass.m_sDescription = a_sDescription;

				if (nOrderNumber != -1)
					oClass.m_nPosition = nOrderNumber;

				IEnumerable<MDBColumn> _ColumnsCollection = a_IDColumns;
				// Marks the caller's key column objects as required; these are the same instances
				// passed in, not copies.
				foreach (MDBColumn oColumn in _ColumnsCollection)
					oColumn.Required = true;

				// Needs m_Table and m_Application set above, and finds only columns already listed
				// in $$ListaCampi for this table.
				oClass.FillClassColumns();

				//adds to current collections of classes
				a_Service.Classes.Add(oClass);
				// Registers the class both with its service's list and with the application, so
				// lookups by code find it at once.
				a_Application.AddClass(oClass);

				//this call assure that keyfield of current class will be in classkeyfield table
				a_Table.FixTableClass();

				// The remaining fields (layers, blocks, services and the other strings) are left
				// at their initial values.
				return oClass;
			}
			catch (MDBException e)
			{
				throw new MDBException("[MDBClass]: can't create class.", e);
			}
			catch (Exception e)
			{
				throw new MDBException("[MDBClass]: can't create class.", e);
			}
		}
		#endregion

		#region PROPERTIES -----------------------------------------------------
		/// <summary>
		/// Created on first read with this class and its application; the setter can replace it,
		/// including with null, which forces a new one on the next read.
		/// </summary>
		public MDBGridLayouts GridLayouts
		{
			get
			{
				if (m_GridLayouts == null)
					m_GridLayouts = new MDBGridLayouts(Application, this);
				return m_GridLayouts;
			}
			set { m_GridLayouts = value; }
		}

		public MDBClassLayouts ClassLayouts
		{
			get
			{
				if (m_ClassLayouts == null)
					m_ClassLayouts = new MDBClassLayouts(Application, this);
				return m_ClassLayouts;
			}
		}

		/// <summary>
		/// Cached per instance after the first read, unlike ClassLayoutForGroupAndUser, which
		/// builds a new layout on each call.
		/// </summary>
		public MDBClassLayout ClassLayoutCurrentUser
		{
			get { if (m_ClassLayout == null) { m_ClassLayout = new MDBClassLayout(this); } return m_ClassLayout; }
		}

		public MDBClassLayout ClassLayoutForGroupAndUser(int p_GroupID, int p_UserID)
		{
			return new MDBClassLayout(this, p_GroupID, p_UserID);
		}

		public MDBApplication Application
		{
			get
			{
				return m_Application;
			}
		}

		/// <summary>
		/// One data provider per class instance, created on first access and reused by
		/// RicalcolaCampiAsync and GetClassKeyFromXPO.
		/// </summary>
		public MDBClassDataProvider DataProvider
		{
			get
			{
				if (m_DataProvider == null)
					m_DataProvider = new MDBClassDataProvider(m_Application, this);
				return m_DataProvider;
			}
		}

		public string Code
		{
			get { return m_sCode; }
			// The WHERE clause of UpdateField uses the old code, because m_sCode changes only
			// after the row has been updated; cached children built with the old code are not
			// refreshed.
			set
			{
				if (m_sCode == value)
					return;
				UpdateField("CodificaElemento", value);
				m_sCode = value;
			}
		}

		public string DefStyleXML
		{
			get { return m_sDefStyleXML; }
			set
			{
				if (m_sDefStyleXML == value)
					return;
				UpdateField("DefStyleXML", value);
				m_sDefStyleXML = value;
			}
		}

		public string Description
		{
			get { return m_sDescription; }
			set
			{
				if (m_sDescription == value)
					return;
				UpdateField("Descrizione", value);
				m_sDescription = value;
			}
		}

		public string TableName
		{
			get { return m_sTableName; }
		}

		public string KeyFieldNames
		{
			get { return m_sKeyFieldNames; }
		}

		/// <summary>
		/// Runs a count(*) on the class table at every read, with no caching; a DBNull result
		/// counts as 0.
		/// </summary>
		public int RowsCount
		{
			get
			{
				string sSql = string.Empty;
				try
				{
					sSql = string.Format("select count(*) from {0}", m_Application.DbProvider.ValidateName(Table.Name));
					object oCount = m_Application.DbProvider.ExecuteScalar(sSql);
					if (oCount == DBNull.Value)
						return 0;
					return Convert.ToInt32(oCount);
				}
				catch (MDBException e)
				{
					throw new MDBException(this, string.Format("error query \"{0}\"", sSql), e);
				}
				catch (Exception e)
				{
					throw new MDBException(this, string.Format("error query \"{0}\"", sSql), e);
				}
			}
		}

		/// <summary>
		/// Reads NomeCampo from $$ListaCampi for rows whose NomeTabella equals TableName, taking
		/// the first column of each row.
		/// </summary>
		private async Task<List<string>> GetColumnsListaCampiAsync(bool p_sync)
		{
			if (m_ColumnsListaCampi == null)
			{
				// Assigned before the query; if the query throws, this empty list stays cached and
				// later calls return it without querying again.
				m_ColumnsListaCampi = new List<string>();
				GetData_Par Par = new GetData_Par()
				{
					TableName = "$$ListaCampi",
					Filter = string.Format("{0}={1}", m_Application.Vn("NomeTabella"), m_Application.Vv(TableName)),
					Fields = new string[] { "NomeCampo" }
				};
				DataTable dt;
				if (p_sync)
					dt = m_Application.DbProvider.GetTableData(Par);
				else
					dt = await m_Application.DbProvider.GetTableDataAsync(Par);

				// An empty result is also cached, so the query is not repeated for tables with no
				// listed fields.
				foreach (DataRow dr in dt.Rows)
				{
					m_ColumnsListaCampi.Add(MDBUtilities.ToString(dr[0]));
				}
			}
			return m_ColumnsListaCampi;
		}

		public Task<List<string>> GetColumnsListaCampiAsync()
		{
			return GetColumnsListaCampiAsync(false);
		}

		public List<string> GetColumnsListaCampi()
		{
			return GetColumnsListaCampiAsync(true).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Resolves each name in NomeCampoID, trimmed, against the class columns rather than the
		/// whole table, so a key field must also be listed in $$ListaCampi. The order of the result
		/// follows NomeCampoID.
		/// </summary>
		private async Task<MDBColumns> GetKeyColumnsAsync(bool p_sync)
		{
			if (m_KeyColumns == null)
			{
				// Assigned before the lookups, so if a key name is not found the exception leaves
				// a partly filled collection cached for later calls.
				m_KeyColumns = new MDBColumns(m_Application);
				string[] sIDFields = m_sKeyFieldNames.Split(',');
				//init data provider
				if (Table == null)
					throw new MDBException(this, "class table doesn't exist.");

				//parse key fields and creates collection
				foreach (string sFieldName in sIDFields)
				{
					MDBColumn oColumn;
					if (p_sync)
						oColumn = GetColumns()[sFieldName.Trim()];
					else
						oColumn = (await GetColumnsAsync())[sFieldName.Trim()];

					// A key name missing from the class columns stops the load with a message
					// naming the class and the table.
					if (oColumn == null)
						throw new MDBException(this, "Key column [" + sFieldName + "] of the class '" + m_sCode + "' doesn't exists in class table [" + Table.Name + "].");
					m_KeyColumns.Add(oColumn);
				}
			}
			return m_KeyColumns;
		}

		public Task<MDBColumns> GetKeyColumnsAsync()
		{
			return GetKeyColumnsAsync(false);
		}

		public MDBColumns GetKeyColumns()
		{
			return GetKeyColumnsAsync(true).GetAwaiter().GetResult();
		}

		public EClassType Type
		{
			get
			{
				return m_eType;
			}
			// Rejects Unrecognized before writing, so Tipo never receives "".
			set
			{
				if (m_eType == value)
					return;
				string sVal = MapType(value);
				if (string.IsNullOrEmpty(sVal))
					throw new MDBException(this, "class can't be with unknown type.");
				UpdateField("Tipo", sVal);
				m_eType = value;
			}
		}

		/// <summary>
		/// The service is found from the first two characters of the code; the code must therefore
		/// have at least two characters.
		/// </summary>
		public MDBService Service
		{
			get
			{
				return m_Application.Services[m_sCode.Substring(0, 2)];
			}
			// Moving to another service keeps the three-digit sequence: "AB012" moved to service
			// "CD" becomes "CD012" through the Code setter, with no check that the new code is
			// free.
			set
			{
				if (value == null)
					throw new MDBException(this, "MDBService value can't be 'null'.");
				if (m_sCode.Substring(0, 2) == value.Code)
					return;
				Code = value.Code + m_sCode.Substring(2, 3);
			}
		}

		public List<string> BlockNames
		{
			get
			{
				// Splitting an empty value gives a list with one empty string, not an empty list.
				return new List<string>(m_sBlockNames.Split(','));
			}
			set
			{
				// An empty or null list is refused only for Block classes; for other types it is
				// stored as "".
				if (value == null || value.Count == 0)
					if (m_eType == EClassType.Block)
						throw new MDBException(this, "block names array can't be empty.");

				string sBlockNames = string.Empty;
				if (value != null)
					sBlockNames = string.Join(",", value.ToArray());
				// Compared after joining, so a list that joins to the stored text causes no
				// database write.
				if (m_sBlockNames == sBlockNames)
					return;
				UpdateField("NomeBlk", sBlockNames);
				m_sBlockNames = sBlockNames;
			}
		}

		/// <summary>
		/// Returns only the plain layers; the wildcard layers are exposed separately.
		/// </summary>
		public List<string> LayerNames
		{
			get
			{
				return new List<string>(m_sLayerNames.Split(','));
			}
			set
			{
				if (value == null)
					throw new MDBException(this, "value 'LayerNames' can't be 'null'.");

				string sLayerName = string.Join(",", value.ToArray());
				if (m_sLayerNames == sLayerName)
					return;
				// NomeLayer holds both lists, so the plain and wildcard names are written
				// together. Example: plain ["A","C"] with wildcard "<B*>" gives "A,C,<B*>"; an
				// empty plain list gives ",<B*>", which Trim turns into "<B*>".
				string sAllLayers = sLayerName + "," + m_sWildcharLayerNames;
				sAllLayers = sAllLayers.Trim(',');
				UpdateField("NomeLayer", sAllLayers);
				m_sLayerNames = sLayerName;
			}
		}

		public List<string> WildcharLayerNames
		{
			get
			{
				return new List<string>(m_sWildcharLayerNames.Split(','));
			}
			set
			{
				if (value == null)
					throw new MDBException(this, "value 'WildcharLayerNames' can't be 'null'.");

				string sWildcharLayerName = string.Join(",", value.ToArray());
				if (m_sWildcharLayerNames == sWildcharLayerName)
					return;
				// Mirror of the LayerNames setter: the stored plain layers come first, then the
				// new wildcard ones, with leading and trailing commas trimmed.
				string sAllLayers = m_sLayerNames + "," + sWildcharLayerName;
				sAllLayers = sAllLayers.Trim(',');
				UpdateField("NomeLayer", sAllLayers);
				m_sWildcharLayerNames = sWildcharLayerName;
			}
		}

		public string ADETableName
		{
			get
			{
				return m_sADETableName;
			}
			set
			{
				if (m_sADETableName == value)
					return;
				UpdateField("NomeTabADE", value);
				m_sADETableName = value;
			}
		}

		public List<string> ADEKeyFieldNames
		{
			get
			{
				return new List<string>(m_sADE_ID_FieldNames.Split(','));
			}
			set
			{
				// Unlike most setters there is no equality check, so every assignment writes
				// NomeCampoIdADE.
				if (value == null || value.Count == 0)
					throw new MDBException(this, "value 'ADEKeyFieldNames' can't be empty.");
				string sKeyFields = string.Join(",", value.ToArray());
				UpdateField("NomeCampoIdADE", sKeyFields);
				m_sADE_ID_FieldNames = sKeyFields;
			}
		}

		public string Topology
		{
			get
			{
				return m_sTopology;
			}
			set
			{
				if (m_sTopology == value)
					return;
				UpdateField("Topology", value);
				m_sTopology = value;
			}
		}

		public string DescriptionTemplate
		{
			get
			{
				return m_sDescriptionTemplate;
			}
			set
			{
				if (m_sDescriptionTemplate == value)
					return;
				UpdateField("ExportDesc", value);
				m_sDescriptionTemplate = value;
			}
		}

		/// <summary>
		/// Built once from the description template; a later change of DescriptionTemplate does not
		/// rebuild it.
		/// </summary>
		public MDBColumns DescriptionColumns
		{
			get
			{
				if (m_DescriptionColumns == null)
					m_DescriptionColumns = GetColumnsFromTemplate(m_sDescriptionTemplate);
				return m_DescriptionColumns;
			}
		}

		public MDBColumns TooltipColumns
		{
			get
			{
				if (m_TooltipColumns == null)
					m_TooltipColumns = GetColumnsFromTemplate(m_sTooltipFields);
				return m_TooltipColumns;
			}
		}

		/// <summary>
		/// Collects the columns named inside square brackets in a template, trimming '+' and spaces
		/// from each name and skipping repeats. Trace for "[A] x [B]": A is found and the text
		/// becomes "A] x [B]"; there ']' comes before '[', so the text becomes " x [B]"; B is
		/// found; then no '[' is left and the collection is returned.
		/// </summary>
		public MDBColumns GetColumnsFromTemplate(string p_TemplateString)
		{
			MDBColumns Cols = new MDBColumns(m_Application);
			if (string.IsNullOrEmpty(p_TemplateString))
				return Cols;

			while (true)
			{
				int s_open = p_TemplateString.IndexOf('[');
				if (s_open == -1)
					return Cols;
				// Searches from the start of the remaining text, so a ']' left over before the
				// next '[' is handled by the branch below.
				int s_close = p_TemplateString.IndexOf(']');
				if (s_close == -1)
					return Cols;
				if (s_close < s_open)
				{
					p_TemplateString = p_TemplateString.Substring(s_close + 1);
				}
				else
				{
					string sField = p_TemplateString.Substring(s_open + 1, s_close - (s_open + 1));
					// With the template "[+Name ]", the extracted name "+Name " becomes "Name".
					sField = sField.Trim(new char[] { '+', ' ' });
					if (Cols[sField] == null)
						Cols.Add(GetColumns()[sField]);
					// Cuts just after '[', so the field name and its ']' stay in the text for the
					// next pass, which drops them through the close-before-open branch.
					p_TemplateString = p_TemplateString.Substring(s_open + 1);
				}
			}
		}

		public string TooltipFields
		{
			get
			{
				return m_sTooltipFields;
			}
			set
			{
				if (m_sTooltipFields == value)
					return;
				UpdateField("TooltipFields", value);
				m_sTooltipFields = value;
			}
		}

		public bool Visibile
		{
			get
			{
				return m_bVisibile;
			}
			set
			{
				if (m_bVisibile == value)
					return;
				UpdateField("Visibile", value);
				m_bVisibile = value;
			}
		}


		/// <summary>
		/// Read-only here; it is set only from the DataRow in the constructor.
		/// </summary>
		public bool VisibleWebGis
		{
			get
			{
				return m_bVisibleInMapGuide;
			}
		}

		/// <summary>
		/// Loaded from the application on first read using the stored table name.
		/// </summary>
		public MDBTable Table
		{
			get
			{
				if (m_Table == null)
					m_Table = m_Application.GetTable(m_sTableName, true);
				return m_Table;
			}
			set
			{
				if (value == null)
					throw new MDBException(this, "class can't be without table.");
				// Tables are compared by name, so assigning another object for the same table
				// writes nothing and keeps the current instance.
				if (m_Table != null && m_Table.Name == value.Name)
					return;
				UpdateField("NomeTabella", value.Name);
				m_Table = value;
			}
		}

		private async Task<MDBColumns> GetColumnsAsync(bool p_sync)
		{
			// An empty collection is treated as not loaded, so classes with no matching columns
			// query again on each call.
			if (m_ClassColumns == null || m_ClassColumns.Count == 0)
			{
				if (p_sync)
					FillClassColumns();
				else
					await FillClassColumnsAsync();
			}
			return m_ClassColumns;
		}

		public MDBColumns GetColumns()
		{
			return GetColumnsAsync(true).GetAwaiter().GetResult();
		}

		public Task<MDBColumns> GetColumnsAsync()
		{
			return GetColumnsAsync(false);
		}
		#endregion

		/// <summary>
		/// A new MDBDocuments is built on every read; reading Table first loads m_Table, which is
		/// then passed on.
		/// </summary>
		public MDBDocuments Documents
		{
			get
			{
				if (Table == null)
					throw new MDBException(this, "there is no class table. Document collection can't be form.");
				return new MDBDocuments(m_Application, m_Table);

			}
		}

		public TelneVia.DBClasses.documents.MDBDocumentAlias DocumentAlias
		{
			get
			{
				return Table.DocumentAlias;
			}
		}

		public bool IsSpatial
		{
			get { return m_nProvider == 1; }
		}

		/// <summary>
		/// When the class link table is absent, the application's full category catalog is used.
		/// Otherwise categories are kept when they have no link row (NomeTabella null after the
		/// LEFT JOIN) or a link row for this class table.
		/// </summary>
		public MDBDocumentCategories DocumentCategories
		{
			get
			{
				if (m_DocumentCategories == null)
				{
					if (!m_Application.DbProvider.TableExist("$$DOCCAT_DOCUMENT_CATEGORIES_CLASSES"))
					{
						m_DocumentCategories = m_Application.DocumentCatalog.Categories;
						return m_DocumentCategories;
					}

					m_DocumentCategories = new MDBDocumentCategories();
					// The LEFT JOIN keeps every category; the WHERE clause then drops those whose
					// only links point to other tables.
					string sSql = string.Format("SELECT {0}.* FROM {0} LEFT JOIN {1} ON {0}.{2} = {1}.{3} WHERE {1}.{4} IS NULL OR {1}.{4} = {5}", m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES"),
						m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES_CLASSES"), m_Application.DbProvider.ValidateName("ID"), m_Application.DbProvider.ValidateName("Category_ID"),
						m_Application.DbProvider.ValidateName("NomeTabella"), m_Application.DbProvider.ValidateValue(Table.Name));
					DataTable dt = m_Application.DbProvider.GetTableData(sSql);
					foreach (DataRow dr in dt.Rows)
						m_DocumentCategories.Add(new MDBDocumentCategory(m_Application, dr));
				}
				return m_DocumentCategories;
			}
		}

		/// <summary>
		/// Loads the $$FILTER rows whose ClassID equals the class code and caches them; later calls
		/// return the same collection.
		/// </summary>
		private async Task<MDBFilters> GetFiltersAsync(bool p_sync)
		{
			if (m_Filters == null)
			{
				m_Filters = new MDBFilters();
				string sSql = string.Format("select * from {0} where {1}={2}", Vn("$$FILTER"), Vn("ClassID"), Vv(Code));
				DataTable oData;
				if (p_sync)
					oData = Application.DbProvider.GetTableData(sSql);
				else
					oData = await Application.DbProvider.GetTableDataAsync(sSql);
				foreach (DataRow oRow in oData.Rows)
					m_Filters.Add(new MDBFilter(m_Application, oRow));
			}
			return m_Filters;
		}

		public Task<MDBFilters> GetFiltersAsync()
		{
			return GetFiltersAsync(false);
		}

		public MDBFilters GetFilters()
		{
			return GetFiltersAsync(true).GetAwaiter().GetResult();
		}

		public Task<bool> IsClassFromViewAsync()
		{
			return IsClassFromViewAsync(false);
		}

		public bool IsClassFromView()
		{
			return IsClassFromViewAsync(true).GetAwaiter().GetResult();
		}

		private async Task<bool> IsClassFromViewAsync(bool p_sync)
		{
			if (p_sync)
				return m_Application.DbProvider.CheckIfObjectIsView(Table.Name, Table.DbSchema);
			else
				return await m_Application.DbProvider.CheckIfObjectIsViewAsync(Table.Name, Table.DbSchema);
		}



		/// <summary>
		/// The new filter is added to the cache only if the cache is already loaded; otherwise it
		/// is read from the database on the first GetFilters call.
		/// </summary>
		public MDBFilter CreateFilter(string a_sName, string a_sDescription, string a_sLayersName, string a_sLinkID, string a_sSqlStatement, string a_sInternalState)
		{
			MDBFilter filter = MDBFilter.CreateFilter(m_Application, this, a_sName, a_sDescription, a_sLayersName, a_sLinkID, a_sSqlStatement, a_sInternalState);
			if (m_Filters != null)
				m_Filters.Add(filter);
			return filter;
		}

		/// <summary>
		/// The getter builds a new collection at each read from the comma-separated codes; any code
		/// that is not a known service throws.
		/// </summary>
		public MDBServices AdditionalServices
		{
			get
			{
				MDBServices oServices = new MDBServices();
				if (!string.IsNullOrEmpty(m_sAdditionalServices))
					foreach (string s in m_sAdditionalServices.Split(','))
					{
						MDBService oService = m_Application.Services[s];
						if (oService == null)
							throw new MDBException(this, "Additional service '" + s + "' for class '" + m_sCode + "' doesn't exist.");
						oServices.Add(oService);
					}
				return oServices;
			}
			set
			{
				string sServices = "";
				// Null or an empty collection is stored as "".
				if (value != null && value.Count > 0)
				{
					foreach (MDBService o in value)
						sServices += o.Code + ",";
					sServices = sServices.TrimEnd(',');
				}
				if (m_sAdditionalServices == sServices)
					return;
				UpdateField("Services", sServices);
				m_sAdditionalServices = sServices;
			}
		}

		public string Services
		{
			get
			{
				return m_sAdditionalServices;
			}
		}

		public int Position
		{
			get
			{
				return m_nPosition;
			}
			internal set
			{
				m_nPosition = value;
			}
		}

		/// <summary>
		/// True when no class of the service has a smaller Position; the list includes this class,
		/// so a lone class is both first and last, and equal positions count as first.
		/// </summary>
		public bool IsFirst
		{
			get
			{
				foreach (MDBClass oClass in Service.Classes)
					if (m_nPosition > oClass.Position)
						return false;
				return true;
			}
		}

		public bool IsLast
		{
			get
			{
				foreach (MDBClass oClass in Service.Classes)
					if (m_nPosition < oClass.Position)
						return false;
				return true;
			}
		}

		/// <summary>
		/// Swaps OrderNumber with the closest earlier class of the same service inside one
		/// transaction. Example: this class at 5 and the neighbour at 3 end with this class at 3
		/// and the neighbour at 5.
		/// </summary>
		public void MovePrevious()
		{
			if (IsFirst)
				return;

			System.Data.DataTable oData = null;
			DbBaseProvider _db = m_Application.DbProvider;
			try
			{
				_db.BeginTransaction();
				// The query keeps only codes starting with the service code and takes the highest
				// OrderNumber below the current one; TOP 1 and LIMIT 1 give the same single row on
				// each provider.
				string sGetFormat = m_Application.TypeProvider == EDbProvider.PostgreSql ? "select {0} from {1} where {0} like {2} and {3}<{4} order by {3} desc limit 1" : "select top 1 {0} from {1} where {0} like {2} and {3}<{4} order by {3} desc";
				string sGetClass = string.Format(sGetFormat, _db.ValidateName("CodificaElemento"),_db.ValidateName("$$Lista"), _db.ValidateValue(Service.Code + "%"), _db.ValidateName("OrderNumber"), _db.ValidateValue(m_nPosition));
				oData = _db.GetTableData(sGetClass);
				MDBClass oInverseClass = null;
				if (oData.Rows.Count > 0)
					oInverseClass = m_Application.GetClass(oData.Rows[0][0].ToString());
				else
				{
					// No earlier row was found, so the empty transaction is committed and nothing
					// moves.
					_db.CommitTransaction();
					return;
				}

				// Two updates, each using a position read before either write, so the values are
				// exchanged.
				string sUpdate = string.Format("update {0} set {1}={2} where {3}={4}", _db.ValidateName("$$Lista"), _db.ValidateName("OrderNumber"), _db.ValidateValue( m_nPosition),_db.ValidateName("CodificaElemento"), _db.ValidateValue(oInverseClass.Code));
				_db.ExecuteCommand(sUpdate);
				sUpdate = string.Format("update {0} set {1}={2} where {3}={4}", _db.ValidateName("$$Lista"), _db.ValidateName("OrderNumber"), _db.ValidateValue(oInverseClass.Position), _db.ValidateName("CodificaElemento"), _db.ValidateValue(m_sCode));
				_db.ExecuteCommand(sUpdate);

				int nTmp = oInverseClass.Position;
				oInverseClass.Position = m_nPosition;
				m_nPosition = nTmp;

				// Reverses the two entries starting at the neighbour, which assumes the list is
				// sorted by position with the neighbour directly before this class.
				Service.Classes.Reverse(Service.Classes.IndexByCode(oInverseClass.Code), 2);

				_db.CommitTransaction();
			}
			catch
			{
				// Any failure rolls back both updates and throws a new MDBException without the
				// original exception.
				_db.RollbackTransaction();
				throw new MDBException(this, "can't write new position");
			}
		}

		/// <summary>
		/// Mirror of MovePrevious: finds the lowest OrderNumber above the current one in the same
		/// service and swaps positions with it.
		/// </summary>
		public void MoveNext()
		{
			if (IsLast)
				return;

			System.Data.DataTable oData = null;
			DbBaseProvider _db = m_Application.DbProvider;
			try
			{
				_db.BeginTransaction();
				string sGetFormat = m_Application.TypeProvider == EDbProvider.PostgreSql ? "select {0} from {1} where {0} like {2} and {3}>{4} order by {3} limit 1" : "select top 1 {0} from {1} where {0} like {2} and {3}>{4} order by {3}";
				string sGetClass = string.Format(sGetFormat, _db.ValidateName("CodificaElemento"), _db.ValidateName("$$Lista"), _db.ValidateValue(Service.Code + "%"), _db.ValidateName("OrderNumber"), _db.ValidateValue(m_nPosition));
				oData = _db.GetTableData(sGetClass);
				MDBClass oInverseClass = null;
				if (oData.Rows.Count > 0)
					oInverseClass = m_Application.GetClass(oData.Rows[0][0].ToString());
				else
				{
					_db.CommitTransaction();
					return;
				}

				string sUpdate = string.Format("update {0} set {1}={2} where {3}={4}", _db.ValidateName("$$Lista"), _db.ValidateName("OrderNumber"), _db.ValidateValue(m_nPosition), _db.ValidateName("CodificaElemento"), _db.ValidateValue(oInverseClass.Code));
				_db.ExecuteCommand(sUpdate);
				sUpdate = string.Format("update {0} set {1}={2} where {3}={4}", _db.ValidateName("$$Lista"), _db.ValidateName("OrderNumber"), _db.ValidateValue(oInverseClass.Position), _db.ValidateName("CodificaElemento"), _db.ValidateValue(m_sCode));
				_db.ExecuteCommand(sUpdate);

				int nTmp = oInverseClass.Position;
				oInverseClass.Position = m_nPosition;
				m_nPosition = nTmp;

				// Here this class comes first in the list, so the reversal starts at its own
				// index.
				Service.Classes.Reverse(Service.Classes.IndexByCode(Code), 2);

				_db.CommitTransaction();
			}
			catch
			{
				_db.RollbackTransaction();
				throw new MDBException(this, "can't write new position");
			}
		}

		/// <summary>
		/// Deletes the $$Lista row by code in a transaction and then removes the class from the
		/// application.
		/// </summary>
		public void Delete()
		{
			DbBaseProvider _db = m_Application.DbProvider;
			string sSql = string.Format("delete from {0} where {1}={2}", _db.ValidateName("$$Lista"), _db.ValidateName("CodificaElemento"), _db.ValidateValue(m_sCode));

			try
			{
				_db.BeginTransaction();
				_db.ExecuteCommand(sSql);
				_db.CommitTransaction();
				// Runs only after the commit, so a failed delete leaves the class registered in
				// the application.
				m_Application.RemoveClass(this);
			}
			catch (MDBException e)
			{
				throw new MDBException(this, string.Format("can't delete class '{0}'", m_sCode), e);
			}
			catch (Exception e)
			{
				throw new MDBException(this, "can't delete class '" + m_sCode + "'.", e);
			}
		}

		public MDBMultiLink CreateMultiLink(string a_sLinkName, MDBClass a_ToClass)
		{
			return MDBMultiLink.CreateMultiLink(m_Application, a_sLinkName, this, a_ToClass);
		}

		public MDBColumnGroups ColumnGroups
		{
			get
			{
				try
				{
					return Table.ColumnGroups;
				}
				catch(MDBException)
				{
					//if exception is throwed returns null
					return null;
				}
			}
		}

		/// <summary>
		/// Builds a new list on each read with the application procedures whose ClassTemplates
		/// contain this exact code; a procedure that lists the code twice is added twice.
		/// </summary>
		public MDBCustomProcedures CustomProcedures
		{
			get
			{
				try
				{
					MDBCustomProcedures _Customprocedures = new MDBCustomProcedures();

					foreach (MDBCustomProcedure oProc in m_Application.CustomProcedures)
					{
						foreach (object s in oProc.ClassTemplates)
							if (s.ToString() == this.Code)
								_Customprocedures.Add(oProc);
					}
					return _Customprocedures;
				}
				catch (MDBException e)
				{
					throw new MDBException("[MDBClass]: there is custom procedures form error ", e);
				}
				catch (Exception e)
				{
					throw new MDBException("[MDBClass]: there is custom procedures form error ", e);
				}
			}
		}

		public MDBLinks Links
		{
			get
			{
				return Table.Links;
			}
		}

		/// <summary>
		/// Creates the permissions for the current user on the first call, loads them once, and
		/// returns the same object after that.
		/// </summary>
		private async Task<MDBUser.MDBClassPermissions> GetPermissionsAsync(bool p_sync)
		{
			if (m_Permissions == null)
			{
				m_Permissions = new MDBUser.MDBClassPermissions(this, m_Application.CurrentUser);
				if (p_sync)
					m_Permissions.LoasPermissions();
				else
					await m_Permissions.LoasPermissionsAsync();
			}
			return m_Permissions;
		}

		public Task<MDBUser.MDBClassPermissions> GetPermissionsAsync()
		{
			return GetPermissionsAsync(false);
		}

		public MDBUser.MDBClassPermissions GetPermissions()
		{
			return GetPermissionsAsync(true).GetAwaiter().GetResult();
		}

		public MDBReports Reports
		{
			get
			{
				if (m_Report == null)
					m_Report = new MDBReports(Application, Code);
				return m_Report;
			}
		}

		/// <summary>
		/// Finds the table's fields listed in MULTILINGUA_CAMPI_TRADUCIBILI and keeps the class
		/// columns with those names, in class column order.
		/// </summary>
		public MDBColumns GetTranslatableColumns()
		{
			MDBColumns cols = new MDBColumns();
			string sSql = "SELECT DISTINCT NOMECAMPO FROM MULTILINGUA_CAMPI_TRADUCIBILI WHERE NOMETABELLA=" + this.m_Application.DbProvider.ValidateValue(Table.Name);
			DataTable dt = this.m_Application.DbProvider.GetTableData(sSql);
			MDBColumns full_cols = GetColumns();
			// Each column name is matched against the fetched rows through DataTable.Select, which
			// filters in memory without another query.
			foreach (MDBColumn c in full_cols)
				if (dt.Select("NOMECAMPO='" + c.Name + "'").Length > 0)
					cols.Add(c);
			return cols;
		}

		public MDBCustomOptions GetCustomOptions(string p_Custom)
		{
			return MDBCustomOptions.GetCustomOptions(m_Application, m_Application.Customs[p_Custom].ID, this.Code);
		}

		public MDBCustoms GetCustoms()
		{
			return new MDBCustoms(Application, this);
		}

		/// <summary>
		/// Wraps the class lookup-encoded query as a subquery, filters it on __dxpk, and joins the
		/// key column values of the matching row with commas. With no row the result is "".
		/// </summary>
		public string GetClassKeyFromXPO(string p_Xpokey)
		{
			String l_ClassKey = string.Empty;

			var l_Query = "SELECT * FROM (";
			l_Query += this.DataProvider.GetLookupEncodedQuery(true, false, "");
			l_Query += string.Format(") as qq WHERE __dxpk = {0}", Application.DbProvider.ValidateValue(p_Xpokey));

			DataTable l_Table = Application.DbProvider.GetTableData(l_Query);
			foreach (DataRow l_Row in l_Table.Rows)
			{
				foreach (MDBColumn l_Column in GetKeyColumns())
				{
					// DBNull values become "" through ToString, so a row with an empty second key
					// gives "10,".
					l_ClassKey += l_Row[l_Column.Name]?.ToString() + ",";
				}

				//Droppo la virgola finale
				l_ClassKey = l_ClassKey.Substring(0, l_ClassKey.Length - 1);
			}

			return l_ClassKey;

		}
		/// <summary>
		/// Null when no user is signed in; otherwise the group permission rows are loaded once and
		/// cached.
		/// </summary>
		private DataTable tbGroupPermission
		{
			get
			{
				if (m_Application.CurrentUser == null)
					return null;//non autenticato

				if (m_tbGroupPermission == null)
					m_tbGroupPermission = m_Application.DbProvider.GetUserGroupPermission(Code, m_Application.CurrentUser.ID);
				return m_tbGroupPermission;

			}
		}

		/// <summary>
		/// Looks up the rows for the group name; each non-null AllowToView or AllowToEdit sets
		/// Allowed or Denied, and later rows overwrite earlier ones. Null values leave that right
		/// at the MDBPermission default.
		/// </summary>
		public MDBPermission GetGroupPermissions(MDBColumnGroup p_Group)
		{
			MDBPermission l_permission = new MDBPermission();
			foreach (DataRow l_Row in tbGroupPermission.Select("NomeGruppo=" + m_Application.DbProvider.ValidateValue(p_Group.Name)))
			{
				if (l_Row["AllowToView"] != DBNull.Value)
				{
					if (Convert.ToBoolean(l_Row["AllowToView"]))
						l_permission.View = ESecurityState.Allowed;
					else
						l_permission.View = ESecurityState.Denied;
				}
				if (l_Row["AllowToEdit"] != DBNull.Value)
				{
					if (Convert.ToBoolean(l_Row["AllowToEdit"]))
						l_permission.Edit = ESecurityState.Allowed;
					else
						l_permission.Edit = ESecurityState.Denied;
				}
			}
			return l_permission;
		}

		/// <summary>
		/// Builds the key string from the values for each key column, matched by name while
		/// ignoring case, in key column order and joined with commas.
		/// </summary>
		public string GetStringKey(Dictionary<string, object> p_values)
		{
			String _StringKey = string.Empty;

			foreach (MDBColumn key in GetKeyColumns())
			{
				KeyValuePair<string, object> valore = p_values.FirstOrDefault(i => string.Equals(i.Key, key.FieldName, StringComparison.InvariantCultureIgnoreCase));

				// FirstOrDefault returns a default pair when no name matches; that case is treated
				// as a missing key value.
				if (valore.IsDefault())
				{
					throw new MDBEndUserException(string.Format("Valore del campo chiave [{0}] non specificato", key.FieldName));
				}

				// Float values have commas turned into dots, so a value printed as "3,5" becomes
				// "3.5".
				if (key.DataType == EColumnDataType.Float)
				{
					_StringKey += string.Format("{0},", valore.Value.ToString().Replace(",", "."));
				}
				else
				{
					_StringKey += string.Format("{0},", valore.Value);
				}
			}

			// Drops the trailing comma; with no key columns the string is empty and Substring(0,
			// -1) throws ArgumentOutOfRangeException.
			return _StringKey.Substring(0, _StringKey.Length - 1);
		}

		/// <summary>
		/// Lists the database tables named in the DefaultValueQuery of any class column and caches
		/// the result, including an empty result.
		/// </summary>
		private async Task<List<string>> GetLookupTablesAsync(bool p_sync)
		{
			if (m_LookupTables == null)
			{
				m_LookupTables = new List<string>();

				MDBColumns l_columns;
				if (p_sync)
					l_columns = GetColumns();
				else
					l_columns = await GetColumnsAsync();

				// Only columns with a default value query can reference lookup tables; without
				// any, the list of all tables is never fetched.
				var l_lookupCols = l_columns.Where(p => !String.IsNullOrEmpty(p.DefaultValueQuery));

				if (l_lookupCols.Count() == 0)
				{
					return m_LookupTables;
				}

				List<string> l_tables;
				if (p_sync)
					l_tables = Application.DbProvider.GetAllTables();
				else
					l_tables = await Application.DbProvider.GetAllTablesAsync();
					
				foreach (MDBColumn c in l_lookupCols)
				{
					string l_query = c.DefaultValueQuery.ToLower();

					foreach (string t in l_tables)
					{
						if (!m_LookupTables.Contains(t))
						{
							string l_tableName = t.ToLower();
							// Matching is done on text: the lowercased query must contain a space
							// followed by the table name, plain or quoted with Vn. Any match
							// therefore needs a space before the name.
							if (l_query.Contains(string.Format(" {0} ", l_tableName)) || l_query.Contains(string.Format(" {0}", l_tableName)) ||
								l_query.Contains(string.Format(" {0} ", Application.Vn(l_tableName))) || l_query.Contains(string.Format(" {0}", Application.Vn(l_tableName))))
							{
								m_LookupTables.Add(t);
							}
						}
					}
				}
			}

			return m_LookupTables;
		}

		public Task<List<string>> GetLookupTablesAsync()
		{
			return GetLookupTablesAsync(false);
		}


		public List<string> GetLookupTables()
		{
			return GetLookupTablesAsync(true).GetAwaiter().GetResult();
		}

		public string Vv(object p_Obj)
		{
			return Application.Vv(p_Obj);
		}
		public string Vn(string p_Obj)
		{
			return Application.Vn(p_Obj);
		}

		/// <summary>
		/// Sets AllowToView to true for the enabled groups and to false for the disabled groups, on
		/// every column of the table whose name matches p_name_table while ignoring case. The two
		/// statements run one after the other with no transaction, so a group in both lists ends up
		/// disabled.
		/// </summary>
		public async Task UpdateSecurityGroupsAsync(List<int> p_groups_enable, List<int> p_groups_disable, string p_name_table)
		{
			// An empty list skips its statement, which also avoids an empty "in ()" clause.
			if (p_groups_enable.Count() > 0)
			{
				StringBuilder l_sql = new StringBuilder();
				l_sql.AppendFormat("update {0}", m_Application.Vn("$$S_ColumnSecurity"));
				l_sql.AppendFormat(" set {0}={1}", m_Application.Vn("AllowToView"), m_Application.Vv(true));
				l_sql.AppendFormat(" where {0}.{1} in ({2})", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("GroupID"), string.Join(",", p_groups_enable.Select(p => p.ToString())));
				l_sql.AppendFormat(" and {0}.{1} in ", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("ColumnID"));
				// Limits the update to column security rows whose column belongs to the named
				// table, through $$S_Columns and $$S_Tables.
				l_sql.AppendFormat("(select {0}.{1} from {0} join {2} on {2}.{1}={0}.{3} where UPPER({2}.{4})=UPPER({5}) )", m_Application.Vn("$$S_Columns"), m_Application.Vn("ID"), m_Application.Vn("$$S_Tables"), m_Application.Vn("TableID"), m_Application.Vn("Name"), m_Application.Vv(p_name_table));
				await m_Application.DbProvider.ExecuteCommandAsync(l_sql.ToString());
			}
			if (p_groups_disable.Count() > 0)
			{
				StringBuilder l_sql = new StringBuilder();
				l_sql.AppendFormat("update {0}", m_Application.Vn("$$S_ColumnSecurity"));
				l_sql.AppendFormat(" set {0}={1}", m_Application.Vn("AllowToView"), m_Application.Vv(false));
				l_sql.AppendFormat(" where {0}.{1} in ({2})", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("GroupID"), string.Join(",", p_groups_disable.Select(p => p.ToString())));
				l_sql.AppendFormat(" and {0}.{1} in ", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("ColumnID"));
				l_sql.AppendFormat("(select {0}.{1} from {0} join {2} on {2}.{1}={0}.{3} where UPPER({2}.{4})=UPPER({5}) )", m_Application.Vn("$$S_Columns"), m_Application.Vn("ID"), m_Application.Vn("$$S_Tables"), m_Application.Vn("TableID"), m_Application.Vn("Name"), m_Application.Vv(p_name_table));
				await m_Application.DbProvider.ExecuteCommandAsync(l_sql.ToString());
			}
		}

		/// <summary>
		/// Loads the MDB_Links rows whose FromTable matches this class table while ignoring case,
		/// with no caching, and wraps each one as an MDBLink.
		/// </summary>
		private async Task<MDBLinks> GetLinksAsync(bool p_sync)
		{
			MDBLinks l_ret = new MDBLinks();
			MDB_DBClassList<MDB_Links> l_links = new MDB_DBClassList<MDB_Links>(m_Application);
			string Filter = string.Format("UPPER({0}) = UPPER({1})", Vn("FromTable"), Vv(TableName));
			if (p_sync)
				l_links.Load_FromDB(Filter);
			else
				await l_links.Load_FromDBAsync(Filter);
			foreach (MDB_Links l_link in l_links)
				l_ret.Add(new MDBLink(m_Application, l_link.GetDataRow()));
			return l_ret;
		}

		public Task<MDBLinks> GetLinksAsync()
		{
			return GetLinksAsync(false);
		}

		public MDBLinks GetLinks()
		{
			return GetLinksAsync(true).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Exports the rows to one or more files and returns their paths and the row count. Missing
		/// parameters default to a new object with format "csv". Columns are limited to those whose
		/// own View permission is Allowed, then to the requested selectFields in the order given.
		/// </summary>
		public async Task<MDBClass_ExportToFilePar_Res> ExportToFileAsync(string p_basePath, MDBClass_ExportToFilePar p_par, Action<int,int> p_progressHandler)
		{
			var l_ret = new MDBClass_ExportToFilePar_Res();

			//controllo parametri
			if (p_par == null)
				p_par = new MDBClass_ExportToFilePar();
			if(!p_par.format.HasValue())
				p_par.format = "csv";

			//operazioni iniziali
			string l_filter = await m_Application.handleFilterWithKeysAsync(p_par.filter, p_par.filterParams, p_par.filterKeys, m_Table, p_par.skipWordsSQLInjection);

			// All class columns, used both for the permission filter and to find fields mentioned
			// in the filter.
			MDBColumns l_cols;
			List<LookupTable> l_lookups = new List<LookupTable>();
			//opero il filtraggio delle colonne in base alle permissions delle colonne (non quelle del gruppo)
			l_cols = await GetColumnsAsync();
			var l_columnsToExport = l_cols.Where(p => p.Permissions.View == ESecurityState.Allowed);
			List<string> l_columnsToQuery = new List<string>();

			//vedo se filtro sulle colonne richieste
			if (p_par.selectFields != null && p_par.selectFields.Count > 0 && p_par.selectFields[0] != "*")
			{
				// Selected names are compared while ignoring case and sorted by their position in
				// selectFields, so ["B","A"] exports B before A.
				l_columnsToQuery = l_columnsToExport.Where(p => p_par.selectFields.Contains(p.FieldName, StringComparer.InvariantCultureIgnoreCase)).OrderBy(t => p_par.selectFields.IndexOf(t.FieldName)).Select(t => t.FieldName).ToList();
				//questa serve per l'ordinamento
				l_columnsToExport = l_columnsToExport.Where(p => p_par.selectFields.Contains(p.FieldName, StringComparer.InvariantCultureIgnoreCase)).OrderBy(t => p_par.selectFields.IndexOf(t.FieldName));
			}
			else
			{
				l_columnsToQuery = l_columnsToExport.Select(t => t.FieldName).ToList();
			}

			// Throws when permissions and selectFields leave no column to write.
			if (l_columnsToExport.Count() == 0)
				throw new Exception("Nessuna colonna esportabile per la classe o permessi non sufficienti per nessuna colonna");

			//vedo se ci son delle colonne del filtro che non sono richieste da selectfields e le aggiungo
			if (l_filter.HasValue())
			{
				foreach (MDBColumn l_col in l_cols)
				{
					// A column whose name appears anywhere in the filter text is queried even if
					// it is not exported, so the filter can use it.
					if (l_filter.Contains(l_col.FieldName) && !l_columnsToQuery.Contains(l_col.FieldName))
						l_columnsToQuery.Add(l_col.FieldName);
				}
			}

			// Unless real values are requested, each exported column with a lookup gets a
			// LookupTable entry so the query returns decoded values.
			if (p_par.gestioneLookup != MGELookupGestRealVal.realvalue)
			{
				foreach (MDBColumn l_col in l_columnsToExport.Where(p => p.Lookup != null))
				{
					l_lookups.Add(new LookupTable { valueField = "CODICE", descField = "DESCRIZIONE", column = l_col.FieldName, TabellaOrigineVista = l_col.TabellaOrigineVista, ChiaveOrigineVista = l_col.ChiaveOrigineVista, order = l_col.Lookup.Order, query = l_col.Lookup.Query, is_multiselect = l_col.VisualizationType == EColumnVisualizationType.TagBox });
				}
			}

			//questa deve venir prima di tutto, in quanto successivamente inietto roba qui sotto
			l_ret.totalCount = p_par.totalCount ?? await m_Application.db.GetDataSingleAsync<Int32>(string.Format("select count(1) from {0} {1}", Vn(TableName), l_filter.HasValue() ? " where " + l_filter:""));

			//gestisco query usando comandi ora
			GetData_Par l_par = new GetData_Par() { TableName = TableName, Fields = l_columnsToQuery.ToArray(), DecodeLookup = p_par.gestioneLookup != MGELookupGestRealVal.realvalue, ConvertGeomToText = true, Filter = l_filter, lookups=l_lookups};



			//scrivo il/i file
			string l_fileNameBase = string.Format("{0}_{1}", TableName.RemoveSpecialCharsFileName(""), DateTime.Now.ToString("yyyyMMdd_HHmmss"));

			// Holds the settings shared by every output file. The row count above comes from
			// p_par.totalCount when given, otherwise from a count query with the same filter. The
			// base file name is the table name with special characters removed, plus a timestamp.
			QueryToFile_Par l_queryToFilePar = new QueryToFile_Par
			{
				mdbApplication = m_Application,
				FieldsToExport = l_columnsToExport.Select(t => t.FieldName).ToArray(),
				progressHandler = p_progressHandler,
				format = p_par.format,
				mdbClass = this,
				srid = p_par.srid,
				tableSrid = await m_Application.db.GetTableSridAsync(TableName, null),
				gestioneLookup = p_par.gestioneLookup,
				exportColumnGroups = p_par.exportColumnGroups,
				columnsUTC= l_columnsToExport.Where(x=>x.DataType == EColumnDataType.DateTime && x.ColumnProperty.IsUTCDate).ToList()
			};


			//decido se fare un solo file o più chunk
			if (p_par.chunkSize == null || p_par.chunkSize==0 || l_ret.totalCount <= p_par.chunkSize)
			{
				// A single file is written when chunkSize is null or 0, or when the row count fits
				// in one chunk.
				l_fileNameBase += "." + p_par.format;
				string l_query = await m_Application.db.GetQueryAsync(l_par);

				string l_file = System.IO.Path.Combine(p_basePath, l_fileNameBase);

				l_queryToFilePar.query = l_query;
				l_queryToFilePar.filePath = l_file;

				await l_queryToFilePar.QueryToFileAsync();
				l_ret.files.Add(l_file);
			}
			else
			{
				// Ceiling division: 2500 rows with chunks of 1000 give 2, plus 1 for the
				// remainder, so 3 files.
				int l_chunks = l_ret.totalCount / p_par.chunkSize.Value;
				if (l_ret.totalCount % p_par.chunkSize.Value != 0)
					l_chunks++;

				for (int i = 0; i < l_chunks; i++)
				{
					string l_fileName = string.Format("{0}_{1}.{2}", l_fileNameBase,i, p_par.format);
					string l_file = System.IO.Path.Combine(p_basePath, l_fileName);
					// Each chunk skips the rows already written: 0, 1000 and 2000 in the example
					// above, each taking 1000.
					l_par.Skip = i * p_par.chunkSize.Value;
					l_par.Take = p_par.chunkSize.Value;
					string l_query = await m_Application.db.GetQueryAsync(l_par);
					int l_totRows = p_par.chunkSize.Value;
					// The last chunk writes the remainder: 2500 - 1000 * 2 = 500 rows.
					if (i == l_chunks - 1)
						l_totRows = l_ret.totalCount - (p_par.chunkSize.Value * i);

					l_queryToFilePar.query = l_query;
					l_queryToFilePar.filePath = l_file;
					l_queryToFilePar.totalCount = l_totRows;

					await l_queryToFilePar.QueryToFileAsync();
					l_ret.files.Add(l_file);
				}
			}
			return l_ret;
		}

		/// <summary>
		/// Returns the display label for Type; Other and Unrecognized both fall to the default.
		/// </summary>
		public string GetDescTipo()
		{
			switch (Type)
			{
				case EClassType.Block:
					{
						return "Blocco";
					}
				case EClassType.Data:
					{
						return "Dati";
					}
				case EClassType.MPolygon:
					{
						return "MPolygon";
					}
				case EClassType.Polygon:
					{
						return "Poligono";
					}
				case EClassType.Polyline:
					{
						return "Polilinea";
					}
				case EClassType.Redline:
					{
						return "Redline";
					}
				default:
					{
						return "Altro";
					}
			}
		}
		/// <summary>
		/// Picks an icon name by Type, returning the solid variant when IsSpatial is true.
		/// </summary>
		public string GetIconaTipo()
		{
			switch (this.Type)
			{
				case EClassType.Block:
					{
						if (!this.IsSpatial)
						{
							return "ixrarix-MDBClasse_Puntuale";
						}
						else
						{
							return "ixrarix-MDBClasse_Puntuale_solid";
						}
					}
				case EClassType.Data:
					{
						if (!this.IsSpatial)
						{
							return "ixrarix-MDBClasse_Dati";
						}
						else
						{
							return "ixrarix-MDBClasse_Dati_Solid";
						}
					}
				case EClassType.MPolygon:
					{
						if (!this.IsSpatial)
						{
							return "ixrarix-MDBClasse_Multipoligono";
						}
						else
						{
							return "ixrarix-MDBClasse_Multipoligono_solid";
						}
					}
				case EClassType.Polygon:
					{
						if (!this.IsSpatial)
						{
							return "ixrarix-MDBClasse_Poligono";
						}
						else
						{
							return "ixrarix-MDBClasse_Poligono_solid";
						}
					}
				case EClassType.Polyline:
					{
						if (!this.IsSpatial)
						{
							return "ixrarix-MDBClasse_Polilinea";
						}
						else
						{
							return "ixrarix-MDBClasse_Poligono_solid";
						}
					}
				case EClassType.Redline:
					{
						if (!this.IsSpatial)
						{
							return "ixrarix-MDBClasse_Redline_spatial";
						}
						else
						{
							return "ixrarix-MDBClasse_Redline_spatial_solid";
						}
					}
				default:
					{
						if (!this.IsSpatial)
						{
							return "ixrarix-MDBClasse_Altro";
						}
						else
						{
							return "ixrarix-MDBClasse_Altro-solid";
						}
					}
			}

		}

		/// <summary>
		/// Rebuilds the requested columns for one record (when recordKey is set) or for every
		/// loaded row, collects one SQL statement per row and column, and runs them in batches of
		/// 300. Rows that fail are listed in the returned errors while the others continue.
		/// </summary>
		public async Task<List<string>> RicalcolaCampiAsync(RicalcolaCampiPar p_par, Action<int> p_progressHandler = null)
		{
			MDBColumns l_cols = await GetColumnsAsync();
			List<string> l_sql = new List<string>();
			List<string> l_errors = new List<string>();

			if (p_par.recordKey.HasValue())
				await DataProvider.LoadRowAsync(p_par.recordKey);
			else
				DataProvider.Load();

			// Progress counts each row and column twice, once when its statement is built and once
			// when it runs. Example: 10 rows and 2 columns give 40, so building all 20 statements
			// reports 50%. The count uses the requested names, matched or not.
			int l_totCount = DataProvider.Rows.Count * p_par.colonne.Count * 2;
			int l_count = 0;
			int l_lastPerc = 0;

			// Requested names are matched to column Name while ignoring case; names with no
			// matching column are skipped.
			foreach (MDBColumn l_col in l_cols.Where(p => p_par.colonne.Any(x => string.Equals(x, p.Name, StringComparison.InvariantCultureIgnoreCase))))
			{
				foreach (MDBDataRow l_row in DataProvider.Rows)
				{
					try
					{
						// Update returns the statement text; it is run later, together with the
						// others.
						l_sql.Add(l_row.Update(l_col));
					}
					catch (Exception ex)
					{
						l_errors.Add("Campo " + l_col.Name + ", Chiave record:" + l_row.Key + ": " + ex.Message + " ");
					}
					l_count++;
					if (p_progressHandler != null)
					{
						// A percentage is reported only when it is above 0 and differs from the
						// last one reported, so each value is sent at most once in a row.
						int l_perc = l_count * 100 / l_totCount;
						if (l_perc > 0 && l_lastPerc != l_perc)
						{
							p_progressHandler(l_perc);
							l_lastPerc = l_perc;
						}
					}
				}
			}

			// The callback adds the number of statements just executed to the same counter,
			// continuing from the 50% reached while building.
			await Application.db.ExecuteBulkCommandAsync(l_sql, 300, (p_progress, p_tot, p_sqlPartExecuted) =>
			{
				l_count += p_sqlPartExecuted;
				if (p_progressHandler != null)
				{
					int l_perc = l_count * 100 / l_totCount;
					// Capped at 100, since failed rows add no statement but are still counted
					// while building.
					if (l_perc > 100)
						l_perc = 100;
					if (l_perc > 0 && l_lastPerc != l_perc)
					{
						p_progressHandler(l_perc);
						l_lastPerc = l_perc;
					}
				}
			}, true);

			// An empty list means every statement was built; the SQL execution itself reports no
			// errors here.
			return l_errors;
		}

	}
}
