/*
 * Holds a typed list of records and moves it to and from one database table whose name, schema,
 * key field and history flags come from an attribute on T. Each public sync method calls the same
 * private async core with p_sync set to true and blocks on its result; in that mode the core calls
 * only the blocking provider methods, so it finishes without awaiting. Loading builds a query
 * through the provider, appends the rows and then initializes each item. Deleting, saving and bulk
 * inserting write to the table and, when the class enables history, record per-row history
 * entries. Both DataTable exports read back whatever the list holds.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Dapper;
using System.Linq;
using FastMember;
using System.Reflection;
using Newtonsoft.Json;
using System.Text;
using System.Threading.Tasks;
using TelneVia.DbProviderModels;

namespace TelneVia
{
    /// <summary>
    /// Each load appends to the list and never clears it, so repeated loads accumulate rows; the
    /// application reference must be set before any database method is called.
    /// </summary>
    public class MDB_DBClassList<T> : List<T> where T : EVTAFEN_DBClass
    {
        public EVTAFENApplication m_Application;
        private object m_Instance;
        private EVTAFEN_DBClass_Def m_ClassDef;
        private object Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = System.Activator.CreateInstance(typeof(T));
                }
                return m_Instance;
            }
        }
        /// <summary>
        /// The attribute lookup runs once per list; without the attribute an empty TableName is
        /// used, so queries are built against an unnamed table. The Schema of this cached
        /// definition is later filled in with the provider default by Delete and the parameterless
        /// load.
        /// </summary>
        private EVTAFEN_DBClass_Def ClassDef
        {
            get
            {
                if (m_ClassDef == null)
                {
                    m_ClassDef = typeof(T).GetCustomAttribute(typeof(EVTAFEN_DBClass_Def), true) as EVTAFEN_DBClass_Def;
                    if (m_ClassDef == null)
                    {
                        m_ClassDef = new EVTAFEN_DBClass_Def() { TableName = "" };
                    }
                }
                return m_ClassDef;
            }
        }

        /// <summary>
        /// Excluded from JSON so that serializing the list emits only its items.
        /// </summary>
        [JsonIgnore]
        public EVTAFENApplication EVTAFENApp { get => m_Application; set => m_Application = value; }

        /// <summary>
        /// Leaves the application null; EVTAFENApp must be assigned before any load, save, delete
        /// or insert.
        /// </summary>
        public MDB_DBClassList() : base()
        {

        }
        public MDB_DBClassList(EVTAFENApplication p_Application)
        {
            this.m_Application = p_Application;
        }
        /// <summary>
        /// With p_LoadFromDB true the whole table is read at once, using "*" and no filter.
        /// </summary>
        public MDB_DBClassList(EVTAFENApplication p_Application, bool p_LoadFromDB)
        {
            this.m_Application = p_Application;
            if (p_LoadFromDB) { Load_FromDB(); }
        }


        /// <summary>
        /// Blocks the caller until the delete, and any history logging, has finished.
        /// </summary>
        public void Delete_FromDB(string p_filter, string custom_note = null)
        {
            Delete_FromDBAsync(p_filter, custom_note, true).GetAwaiter().GetResult();
        }

        public Task Delete_FromDBAsync(string p_filter, string custom_note = null)
        {
            return Delete_FromDBAsync(p_filter, custom_note, false);
        }

        /// <summary>
        /// The filter text is placed as given after "where", so the caller supplies a complete
        /// condition.
        /// </summary>
        private async Task Delete_FromDBAsync(string filter, string custom_note, bool p_sync)
        {
            if (string.IsNullOrEmpty(ClassDef.Schema)) { ClassDef.Schema = EVTAFENApp.DbProvider.DefaultSchema; }
            string l_query = string.Format("delete from {0}.{1} where {2}", EVTAFENApp.Vn(ClassDef.Schema), EVTAFENApp.Vn(ClassDef.TableName), filter);
            if (ClassDef.HistoryEnabled)
            {
                // An empty list is first filled with the rows matching the filter so that history
                // has something to log; if the list already holds items, those items are logged as
                // they are, without checking them against the filter.
                if (this.Count() < 1)
                {
                    if (p_sync) { Load_FromDB(new Load_FromDB_Params() { Filtro = filter }); }
                    else { await Load_FromDBAsync(new Load_FromDB_Params() { Filtro = filter }); }
                }
                // One DELETEDBULK entry is built per item, carrying all its values, its ID and,
                // where a ForceKeyStorico column exists, its group key.
                List<HistoryOfValueApiModel> obj = this.Select(t => new HistoryOfValueApiModel()
                { dictionary_value = t.GetValuesDictionary(), key = t.GetID(), key_group = GetIDGroup(t), TableName = t.TableName, operation = "DELETEDBULK", note = custom_note }).ToList();
                if (p_sync)
                {
                    new EVTAFENHistoryValues(EVTAFENApp).LogHistoryOfValues(obj);
                }
                else
                {
                    await new EVTAFENHistoryValues(EVTAFENApp).LogHistoryOfValuesAsync(obj);
                }
            }
            // The delete runs only after history has been written, so a failure while logging
            // leaves the rows in place.
            if (p_sync)
            {
                m_Application.DbProvider.ExecuteCommand(l_query);
            }
            else
            {
                await m_Application.DbProvider.ExecuteCommandAsync(l_query);
            }
        }
        /// <summary>
        /// Uses the first column flagged ForceKeyStorico and returns that property's value as text;
        /// with no such column it returns null.
        /// </summary>
        private string GetIDGroup(T item)
        {
            //nel caso ci sia un campo da estrarre
            if (item.ColumnProperties.Where(c => c.ForceKeyStorico).Count() > 0)
            {
                return item.GetProperty(item.ColumnProperties.Where(c => c.ForceKeyStorico).First().ColumnName).ToString();
            }
            return null;
        }
        public void Load_FromDB()
        {
            Load_FromDBAsync(true).GetAwaiter().GetResult();
        }

        public Task Load_FromDBAsync()
        {
            return Load_FromDBAsync(false);
        }

        /// <summary>
        /// Unlike the filtered overloads, this path also fills an empty schema with the provider
        /// default before loading.
        /// </summary>
        private async Task Load_FromDBAsync(bool p_sync)
        {
            if (string.IsNullOrEmpty(ClassDef.Schema)) { ClassDef.Schema = EVTAFENApp.DbProvider.DefaultSchema; }
            if (p_sync)
            {
                Load_FromDB(new Load_FromDB_Params());
            }
            else
            {
                await Load_FromDBAsync(new Load_FromDB_Params());
            }
        }

        public void Load_FromDB(string p_filtro)
        {
            Load_FromDBAsync(p_filtro, null, true).GetAwaiter().GetResult();
        }

        public Task Load_FromDBAsync(string p_filtro)
        {
            return Load_FromDBAsync(p_filtro, null, false);
        }

        public void Load_FromDB(string p_filtro, string p_campi)
        {
            Load_FromDBAsync(p_filtro, p_campi, true).GetAwaiter().GetResult();
        }

        public Task Load_FromDBAsync(string p_filtro, string p_campi)
        {
            return Load_FromDBAsync(p_filtro, p_campi, false);
        }

        /// <summary>
        /// Wraps the filter and field list in a parameter object and passes it to the main loader;
        /// its return value is discarded.
        /// </summary>
        private async Task Load_FromDBAsync(string p_filtro, string p_campi, bool p_sync)
        {
            if (p_sync)
            {
                Load_FromDB(new Load_FromDB_Params() { Filtro = p_filtro, Campi = p_campi });
            }
            else
            {
                await Load_FromDBAsync(new Load_FromDB_Params() { Filtro = p_filtro, Campi = p_campi });
            }
        }

        public int Load_FromDB(Load_FromDB_Params p_params)
        {
            return Load_FromDBAsync(p_params, true).GetAwaiter().GetResult();
        }

        public Task<int> Load_FromDBAsync(Load_FromDB_Params p_params)
        {
            return Load_FromDBAsync(p_params, false);
        }

        /// <summary>
        /// Returns -1 unless GetTotalCount is set, in which case it returns the provider's count
        /// for the same filter, regardless of Skip and Take.
        /// </summary>
        private async Task<int> Load_FromDBAsync(Load_FromDB_Params p_params, bool p_sync)
        {
            // A comma list is split and trimmed, so "id, name" becomes ["id","name"]; a null or
            // empty Campi selects "*".
            string[] fields = string.IsNullOrEmpty(p_params.Campi) ? new string[] { "*" } : p_params.Campi.Split(',').Select(p => p.Trim()).ToArray();
            GetData_Par obj = new GetData_Par()
            {
                TableName = ClassDef.TableName,
                Fields = fields,
                Filter = p_params.Filtro,
                Skip = p_params.Skip,
                Take = p_params.Take,
                Sort = p_params.SortExpression,
                Schema = ClassDef.Schema,
                ConvertGeomToText = true
            };
            string query;
            if (p_sync)
            {
                query = EVTAFENApp.DbProvider.GetQuery(obj);
            }
            else
            {
                query = await EVTAFENApp.DbProvider.GetQueryAsync(obj);
            }
            if (p_sync)
            {
                Load_FromQuery(query);
            }
            else
            {
                await Load_FromQueryAsync(query);
            }

            // non dinamico ma ritorno fisso perchè mi sono stufato
            if (p_params.GetTotalCount)
            {
                // The count is read through a separate table object, found by the same table name
                // and schema, using only the filter.
                EVTAFENTable l_t = EVTAFENApp.GetTable(ClassDef.TableName, ClassDef.Schema, false);
                if (p_sync)
                {
                    return l_t.GetQueryTotalCount(p_params.Filtro, null);
                }
                else
                {
                    return await l_t.GetQueryTotalCountAsync(p_params.Filtro, null);
                }

            }
            return -1;
        }

        public void Load_FromQuery(string p_sql)
        {
            Load_FromQueryAsync(p_sql, true).GetAwaiter().GetResult();
        }

        public Task Load_FromQueryAsync(string p_sql)
        {
            return Load_FromQueryAsync(p_sql, false);
        }

        /// <summary>
        /// The rows are appended to the existing items and only then initialized, so InitRange also
        /// walks over items that were already in the list.
        /// </summary>
        private async Task Load_FromQueryAsync(string p_sql, bool p_sync)
        {
            IEnumerable<T> data;
            if (p_sync)
            {
                data = m_Application.db.GetData<T>(p_sql);
            }
            else
            {
                data = await m_Application.db.GetDataAsync<T>(p_sql);
            }
            this.AddRange(data);
            InitRange();
        }
        /// <summary>
        /// Stamps every item with the table, key field and application and snapshots its original
        /// values; column metadata is built once, from the first item, and shared with all the
        /// others.
        /// </summary>
        private void InitRange()
        {
            if (Count == 0) { return; }
            List<ColumnProperty> l_colPro = null;
            // The current security flag is saved so that it can be restored after the loop, which
            // turns it on for every item.
            bool l_skipSec = m_Application.DbProvider.SkipSecurity;
            // Without a KeyFieldName on the attribute the key field is taken to be "id".
            string l_key = string.IsNullOrEmpty(this.ClassDef.KeyFieldName) ? "id" : ClassDef.KeyFieldName;
            for (int i = 0; i < Count; i++)
            {
                this[i].TableName = ClassDef.TableName;
                this[i].IDFieldName = l_key;
                this[i].Instance = this[i];
                this[i].MDBApp = this.m_Application;
                // Every item shares m_Application, so this switches on one flag for the whole
                // provider while original values are refreshed.
                this[i].MDBApp.DbProvider.SkipSecurity = true;
                // Items after the first reuse the first item's list, e.g. with three items, items
                // 1 and 2 receive item 0's ColumnProperties before their own refresh.
                if (i > 0)
                {
                    this[i].ColumnProperties = l_colPro;
                }
                this[i].RefreshOriginalValues();
                // Captured after RefreshOriginalValues so that the shared list is the one the
                // first item ended up with.
                if (i == 0) { l_colPro = this[i].ColumnProperties; }
            }
            m_Application.DbProvider.SkipSecurity = l_skipSec;
        }

        public void SaveToDb()
        {
            SaveToDbAsync(true).GetAwaiter().GetResult();
        }

        public Task SaveToDbAsync()
        {
            return SaveToDbAsync(false);
        }

        /// <summary>
        /// Items are saved one at a time; the async branch awaits each save before starting the
        /// next.
        /// </summary>
        private async Task SaveToDbAsync(bool p_sync)
        {
            if (p_sync)
            {
                foreach (T item in this)
                {
                    if (item.MDBApp == null) { item.MDBApp = EVTAFENApp; }
                    item.Save_ToDB(null, false, null);
                }
            }
            else
            {
                foreach (T item in this)
                {
                    if (item.MDBApp == null) { item.MDBApp = EVTAFENApp; }
                    await item.Save_ToDBAsync(null, false, null);
                }
            }
        }

        public void BulkInsert(int p_batchsize = 1000, bool p_skipIdentitySet = false, Action<int, int> p_progressHandler = null, bool p_avoidTransactions = false)
        {
            BulkInsertAsync(p_batchsize, p_progressHandler, p_skipIdentitySet, true, null, p_avoidTransactions).GetAwaiter().GetResult();
        }

        public Task BulkInsertAsync(int p_batchsize = 1000, bool p_skipIdentitySet = false, Action<int, int> p_progressHandler = null, bool p_avoidTransactions = false)
        {
            return BulkInsertAsync(p_batchsize, p_progressHandler, p_skipIdentitySet, false, null, p_avoidTransactions);
        }
        public void BulkInsertKeyGroup(int p_batchsize, string key_group)
        {
            BulkInsertAsync(p_batchsize, null, false, true, key_group).GetAwaiter().GetResult();
        }
        public Task BulkInsertKeyGroupAsync(int p_batchsize, string key_group)
        {
            return BulkInsertAsync(p_batchsize, null, false, false, key_group);
        }
        /// <summary>
        /// Builds one multi-row INSERT per batch, runs every batch inside one transaction unless
        /// told otherwise, writes any returned identity values back into the items, and then logs
        /// history.
        /// </summary>
        private async Task BulkInsertAsync(int batchSize, Action<int, int> p_progressHandler, bool p_skipIdentitySet, bool p_sync, string key_group = null, bool p_avoidTransactions = false)
        {
            if (this.Count == 0) { return; }
            // Caps the batch to the list size, e.g. 3 items with batchSize 1000 give a single
            // batch of 3.
            if (batchSize > this.Count) { batchSize = this.Count; }
            string defSchema = EVTAFENApp.DbProvider.DefaultSchema;
            if (!string.IsNullOrEmpty(ClassDef.Schema)) { defSchema = ClassDef.Schema; }

            int documentCounter = 0;
            int counter = 0;

            // Column metadata and the identity column are taken from the first item, so every item
            // must share its shape.
            if (this[0].MDBApp == null) { this[0].MDBApp = this.EVTAFENApp; }
            //prendo la prima colonna se è identity del primo elemento
            string l_identityCol = this[0].GetIdentitycolumn();
            // The identity column is left out of the column list so that the database generates
            // it.
            IEnumerable<ColumnProperty> l_colPro = this[0].ColumnProperties.Where(p => !String.Equals(p.ColumnName, l_identityCol, StringComparison.OrdinalIgnoreCase));

            List<string> colNames = new List<string>();
            foreach (ColumnProperty item in l_colPro) { colNames.Add(EVTAFENApp.Vn(item.ColumnName)); }


            string sql = "";
            // Identity values are read back only when the table has an identity column and
            // p_skipIdentitySet is false.
            bool l_retId = !string.IsNullOrEmpty(l_identityCol);
            if (p_skipIdentitySet) { l_retId = false; }
            if (l_retId)
            {
                // On SQL Server, inserted identities are captured in a table variable through
                // OUTPUT and then selected; the type is taken from the matching column's
                // EVTAFENDataType.
                if (EVTAFENApp.DbProvider.DbProvider == EDbProvider.MSSqlServer)
                {
                    IEnumerable<ColumnProperty> idCol = this[0].ColumnProperties.Where(p => p.ColumnName.ToUpper() == l_identityCol.ToUpper());
                    sql += string.Format("DECLARE @NewInsert TABLE ( {0} {1} ) ", l_identityCol, idCol.FirstOrDefault().EVTAFENDataType.ToString());
                }
            }
            sql += string.Format("INSERT INTO {0}.{1} ", EVTAFENApp.Vn(defSchema), EVTAFENApp.Vn(this.ClassDef.TableName));
            sql += string.Format("( {0} ) ", string.Join(",", colNames));
            if (l_retId)
            {
                if (EVTAFENApp.DbProvider.DbProvider == EDbProvider.MSSqlServer)
                {
                    sql += string.Format("OUTPUT inserted.{0} INTO @NewInsert ", l_identityCol);
                }
            }
            sql += "VALUES ";
            StringBuilder batchInsert = new StringBuilder(sql);

            // A transaction that is already active is left for its owner to commit or roll back.
            bool l_trans = EVTAFENApp.DbProvider.TransactionActive;
            List<HistoryOfValueApiModel> historyOfValues = new List<HistoryOfValueApiModel>();
            try
            {
                if (!l_trans && !p_avoidTransactions)
                {
                    EVTAFENApp.DbProvider.BeginTransaction();
                }

                // Holds either the key field values, when no identities are returned, or the rows
                // returned by each batch.
                List<object> idKeys = new List<object>();
                foreach (T item in this)
                {
                    if (item == null) { continue; }
                    batchInsert.Append("(");
                    HistoryOfValueApiModel singleHov = new HistoryOfValueApiModel();
                    singleHov.operation = "CREATED";
                    singleHov.TableName = this.ClassDef.TableName;
                    singleHov.key_group = key_group;

                    foreach (ColumnProperty col in l_colPro)
                    {
                        EVTAFENMapSingle l_map = new EVTAFENMapSingle();
                        l_map.Key = col.ColumnName;
                        //la condizione soprastante era molto più semplice ma ho più paura a modificarela che a mettercene un'altra
                        if (!l_retId && col.ColumnName == this.ClassDef.KeyFieldName && item.GetProperty(col.ColumnName) != null)
                        {
                            // Key field values are collected here only when identities are not
                            // being returned, and they also become the history key.
                            idKeys.Add(item.GetProperty(col.ColumnName).ToString());
                            singleHov.key = item.GetProperty(col.ColumnName).ToString();
                        }
                        // A column with a CustomDataType passes that type along when its value is
                        // formatted.
                        if (col.CustomDataType == null)
                        {
                            batchInsert.AppendFormat("{0},", EVTAFENApp.Vv(item.GetProperty(col.ColumnName)));
                            l_map.Value = item.GetProperty(col.ColumnName);
                        }
                        else
                        {
                            batchInsert.AppendFormat("{0},", EVTAFENApp.Vv(item.GetProperty(col.ColumnName), (EColumnDataType)col.CustomDataType));
                            l_map.Value = item.GetProperty(col.ColumnName);
                        }
                        singleHov.values.Add(l_map);
                    }
                    // Drops the trailing comma after the last value of the row.
                    batchInsert.Remove(batchInsert.Length - 1, 1);

                    batchInsert.Append("),");
                    documentCounter++;
                    counter++;

                    // Flushes when the batch is full or the last item is reached, e.g. 2500 items
                    // with batchSize 1000 flush after 1000, 2000 and 2500 rows.
                    if ((documentCounter == batchSize || counter == this.Count()))
                    {
                        string finalBatchInsert = batchInsert.ToString();
                        // Removes the comma that follows the last row before the statement is run.
                        finalBatchInsert = finalBatchInsert.Remove(finalBatchInsert.Length - 1);
                        if (l_retId && !p_skipIdentitySet)
                        {
                            if (EVTAFENApp.DbProvider.DbProvider == EDbProvider.PostgreSql)
                            {
                                finalBatchInsert += string.Format("RETURNING {0}", EVTAFENApp.Vn(l_identityCol));
                            }
                            else if (l_retId && EVTAFENApp.DbProvider.DbProvider == EDbProvider.MSSqlServer)
                            {
                                finalBatchInsert += " SELECT " + EVTAFENApp.Vn(l_identityCol) + " FROM @NewInsert";
                            }
                            if (p_sync)
                            {
                                idKeys.AddRange(EVTAFENApp.DbProvider.GetData<object>(finalBatchInsert));
                            }
                            else
                            {
                                idKeys.AddRange(await EVTAFENApp.DbProvider.GetDataAsync<object>(finalBatchInsert));
                            }
                        }
                        else
                        {
                            if (p_sync)
                            {
                                EVTAFENApp.DbProvider.ExecuteCommand(finalBatchInsert);
                            }
                            else
                            {
                                await EVTAFENApp.DbProvider.ExecuteCommandAsync(finalBatchInsert);
                            }
                        }
                        // Reports the rows sent so far and the total, e.g. (1000, 2500).
                        if (p_progressHandler != null) { p_progressHandler(counter, this.Count()); }
                        documentCounter = 0;
                        batchInsert = new StringBuilder(sql);
                    }
                    historyOfValues.Add(singleHov);
                    singleHov = null;
                }

                if (!l_trans && !p_avoidTransactions)
                {
                    EVTAFENApp.DbProvider.CommitTransaction();
                }
                // Returned rows are matched to items by position, so the i-th returned identity
                // goes to this[i]; this relies on the rows coming back in insert order.
                if (l_retId && !p_skipIdentitySet)
                {
                    // Each returned row is read as a dictionary keyed by column name to get the
                    // identity value.
                    for (int idr = 0; idr < idKeys.Count; idr++)
                    {
                        ((IDictionary<string, object>)idKeys[idr]).TryGetValue(l_identityCol, out var temp2);
                        this[idr].SetProperty(l_identityCol, temp2);
                        if (this[idr].ColumnProperties.Where(c => c.ForceKeyStorico).Count() > 0)
                        {
                            object tempf2 = this[idr].GetProperty(this[idr].ColumnProperties.Where(c => c.ForceKeyStorico).First().ColumnName);
                            historyOfValues[idr].key_group = tempf2.ToString();
                        }
                        historyOfValues[idr].key = temp2.ToString();
                    }
                }
                // Reads m_ClassDef directly, which the ClassDef getter has already filled earlier
                // in this method; history is written only after the commit.
                if (idKeys.Count > 0 && this.m_ClassDef.HistoryEnabled && !this.m_ClassDef.SkipHistoryInsertUpdate)
                {
                    if (p_sync)
                    {
                        new EVTAFENHistoryValues(this.EVTAFENApp).LogHistoryOfValues(historyOfValues);
                    }
                    else
                    {
                        await new EVTAFENHistoryValues(this.EVTAFENApp).LogHistoryOfValuesAsync(historyOfValues);
                    }
                }
                idKeys = null;
            }
            catch
            {
                // Only a transaction started here is rolled back, and the exception is rethrown.
                if (!l_trans && !p_avoidTransactions)
                {
                    EVTAFENApp.DbProvider.RollbackTransaction();
                }
                throw;
            }
        }

        /// <summary>
        /// Restituisce un datatable generato al volo basandosi sulla classlist
        /// </summary>
        /// <returns>Datatable contenente tutte le classi analizzate</returns>
        public DataTable GetDataTableFastMember()
        {

            // create a DataTable with a compatible schema
            DataTable table = new DataTable();
            // FastMember reads the public members of the items, so the columns follow T's members,
            // not ColumnProperties.
            using (ObjectReader reader = ObjectReader.Create(this))
            {
                table.Load(reader);
            }
            return table;
        }

        /// <summary>
        /// Restituisce un datatable generato al volo basandosi sulla classlist
        /// </summary>
        /// <returns>Datatable contenente tutte le classi analizzate</returns>
        public DataTable GetDataTable()
        {
            // An empty list yields a table with no columns.
            DataTable l_dt = new DataTable();
            if (Count == 0) { return l_dt; }
            // Columns come from the first item and are added by name, so each column is
            // string-typed.
            foreach (ColumnProperty item in this[0].ColumnProperties)
            {
                l_dt.Columns.Add(item.ColumnName);
            }
            foreach (EVTAFEN_DBClass item in this)
            {
                DataRow l_dr = l_dt.NewRow();
                foreach (ColumnProperty i in this[0].ColumnProperties)
                {
                    l_dr[i.ColumnName] = item.Accessor[item.Instance, i.ColumnName];
                }
                l_dt.Rows.Add(l_dr);
            }
            return l_dt;
        }

    }
    /// <summary>
    /// Skip, Take and SortExpression are passed to the provider's query builder; GetTotalCount
    /// makes the loader return a total row count.
    /// </summary>
    public class Load_FromDB_Params
    {
        public string Filtro { get; set; }
        public string Campi { get; set; }
        public string SortExpression { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }
        public bool GetTotalCount { get; set; }
    }
}
