using TelneVia.DbProviderModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TelneVia
{
    /// <summary>
    /// Classe provider per database SQLite.
    /// 
    /// Implementa le funzioni specifiche di questa base dati
    /// </summary>
    internal class DbSQLiteProvider : DbBaseProvider
    {
        /// <summary>
        /// Returns the SQLite type name written into create table and alter table statements. The
        /// choice depends on the text of the column's runtime CLR type. Single, Double and Decimal
        /// all become float, Boolean becomes tinyint, and any type not listed falls back to
        /// varchar(50).
        /// </summary>
        private static string MapDataType(MDBColumn a_Column)
        {
            switch (a_Column.Real_DataType.ToString())
            {
                case "System.Int16":
                    return "smallint";
                case "System.Int32":
                    return "int";
                case "System.Int64":
                    return "bigint";
                case "System.Single":
                    return "float";
                case "System.Double":
                    return "float";
                case "System.Decimal":
                    return "float";
                case "System.Boolean":
                    return "tinyint";
                case "System.String":
                    // A string length of 500 or more gives text, and a positive length gives
                    // varchar(n), so length 120 becomes varchar(120). A length of zero or less
                    // falls back to varchar(50).
                    if (a_Column.Length >= 500)
                        return "text";
                    else if (a_Column.Length > 0)
                        return string.Format("varchar({0})", a_Column.Length);
                    else
                        return "varchar(50)";
                case "System.Char":
                    // Here the text threshold is strictly above 500, so a char column of length
                    // 500 maps to char(500), while 501 maps to text.
                    if (a_Column.Length > 500)
                        return "text";
                    else if (a_Column.Length > 0)
                        return string.Format("char({0})", a_Column.Length);
                    else
                        return "char(50)";
                case "System.DateTime":
                    return "datetime";
                case "System.Byte[]":
                    return "blob";
                default:
                    return "varchar(50)";
            }
        }

        /// <inheritdoc/>
        public override string ValidateName(ColumnProperty p_columnProperty)
        {
            // Wraps the property's column name in backticks directly, without the empty-name check
            // or dotted-name handling of the string overload below.
            return string.Format("`{0}`", p_columnProperty.ColumnName);
        }

        public override DataTable GetTableDataFromStoredProcedure(string p_SP_Name,
                    List<StoredProcedureParameter> p_Parameters)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GetTableDataFromStoredProcedure' non implementata");
        }

        /// <summary>
        /// Builds an adapter for p_query on the shared connection. The casts require the base
        /// connection and transaction to be the SQLite objects created by this provider.
        /// </summary>
        public override DbDataAdapter GetDataAdapter(string p_query)
        {
            var da = new System.Data.SQLite.SQLiteDataAdapter(
                p_query,
                (System.Data.SQLite.SQLiteConnection)m_Connection);
            // Enlisting the select command in the current transaction makes reads through the
            // adapter run inside that transaction on the same connection.
            if (m_Transaction != null)
                da.SelectCommand.Transaction = (System.Data.SQLite.SQLiteTransaction)m_Transaction;
            return da;
        }

        internal override async Task<bool> TableExistAsync(string p_TableName, bool p_sync)
        {
            // Only entries of type 'table' are matched, so a view with that name returns false.
            // The name is turned into a SQL literal by ValidateValue.
            string l_Query = $"SELECT name FROM sqlite_master WHERE type='table' AND name = {ValidateValue(p_TableName)}";
            DataTable l_Dt;
            if (p_sync) l_Dt = GetTableData(l_Query); else l_Dt = await GetTableDataAsync(l_Query);

            // Any returned row counts as existing.
            return l_Dt.Rows.Count > 0;
        }

        /// <inheritdoc/>
        public override int Get_MaxLegth(string p_TableName, string p_FieldName)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.Get_MaxLegth' non implementata");
        }

        /// <inheritdoc/>
        public override void ExecuteStoredProcedure(string p_SP_Name, List<StoredProcedureParameter> p_Parameters)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.ExecuteStoredProcedure' non implementata");
        }

        /// <inheritdoc/>
        public override int Delete_Cascade(string p_Nome_Tabella, string p_Filter)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.Delete_Cascade' non implementata");
        }

        internal override async Task<List<String>> GetAllTablesAsync(bool p_sync)
        {
            // Records whether the connection was already open, so the finally block closes it only
            // if this method opened it and leaves a caller's open connection untouched.
            bool l_connOpen = m_Connection.State == ConnectionState.Open;
            // Both tables and views are listed, by name only.
            string sQuery = @"SELECT name 
 FROM sqlite_master 
 WHERE type='table' OR type='view'";
            try
            {
                if (!l_connOpen)
                {
                    if(p_sync) m_Connection.Open(); else await m_Connection.OpenAsync();
                }

                if (p_sync)
                    return GetData<string>(sQuery)
                        .ToList();
                else
                    return (await GetDataAsync<string>(sQuery))
                        .ToList();
            }
            finally
            {
                if (!l_connOpen) m_Connection.Close();
            }
        }

        /// <inheritdoc/>
        public override int GetRowNumber(string p_Nome_Tabella, string p_CampoChiave, object p_ValoreCampoChiave, string p_Filtro, string p_Sort)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GetRowNumber' non implementata");
        }

        /// <inheritdoc/>
        public override string GetSkipTakeClause(int p_skip, int p_take)
        {
            // SQLite writes limit before offset, so skip 20 with take 10 gives "limit 10 offset
            // 20".
            return string.Format("limit {0} offset {1}", p_take, p_skip);
        }

        /// <inheritdoc/>
        public override string GetDateUtcToLocal(string p_Data_Field)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GetDateUtcToLocal' non implementata");
        }

        /// <inheritdoc/>
        public override string GetGeomToWKT(string p_geomColumn, string p_alias = null)
        {
            // SQLite (senza SpatiaLite): la geometria e' salvata come testo WKT
            return ValidateName(p_geomColumn) + (string.IsNullOrEmpty(p_alias) ? "" : " as " + ValidateName(p_alias));
        }

        /// <inheritdoc/>
        public override string GeomFromWKT(string p_wkt, string p_srid = null)
        {
            // SQLite (senza SpatiaLite): la geometria si salva come testo WKT, il letterale resta com'e'
            return p_wkt;
        }

        /// <inheritdoc/>
        public override string GeomIntersects(string p_geom1, string p_geom2)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomIntersects' non implementata");
        }

        /// <inheritdoc/>
        public override string GeomIntersectsWKT(string p_geom, string p_wkt, string p_srid = null)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomIntersectsWKT' non implementata");
        }

        /// <inheritdoc/>
        public override string GeomDistance(string p_geom1, string p_geom2)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomDistance' non implementata");
        }

        /// <inheritdoc/>
        public override string GeomDistanceWKT(string p_geom, string p_wkt)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomDistanceWKT' non implementata");
        }

        /// <inheritdoc/>
        public override string GeomLength(string p_geom)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomLength' non implementata");
        }

        public override string GeomLengthNoVal(string p_geom)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomLength' non implementata");
        }

        /// <inheritdoc/>
        public override string GeomArea(string p_geom)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomArea' non implementata");
        }

        /// <inheritdoc/>
        public override string GeomCoordX(string p_geom)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomCoordX' non implementata");
        }

        /// <inheritdoc/>
        public override string GeomCoordY(string p_geom)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomCoordY' non implementata");
        }

        /// <inheritdoc/>
        public override string GeomCoordZ(string p_geom)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomCoordZ' non implementata");
        }

        /// <inheritdoc/>
        public override string GeomCoordXWKT(string p_wkt)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomCoordXWKT' non implementata");
        }

        /// <inheritdoc/>
        public override string GeomCoordYWKT(string p_wkt)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomCoordYWKT' non implementata");
        }

        /// <inheritdoc/>
        public override string GeomCoordZWKT(string p_wkt)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.GeomCoordZWKT' non implementata");
        }

        internal override async Task<List<string>> GetDBPrimaryKeyColumnsAsync(string p_Nome_Tabella, bool p_sync)
        {
            var l_ret = new List<string>();
            StringBuilder l_sb = new StringBuilder();
            l_sb.AppendFormat("pragma table_info('{0}')", p_Nome_Tabella?.Replace("'", "''"));
            DataTable l_Dt;
            if (p_sync) l_Dt = GetTableData(l_sb.ToString()); else l_Dt = await GetTableDataAsync(l_sb.ToString());

            foreach (DataRow l_Row in l_Dt.Rows)
            {
                int l_pkIndex = l_Row.Table.Columns.IndexOf("pk");
                if (l_Row.ItemArray.GetValue(l_pkIndex).ToString() != "0")
                    l_ret.Add(MDBUtilities.ToString(l_Row["name"]));
            }
            return l_ret;
        }

        internal override async Task<string> GetQueryAsync(GetData_Par p_par, bool p_sync)
        {
            // The table's columns are loaded before the query is built, in the same sync or async
            // style as the caller.
            MDBTable l_table = m_Application.GetTable(p_par.TableName, false);
            if (p_sync) l_table.GetColumns(); else await l_table.GetColumnsAsync();

            // A null or empty field array, or one holding a single empty entry, means all columns.
            // p_par.Fields itself is overwritten, so the caller afterwards sees "*".
            if (p_par.Fields == null || p_par.Fields.Length == 0 || (p_par.Fields.Length == 1 && string.IsNullOrEmpty(p_par.Fields[0])))
                p_par.Fields = new string[] { "*" };

            var l_fields = new List<string>();
            // Only the first entry is tested, so when it is "*" the query selects all columns and
            // any other entries are not added.
            if (p_par.Fields[0] == "*")
            {
                l_fields.Add("*");
            }
            else
            {
                foreach (string l_field in p_par.Fields)
                {
                    l_fields.Add(m_Application.Vn(l_field));
                    // lookup decodificato: colonna <campo>_lookup (letta dagli export) con la descrizione del codice, o dei codici separati da virgola (multiselect)
                    LookupTable l_lookup = p_par.DecodeLookup ? p_par.lookups?.FirstOrDefault(l => l.column == l_field) : null;
                    // A decoded lookup is added only when DecodeLookup is set and a lookup's
                    // column equals the field name exactly. It is named <field>_lookup. The
                    // single-value form is a correlated subselect on the lookup query. The
                    // multiselect form wraps both the stored list and each lookup value in commas
                    // before the like. Stored "3,12" becomes ",3,12,", which matches value 12
                    // through "%,12,%" but not value 1, and group_concat joins the matching
                    // descriptions with ", ".
                    if (l_lookup != null)
                        l_fields.Add(string.Format(l_lookup.is_multiselect ? "(select group_concat(l.{1}, ', ') from ({0}) l where ',' || {3} || ',' like '%,' || l.{2} || ',%') as {4}" : "(select l.{1} from ({0}) l where l.{2} = {3}) as {4}",
                            l_lookup.query, ValidateName(l_lookup.descField), ValidateName(l_lookup.valueField), ValidateName(l_table.Name) + "." + ValidateName(l_field), ValidateName(l_field + "_lookup")));
                }
            }

            // Filter and Sort are appended as SQL text exactly as given, after where and order by
            // respectively.
            string l_Query = string.Format("select {0} from {1}", string.Join(", ", l_fields), ValidateName(l_table.Name));
            if (!string.IsNullOrEmpty(p_par.Filter))
                l_Query += string.Format(" where {0}", p_par.Filter);
            if (!string.IsNullOrEmpty(p_par.Sort))
                l_Query += string.Format(" order by {0}", p_par.Sort);
            // Paging is added only when Take is positive, so Skip 5 with Take 0 produces no limit
            // or offset clause at all.
            if (p_par.Take > 0)
                l_Query += " " + GetSkipTakeClause(p_par.Skip, p_par.Take);
            return l_Query;
        }

        internal override async Task<List<string>> GetDBPrimaryKeyColumnsAsync(string p_Nome_Tabella, string p_Schema, bool p_sync)
        {
            var l_ret = new List<string>();
            StringBuilder l_sb = new StringBuilder();
            l_sb.AppendFormat("PRAGMA table_info('{0}')", p_Nome_Tabella?.Replace("'", "''"));
            List<SQLiteTableInfo> l_dt;
            if (p_sync)
                l_dt = GetData<SQLiteTableInfo>(l_sb.ToString()).ToList();
            else
                l_dt = (await GetDataAsync<SQLiteTableInfo>(l_sb.ToString())).ToList(); ;

            l_ret.AddRange(l_dt.Where(x => x.pk).Select(x => x.name).ToList());
            return l_ret;
        }

        internal override async Task<List<DBColumnProperty>> GetDBTableColumnsAsync(string p_Nome_Tabella, string p_Nome_Schema, bool p_sync)
        {
            var l_ret = new List<DBColumnProperty>();
            StringBuilder l_sb = new StringBuilder();
            l_sb.AppendFormat("PRAGMA table_info('{0}')", p_Nome_Tabella?.Replace("'", "''"));
            StringBuilder sbAutoIncrement = new StringBuilder();
            sbAutoIncrement.AppendFormat(@"SELECT 1 FROM sqlite_master WHERE tbl_name='{0}' AND sql LIKE '%PRIMARY KEY AUTOINCREMENT%'", p_Nome_Tabella?.Replace("'", "''"));
            List<SQLiteTableInfo> l_dataList;
            bool? autoIncremet;

            if (p_sync)
            {
                l_dataList = GetData<SQLiteTableInfo>(l_sb.ToString()).ToList();

                // The check selects 1 only when that text is found. Below, IsIdentity depends only
                // on whether this result is non-null, combined with the column's pk flag.
                autoIncremet = GetDataSingle<bool?>(sbAutoIncrement.ToString());
            }
            else
            {
                l_dataList = (await GetDataAsync<SQLiteTableInfo>(l_sb.ToString())).ToList();
                autoIncremet = await GetDataSingleAsync<bool?>(sbAutoIncrement.ToString());
            }

            foreach (var l_data in l_dataList)
            {
                // The pattern matches a parenthesised size together with any spaces before it.
                // Removing it leaves the bare type name, and its first group keeps the size text.
                // "varchar (10)" gives type "varchar" and size "10", "decimal(10,2)" gives size
                // "10,2", and a type without parentheses leaves size null.
                Regex regex = new Regex(@"\s*\((.*?)\)"); // "varchar(10)" come "varchar (10)"
                string type = regex.Replace(l_data.type, String.Empty);
                var match = regex.Match(l_data.type);
                string size = null;
                if (match.Success)
                {
                    size = match.Groups[1].Value;
                }
                DBColumnProperty l_Ret = new DBColumnProperty
                {
                    ColumnName = l_data.name,
                    ColumnDefault = l_data.dflt_value,
                    DataType = type,
                    IsNullable = !l_data.notnull,
                    IsIdentity = autoIncremet != null && l_data.pk, // solo la chiave "integer primary key autoincrement"
                    Size = MDBUtilities.ToInt(size)
                };
                l_ret.Add(l_Ret);
            }

            return l_ret;
        }

        /// <summary>
        /// Creates a view from a_sQuery as given and returns a table object bound to the view's
        /// name.
        /// </summary>
        internal override MDBTable CreateView(string a_sName, string a_sQuery)
        {
            try
            {
                ExecuteCommand(string.Format("create view {0} as {1}", ValidateName(a_sName), a_sQuery));
                return new MDBTable(m_Application, a_sName, false);
            }
            catch (MDBException e)
            {
                // Only MDBException is caught and rewrapped with the view name, so other exception
                // types propagate unchanged.
                throw new MDBException(this, "[DbSQLiteProvider]: view [" + a_sName + "] can't be created. ", e);
            }
        }

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="a_Application">applicazione collegata</param>
        /// <param name="a_sConnectionString">stringa di connessione</param>
        public DbSQLiteProvider(MDBApplication a_Application, string a_sConnectionString)
            : base(a_Application, a_sConnectionString)
        {
            // The connection is opened in the constructor and the shared command is created from
            // it, so a failing connection string surfaces here rather than at the first query.
            m_Connection = new System.Data.SQLite.SQLiteConnection(a_sConnectionString, true);
            m_Connection.Open();
            m_Command = m_Connection.CreateCommand();
            m_eProvider = EDbProvider.SQLite;
        }

        /// <inheritdoc/>
        public override string DefaultSchema { get { return "main"; } }

        /// <inheritdoc/>
        public override string ObjToJson<T>(List<T> obj)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.ObjToJson' non implementata");
        }

        /// <inheritdoc/>
        public override async Task<string> GetTableSridAsync(string p_Nome_Tabella, string p_Schema = null)
        {
            // SRID dai metadati SpatiaLite (geometry_columns) se presenti, altrimenti nessuno (vale quello dell'applicazione)
            if (!await TableExistAsync("geometry_columns", false))
                return null;
            // Both sides are lower-cased, so the match on f_table_name ignores case. The scalar
            // result is converted to a string.
            return MDBUtilities.ToString(await ExecuteScalarAsync($"select srid from geometry_columns where lower(f_table_name) = lower({ValidateValue(p_Nome_Tabella)})"));
        }

        /// <inheritdoc/>
        public override string GetSkipTakeInfinite()
        {
            // in SQLite "offset" richiede "limit": -1 = nessun limite
            return "limit -1";
        }

        internal override async Task<bool> CheckIfObjectIsViewAsync(string p_Nome_Tabella, string p_Nome_Schema, bool p_sync)
        {
            if (!p_Nome_Schema.HasValue())
                p_Nome_Schema = DefaultSchema;

            bool l_isView;
            // EXISTS always yields exactly one row with 0 or 1, so the single-value read below
            // always has a value to convert to bool. The name is matched exactly, with single
            // quotes doubled.
            string l_Query = string.Format("SELECT EXISTS(SELECT name FROM sqlite_master WHERE type='view' AND name = '{0}')", p_Nome_Tabella?.Replace("'", "''"));
            if (p_sync)
                l_isView = GetDataSingle<bool>(l_Query);
            else
                l_isView = await GetDataSingleAsync<bool>(l_Query);
            return l_isView;
        }

        /// <inheritdoc/>
        public override string ValidateName(string a_sName)
        {
            // A null or empty name raises MDBException, because an object name is always required.
            if (string.IsNullOrEmpty(a_sName))
            {
                throw new MDBException(this, "data base object cann't be without a name.");
            }
            // Names containing a dot are handed to ValidateColumnParts instead of being wrapped
            // whole in backticks.
            if (a_sName.Contains('.'))
                return ValidateColumnParts(a_sName);
            // A plain name is quoted whole, so Name becomes `Name`.
            return $"`{a_sName}`";
        }

        /// <inheritdoc/>
        public override MDBTable CreateTable(string a_sTableName, MDBColumns a_Columns, bool a_bIsClass)
        {
            try
            {
                // The statement is built column by column, each column ending with a comma. The
                // last comma is trimmed before the closing parenthesis is added.
                string l_Query = string.Format("create table {0} (", ValidateName(a_sTableName));

                foreach (MDBColumn l_Col in a_Columns)
                {
                    l_Query += ValidateName(l_Col.Name) + " ";
                    if (l_Col.Real_AutoIncrement)
                    {
                        // SQLite allows AUTOINCREMENT only on an INTEGER PRIMARY KEY column, so
                        // autoincrement columns get this fixed declaration and skip the mapped
                        // type, nullability and unique flags.
                        l_Query += "integer primary key autoincrement,";
                    }
                    else
                    {
                        // Example: a non-null Int32 primary key named Id adds "`Id` int not null
                        // primary key ,", and the trailing comma of the last column is removed by
                        // TrimEnd.
                        l_Query += MapDataType(l_Col) + " ";

                        l_Query += (l_Col.Real_AllowDBNull ? "" : "not null ");
                        l_Query += (l_Col.Real_PrimaryKey ? "primary key " : "");
                        l_Query += (l_Col.Real_Unique ? "unique" : "");
                        l_Query += ",";
                    }
                }
                // The statement runs through the application's current DbProvider rather than
                // directly on this instance. The returned table wraps the name given by the
                // caller.
                m_Application.DbProvider.ExecuteCommand(l_Query.TrimEnd(',') + ")");
                return new MDBTable(m_Application, a_sTableName, false);
            }
            catch (MDBException e)
            {
                throw new MDBException(this, "[DbSQLiteProvider]: table [" + a_sTableName + "] can't be created. ", e);
            }
        }

        /// <inheritdoc/>
        public override void CreateColumn(MDBTable a_Table, MDBColumn a_Column)
        {
            // SQLite aggiunge colonne senza chiave primaria/unique; not null solo con un default
            try
            {
                // The added column's declaration is only its name and the type from MapDataType.
                // The column's nullability, key and unique flags are not written.
                string l_Query = string.Format("alter table {0} add column {1} {2}", ValidateName(a_Table.Name), ValidateName(a_Column.Name), MapDataType(a_Column));
                ExecuteCommand(l_Query);
            }
            catch (MDBException e)
            {
                throw new MDBException(this, "[DbSQLiteProvider]: column [" + a_Column.Name + "] can't be created. ", e);
            }
        }

        /// <inheritdoc/>
        public override string ValidateValue(object a_Value)
        {
            return base.ValidateValue(a_Value);
        }

        /// <inheritdoc/>
        public override string ValidateValue(object a_Value, EColumnDataType? a_DataType, string a_SRID = null)
        {
            // Without a data type, the value is converted by the one-argument overload.
            if (!a_DataType.HasValue)
            {
                return this.ValidateValue(a_Value);
            }

            // Null and DBNull both become the SQL NULL keyword for every data type.
            if (a_Value == null || a_Value == DBNull.Value)
                return "NULL";

            if (a_DataType.HasValue && a_DataType == EColumnDataType.DateTime)
            { 
                // DateTime values are written to whole seconds in "yyyy-MM-dd HH:mm:ss" form
                // inside DATETIME(...), then passed to strftime, so any fraction of a second is
                // dropped.
                return "strftime(DATETIME('" + Convert.ToDateTime(a_Value).ToString("yyyy-MM-dd HH:mm:ss") + "'))";
            }


            // All other typed values are converted by the base implementation.
            return base.ValidateValue(a_Value, a_DataType, null);
        }

        public override string ValidateValue(object a_Value, MDBColumn a_Column)
        {
            return base.ValidateValue(a_Value, a_Column);
        }

        /// <inheritdoc/>
        public override object GetIdentityValue(MDBTable a_Table)
        {
            // ultimo rowid inserito sulla connessione
            return ExecuteScalar(LastIdentitySql(a_Table.Name));
        }

        /// <inheritdoc/>
        internal override void Commit(DataTable a_DataTable, DataRow[] a_DataRows)
        {
            throw new NotImplementedException("Funzione 'DbSQLiteProvider.Commit' non implementata");
        }

        /// <inheritdoc/>
        internal override IDataParameter CreateParameter(string a_sParamName, object a_oValue)
        {
            // Parameters are created as SQLite-specific parameters so they can be attached to the
            // SQLite commands created by this provider.
            return new System.Data.SQLite.SQLiteParameter(a_sParamName, a_oValue);
        }

        /// <inheritdoc/>
        internal override async Task<int> InsertReportGetId(MDBReport a_Report, bool p_sync)
        {
            // Like GetAllTablesAsync, this opens the connection only when it was closed on entry
            // and closes it again in finally.
            bool l_connOpen = m_Connection.State == ConnectionState.Open;
            // Inserts one row into $$Reports and reads the new ID back through RETURNING in the
            // same statement. Simple reports store an empty class code. TableName is filled only
            // for simple reports not based on a query, and is an empty string otherwise. Every
            // value is turned into a literal by ValidateValue.
            string sQuery = $@"INSERT INTO {ValidateName("$$Reports")} ({ValidateName("Name")}, {ValidateName("Description")}, {ValidateName("ClassCode")}, {ValidateName("Layout")}, {ValidateName("PrintOrientation")}, {ValidateName("Columns")}, {ValidateName("LinkName")}, {ValidateName("LinkColumns")}, {ValidateName("Report")}, {ValidateName("Filter")}, {ValidateName("Simple")}, {ValidateName("TableName")}, {ValidateName("Enabled")}, {ValidateName("Standard")},{ValidateName("is_on_query")},{ValidateName("Codice")}, {ValidateName("note")}) VALUES ({ValidateValue(a_Report.Name)}, {ValidateValue(a_Report.Description)}, {ValidateValue(a_Report.Simple ? "" : a_Report.Class.Code)}, {ValidateValue(a_Report.Layout)}, {ValidateValue(a_Report.PrintOrientation)}, {ValidateValue(a_Report.ColumnString)}, {ValidateValue(a_Report.Link)}, {ValidateValue(a_Report.dcLinkString)}, {ValidateValue(a_Report.Report)}, {ValidateValue(a_Report.Filter)}, {ValidateValue(a_Report.Simple)}, {ValidateValue(a_Report.Simple && !a_Report.IsOnQuery ? a_Report.Table.Name : "")},  {ValidateValue(a_Report.Enabled)}, {ValidateValue(a_Report.Standard)}, {ValidateValue(a_Report.IsOnQuery)},{ValidateValue(a_Report.Codice)}, {ValidateValue(a_Report.Note)}) RETURNING {ValidateName("ID")}";
            try
            {
                if (!l_connOpen)
                {
                    if(p_sync) m_Connection.Open(); else await m_Connection.OpenAsync();
                }

                // The scalar is the ID returned by the insert, converted to an int.
                if (p_sync)
                    return MDBUtilities.ToInt(ExecuteScalar(sQuery));
                else
                    return MDBUtilities.ToInt(await ExecuteScalarAsync(sQuery));
            }
            finally
            {
                if (!l_connOpen) m_Connection.Close();
            }
        }
    }
}
