/*
 * Creates and reads MySQL tables for the base provider. The constructor opens a MySqlConnection
 * and keeps one command on it, which Tables reuses. CreateTable turns each MDBColumn into a column
 * clause through MapDataType and escapes each table and column name with ValidateName, then passes
 * the statement to the application's provider to run. Fill runs the text GetQuery builds through a
 * MySqlDataAdapter into the table's CoreTable, and LoadColumns uses the same adapter path to fetch
 * only the schema. Tables matches the names listed in `$$Lista` against the server's table list,
 * and MySQL driver errors are rethrown as MDBException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

using MySql.Data.MySqlClient;


namespace TelneVia {
	/// <summary>
	/// Description for DbMySqlProvider.
	/// </summary>
	internal class DbMySQLProvider : DbBaseProvider {
		/// <summary>
		/// The connection is opened at construction, so the provider can be used as soon as it is
		/// built. m_Command is created on that connection, and each later use sets its CommandText
		/// again.
		/// </summary>
		public DbMySQLProvider(MDBApplication a_Application, string a_sConnectionString) : base(a_Application, a_sConnectionString) {
			m_Connection	= new MySqlConnection(a_sConnectionString);
			m_Connection.Open();

			m_Command		= m_Connection.CreateCommand();
			m_eProvider		= EDbProvider.MySql;
		}

		/// <summary>
		/// Returns the current database of the open connection.
		/// </summary>
		public override string DataBase {
			get { return m_Connection.Database; }
		}

		public override void Fill(MDBTable a_Table, int a_nPageNumber, int n_RecordsInPage, string a_sFilter, string a_sOrdering) {
			throw new NotImplementedException();
		}

		public override void Fill(MDBTable a_Table, int a_nPageNumber, int n_RecordsInPage, string a_sFilter, string a_sOrdering, string a_sGroupBy) {
			throw new NotImplementedException();
		}

		public override DataSet Fill(MDBTable a_Table, int a_nPageNumber, int a_nRecordsInPage, string[] selectFields, string a_sFilter, string a_sOrdering, string a_sGroupBy) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Wraps the name in backticks and doubles any backtick inside it, so MySQL reads the
		/// result as one identifier. For example, a`b becomes `a``b`. A null or empty name throws
		/// MDBException.
		/// </summary>
		public override string ValidateName(string a_sName) {
			if (string.IsNullOrEmpty(a_sName))
				throw new MDBException(this, "data base object cann't be without a name.");

			return string.Format("`{0}`", a_sName.Replace("`", "``"));
		}

		public override string FormStringAndBit(object a_Value) {
			throw new NotImplementedException();
		}

		public override MDBTable CreateTable(string a_sTableName, MDBColumns a_Columns, bool a_bIsClass) {
			try {
				String _sql = String.Format("create table {0} (", ValidateName(a_sTableName));

				foreach (MDBColumn column in a_Columns) {
					_sql += ValidateName(column.Name) + " ";

					// An auto-increment column ignores its mapped type, nullability and uniqueness
					// and is always declared as an int primary key.
					if (column.Real_AutoIncrement) {
						_sql += "int primary key auto_increment,";
					} else {
						_sql += MapDataType(column) + " ";
						_sql += column.Real_AllowDBNull ? "" : "not null ";
						_sql += column.Real_PrimaryKey ? "primary key " : "";
						_sql += column.Real_Unique ? "unique, " : ",";
					}
				}

				// The trailing comma and spaces of the last clause are trimmed before the closing
				// parenthesis. For example, Id (auto-increment) and Name (string, length 0, not
				// null) give: create table `T` (`Id` int primary key auto_increment,`Name`
				// varchar(50) not null). The statement runs through m_Application.DbProvider, not
				// directly on this instance.
				m_Application.DbProvider.ExecuteCommand(_sql.TrimEnd(new char[] { ',', ' ' }) + ")");

				// The returned MDBTable is built from the name alone, and no columns are loaded
				// here.
				return new MDBTable(m_Application, a_sTableName, a_bIsClass);
			} catch (MDBException e) {
				throw new MDBException(this, "[DbMySqlProvider]: table [" + a_sTableName + "] can't be created. ", e);
			}
		}

		public override void CreateColumn(MDBTable a_Table, MDBColumn a_Column) {
			throw new NotImplementedException();
		}

		internal override void LoadColumns(MDBTable a_Table) {
			try {
				using (MySqlDataAdapter dataAdapter = new MySqlDataAdapter(String.Empty, (MySqlConnection)m_Connection)) {
					// The condition 1=2 is never true, so Fill adds the table's columns to
					// CoreTable without any rows.
					dataAdapter.SelectCommand.CommandText = String.Format("select * from {0} where 1=2", ValidateName(a_Table.Name));
					dataAdapter.Fill(a_Table.CoreTable);
				}
			} catch (MySqlException e) {
				throw new MDBException("[DbMySqlProvider]: columns loading error.", e);
			} catch (Exception e) {
				throw new MDBException("[DbMySqlProvider]: columns loading error.", e);
			}
		}

		public override string ValidateValue(Object a_Value) {
			return base.ValidateValue(a_Value);
		}

		public override string ValidateValue(Object a_Value, MDBColumn a_Column) {
			return base.ValidateValue(a_Value, a_Column);
		}

		internal override MDBTable CreateView(string a_sName, string a_sQuery) {
			throw new NotImplementedException();
		}

		internal override string CorrectTableNameLength(String a_sTableName) {
			throw new NotImplementedException();
		}

		public override IDataAdapter DataAdapter() {
			throw new NotImplementedException();
		}

		/// <summary>
		/// An empty column list makes GetQuery select every column with *.
		/// </summary>
		public override void Fill(MDBTable a_Table, string a_sFilter, string a_sOrdering) {
			Fill(a_Table, a_sFilter, a_sOrdering, String.Empty);
		}

		public override void Fill(MDBTable a_Table, string a_sFilter, string a_sOrdering, string a_sColumns) {
			try {
				string _sql = GetQuery(a_Table, a_sFilter, a_sOrdering, a_sColumns);

				// The adapter runs on the shared connection, which the constructor already opened.
				// Fill loads the result rows into the table's CoreTable.
				using (MySqlDataAdapter c = new MySqlDataAdapter(_sql, (MySqlConnection)m_Connection)) {
					c.Fill(a_Table.CoreTable);
				}
			} catch (MySqlException e) {
				throw new MDBException(this, string.Format("can't fill table [{0}]", a_Table.Name), e);
			} catch (Exception g) {
				throw new MDBException(this, string.Format("can't fill table [{0}]", a_Table.Name), g);
			}
		}

		public override string GetQuery(MDBTable a_Table, string a_sFilter, string a_sOrdering, string a_sColumns) {
			String _sSelectColumns = null;

			if (string.IsNullOrEmpty(a_sColumns))
				_sSelectColumns = "*";
			else
				_sSelectColumns = a_sColumns;

			// Only the table name is escaped. The column list, filter and ordering are inserted as
			// given, so callers must pass valid SQL fragments. For example, table Orders with
			// filter "Id > 5" and ordering "Id" gives: select * from `Orders` where Id > 5 order
			// by Id.
			String _sQuery = string.Format("select {0} from {1}", _sSelectColumns, ValidateName(a_Table.Name));

			if (!string.IsNullOrEmpty(a_sFilter))
				_sQuery += string.Format(" where {0}", a_sFilter);

			if (!string.IsNullOrEmpty(a_sOrdering))
				_sQuery += string.Format(" order by {0}", a_sOrdering);


			return _sQuery;
		}

		public override string GetQuery(MDBTable a_Table, int a_nPageNumber, int n_RecordsInPage, string a_sFilter, string a_sOrdering, string a_sGroupBy) {
			throw new NotImplementedException();
		}

		public override string GetQuery(MDBTable a_Table, int a_nPageNumber, int n_RecordsInPage, string[] selectFields, string a_sFilter, string a_sOrdering, string a_sGroupBy) {
			throw new NotImplementedException();
		}

		public override int GetQueryTotalCount(MDBTable a_Table) {
			throw new NotImplementedException();
		}

		public override int GetQueryTotalCount(MDBTable a_Table, string a_sFilter) {
			throw new NotImplementedException();
		}

		public override int GetQueryTotalCount(MDBTable a_Table, string a_sFilter, string a_sGroupBy) {
			throw new NotImplementedException();
		}

		public override MDBTables Tables() {
			IDataReader _rs = null;

			try {
				MDBTables _Coll = new MDBTables();
				MDBTables _Coll_Dico = new MDBTables();

				//	READ DICO TABLES
				m_Command.CommandText = "select `NomeTabella` from `$$Lista`";
				// The first pass reads the names in `$$Lista`, and each one becomes an MDBTable
				// created with the flag true.
				_rs = m_Command.ExecuteReader();

				while (_rs.Read())
					_Coll_Dico.Add(new MDBTable(this.m_Application, _rs[0].ToString(), true));

				// The reader is closed before the shared command runs its second query on the same
				// connection.
				_rs.Close();

				m_Command.CommandText = "show tables";
				_rs = m_Command.ExecuteReader();

				while (_rs.Read()) {
					String _sTableName = _rs[0].ToString();
					// A null lookup means the server table isn't listed in `$$Lista`, so a new
					// MDBTable with the flag false is made for it. The result follows the order of
					// show tables, and names found only in `$$Lista` are left out.
					MDBTable _oTable = _Coll_Dico[_sTableName];

					if (_oTable == null) {
						_oTable = new MDBTable(this.m_Application, _sTableName, false);
					}

					_Coll.Add(_oTable);
				}

				return _Coll;
			} catch (MySqlException e) {
				throw new MDBException(this, "tables reading error", e);
			} catch (Exception f) {
				throw new MDBException(this, "tables reading error", f);
			} finally {
				// Also closes the reader when an exception interrupted one of the read loops.
				if (_rs != null)
					_rs.Close();
			}
		}

		public override object GetIdentityValue(MDBTable a_Table) {
			throw new NotImplementedException();
		}

		internal override void Commit(DataTable a_DataTable, DataRow[] a_DataRows) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Creates a MySqlParameter, so commands built elsewhere can bind values for this provider.
		/// </summary>
		internal override IDataParameter CreateParameter(String a_sParamName, object a_oValue) {
			return new MySqlParameter(a_sParamName, a_oValue);
		}

		public override DataTable GetTableData(string a_sQuery) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Chooses the MySQL type from the full name of the column's .NET type. Decimal and Double
		/// both become double, Boolean becomes tinyint, and any type not listed becomes
		/// varchar(50).
		/// </summary>
		private static string MapDataType(MDBColumn a_Column) {
			string _netDataType = a_Column.Real_DataType.ToString();

			switch (_netDataType) {
				case "System.Int16":
					return "smallint";

				case "System.Int32":
					return "int";

				case "System.Int64":
					return "bigint";

				case "System.Single":
					return "float";

				case "System.Decimal":
				case "System.Double":
					return "double";

				case "System.Boolean":
					return "tinyint";

				// A String of length 500 or more becomes text. A shorter one leaves the switch and
				// is sized below.
				case "System.String":
					if (a_Column.Length >= 500)
						return "text";
					break;

				case "System.Char":
					// For Char the limit is strictly above 500, so a length of exactly 500 still
					// gives char(500). A length of zero or less falls back to char(50).
					if (a_Column.Length > 500)
						return "text";
					if (a_Column.Length > 0)
						return String.Format("char({0})", a_Column.Length);
					else
						return "char(50)";

				case "System.DateTime":
					return "datetime";

				case "System.Byte[]":
					return "blob";

				default:
					return "varchar(50)";
			}

			// Only a String shorter than 500 reaches this point. For example, length 120 gives
			// varchar(120), and length 0 or less gives varchar(50).
			if (a_Column.Length > 0)
				return String.Format("varchar({0})", a_Column.Length);
			else
				return "varchar(50)";
		}

		public override int ExecuteInsert_GetIdentity(string p_TableName, MDBMap p_Values) {
			throw new NotImplementedException();
		}

		public override DataTable GetTableDataFromStoredProcedure(string p_SP_Name, List<StoredProcedureParameter> p_Parameters) {
			throw new NotImplementedException();
		}

		public override DataAdapter GetDataAdapter(string p_query) {
			throw new NotImplementedException();
		}

		public override bool TableExist(string p_TableName) {
			throw new NotImplementedException();
		}

		public override bool ColumnExist(string p_TableName, string p_ColumnName) {
			throw new NotImplementedException();
		}

		public override List<LastTableUpdate> GetLastUpdate(string[] p_Tables) {
			throw new NotImplementedException();
		}

		public override DataTable GetTableData(string a_sTable, string a_sFilter, string a_sSelectFields) {
			throw new NotImplementedException();
		}

		public override DataTable GetTableData(string a_sLinkedServer, string a_sTable, string a_sFilter, string a_sSelectFields) {
			throw new NotImplementedException();
		}

		public override int Get_MaxLegth(string p_TableName, string p_FieldName) {
			throw new NotImplementedException();
		}

		public override void ExecuteStoredProcedure(string p_SP_Name, List<StoredProcedureParameter> p_Parameters) {
			throw new NotImplementedException();
		}

		public override int Delete_Cascade(string p_Nome_Tabella, string p_Filter) {
			throw new NotImplementedException();
		}

		public override int ExecuteInsert_GetIdentity(string p_TableName, MDBMap p_Values, string p_ID_FieldName) {
			throw new NotImplementedException();
		}

		public override int ExecuteInsert_GetIdentity(string p_LinkedServer, string p_TableName, MDBMap p_Values) {
			throw new NotImplementedException();
		}

		public override int ExecuteInsert_GetIdentity(string p_LinkedServer, string p_TableName, MDBMap p_Values, string p_ID_FieldName) {
			throw new NotImplementedException();
		}
	}
}
