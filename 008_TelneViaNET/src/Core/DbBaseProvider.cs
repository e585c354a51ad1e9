using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Dapper;
using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.MultiSelect;

namespace TelneVia
{
    /// <summary>
    /// Classe base dei provider di database (SQLite, Access, ...).
    ///
    /// Contiene la logica ADO.NET comune: connessione, transazioni, comandi, letture con DataTable e con Dapper,
    /// scritture (insert/update/delete) composte con ValidateName/ValidateValue del provider.
    /// Le parti che dipendono dal dialetto SQL sono astratte e implementate dai provider.
    /// </summary>
    public abstract partial class DbBaseProvider : IDisposable
    {
        #region campi protetti usati dai provider
        protected DbConnection m_Connection;
        protected DbCommand m_Command;
        protected DbTransaction m_Transaction;
        protected EDbProvider m_eProvider = EDbProvider.Unknown;
        protected MDBApplication m_Application;
        #endregion

        private int m_nTransactionLevel;
        private bool m_bTransactionOpenedConnection;

        protected DbBaseProvider(MDBApplication a_Application, string a_sConnectionString)
        {
            m_Application = a_Application;
        }

        #region proprieta'
        /// <summary>Tipo di database del provider</summary>
        public EDbProvider DbProvider { get { return m_eProvider; } }

        /// <summary>Se vero le verifiche di sicurezza (permessi) non sono applicate</summary>
        public bool SkipSecurity { get; set; }

        /// <summary>Timeout dei comandi in secondi</summary>
        public int CommandTimeout { get; set; } = 30;

        /// <summary>Connessione ADO.NET del provider</summary>
        public DbConnection Connection { get { return m_Connection; } }

        /// <summary>Nome del database</summary>
        public virtual string DataBase
        {
            get
            {
                if (m_Connection == null) return null;
                if (!string.IsNullOrEmpty(m_Connection.Database) && m_Connection.Database != "main") return m_Connection.Database;
                string l_ds = m_Connection.DataSource;
                return string.IsNullOrEmpty(l_ds) ? m_Connection.Database : System.IO.Path.GetFileNameWithoutExtension(l_ds);
            }
        }

        /// <summary>Prefisso dei parametri nei comandi</summary>
        public virtual string PrefixParameterString { get { return "@"; } }

        /// <summary>Schema di default</summary>
        public abstract string DefaultSchema { get; }

        /// <summary>Indica se e' attiva una transazione</summary>
        public bool TransactionActive { get { return m_Transaction != null; } }

        /// <summary>Data e ora correnti lette dal database</summary>
        public DateTime Now
        {
            get
            {
                string l_sql;
                switch (m_eProvider)
                {
                    case EDbProvider.SQLite: l_sql = "select datetime('now','localtime')"; break;
                    case EDbProvider.MSAccess: l_sql = "select Now()"; break;
                    case EDbProvider.MSSqlServer: l_sql = "select getdate()"; break;
                    case EDbProvider.Oracle: l_sql = "select sysdate from dual"; break;
                    default: l_sql = "select current_timestamp"; break;
                }
                object l_val = ExecuteScalar(l_sql);
                if (l_val is DateTime l_dt) return l_dt;
                return DateTime.Parse(Convert.ToString(l_val, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region membri astratti (dialetto SQL del provider)
        public abstract MDBTable CreateTable(string a_sTableName, MDBColumns a_Columns, bool a_bIsClass);
        public abstract void CreateColumn(MDBTable a_Table, MDBColumn a_Column);
        internal abstract MDBTable CreateView(string a_sName, string a_sQuery);
        public abstract object GetIdentityValue(MDBTable a_Table);
        internal abstract void Commit(DataTable a_DataTable, DataRow[] a_DataRows);
        internal abstract IDataParameter CreateParameter(string a_sParamName, object a_oValue);
        public abstract DataTable GetTableDataFromStoredProcedure(string p_SP_Name, List<StoredProcedureParameter> p_Parameters);
        public abstract void ExecuteStoredProcedure(string p_SP_Name, List<StoredProcedureParameter> p_Parameters);
        public abstract int Get_MaxLegth(string p_TableName, string p_FieldName);
        public abstract int Delete_Cascade(string p_Nome_Tabella, string p_Filter);
        public abstract DbDataAdapter GetDataAdapter(string p_query);

        internal abstract Task<string> GetQueryAsync(GetData_Par p_par, bool p_sync);
        internal abstract Task<bool> TableExistAsync(string p_TableName, bool p_sync);
        internal abstract Task<List<string>> GetAllTablesAsync(bool p_sync);
        internal abstract Task<List<string>> GetDBPrimaryKeyColumnsAsync(string p_Nome_Tabella, bool p_sync);
        internal abstract Task<List<string>> GetDBPrimaryKeyColumnsAsync(string p_Nome_Tabella, string p_Schema, bool p_sync);
        internal abstract Task<List<DBColumnProperty>> GetDBTableColumnsAsync(string p_Nome_Tabella, string p_Nome_Schema, bool p_sync);
        internal abstract Task<int> InsertReportGetId(MDBReport a_Report, bool p_sync);
        public abstract Task<string> GetTableSridAsync(string p_Nome_Tabella, string p_Schema = null);
        public abstract int GetRowNumber(string p_Nome_Tabella, string p_CampoChiave, object p_ValoreCampoChiave, string p_Filtro, string p_Sort);
        public abstract string GetSkipTakeClause(int p_skip, int p_take);
        public abstract string GetSkipTakeInfinite();
        public abstract string GetDateUtcToLocal(string p_Data_Field);
        public abstract string GetGeomToWKT(string p_geomColumn, string p_alias = null);
        public abstract string GeomFromWKT(string p_wkt, string p_srid = null);
        public abstract string GeomIntersects(string p_geom1, string p_geom2);
        public abstract string GeomIntersectsWKT(string p_geom, string p_wkt, string p_srid = null);
        public abstract string GeomDistance(string p_geom1, string p_geom2);
        public abstract string GeomDistanceWKT(string p_geom, string p_wkt);
        public abstract string GeomLength(string p_geom);
        public abstract string GeomLengthNoVal(string p_geom);
        public abstract string GeomArea(string p_geom);
        public abstract string GeomCoordX(string p_geom);
        public abstract string GeomCoordY(string p_geom);
        public abstract string GeomCoordZ(string p_geom);
        public abstract string GeomCoordXWKT(string p_wkt);
        public abstract string GeomCoordYWKT(string p_wkt);
        public abstract string GeomCoordZWKT(string p_wkt);
        public abstract string ObjToJson<T>(List<T> obj);
        #endregion

        #region nomi e valori
        /// <summary>Quota un nome (tabella, campo) secondo il dialetto del provider</summary>
        public abstract string ValidateName(string a_sName);

        /// <summary>Quota il nome di colonna di una ColumnProperty</summary>
        public virtual string ValidateName(ColumnProperty p_columnProperty)
        {
            return ValidateName(p_columnProperty.ColumnName);
        }

        /// <summary>Quota ogni parte di un nome composto (schema.tabella.campo)</summary>
        protected string ValidateColumnParts(string a_sName)
        {
            return string.Join(".", a_sName.Split('.').Select(p => p.Trim() == "*" ? "*" : ValidateName(p.Trim())));
        }

        /// <summary>Rende un valore come letterale SQL</summary>
        public virtual string ValidateValue(object a_Value)
        {
            if (a_Value == null || a_Value == DBNull.Value)
                return "NULL";
            switch (a_Value)
            {
                case string l_s:
                    return "'" + l_s.Replace("'", "''") + "'";
                case char l_c:
                    return "'" + (l_c == '\'' ? "''" : l_c.ToString()) + "'";
                case bool l_b:
                    return l_b ? "1" : "0";
                case DateTime l_dt:
                    return "'" + l_dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                case DateTimeOffset l_dto:
                    return "'" + l_dto.ToString("yyyy-MM-dd HH:mm:sszzz", CultureInfo.InvariantCulture) + "'";
                case TimeSpan l_ts:
                    return "'" + l_ts.ToString("c", CultureInfo.InvariantCulture) + "'";
                case Guid l_g:
                    return "'" + l_g.ToString() + "'";
                case byte[] l_bytes:
                    return "X'" + BitConverter.ToString(l_bytes).Replace("-", "") + "'";
                case Enum l_e:
                    return Convert.ToInt64(l_e).ToString(CultureInfo.InvariantCulture);
                case IFormattable l_f:
                    return l_f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return "'" + a_Value.ToString().Replace("'", "''") + "'";
            }
        }

        /// <summary>Rende un valore come letterale SQL secondo il tipo della colonna</summary>
        public virtual string ValidateValue(object a_Value, MDBColumn a_Column)
        {
            if (a_Column == null)
                return ValidateValue(a_Value);
            if (a_Value == null || a_Value == DBNull.Value)
                return "NULL";
            return ValidateValue(a_Value, (EColumnDataType?)a_Column.DataType, null);
        }

        /// <summary>Rende un valore come letterale SQL secondo il tipo indicato</summary>
        public virtual string ValidateValue(object a_Value, EColumnDataType? a_DataType, string a_SRID = null)
        {
            if (a_Value == null || a_Value == DBNull.Value)
                return "NULL";
            if (!a_DataType.HasValue)
                return ValidateValue(a_Value);
            switch (a_DataType.Value)
            {
                case EColumnDataType.Int:
                    if (a_Value is string l_si)
                    {
                        if (string.IsNullOrWhiteSpace(l_si)) return "NULL";
                        return long.Parse(l_si.Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    }
                    if (a_Value is bool l_bi) return l_bi ? "1" : "0";
                    return Convert.ToInt64(a_Value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case EColumnDataType.Float:
                    if (a_Value is string l_sf)
                    {
                        if (string.IsNullOrWhiteSpace(l_sf)) return "NULL";
                        return MDBUtilities.ToDouble(l_sf).ToString("R", CultureInfo.InvariantCulture);
                    }
                    return Convert.ToDouble(a_Value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
                case EColumnDataType.Boolean:
                    return MDBUtilities.ToBool(a_Value) ? "1" : "0";
                case EColumnDataType.Date:
                case EColumnDataType.DateTime:
                case EColumnDataType.Time:
                    {
                        DateTime l_dt;
                        if (a_Value is DateTime d) l_dt = d;
                        else if (a_Value is string s)
                        {
                            if (string.IsNullOrWhiteSpace(s)) return "NULL";
                            l_dt = DateTime.Parse(s, CultureInfo.CurrentCulture);
                        }
                        else l_dt = Convert.ToDateTime(a_Value, CultureInfo.InvariantCulture);
                        string l_fmt = a_DataType.Value == EColumnDataType.Date ? "yyyy-MM-dd" : (a_DataType.Value == EColumnDataType.Time ? "HH:mm:ss" : "yyyy-MM-dd HH:mm:ss");
                        return "'" + l_dt.ToString(l_fmt, CultureInfo.InvariantCulture) + "'";
                    }
                case EColumnDataType.SqlGeometry:
                    {
                        string l_wkt = a_Value is byte[] l_wkb
                            ? new NetTopologySuite.IO.WKBReader().Read(l_wkb).AsText()
                            : a_Value.ToString();
                        return GeomFromWKT(ValidateValue(l_wkt), a_SRID);
                    }
                case EColumnDataType.Char:
                case EColumnDataType.Memo:
                    return ValidateValue(Convert.ToString(a_Value, CultureInfo.InvariantCulture));
                default:
                    return ValidateValue(a_Value);
            }
        }

        /// <summary>Verifica che un valore sia compatibile con la colonna (obbligatorieta' e tipo)</summary>
        protected bool CheckRequiredValue(object a_Value, MDBColumn a_Column)
        {
            bool l_bEmpty = a_Value == null || a_Value == DBNull.Value || (a_Value is string l_s && l_s.Length == 0);
            if (l_bEmpty)
                return a_Column.Real_AllowDBNull || a_Column.Real_AutoIncrement;
            switch (a_Column.DataType)
            {
                case EColumnDataType.Int:
                    return a_Value is IConvertible && long.TryParse(Convert.ToString(a_Value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out _)
                        || a_Value is bool;
                case EColumnDataType.Float:
                    return a_Value is IConvertible && double.TryParse(Convert.ToString(a_Value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out _)
                        || (a_Value is string l_f && double.TryParse(l_f, NumberStyles.Float, CultureInfo.CurrentCulture, out _));
                case EColumnDataType.Date:
                case EColumnDataType.DateTime:
                case EColumnDataType.Time:
                    return a_Value is DateTime || DateTime.TryParse(a_Value.ToString(), out _);
                default:
                    return true;
            }
        }
        #endregion

        #region connessione
        /// <summary>Apre la connessione se chiusa; restituisce vero se l'ha aperta</summary>
        protected bool EnsureOpen()
        {
            if (m_Connection.State == ConnectionState.Open) return false;
            if (m_Connection.State != ConnectionState.Closed) m_Connection.Close();
            m_Connection.Open();
            return true;
        }

        protected async Task<bool> EnsureOpenAsync()
        {
            if (m_Connection.State == ConnectionState.Open) return false;
            if (m_Connection.State != ConnectionState.Closed) m_Connection.Close();
            await m_Connection.OpenAsync();
            return true;
        }

        /// <summary>Chiude la connessione se era stata aperta dall'operazione e non c'e' una transazione</summary>
        protected void ReleaseOpen(bool p_opened)
        {
            if (p_opened && m_Transaction == null && m_Connection.State != ConnectionState.Closed)
                m_Connection.Close();
        }

        public void OpenConnection()
        {
            if (m_Connection.State != ConnectionState.Open) m_Connection.Open();
        }

        public async Task OpenConnectionAsync()
        {
            if (m_Connection.State != ConnectionState.Open) await m_Connection.OpenAsync();
        }

        public void CloseConnection()
        {
            if (m_Transaction == null && m_Connection.State != ConnectionState.Closed) m_Connection.Close();
        }

        /// <summary>Nuovo comando sulla connessione e transazione correnti</summary>
        protected DbCommand NewCommand(string a_sSql)
        {
            DbCommand l_cmd = m_Connection.CreateCommand();
            l_cmd.CommandText = a_sSql;
            l_cmd.Transaction = m_Transaction;
            l_cmd.CommandTimeout = CommandTimeout;
            return l_cmd;
        }

        public void Dispose()
        {
            if (m_Transaction != null)
            {
                try { m_Transaction.Rollback(); } catch (Exception) { }
                m_Transaction.Dispose();
                m_Transaction = null;
            }
            m_Command?.Dispose();
            m_Connection?.Dispose();
        }
        #endregion

        #region transazioni
        /// <summary>Inizia una transazione (le chiamate annidate restano nella stessa transazione)</summary>
        public void BeginTransaction()
        {
            if (m_Transaction == null)
            {
                m_bTransactionOpenedConnection = EnsureOpen();
                m_Transaction = m_Connection.BeginTransaction();
                m_nTransactionLevel = 0;
            }
            m_nTransactionLevel++;
        }

        /// <summary>Conferma la transazione quando si chiude il livello piu' esterno</summary>
        public void CommitTransaction()
        {
            if (m_Transaction == null) return;
            m_nTransactionLevel--;
            if (m_nTransactionLevel > 0) return;
            try
            {
                m_Transaction.Commit();
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>Annulla la transazione attiva (tutti i livelli)</summary>
        public void RollbackTransaction()
        {
            if (m_Transaction == null) return;
            try
            {
                if (m_Transaction.Connection != null)
                    m_Transaction.Rollback();
            }
            finally
            {
                EndTransaction();
            }
        }

        private void EndTransaction()
        {
            m_Transaction.Dispose();
            m_Transaction = null;
            m_nTransactionLevel = 0;
            if (m_bTransactionOpenedConnection) m_Connection.Close();
            m_bTransactionOpenedConnection = false;
        }
        #endregion

        #region comandi
        /// <summary>Esegue un comando e restituisce le righe interessate</summary>
        public int ExecuteCommand(string a_sSql)
        {
            bool l_opened = EnsureOpen();
            try
            {
                using (DbCommand l_cmd = NewCommand(a_sSql))
                    return l_cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "ExecuteCommand: " + a_sSql, ex);
            }
            finally { ReleaseOpen(l_opened); }
        }

        public async Task<int> ExecuteCommandAsync(string a_sSql)
        {
            bool l_opened = await EnsureOpenAsync();
            try
            {
                using (DbCommand l_cmd = NewCommand(a_sSql))
                    return await l_cmd.ExecuteNonQueryAsync();
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "ExecuteCommand: " + a_sSql, ex);
            }
            finally { ReleaseOpen(l_opened); }
        }

        /// <summary>Esegue un comando e restituisce il primo valore</summary>
        public object ExecuteScalar(string a_sSql)
        {
            bool l_opened = EnsureOpen();
            try
            {
                using (DbCommand l_cmd = NewCommand(a_sSql))
                    return l_cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "ExecuteScalar: " + a_sSql, ex);
            }
            finally { ReleaseOpen(l_opened); }
        }

        public async Task<object> ExecuteScalarAsync(string a_sSql)
        {
            bool l_opened = await EnsureOpenAsync();
            try
            {
                using (DbCommand l_cmd = NewCommand(a_sSql))
                    return await l_cmd.ExecuteScalarAsync();
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "ExecuteScalar: " + a_sSql, ex);
            }
            finally { ReleaseOpen(l_opened); }
        }

        /// <summary>Apre un reader sulla query; se la connessione era chiusa si chiude con il reader</summary>
        public DbDataReader ExecuteSelect(string a_sSql)
        {
            bool l_opened = EnsureOpen();
            DbCommand l_cmd = NewCommand(a_sSql);
            return l_cmd.ExecuteReader(l_opened && m_Transaction == null ? CommandBehavior.CloseConnection : CommandBehavior.Default);
        }

        public async Task<DbDataReader> ExecuteSelectAsync(string a_sSql)
        {
            bool l_opened = await EnsureOpenAsync();
            DbCommand l_cmd = NewCommand(a_sSql);
            return await l_cmd.ExecuteReaderAsync(l_opened && m_Transaction == null ? CommandBehavior.CloseConnection : CommandBehavior.Default);
        }

        /// <summary>
        /// Esegue una lista di comandi a blocchi di p_batchSize in una transazione.
        /// p_progress(blocco, totale blocchi, comandi eseguiti nel blocco)
        /// </summary>
        public async Task ExecuteBulkCommandAsync(List<string> p_commands, int p_batchSize, Action<int, int, int> p_progress = null, bool p_useTransaction = true)
        {
            if (p_commands == null || p_commands.Count == 0) return;
            if (p_batchSize <= 0) p_batchSize = p_commands.Count;
            int l_tot = (p_commands.Count + p_batchSize - 1) / p_batchSize;
            bool l_ownTransaction = p_useTransaction && m_Transaction == null;
            bool l_opened = await EnsureOpenAsync();
            if (l_ownTransaction) BeginTransaction();
            try
            {
                for (int i = 0; i < l_tot; i++)
                {
                    List<string> l_part = p_commands.Skip(i * p_batchSize).Take(p_batchSize).ToList();
                    string l_sql = string.Join(";\n", l_part.Select(c => c.TrimEnd().TrimEnd(';')));
                    if (m_eProvider == EDbProvider.MSAccess)
                    {
                        // Access non accetta piu' comandi in un solo testo
                        foreach (string l_single in l_part)
                            using (DbCommand l_cmd = NewCommand(l_single))
                                await l_cmd.ExecuteNonQueryAsync();
                    }
                    else
                    {
                        using (DbCommand l_cmd = NewCommand(l_sql))
                            await l_cmd.ExecuteNonQueryAsync();
                    }
                    p_progress?.Invoke(i + 1, l_tot, l_part.Count);
                }
                if (l_ownTransaction) CommitTransaction();
            }
            catch (Exception ex)
            {
                if (l_ownTransaction) RollbackTransaction();
                throw new MDBException(this, "ExecuteBulkCommand", ex);
            }
            finally { ReleaseOpen(l_opened); }
        }
        #endregion

        #region letture DataTable
        /// <summary>Legge il risultato di una query in una DataTable (con le chiavi primarie, senza vincoli)</summary>
        public virtual DataTable GetTableData(string a_sQuery)
        {
            bool l_opened = EnsureOpen();
            try
            {
                DataSet l_ds = new DataSet { EnforceConstraints = false };
                using (DbDataAdapter l_da = GetDataAdapter(a_sQuery))
                {
                    l_da.SelectCommand.Transaction = m_Transaction;
                    l_da.SelectCommand.CommandTimeout = CommandTimeout;
                    l_da.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    l_da.Fill(l_ds);
                }
                DataTable l_dt = l_ds.Tables.Count > 0 ? l_ds.Tables[0] : new DataTable();
                l_ds.Tables.Remove(l_dt);
                return l_dt;
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "GetTableData: " + a_sQuery, ex);
            }
            finally { ReleaseOpen(l_opened); }
        }

        public DataTable GetTableData(GetData_Par p_par)
        {
            return GetTableData(GetQuery(p_par));
        }

        public async Task<DataTable> GetTableDataAsync(string a_sQuery)
        {
            bool l_opened = await EnsureOpenAsync();
            try
            {
                using (DbCommand l_cmd = NewCommand(a_sQuery))
                using (DbDataReader l_rd = await l_cmd.ExecuteReaderAsync())
                {
                    DataSet l_ds = new DataSet { EnforceConstraints = false };
                    DataTable l_dt = new DataTable();
                    l_ds.Tables.Add(l_dt);
                    l_dt.Load(l_rd);
                    l_ds.Tables.Remove(l_dt);
                    return l_dt;
                }
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "GetTableData: " + a_sQuery, ex);
            }
            finally { ReleaseOpen(l_opened); }
        }

        public async Task<DataTable> GetTableDataAsync(GetData_Par p_par)
        {
            return await GetTableDataAsync(await GetQueryAsync(p_par));
        }

        /// <summary>Carica lo schema (colonne e chiavi) della tabella nella sua CoreTable</summary>
        internal void LoadColumns(MDBTable a_Table)
        {
            bool l_opened = EnsureOpen();
            try
            {
                using (DbDataAdapter l_da = GetDataAdapter("select * from " + QualifiedName(a_Table.DbSchema, a_Table.Name) + " where 1 = 0"))
                {
                    l_da.SelectCommand.Transaction = m_Transaction;
                    l_da.FillSchema(a_Table.CoreTable, SchemaType.Source);
                }
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "LoadColumns: " + a_Table.Name, ex);
            }
            finally { ReleaseOpen(l_opened); }
        }

        internal async Task LoadColumnsAsync(MDBTable a_Table)
        {
            bool l_opened = await EnsureOpenAsync();
            try
            {
                using (DbCommand l_cmd = NewCommand("select * from " + QualifiedName(a_Table.DbSchema, a_Table.Name) + " where 1 = 0"))
                using (DbDataReader l_rd = await l_cmd.ExecuteReaderAsync(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
                {
                    a_Table.CoreTable.Load(l_rd);
                }
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "LoadColumns: " + a_Table.Name, ex);
            }
            finally { ReleaseOpen(l_opened); }
        }

        private string QualifiedName(string p_schema, string p_name)
        {
            if (string.IsNullOrEmpty(p_schema) || p_schema == DefaultSchema) return ValidateName(p_name);
            return ValidateName(p_schema) + "." + ValidateName(p_name);
        }
        #endregion

        #region letture Dapper
        public IEnumerable<T> GetData<T>(string a_sQuery)
        {
            try
            {
                return m_Connection.Query<T>(a_sQuery, null, m_Transaction, true, CommandTimeout).ToList();
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "GetData: " + a_sQuery, ex);
            }
        }

        public async Task<IEnumerable<T>> GetDataAsync<T>(string a_sQuery)
        {
            try
            {
                return (await m_Connection.QueryAsync<T>(a_sQuery, null, m_Transaction, CommandTimeout)).ToList();
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "GetData: " + a_sQuery, ex);
            }
        }

        public T GetDataSingle<T>(string a_sQuery)
        {
            try
            {
                return m_Connection.QueryFirstOrDefault<T>(a_sQuery, null, m_Transaction, CommandTimeout);
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "GetDataSingle: " + a_sQuery, ex);
            }
        }

        public async Task<T> GetDataSingleAsync<T>(string a_sQuery)
        {
            try
            {
                return await m_Connection.QueryFirstOrDefaultAsync<T>(a_sQuery, null, m_Transaction, CommandTimeout);
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "GetDataSingle: " + a_sQuery, ex);
            }
        }

        /// <summary>
        /// Esegue una query "custom" applicando ordinamento e paginazione dei parametri:
        /// restituisce il totale delle righe e la pagina richiesta come List&lt;T&gt;.
        /// </summary>
        public async Task<BaseQueryRespApiModel> GetCustomQueryRespAsync<T>(DataParams p_params, StringBuilder p_sql)
        {
            string l_base = p_sql.ToString();
            var l_resp = new BaseQueryRespApiModel();
            l_resp.Total = MDBUtilities.ToInt(await ExecuteScalarAsync("select count(*) from (" + l_base + ") q_count"));
            string l_sql = "select * from (" + l_base + ") q_data";
            string l_sort = p_params?.getSortExpression(m_Application);
            if (!string.IsNullOrEmpty(l_sort))
                l_sql += " order by " + l_sort;
            if (p_params != null && p_params.take > 0)
                l_sql += " " + GetSkipTakeClause(p_params.skip, p_params.take);
            l_resp.Data = (await GetDataAsync<T>(l_sql)).ToList();
            return l_resp;
        }
        #endregion

        #region query
        public string GetQuery(GetData_Par p_par)
        {
            return GetQueryAsync(p_par, true).GetAwaiter().GetResult();
        }

        public Task<string> GetQueryAsync(GetData_Par p_par)
        {
            return GetQueryAsync(p_par, false);
        }

        private string GetQueryTotalCountSql(GetQueryTotalCount_Par p_par)
        {
            string l_from = QualifiedName(p_par.Schema ?? p_par.Table.DbSchema, p_par.Table.Name);
            string l_where = string.IsNullOrEmpty(p_par.Filter) ? "" : " where " + p_par.Filter;
            if (string.IsNullOrEmpty(p_par.GroupBy))
                return "select count(*) from " + l_from + l_where;
            return "select count(*) from (select " + p_par.GroupBy + " from " + l_from + l_where + " group by " + p_par.GroupBy + ") q_count";
        }

        public int GetQueryTotalCount(GetQueryTotalCount_Par p_par)
        {
            return MDBUtilities.ToInt(ExecuteScalar(GetQueryTotalCountSql(p_par)));
        }

        public async Task<int> GetQueryTotalCountAsync(GetQueryTotalCount_Par p_par)
        {
            return MDBUtilities.ToInt(await ExecuteScalarAsync(GetQueryTotalCountSql(p_par)));
        }
        #endregion

        #region scritture
        private string FormValues(MDBMapSingle p_item)
        {
            return ValidateValue(p_item.Value, p_item.CustomDataType, p_item.SRID);
        }

        private string InsertSql(string p_schema, string p_table, MDBMap p_values)
        {
            if (p_values == null || p_values.Count == 0)
                throw new MDBException(this, "ExecuteInsert: no values for table " + p_table);
            return string.Format("insert into {0} ({1}) values ({2})",
                QualifiedName(p_schema, p_table),
                string.Join(", ", p_values.Select(v => ValidateName(v.Key))),
                string.Join(", ", p_values.Select(FormValues)));
        }

        private string WhereSql(MDBMap p_keys)
        {
            if (p_keys == null || p_keys.Count == 0) return "";
            return " where " + string.Join(" and ", p_keys.Select(k =>
                k.Value == null || k.Value == DBNull.Value ? ValidateName(k.Key) + " is null" : ValidateName(k.Key) + " = " + FormValues(k)));
        }

        /// <summary>Inserisce un record</summary>
        public void ExecuteInsert(string p_TableName, MDBMap p_Values)
        {
            ExecuteCommand(InsertSql(null, p_TableName, p_Values));
        }

        public async Task ExecuteInsertAsync(string p_TableName, MDBMap p_Values)
        {
            await ExecuteCommandAsync(InsertSql(null, p_TableName, p_Values));
        }

        /// <summary>Inserisce un record nella tabella dello schema indicato</summary>
        public void ExecuteInsert(ExecuteInsert_Par p_par)
        {
            ExecuteCommand(InsertSql(p_par.Schema, p_par.TableName, p_par.Values));
        }

        public async Task ExecuteInsertAsync(ExecuteInsert_Par p_par)
        {
            await ExecuteCommandAsync(InsertSql(p_par.Schema, p_par.TableName, p_par.Values));
        }

        /// <summary>Inserisce un record (come riga di dati, es. storico note)</summary>
        public void InsertDataRow(string p_TableName, MDBMap p_Values)
        {
            ExecuteInsert(p_TableName, p_Values);
        }

        /// <summary>Query che legge l'ultimo identificativo generato sulla connessione</summary>
        protected virtual string LastIdentitySql(string p_TableName)
        {
            switch (m_eProvider)
            {
                case EDbProvider.SQLite: return "select last_insert_rowid()";
                case EDbProvider.MSAccess: return "select @@IDENTITY";
                case EDbProvider.MSSqlServer: return "select SCOPE_IDENTITY()";
                case EDbProvider.MySql: return "select LAST_INSERT_ID()";
                case EDbProvider.PostgreSql: return "select lastval()";
                default: return "select @@IDENTITY";
            }
        }

        private async Task<int> ExecuteInsert_GetIdentityAsync(ExecuteInsert_GetIdentity_Par p_par, bool p_sync)
        {
            bool l_opened = p_sync ? EnsureOpen() : await EnsureOpenAsync();
            try
            {
                string l_sql = InsertSql(p_par.Schema, p_par.TableName, p_par.Values);
                if (p_sync) ExecuteCommand(l_sql); else await ExecuteCommandAsync(l_sql);
                string l_idSql = LastIdentitySql(p_par.TableName);
                object l_id = p_sync ? ExecuteScalar(l_idSql) : await ExecuteScalarAsync(l_idSql);
                return MDBUtilities.ToInt(l_id);
            }
            finally { ReleaseOpen(l_opened); }
        }

        /// <summary>Inserisce un record e restituisce l'identificativo generato</summary>
        public int ExecuteInsert_GetIdentity(ExecuteInsert_GetIdentity_Par p_par)
        {
            return ExecuteInsert_GetIdentityAsync(p_par, true).GetAwaiter().GetResult();
        }

        public Task<int> ExecuteInsert_GetIdentityAsync(ExecuteInsert_GetIdentity_Par p_par)
        {
            return ExecuteInsert_GetIdentityAsync(p_par, false);
        }

        public int ExecuteInsert_GetIdentity(string p_TableName, MDBMap p_Values)
        {
            return ExecuteInsert_GetIdentity(new ExecuteInsert_GetIdentity_Par { TableName = p_TableName, Values = p_Values });
        }

        /// <summary>Aggiorna un campo dei record che soddisfano il filtro</summary>
        public virtual void UpdateField(string p_TableName, string p_FieldName, object p_Value, string p_Filter)
        {
            string l_sql = string.Format("update {0} set {1} = {2}", ValidateName(p_TableName), ValidateName(p_FieldName), ValidateValue(p_Value));
            if (!string.IsNullOrEmpty(p_Filter)) l_sql += " where " + p_Filter;
            ExecuteCommand(l_sql);
        }

        private string UpdateSql(string p_schema, string p_table, MDBMap p_values, MDBMap p_keys)
        {
            if (p_values == null || p_values.Count == 0)
                throw new MDBException(this, "UpdateFields: no values for table " + p_table);
            return string.Format("update {0} set {1}{2}",
                QualifiedName(p_schema, p_table),
                string.Join(", ", p_values.Select(v => ValidateName(v.Key) + " = " + FormValues(v))),
                WhereSql(p_keys));
        }

        /// <summary>Aggiorna i campi indicati nei record individuati dalle chiavi</summary>
        public void UpdateFields(string p_TableName, MDBMap p_Values, MDBMap p_Keys)
        {
            ExecuteCommand(UpdateSql(null, p_TableName, p_Values, p_Keys));
        }

        public void UpdateFields(UpdateFields_Par p_par)
        {
            ExecuteCommand(UpdateSql(p_par.Schema, p_par.TableName, p_par.Values, p_par.Filter));
        }

        public async Task UpdateFieldsAsync(string p_TableName, MDBMap p_Values, MDBMap p_Keys)
        {
            await ExecuteCommandAsync(UpdateSql(null, p_TableName, p_Values, p_Keys));
        }

        public async Task UpdateFieldsAsync(UpdateFields_Par p_par)
        {
            await ExecuteCommandAsync(UpdateSql(p_par.Schema, p_par.TableName, p_par.Values, p_par.Filter));
        }

        private string DeleteSql(Delete_Par p_par)
        {
            string l_sql = "delete from " + QualifiedName(p_par.Schema, p_par.TableName);
            if (p_par.Filter != null && p_par.Filter.Count > 0)
            {
                l_sql += WhereSql(p_par.Filter);
                if (!string.IsNullOrEmpty(p_par.FilterString)) l_sql += " and (" + p_par.FilterString + ")";
            }
            else if (!string.IsNullOrEmpty(p_par.FilterString))
                l_sql += " where " + p_par.FilterString;
            return l_sql;
        }

        /// <summary>Cancella i record che soddisfano il filtro</summary>
        public void Delete(string p_TableName, string p_Filter)
        {
            ExecuteCommand(DeleteSql(new Delete_Par { TableName = p_TableName, FilterString = p_Filter }));
        }

        public void Delete(string p_TableName, MDBMap p_Keys)
        {
            ExecuteCommand(DeleteSql(new Delete_Par { TableName = p_TableName, Filter = p_Keys }));
        }

        public void Delete(Delete_Par p_par)
        {
            ExecuteCommand(DeleteSql(p_par));
        }

        public async Task DeleteAsync(Delete_Par p_par)
        {
            await ExecuteCommandAsync(DeleteSql(p_par));
        }
        #endregion

        #region struttura del database
        public bool TableExist(string p_TableName)
        {
            return TableExistAsync(p_TableName, true).GetAwaiter().GetResult();
        }

        /// <summary>Verifica l'esistenza di una colonna (i provider possono specializzarla)</summary>
        internal virtual async Task<bool> ColumnExistAsync(string p_TableName, string p_ColumnName, bool p_sync)
        {
            if (string.IsNullOrWhiteSpace(p_TableName) || string.IsNullOrWhiteSpace(p_ColumnName)) return false;
            List<DBColumnProperty> l_cols = await GetDBTableColumnsAsync(p_TableName, null, p_sync);
            return l_cols.Any(c => string.Equals(c.ColumnName, p_ColumnName, StringComparison.OrdinalIgnoreCase));
        }

        public bool ColumnExist(string p_TableName, string p_ColumnName)
        {
            return ColumnExistAsync(p_TableName, p_ColumnName, true).GetAwaiter().GetResult();
        }

        public List<string> GetAllTables()
        {
            return GetAllTablesAsync(true).GetAwaiter().GetResult();
        }

        public Task<List<string>> GetAllTablesAsync()
        {
            return GetAllTablesAsync(false);
        }

        public List<string> GetDBPrimaryKeyColumns(string p_Nome_Tabella)
        {
            return GetDBPrimaryKeyColumnsAsync(p_Nome_Tabella, true).GetAwaiter().GetResult();
        }

        public List<string> GetDBPrimaryKeyColumns(string p_Nome_Tabella, string p_Schema)
        {
            return GetDBPrimaryKeyColumnsAsync(p_Nome_Tabella, p_Schema, true).GetAwaiter().GetResult();
        }

        public Task<List<string>> GetDBPrimaryKeyColumnsAsync(string p_Nome_Tabella)
        {
            return GetDBPrimaryKeyColumnsAsync(p_Nome_Tabella, false);
        }

        public Task<List<string>> GetDBPrimaryKeyColumnsAsync(string p_Nome_Tabella, string p_Schema)
        {
            return GetDBPrimaryKeyColumnsAsync(p_Nome_Tabella, p_Schema, false);
        }

        public List<DBColumnProperty> GetDBTableColumns(string p_Nome_Tabella, string p_Nome_Schema)
        {
            return GetDBTableColumnsAsync(p_Nome_Tabella, p_Nome_Schema, true).GetAwaiter().GetResult();
        }

        public Task<List<DBColumnProperty>> GetDBTableColumnsAsync(string p_Nome_Tabella, string p_Nome_Schema)
        {
            return GetDBTableColumnsAsync(p_Nome_Tabella, p_Nome_Schema, false);
        }

        /// <summary>Vero se l'oggetto e' una vista (i provider possono specializzarla)</summary>
        internal virtual async Task<bool> CheckIfObjectIsViewAsync(string p_Nome_Tabella, string p_Nome_Schema, bool p_sync)
        {
            bool l_opened = p_sync ? EnsureOpen() : await EnsureOpenAsync();
            try
            {
                DataTable l_views = m_Connection.GetSchema("Views");
                string l_col = l_views.Columns.Contains("TABLE_NAME") ? "TABLE_NAME" : l_views.Columns[l_views.Columns.Count > 2 ? 2 : 0].ColumnName;
                return l_views.Rows.Cast<DataRow>().Any(r => string.Equals(Convert.ToString(r[l_col]), p_Nome_Tabella, StringComparison.OrdinalIgnoreCase));
            }
            finally { ReleaseOpen(l_opened); }
        }

        public bool CheckIfObjectIsView(string p_Nome_Tabella, string p_Nome_Schema)
        {
            return CheckIfObjectIsViewAsync(p_Nome_Tabella, p_Nome_Schema, true).GetAwaiter().GetResult();
        }

        public Task<bool> CheckIfObjectIsViewAsync(string p_Nome_Tabella, string p_Nome_Schema)
        {
            return CheckIfObjectIsViewAsync(p_Nome_Tabella, p_Nome_Schema, false);
        }

        private async Task<string> GetIdentityColumnAsync(string p_TableName, bool p_sync)
        {
            List<DBColumnProperty> l_cols = await GetDBTableColumnsAsync(p_TableName, null, p_sync);
            List<string> l_keys = await GetDBPrimaryKeyColumnsAsync(p_TableName, p_sync);
            DBColumnProperty l_id = l_cols.FirstOrDefault(c => c.IsIdentity && l_keys.Contains(c.ColumnName))
                ?? l_cols.FirstOrDefault(c => l_keys.Count == 1 && c.ColumnName == l_keys[0] && (c.DataType ?? "").ToLower().Contains("int"));
            return l_id?.ColumnName;
        }

        /// <summary>Nome della colonna identity (autoincrementale) della tabella, null se non c'e'</summary>
        public string GetIdentityColumn(string p_TableName)
        {
            return GetIdentityColumnAsync(p_TableName, true).GetAwaiter().GetResult();
        }

        public Task<string> GetIdentityColumnAsync(string p_TableName)
        {
            return GetIdentityColumnAsync(p_TableName, false);
        }

        private async Task<List<LastTableUpdate>> GetLastUpdateAsync(string[] p_Tables, bool p_sync)
        {
            // data dell'ultima modifica registrata nello storico dei valori
            var l_ret = new List<LastTableUpdate>();
            bool l_history = p_sync ? TableExist("$$HistoryOfValues") : await TableExistAsync("$$HistoryOfValues", false);
            foreach (string l_table in p_Tables)
            {
                DateTime? l_date = null;
                if (l_history)
                {
                    string l_sql = string.Format("select max({0}) from {1} where {2} = {3}", ValidateName("Date"), ValidateName("$$HistoryOfValues"), ValidateName("TableName"), ValidateValue(l_table));
                    object l_val = p_sync ? ExecuteScalar(l_sql) : await ExecuteScalarAsync(l_sql);
                    if (l_val != null && l_val != DBNull.Value)
                        l_date = l_val is DateTime l_d ? l_d : DateTime.Parse(l_val.ToString(), CultureInfo.InvariantCulture);
                }
                l_ret.Add(new LastTableUpdate { TableName = l_table, Date = l_date });
            }
            return l_ret;
        }

        public List<LastTableUpdate> GetLastUpdate(string[] p_Tables)
        {
            return GetLastUpdateAsync(p_Tables, true).GetAwaiter().GetResult();
        }

        public Task<List<LastTableUpdate>> GetLastUpdateAsync(string[] p_Tables)
        {
            return GetLastUpdateAsync(p_Tables, false);
        }
        #endregion

        #region sicurezza e metadati delle classi
        /// <summary>Permessi (vista/modifica) dei gruppi di colonne della classe per l'utente</summary>
        public DataTable GetUserGroupPermission(string p_ClassCode, int p_UserID)
        {
            string l_sql = $@"select {ValidateName("$$ListaCampi")}.{ValidateName("NomeGruppo")} as {ValidateName("NomeGruppo")},
                    MAX(ABS(cast({ValidateName("$$S_ColumnSecurity")}.{ValidateName("AllowToView")} as int))) as {ValidateName("AllowToView")},
                    MAX(ABS(cast({ValidateName("$$S_ColumnSecurity")}.{ValidateName("AllowToEdit")} as int))) as {ValidateName("AllowToEdit")}
                from {ValidateName("$$S_Tables")}
                inner join {ValidateName("$$Lista")} on {ValidateName("$$S_Tables")}.{ValidateName("Name")} = {ValidateName("$$Lista")}.{ValidateName("NomeTabella")}
                inner join {ValidateName("$$S_Columns")} on {ValidateName("$$S_Tables")}.{ValidateName("ID")} = {ValidateName("$$S_Columns")}.{ValidateName("TableID")}
                inner join {ValidateName("$$S_ColumnSecurity")} on {ValidateName("$$S_ColumnSecurity")}.{ValidateName("ColumnID")} = {ValidateName("$$S_Columns")}.{ValidateName("ID")}
                inner join {ValidateName("$$S_Authority")} on {ValidateName("$$S_ColumnSecurity")}.{ValidateName("GroupID")} = {ValidateName("$$S_Authority")}.{ValidateName("GroupID")}
                inner join {ValidateName("$$ListaCampi")} on {ValidateName("$$Lista")}.{ValidateName("NomeTabella")} = {ValidateName("$$ListaCampi")}.{ValidateName("NomeTabella")} and {ValidateName("$$S_Columns")}.{ValidateName("Name")} = {ValidateName("$$ListaCampi")}.{ValidateName("NomeCampo")}
                where {ValidateName("$$S_Authority")}.{ValidateName("UserID")} = {ValidateValue(p_UserID)}
                and {ValidateName("$$Lista")}.{ValidateName("CodificaElemento")} = {ValidateValue(p_ClassCode)}
                group by {ValidateName("$$ListaCampi")}.{ValidateName("NomeGruppo")}";
            return GetTableData(l_sql);
        }

        /// <summary>Custom ($$CUSTOM) associati alla classe</summary>
        public DataTable GetClassCustoms(string p_ClassCode)
        {
            string l_sql = string.Format("select {0}.* from {0} inner join {1} on {0}.{2} = {1}.{3} where {1}.{4} = {5}",
                ValidateName("$$CUSTOM"), ValidateName("$$CUSTOM_CLASSES"), ValidateName("ID"), ValidateName("ID_Custom"),
                ValidateName("ClassCode"), ValidateValue(p_ClassCode));
            return GetTableData(l_sql);
        }

        /// <summary>Aggregazione di stringhe nel dialetto del provider</summary>
        protected virtual string StringAggregate(string p_expr, string p_separator)
        {
            switch (m_eProvider)
            {
                case EDbProvider.PostgreSql:
                case EDbProvider.MSSqlServer:
                    return $"string_agg({p_expr}, {ValidateValue(p_separator)})";
                default:
                    return $"group_concat({p_expr}, {ValidateValue(p_separator)})";
            }
        }

        private string Concat(params string[] p_parts)
        {
            if (m_eProvider == EDbProvider.MSSqlServer || m_eProvider == EDbProvider.MSAccess)
                return string.Join(" + ", p_parts);
            return string.Join(" || ", p_parts);
        }

        /// <summary>
        /// Join sulla tabella $$MultiSelect per le colonne "tag" della tabella: ogni colonna diventa la lista
        /// ",v1,v2," dei valori collegati al record. Le colonne del modello sono sostituite dal nome qualificato.
        /// </summary>
        public string GetJoinMultiselectQuery(MultiSelectQueryApiModel p_model)
        {
            if (p_model == null || p_model.tag_columns == null || p_model.tag_columns.Count == 0) return string.Empty;
            string l_table = p_model.s_table ?? p_model.table?.Name;
            List<string> l_keys = p_model.key_columns != null && p_model.key_columns.Count > 0 ? p_model.key_columns : GetDBPrimaryKeyColumns(l_table);
            if (l_keys.Count == 0) return string.Empty;
            string l_keyExpr = l_keys.Count == 1
                ? "cast(" + ValidateName(l_table) + "." + ValidateName(l_keys[0]) + " as varchar(255))"
                : Concat(l_keys.Select(k => "cast(" + ValidateName(l_table) + "." + ValidateName(k) + " as varchar(255))").ToArray());
            var l_sb = new StringBuilder();
            for (int i = 0; i < p_model.tag_columns.Count; i++)
            {
                string l_col = p_model.tag_columns[i];
                string l_alias = "ms_" + i;
                l_sb.AppendFormat(" left join (select {0} as fromkey, {1} as tagvalues from {2} where {3} = {4} and {5} = {6} group by {0}) {7} on {7}.fromkey = {8}",
                    ValidateName("FromKey"),
                    Concat(ValidateValue(","), StringAggregate(ValidateName("ToKey"), ","), ValidateValue(",")),
                    ValidateName("$$MultiSelect"), ValidateName("NomeTabella"), ValidateValue(l_table), ValidateName("NomeCampo"), ValidateValue(l_col),
                    l_alias, l_keyExpr);
                p_model.tag_columns[i] = l_alias + ".tagvalues";
            }
            return l_sb.ToString();
        }

        private async Task<List<MultiSelectColumnApiModel>> GetListTagBoxColumnsAsync(MultiSelectQueryApiModel p_model, List<string> p_tagColumns, string p_key, bool p_checkView, bool p_sync)
        {
            var l_ret = new List<MultiSelectColumnApiModel>();
            if (p_tagColumns == null || p_tagColumns.Count == 0) return l_ret;
            string l_table = p_model.s_table ?? p_model.table?.Name;
            bool l_isView = p_checkView && (p_sync ? CheckIfObjectIsView(l_table, p_model.s_schema) : await CheckIfObjectIsViewAsync(l_table, p_model.s_schema, false));
            foreach (string l_col in p_tagColumns)
            {
                l_ret.Add(new MultiSelectColumnApiModel
                {
                    tabella_rif = l_table,
                    key_rif = ValidateValue(p_key),
                    key_rif_no_sql = null,
                    l_column_tagbox = new List<string> { l_col },
                    from_view = l_isView,
                });
            }
            return l_ret;
        }

        /// <summary>Descrive, per ogni colonna tag della tabella, dove leggere i valori collegati in $$MultiSelect</summary>
        public List<MultiSelectColumnApiModel> GetListTagBoxColumns(MultiSelectQueryApiModel p_model, List<string> p_tagColumns, string p_key, bool p_checkView)
        {
            return GetListTagBoxColumnsAsync(p_model, p_tagColumns, p_key, p_checkView, true).GetAwaiter().GetResult();
        }

        public Task<List<MultiSelectColumnApiModel>> GetListTagBoxColumnsAsync(MultiSelectQueryApiModel p_model, List<string> p_tagColumns, string p_key, bool p_checkView)
        {
            return GetListTagBoxColumnsAsync(p_model, p_tagColumns, p_key, p_checkView, false);
        }
        #endregion

        #region alias di comodo
        public string Vn(string a_sName) { return ValidateName(a_sName); }
        public string Vv(object a_Value) { return ValidateValue(a_Value); }
        #endregion
    }
}
