/*
 * Adapts the shared database-provider base to a Microsoft Access database reached through OLE DB.
 * It turns names and values into Access SQL text: bracketed identifiers, #-delimited date literals
 * and "?" parameter markers. It builds SELECT, CREATE TABLE and ALTER TABLE statements, and reads
 * schema details by querying a single row. The constructor opens the connection only to check it
 * and leaves it closed; table listing and the report insert open it only when it is closed and
 * close it again in finally, so a caller's open connection is left as it was. Paging is emulated
 * with a TOP subquery over the key columns taken from the application's class model, and new
 * AutoIncrement keys come back through SELECT @@IDENTITY.
 */
using TelneVia.DbProviderModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia
{
	public class DbAccessProvider : DbBaseProvider
	{
		/// <summary>
		/// Returned by PrefixParameterString; OLE DB commands mark parameters with a bare question
		/// mark and bind them by position, not by name.
		/// </summary>
		private const string m_sPrefixParameterString = "?";
		/// <summary>
		/// Opens the connection once so a bad connection string or missing database fails here with
		/// the OLE DB exception. It creates the shared command from that connection, then closes it
		/// in finally, so the provider is left holding a closed connection.
		/// </summary>
		public DbAccessProvider(MDBApplication a_Application, string a_sConnectionString) : base(a_Application, a_sConnectionString)
		{
			this.m_Connection = new OleDbConnection(a_sConnectionString);
			try
			{
				this.m_Connection.Open();
				this.m_Command = this.m_Connection.CreateCommand();

			}
			finally
			{
				this.m_Connection.Close();
			}
			this.m_eProvider = EDbProvider.MSAccess;
		}
		/// <summary>
		/// Access has no schemas, so the default schema is an empty string.
		/// </summary>
		public override string DefaultSchema
		{
			get { return ""; }
		}
		/// <summary>
		/// Quotes an identifier for Access. Null or blank names, and names already wrapped in
		/// brackets after trimming, come back unchanged; dotted names go to ValidateColumnParts;
		/// anything else is wrapped, so Order Date becomes [Order Date].
		/// </summary>
		public override string ValidateName(string a_sName)
		{
			if ((string.IsNullOrWhiteSpace(a_sName))|| (a_sName.TrimStart().StartsWith("[") && a_sName.TrimEnd().EndsWith("]")))
				return a_sName;
			// Le parentesi quadre sono obbligatorie in Access se il nome è collegamento ad un campo di una tabella o un nome con spazi
			if (a_sName.Contains('.'))
				return ValidateColumnParts(a_sName);
			return string.Format("[{0}]", a_sName);
		}
		/// <summary>
		/// Brackets the column name without the blank, bracketed or dotted checks of the string
		/// overload.
		/// </summary>
		public override string ValidateName(DbProviderModels.ColumnProperty p_columnProperty)
		{
			return string.Format("[{0}]", p_columnProperty.ColumnName);
		}
		public override string PrefixParameterString
		{
			get { return m_sPrefixParameterString; }
		}

		/// <summary>
		/// Builds the SELECT text for a data request from p_par. The table is looked up in the
		/// application model, and its Name, not p_par.TableName, goes into the FROM clause.
		/// </summary>
		internal override async Task<string> GetQueryAsync(GetData_Par p_par, bool p_sync)
		{
			var l_ClassTable = this.m_Application.GetTable(p_par.TableName, false);
			// Filter and Sort are inserted verbatim after where and order by, so they must already
			// be Access SQL.
			var l_Filter = string.IsNullOrEmpty(p_par.Filter) ? string.Empty : $" where {p_par.Filter}";
			var l_Sort = string.IsNullOrEmpty(p_par.Sort) ? string.Empty : $" order by {p_par.Sort}";

			// A null field list, or one holding a single empty entry, means all columns;
			// p_par.Fields itself is overwritten with a single *, so the caller sees the change.
			if (p_par.Fields == null || (p_par.Fields.Length == 1 && string.IsNullOrEmpty(p_par.Fields[0]))) p_par.Fields = new[] { "*" };
			var l_flds = new List<string>();
			// Only the first entry is checked for *; otherwise every field is passed through the
			// application's Vn before the list is joined with commas.
			if (p_par.Fields.First() == "*") l_flds.Add("*");
			else
			{
				foreach (var l_fld in p_par.Fields)
				{
					l_flds.Add(m_Application.Vn(l_fld));
				}
			}
			string l_fldsJoin = string.Join(", ", l_flds);
			string l_query = string.Empty;
			// Both Skip and Take must be positive to page; Take alone gives a plain TOP, and Skip
			// alone has no effect on the query.
			if (p_par.Skip > 0 && p_par.Take > 0)
			{
				string l_keys = "";
				//recupero i campi chiave
				foreach (var item in m_Application.GetClass(l_ClassTable.Name).GetKeyColumns())
				{
					// Key columns are joined with + into one expression so the NOT IN comparison
					// works for composite keys, and non-Int keys are wrapped in CSTR. For keys
					// Code (Char) and Num (Int) this gives CSTR([Code])+[Num].
					if (item.DataType != EColumnDataType.Int)
					{
						l_keys += $"CSTR({ValidateName(item.Name)})+";
					}
					else
					{
						l_keys += $"{ValidateName(item.Name)}+";
					}
				}

				//LE LIMIT, TOP e SKIP non hanno bisogno di specificare un campo chiave come in altri DBMS
				//in Access, invece, mi servono i campi chiave per fare una SELECT TOP SKIP
				l_keys = l_keys.TrimEnd(new[] { '+' });
				// Access has no OFFSET, so the page is the first Take rows whose key is not among
				// the first Skip keys. With Skip 20, Take 10, key [Id], table T and no filter or
				// sort, this gives select top 10 * from [T] where [Id] not in (select top 20 [Id]
				// from [T]). A filter appears as where in the subquery and as and (filter)
				// outside, and the sort is applied to both so the two TOPs follow one order.
				l_query = string.Format("select top {0} {1} from {2} where {3} not in (select top {4} {3} from {2}{5}{6}){7}{6}",
						p_par.Take, l_fldsJoin, ValidateName(l_ClassTable.Name), l_keys, p_par.Skip, l_Filter, l_Sort,
						!string.IsNullOrEmpty(l_Filter)
						? $" and ({p_par.Filter})"
						: string.Empty);
			}
			else
			{
				// Take 5 without Skip yields select top 5 ...; with Take 0 the top clause is left
				// out and every matching row is returned.
				var t = p_par.Take > 0 ? $" top {p_par.Take}" : string.Empty;
				l_query = string.Format("select{0} {1} from {2}{3}{4}", t, l_fldsJoin, ValidateName(l_ClassTable.Name), l_Filter, l_Sort);
			}
			return l_query;
		}

		/// <summary>
		/// Reads one row of the table and returns the names of the columns GetTableData set as the
		/// DataTable's PrimaryKey, or an empty list when none are set. p_sync chooses between the
		/// blocking and the awaited read.
		/// </summary>
		internal override async Task<List<string>> GetDBPrimaryKeyColumnsAsync(string p_Nome_Tabella, bool p_sync)
		{
			DataTable l_Table;
			if (p_sync)
			{
				l_Table = GetTableData("select top 1 * from " + ValidateName(p_Nome_Tabella));
			}
			else
			{
				l_Table = await GetTableDataAsync("select top 1 * from " + ValidateName(p_Nome_Tabella));
			}
			return l_Table.PrimaryKey.Select(x => x.ColumnName).ToList();
		}
		/// <summary>
		/// Performs the same single-row read and key extraction as the two-argument overload.
		/// </summary>
		internal override async Task<List<string>> GetDBPrimaryKeyColumnsAsync(string p_Nome_Tabella, string a, bool p_sync)
		{
			DataTable l_Table;
			if (p_sync)
			{
				l_Table = GetTableData("select top 1 * from " + ValidateName(p_Nome_Tabella));
			}
			else
			{
				l_Table = await GetTableDataAsync("select top 1 * from " + ValidateName(p_Nome_Tabella));
			}
			return l_Table.PrimaryKey.Select(x => x.ColumnName).ToList();
		}

		/// <summary>
		/// Derives column descriptions from the DataColumns of a one-row result rather than from a
		/// schema catalog, so the details are only as rich as the filled DataTable.
		/// </summary>
		internal override async Task<List<DBColumnProperty>> GetDBTableColumnsAsync(string p_Nome_Tabella, string p_Nome_Schema, bool p_sync)
		{
			DataTable l_Table;
			if (p_sync)
			{
				l_Table = GetTableData("select top 1 * from " + ValidateName(p_Nome_Tabella));
			}
			else
			{
				l_Table = await GetTableDataAsync("select top 1 * from " + ValidateName(p_Nome_Tabella));
			}
			var l_ret = new List<DBColumnProperty>();
			foreach (var item in l_Table.Columns)
			{
				var i = (DataColumn)item;
				// IsIdentity comes from DataColumn.Unique and Size from MaxLength, which a
				// DataColumn reports as -1 when no length is set. A DBNull default becomes an
				// empty string.
				l_ret.Add(new DBColumnProperty()
				{
					ColumnName = i.ColumnName,
					ColumnDefault = (i.DefaultValue ?? "").ToString(),
					DataType = i.DataType.ToString(),
					IsIdentity = i.Unique,
					IsNullable = i.AllowDBNull,
					Size = i.MaxLength,
				});
			}
			return l_ret;
		}

		/// <summary>
		/// Probes the table with a query whose where 0 = 1 returns no rows, so success only means
		/// the name resolved. Any exception, including a connection error, is reported as false,
		/// and a blank name returns false without a query.
		/// </summary>
		internal override async Task<bool> TableExistAsync(string p_TableName, bool p_sync)
		{
			if (string.IsNullOrWhiteSpace(p_TableName)) return false;
			try
			{
				if (p_sync)
				{
					GetTableData("select top 1 * from " + ValidateName(p_TableName) + " where 0 = 1");
				}
				else
				{
					await GetTableDataAsync("select top 1 * from " + ValidateName(p_TableName) + " where 0 = 1");
				}
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Uses the same probe as TableExistAsync with the column in the select list, so false
		/// covers a missing table as well as a missing column.
		/// </summary>
		internal override async Task<bool> ColumnExistAsync(string p_TableName, string p_ColumnName, bool p_sync)
		{
			if (string.IsNullOrWhiteSpace(p_TableName) || string.IsNullOrWhiteSpace(p_ColumnName))
			{
				return false;
			}
			try
			{
				if (p_sync)
				{
					GetTableData($"select top 1 {ValidateName(p_ColumnName)} from {ValidateName(p_TableName)} where 0 = 1");
				}
				else
				{
					await GetTableDataAsync($"select top 1 {ValidateName(p_ColumnName)} from {ValidateName(p_TableName)} where 0 = 1");
				}
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Builds and runs one CREATE TABLE statement, with one column definition per MDBColumn in
		/// collection order.
		/// </summary>
		public override MDBTable CreateTable(string a_sTableName, MDBColumns a_Columns, bool a_bIsClass)
		{
			// Names are quoted and the statement is run through the application's current
			// provider, not through this instance directly.
			DbBaseProvider l_DbProvider = m_Application.DbProvider;
			try
			{
				string l_sSql = string.Format("create table {0} (", l_DbProvider.ValidateName(a_sTableName));
				foreach (MDBColumn item in a_Columns)
				{
					l_sSql += string.Format("{0}", l_DbProvider.ValidateName(item.Name));
					if (item.Real_AutoIncrement)
					{
						l_sSql += " AutoIncrement";
					}
					else
					{
						// AutoIncrement takes the place of a type, so Length is ignored for such
						// columns; every other column gets its Access type from MapDataType.
						l_sSql += " " + MapDataType(item.DataType, item.Length);
					}
					l_sSql += (item.Real_AllowDBNull ? "" : " Not Null");
					l_sSql += item.Real_PrimaryKey ? " Primary Key" : "";
					// Every definition ends with a comma, and the last one is trimmed before the
					// closing parenthesis. For Id (AutoIncrement, Not Null, Primary Key) and Name
					// (Char, length 300, nullable) the text is create table [T] ([Id]
					// AutoIncrement Not Null Primary Key,[Name] varchar(255)).
					l_sSql += item.Real_Unique ? " Unique," : ",";
				}
				l_DbProvider.ExecuteCommand(l_sSql.TrimEnd(new[] { ',' }) + ")");
				return new MDBTable(m_Application, a_sTableName, false);
			}
			catch (MDBException mex)
			{
				// Failures of both kinds are wrapped in an MDBException that names the table and
				// keeps the original as inner exception.
				throw new MDBException(this, string.Format("Table [{0}] can't be created", a_sTableName), mex);
			}
			catch (Exception ex)
			{
				throw new MDBException(this, string.Format("Table [{0}] can't be created", a_sTableName), ex);
			}
		}
		internal override MDBTable CreateView(string a_sName, string a_sQuery)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.CreateView' non implementata");
		}
		/// <summary>
		/// Adds one column with ALTER TABLE ... ADD, using the same keyword rules as CreateTable.
		/// Errors are rewrapped as an MDBException naming the column.
		/// </summary>
		public override void CreateColumn(MDBTable a_Table, MDBColumn a_Column)
		{
			try
			{
				string l_sSQL = string.Format("alter table {0} add {1} ", m_Application.DbProvider.ValidateName(a_Table.Name), m_Application.DbProvider.ValidateName(a_Column.Name));
				if (a_Column.Real_AutoIncrement)
				{
					l_sSQL += "AutoIncrement ";
				}
				else
				{
					l_sSQL += MapDataType(a_Column.DataType, a_Column.Length) + " ";
				}
				l_sSQL += a_Column.Real_AllowDBNull ? "" : "Not Null ";
				l_sSQL += a_Column.Real_PrimaryKey ? "Primary Key " : "";
				l_sSQL += a_Column.Real_Unique ? "Unique" : "";
				m_Application.DbProvider.ExecuteCommand(l_sSQL);
			}
			catch (MDBException mex)
			{
				throw new MDBException("Can't create column [" + a_Column.Name + "].", mex);
			}
			catch (Exception ex)
			{
				throw new MDBException("Can't create column [" + a_Column.Name + "].", ex);
			}
		}

		/// <summary>
		/// Creates an OLE DB parameter; with positional ? markers, the order in which parameters
		/// are added decides the binding, not the name.
		/// </summary>
		internal override IDataParameter CreateParameter(string a_sParamName, object a_oValue)
		{
			return new OleDbParameter(a_sParamName, a_oValue);
		}
		/// <summary>
		/// Returns the SQL literal for a value bound for a given column. The required-value check
		/// runs first and throws before null handling. After it, null, DBNull, or any value whose
		/// text is NULL in any casing becomes the keyword NULL.
		/// </summary>
		public override string ValidateValue(object a_Value, MDBColumn a_Column)
		{
			if (!CheckRequiredValue(a_Value, a_Column))
			{
				throw new MDBException(this, string.Format("format or data type of the value for the column [{0}] is not valid.", a_Column.Name));
			}
			if ((a_Value == null) || (a_Value == DBNull.Value) || a_Value.ToString().ToUpper().Equals("NULL"))
			{
				return "NULL";
			}
			switch (a_Column.DataType)
			{
				case EColumnDataType.Date:
					// Access date literals are wrapped in #, and the slashes are escaped so they
					// stay slashes whatever the culture's date separator. Strings are parsed with
					// DateTime.TryParse under the current culture; an unparseable string, or any
					// other type, throws.
					if (a_Value is DateTime)
					{
						return ((DateTime)a_Value).ToString("#MM\\/dd\\/yyyy#");
					}
					else if (a_Value is string)
					{
						var d = DateTime.TryParse(a_Value.ToString(), out var date);
						if (d)
							return date.ToString("#MM\\/dd\\/yyyy#");
					}
					throw new MDBException(this, "value format is undefined");
				// Time columns keep only hours, minutes and seconds, in 24-hour form.
				case EColumnDataType.Time:
					if (a_Value is DateTime)
					{
						return ((DateTime)a_Value).ToString("#HH\\:mm\\:ss#");
					}
					else if (a_Value is string)
					{
						var d = DateTime.TryParse(a_Value.ToString(), out var date);
						if (d)
							return date.ToString("#HH\\:mm\\:ss#");
					}
					throw new MDBException(this, "value format is undefined");
				// DateTime columns combine the date and time forms in one #-delimited literal.
				case EColumnDataType.DateTime:
					if (a_Value is DateTime)
					{
						return ((DateTime)a_Value).ToString("#MM\\/dd\\/yyyy HH\\:mm\\:ss#");
					}
					else if (a_Value is string)
					{
						var d = DateTime.TryParse(a_Value.ToString(), out var date);
						if (d)
							return date.ToString("#MM\\/dd\\/yyyy HH\\:mm\\:ss#");
					}
					throw new MDBException(this, "value format is undefined");
				// Every other data type is formatted by the base provider.
				default:
					return base.ValidateValue(a_Value, a_Column);
			}
		}
		/// <summary>
		/// This column-less variant gives Access formatting only to DateTime, detected by its
		/// runtime type name. Null and DBNull become NULL, and all other values go to the base
		/// class.
		/// </summary>
		public override string ValidateValue(object a_Value)
		{
			if (a_Value == null || a_Value == DBNull.Value) return "NULL";
			if (a_Value.GetType().ToString() == "System.DateTime")
				return ((DateTime)a_Value).ToString("#MM\\/dd\\/yyyy HH\\:mm\\:ss#");
			else return base.ValidateValue(a_Value);
		}
		/// <summary>
		/// With no type this defers to the single-argument overload. Date forces the time part of
		/// the literal to 00:00:00, while DateTime keeps it, and Convert.ToDateTime throws on
		/// values it cannot convert. Other types go to the base class with a null SRID.
		/// </summary>
		public override string ValidateValue(object a_Value, EColumnDataType? a_DataType, string a_SRID = null)
		{
			if (a_DataType == null)
			{
				return ValidateValue(a_Value);
			}
			if (a_DataType.HasValue)
			{
				switch (a_DataType.GetValueOrDefault())
				{
					case EColumnDataType.DateTime:
						return Convert.ToDateTime(a_Value).ToString("#MM\\/dd\\/yyyy HH\\:mm\\:ss#");

					case EColumnDataType.Date:
						return Convert.ToDateTime(a_Value).ToString("#MM\\/dd\\/yyyy 00\\:00\\:00#");
				}
			}
			return base.ValidateValue(a_Value, a_DataType, null);
		}

		public override object GetIdentityValue(MDBTable a_Table)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GetIdentityValue' non implementata");
		}

		/// <summary>
		/// Maps a column type to Access DDL: Int and Document both become int, the three date/time
		/// kinds share datetime, and any other kind falls back to varchar(50).
		/// </summary>
		private static string MapDataType(EColumnDataType a_DataType, int a_nSize)
		{
			switch (a_DataType)
			{
				case EColumnDataType.Int:
				case EColumnDataType.Document:
					return "int";
				case EColumnDataType.Float:
					return "double";
				case EColumnDataType.Char:
					// A Char length of 0 means 50 and anything over 255 is capped at 255, so
					// length 300 gives varchar(255) and 80 gives varchar(80).
					return "varchar(" + (a_nSize == 0 ? "50" : (a_nSize > 255 ? "255" : a_nSize.ToString())) + ")";
				case EColumnDataType.Memo:
					return "memo";
				case EColumnDataType.Time:
				case EColumnDataType.Date:
				case EColumnDataType.DateTime:
					return "datetime";
				default:
					return "varchar(50)";
			}
		}

		/// <summary>
		/// Writes the given rows back through an OleDbDataAdapter whose insert command is derived
		/// by OleDbCommandBuilder. It then accepts changes on the whole DataTable, including rows
		/// not in a_DataRows.
		/// </summary>
		internal override void Commit(DataTable a_DataTable, DataRow[] a_DataRows)
		{
			// The where 1 = 0 select returns no data; it only gives the command builder the
			// table's column layout.
			var l_query = string.Format("SELECT * FROM {0} WHERE 1 = 0", ValidateName(a_DataTable.TableName));

			try
			{
				var l_Adapter = new OleDbDataAdapter(l_query, (OleDbConnection)m_Connection);
				// The identity handler is attached once if any column is AutoIncrement, so that
				// generated keys are written back into the rows.
				foreach (var c in a_DataTable.Columns)
				{
					if (((DataColumn)c).AutoIncrement)
					{
						l_Adapter.RowUpdated += new OleDbRowUpdatedEventHandler(adapter_RowUpdated);
						break;
					}

				}
				// The select command joins the current transaction, which is null when there is
				// none; the builder derives its commands from this adapter.
				l_Adapter.SelectCommand.Transaction = (OleDbTransaction)m_Transaction;
				var l_Builder = new OleDbCommandBuilder(l_Adapter);
				// Bracket quoting lets the generated INSERT handle column names with spaces or
				// reserved words.
				l_Builder.QuotePrefix = "[";
				l_Builder.QuoteSuffix = "]";
				l_Adapter.InsertCommand = l_Builder.GetInsertCommand();
				l_Adapter.Update(a_DataRows);
				a_DataTable.AcceptChanges();

			}
			catch (Exception ex)
			{
				// Any failure, including one from the identity handler, surfaces as a plain
				// Exception with the original as inner exception. In that case AcceptChanges is
				// not reached.
				throw new Exception("Commit:", ex);
			}

		}

		/// <summary>
		/// Runs after each row the adapter sends and acts only on inserts that succeeded. The
		/// identity query runs right after that row's insert and before the next one, so it reads
		/// that row's generated key; the value must be an Int32, or the cast throws.
		/// </summary>
		private void adapter_RowUpdated(object sender, OleDbRowUpdatedEventArgs e)
		{
			if (e.StatementType != StatementType.Insert || e.Status != UpdateStatus.Continue)
				return;
			// get the identity column
			Int32 pIdentity = (Int32)this.ExecuteScalar("SELECT @@IDENTITY");
			foreach (var iDataCol in e.Row.Table.Columns)
			{
				var pDataCol = (DataColumn)iDataCol;
				// The key goes into the first AutoIncrement column only. ReadOnly is cleared first
				// because a DataRow rejects writes to read-only columns.
				if (pDataCol.AutoIncrement)
				{
					pDataCol.ReadOnly = false;
					e.Row[pDataCol] = pIdentity;
					break;
				}
			}
		}
		public override DataTable GetTableDataFromStoredProcedure(string p_SP_Name, List<StoredProcedureParameter> p_Parameters)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GetTableDataFromStoredProcedure' non implementata");
		}

		/// <summary>
		/// Returns an adapter on the shared connection, enlisted in the open transaction if there
		/// is one; opening the connection is left to the caller.
		/// </summary>
		public override DbDataAdapter GetDataAdapter(string a_sQuery)
		{
			var l_Adapter = new OleDbDataAdapter(a_sQuery, (OleDbConnection)m_Connection);
			if (m_Transaction != null)
			{
				l_Adapter.SelectCommand.Transaction = (OleDbTransaction)m_Transaction;
			}
			return l_Adapter;
		}
		public override int Get_MaxLegth(string p_TableName, string p_FieldName)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.Get_MaxLegth' non implementata");
		}

		public override void ExecuteStoredProcedure(string p_SP_Name, List<StoredProcedureParameter> p_Parameters)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.ExecuteStoredProcedure' non implementata");
		}
		public override int Delete_Cascade(string p_Nome_Tabella, string p_Filter)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.Delete_Cascade' non implementata");
		}
		/// <summary>
		/// Lists user tables from the OLE DB Tables schema collection, keeping only rows whose
		/// TABLE_TYPE is exactly TABLE, which drops views and system tables.
		/// </summary>
		internal override async Task<List<string>> GetAllTablesAsync(bool p_sync)
		{
			List<String> l_ret = new List<string>();
			// The original state is recorded so the connection is opened only when it was closed,
			// and closed in finally only if it was opened here.
			var l_connOpen = m_Connection.State == ConnectionState.Open;
			try
			{
				if (!l_connOpen)
				{
					if (p_sync)
					{
						m_Connection.Open();
					}
					else
					{
						await m_Connection.OpenAsync();
					}
				}
				foreach (DataRow item in m_Connection.GetSchema("Tables").Rows)
				{
					if (item["TABLE_TYPE"].ToString() != "TABLE")
						continue;
					string l_Table = item["TABLE_NAME"].ToString();
					l_ret.Add(l_Table);
				}
				return l_ret;
			}
			finally
			{
				if (!l_connOpen)
				{
					m_Connection.Close();
				}
			}
		}
		public override int GetRowNumber(string p_Nome_Tabella, string p_CampoChiave, object p_ValoreCampoChiave, string p_Filtro, string p_Sort)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GetRowNumber' non implementata");
		}
		public override string GetSkipTakeClause(int p_skip, int p_take)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GetSkipTakeClause' non implementata");
		}
		public override string GetDateUtcToLocal(string p_Data_Field)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GetDateUtcToLocal' non implementata");
		}

		public override string GetGeomToWKT(string p_geomColumn, string p_alias = null)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GetGeomToWKT' non implementata");
		}
		public override string GeomFromWKT(string p_wkt, string p_srid = null)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomFromWKT' non implementata");
		}
		public override string GeomIntersects(string p_geom1, string p_geom2)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomIntersects' non implementata");
		}
		public override string GeomIntersectsWKT(string p_geom, string p_wkt, string p_srid = null)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomIntersectsWKT' non implementata");
		}
		public override string GeomDistance(string p_geom1, string p_geom2)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomDistance' non implementata");
		}
		public override string GeomDistanceWKT(string p_geom, string p_wkt)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomDistanceWKT' non implementata");
		}
		public override string GeomLength(string p_geom)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomLength' non implementata");
		}
		public override string GeomLengthNoVal(string p_geom)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomLength' non implementata");
		}
		public override string GeomArea(string p_geom)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomArea' non implementata");
		}
		public override string GeomCoordX(string p_geom)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomCoordX' non implementata");
		}
		public override string GeomCoordY(string p_geom)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomCoordY' non implementata");
		}
		public override string GeomCoordZ(string p_geom)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomCoordZ' non implementata");
		}
		public override string GeomCoordXWKT(string p_wkt)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomCoordXWKT' non implementata");
		}
		public override string GeomCoordYWKT(string p_wkt)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomCoordYWKT' non implementata");
		}
		public override string GeomCoordZWKT(string p_wkt)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GeomCoordZWKT' non implementata");
		}
		#region JSON
		public override string ObjToJson<T>(List<T> obj)
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.ObjToJson' non implementata");
		}
		#endregion

		#region maintenance

		public override Task<string> GetTableSridAsync(string p_Nome_Tabella, string p_Schema = null)
		{
			throw new NotImplementedException();
		}

		#endregion
		#region Pagination

		public override string GetSkipTakeInfinite()
		{
			throw new NotImplementedException("Funzione 'DbAccessProvider.GetSkipTakeInfinite' non implementata");
		}
		#endregion
		#region Report

		/// <summary>
		/// Inserts one row into the $$Reports table and returns the AutoIncrement key Access
		/// assigned to it.
		/// </summary>
		internal override async Task<int> InsertReportGetId(MDBReport a_Report, bool p_sync)
		{
			var l_connOpen = m_Connection.State == ConnectionState.Open;
			// Every value is turned into a literal by ValidateValue. ClassCode is empty for simple
			// reports, and TableName is filled only for a simple report that is not on a query.
			string l_query = $"INSERT INTO {ValidateName("$$Reports")} ({ValidateName("Name")}, {ValidateName("Description")}, {ValidateName("ClassCode")}, {ValidateName("Layout")}, {ValidateName("PrintOrientation")}, {ValidateName("Columns")}, {ValidateName("LinkName")}, {ValidateName("LinkColumns")}, {ValidateName("Report")}, {ValidateName("Filter")}, {ValidateName("Simple")}, {ValidateName("TableName")}, {ValidateName("Enabled")}, {ValidateName("Standard")}, {ValidateName("is_on_query")}, {ValidateName("Codice")}, {ValidateName("note")})"
				+ $" VALUES ({ValidateValue(a_Report.Name)}, {ValidateValue(a_Report.Description)}, {ValidateValue(a_Report.Simple ? "" : a_Report.Class.Code)}, {ValidateValue(a_Report.Layout)}, {ValidateValue(a_Report.PrintOrientation)}, {ValidateValue(a_Report.ColumnString)}, {ValidateValue(a_Report.Link)}, {ValidateValue(a_Report.dcLinkString)}, {ValidateValue(a_Report.Report)}, {ValidateValue(a_Report.Filter)}, {ValidateValue(a_Report.Simple)}, {ValidateValue(a_Report.Simple && (!a_Report.IsOnQuery) ? a_Report.Table.Name : "")}, {ValidateValue(a_Report.Enabled)}, {ValidateValue(a_Report.Standard)}, {ValidateValue(a_Report.IsOnQuery)}, {ValidateValue(a_Report.Codice)}, {ValidateValue(a_Report.Note)})";
			try
			{
				// The connection is held open across the insert and the identity query so both run
				// in the same connection session, which @@Identity reads from.
				if (!l_connOpen)
				{
					if (p_sync)
					{
						m_Connection.Open();
					}
					else
					{
						await m_Connection.OpenAsync();
					}
				}
				if (p_sync)
				{
					this.ExecuteCommand(l_query);
					return MDBUtilities.ToInt(ExecuteScalar("SELECT @@Identity"));
				}
				else
				{
					await this.ExecuteCommandAsync(l_query);
					return MDBUtilities.ToInt(await ExecuteScalarAsync("SELECT @@Identity"));
				}
			}
			finally
			{
				if (!l_connOpen)
				{
					m_Connection.Close();
				}
			}
		}
		#endregion

	}
}
