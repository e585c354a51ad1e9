/*
 * Records change history into a master table and a detail table. EVTAFENHistoryValues builds one
 * EVTAFENHistoryOfValues row per logged change and one EVTAFENHistoryOfValuesDetail row per
 * changed field. It saves the master first and then links each detail to it through id_hov. There
 * are two entry paths: LogHistoryOfValues takes field values the caller has already collected,
 * while LogHistoryBySql reads table rows before and after running a caller-supplied change and
 * compares them. Each public method has a synchronous and an asynchronous form, and both forms
 * share one private body selected by a sync flag.
 */
using Dapper;
using TelneVia.DbProviderModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia
{
    /// <summary>
    /// Holds its own copy of the application settings plus an optional bound class. When a class is
    /// bound, it supplies the key, key group and table name in place of the values carried by each
    /// request.
    /// </summary>
    public class EVTAFENHistoryValues
    {
        /// <summary>
        /// The bound record, whose ID, table name, current values and UpdatedValues drive the
        /// entries. It is null when the one-argument constructor is used.
        /// </summary>
        EVTAFEN_DBClass m_evtafenClass { get; set; }
        EVTAFENApplication m_evtafenApplication { get; set; }

        /// <summary>
        /// Private, so any instance created from outside must be given an application to copy
        /// settings from.
        /// </summary>
        private EVTAFENHistoryValues()
        {
        }

        public EVTAFENHistoryValues(EVTAFENApplication _evtafenApplication, EVTAFEN_DBClass _evtafenClass)
        {
            // Builds a new application on the same connection string and copies only the name, the
            // skip flag and the current user. Later reassignments of those properties on the
            // caller's object therefore do not change this logger's settings.
            m_evtafenApplication = new EVTAFENApplication(_evtafenApplication.ConnectionString);
            m_evtafenApplication.ApplicationName = _evtafenApplication.ApplicationName;
            m_evtafenApplication.SkipHistoryOfValues = _evtafenApplication.SkipHistoryOfValues;
            m_evtafenApplication.CurrentUser = _evtafenApplication.CurrentUser;
            m_evtafenClass = _evtafenClass;
        }

        public EVTAFENHistoryValues(EVTAFENApplication _evtafenApplication)
        {
            // Makes the same settings copy without a bound class, so keys, key groups and table
            // names are taken from each request.
            m_evtafenApplication = new EVTAFENApplication(_evtafenApplication.ConnectionString);
            m_evtafenApplication.ApplicationName = _evtafenApplication.ApplicationName;
            m_evtafenApplication.SkipHistoryOfValues = _evtafenApplication.SkipHistoryOfValues;
            m_evtafenApplication.CurrentUser = _evtafenApplication.CurrentUser;
        }

        private string GetKeyValue(HistoryOfValueApiModel req)
        {
            // When a class is bound, its ID replaces req.key for every entry.
            if (m_evtafenClass != null)
                return m_evtafenClass.GetID();
            else
                return req.key;
        }

        private string GetKeyGroupValue(HistoryOfValueApiModel req)
        {
            if (m_evtafenClass != null)
            {
                // Only the first column flagged ForceKeyStorico is used, and its current property
                // value becomes the key group. If no column is flagged or no class is bound, the
                // method falls back to req.key_group.
                if (m_evtafenClass.ColumnProperties.Where(c => c.ForceKeyStorico).Count() > 0)
                {
                    return m_evtafenClass.GetProperty(m_evtafenClass.ColumnProperties.Where(c => c.ForceKeyStorico).First().ColumnName).ToString();
                }
            }

            return req.key_group;
        }

        private string GetTableValue(HistoryOfValueApiModel req)
        {
            if (m_evtafenClass != null)
                return m_evtafenClass.TableName;
            else
                return req.TableName;
        }

        public void LogHistoryOfValues(List<HistoryOfValueApiModel> model)
        {
            // With sync set to true, the private body never awaits an incomplete task, so
            // GetResult returns only after every save has already run.
            LogHistoryOfValuesAsync(true, model).GetAwaiter().GetResult();
        }

        public Task LogHistoryOfValuesAsync(List<HistoryOfValueApiModel> model)
        {
            return LogHistoryOfValuesAsync(false, model);
        }

        private async Task LogHistoryOfValuesAsync(bool sync, List<HistoryOfValueApiModel> req)
        {
            // Returns without writing anything when there is no current user, when
            // SkipHistoryOfValues is set, or when the list is empty.
            if (m_evtafenApplication.CurrentUser == null)
                return;

            if (m_evtafenApplication.SkipHistoryOfValues)
                return;

            if (req.Count < 1)
                return;

            try
            {
                // The class is looked up once, from the first request's TableName. Only its Code
                // is used, and it is stamped as CodificaElemento on every entry in the batch.
                EVTAFENClass evtafen_class = null;
                if (req.First().TableName.HasValue())
                {
                    if (sync)
                        evtafen_class = m_evtafenApplication.GetClass(req.First().TableName);
                    else
                        evtafen_class = await m_evtafenApplication.GetClassAsync(req.First().TableName);
                }

                foreach (HistoryOfValueApiModel c in req)
                {
                    // For DELETED, the bound class's current values are appended so that each
                    // field is recorded with its last value as the old value.
                    if (c.operation == "DELETED")
                    {
                        c.values.AddRange(m_evtafenClass.GetValuesDictionary().Select(t => new EVTAFENMapSingle() { Value = t.Value, Key = t.Key }));
                    }

                    if (c.operation == "DELETEDBULK")
                    {
                        // DELETEDBULK takes its field values from dictionary_value and is then
                        // logged as a plain DELETED entry.
                        c.values.AddRange(c.dictionary_value.Select(t => new EVTAFENMapSingle() { Value = t.Value, Key = t.Key }));
                        c.operation = "DELETED";
                    }

                    EVTAFENHistoryOfValues hov_master = new EVTAFENHistoryOfValues(m_evtafenApplication);
                    // Each entry takes its own timestamp, unlike the SQL path, where one call
                    // shares a single time.
                    hov_master.Date = System.DateTime.Now;
                    // UserID has the form FirstName.LastName | Name, built from the current user.
                    hov_master.UserID = string.Format("{0}.{1} | {2}", m_evtafenApplication.CurrentUser.FirstName, m_evtafenApplication.CurrentUser.LastName, m_evtafenApplication.CurrentUser.Name);
                    hov_master.Software = m_evtafenApplication.ApplicationName;
                    hov_master.Action = c.operation;
                    hov_master.Key = GetKeyValue(c);
                    hov_master.key_group = GetKeyGroupValue(c);
                    hov_master.TableName = GetTableValue(c);
                    hov_master.CodificaElemento = evtafen_class != null ? evtafen_class.Code : null;
                    hov_master.Note = c.note;
                    hov_master.SysUserID = System.Environment.UserName;

                    var hov_details = new MDB_DBClassList<EVTAFENHistoryOfValuesDetail>(m_evtafenApplication);

                    foreach (EVTAFENMapSingle value in c.values)
                    {
                        // Null values are dropped when no class is bound or when the bound class
                        // has no UpdatedValues. When updated values do exist, a null value is
                        // kept, so a field that was cleared is still recorded against its old
                        // value.
                        if (m_evtafenClass != null && m_evtafenClass.UpdatedValues.Count() < 1 && value.Value == null)
                            continue;

                        if (m_evtafenClass == null && value.Value == null)
                            continue;

                        var founded_value = new UpdatedValue();
                        // This default is used when there are no updated values. Otherwise the
                        // lookup replaces it with the entry for the matching column, or with null
                        // when that column is not among them, which leaves the old value null.
                        if (m_evtafenClass != null && m_evtafenClass.UpdatedValues.Count() > 0)
                        {
                            founded_value = m_evtafenClass.UpdatedValues.Where(v => v.ColumnName == value.Key).FirstOrDefault();
                        }

                        string valueNew = null, valueOld = null;
                        // A deleted field moves its current value to the old value and leaves the
                        // new value null.
                        if (c.operation == "DELETED")
                        {
                            valueNew = null;
                            valueOld = value.Value.ToString();
                        }
                        else
                        {
                            valueNew = value.Value != null ? value.Value.ToString() : null;
                            valueOld = founded_value != null && founded_value.OldValue != null ? founded_value.OldValue.ToString() : null;
                        }

                        // Fields whose new and old text are equal after ToStringNotNull are
                        // skipped; for example, a new value of 5 with an old value of 5 produces
                        // no detail row. The master row is still saved even when every field is
                        // skipped.
                        if (valueNew.ToStringNotNull() == valueOld.ToStringNotNull())
                            continue;

                        hov_details.Add(new EVTAFENHistoryOfValuesDetail()
                        {
                            fieldname = value.Key,
                            oldvalue = valueOld,
                            newvalue = valueNew,
                        });
                    }

                    if (sync)
                    {
                        // The master must be saved first so its generated ID exists before it is
                        // copied into each detail's id_hov. The details are then inserted
                        // together.
                        hov_master.Save_ToDB();
                        hov_details.ForEach(p => p.id_hov = hov_master.ID);
                        hov_details.BulkInsert(100);
                    }
                    else
                    {
                        await hov_master.Save_ToDBAsync();
                        hov_details.ForEach(p => p.id_hov = hov_master.ID);
                        await hov_details.BulkInsertAsync(100);
                    }
                }
                return;
            }
            catch
            {
            }
        }

        public List<dynamic> LogHistoryBySql(LogHistoryBySqlModel model)
        {
            return LogHistoryBySqlAsync(true, model).GetAwaiter().GetResult();
        }

        public Task<List<dynamic>> LogHistoryBySqlAsync(LogHistoryBySqlModel model)
        {
            return LogHistoryBySqlAsync(false, model);
        }

        /// <summary>
        /// When SkipHistoryOfValues is set, query_execute still runs, so the data change happens,
        /// but no history is written and an empty list is returned.
        /// </summary>
        private async Task<List<dynamic>> LogHistoryBySqlAsync(bool sync, LogHistoryBySqlModel model)
        {
            if (m_evtafenApplication.SkipHistoryOfValues)
            {
                if (model.query_execute.HasValue())
                {
                    if (sync)
                        model.current_app.db.ExecuteCommand(model.query_execute);
                    else
                        await model.current_app.db.ExecuteCommandAsync(model.query_execute);
                }
                return new List<dynamic>();
            }

            IEnumerable<dynamic> list_id = Enumerable.Empty<dynamic>();

            string query_value;
            // query_value selects the affected rows: query_data when it is given, otherwise select
            // * from table_name where filter. It is used for the before-image and, when no new IDs
            // are known, for the after-image.
            if (model.query_data.HasValue())
            {
                query_value = model.query_data;
            }
            else
            {
                query_value = "select * from " + model.table_name + " where " + model.filter;
            }

            IEnumerable<dynamic> values_prev = model.values_prev;
            IEnumerable<dynamic> values_post = model.values_post;

            DateTime data_current = DateTime.Now;
            EVTAFENTable table = new EVTAFENTable(model.current_app, model.table_name);
            EVTAFENColumns columns = new EVTAFENColumns();
            if (sync)
            {
                // The before-image is read only when the caller did not supply values_prev, and it
                // has to be read before the change is executed.
                if (values_prev.Count() < 1)
                {
                    values_prev = model.current_app.db.GetData<dynamic>(query_value);
                }

                // Exactly one write runs. A field map triggers UpdateFields, otherwise a plain
                // command is executed. For Created, the statement is run as a query, and the
                // id_field values of the rows it returns are collected into list_id.
                if (model.map_execute != null)
                {
                    model.current_app.DbProvider.UpdateFields(model.table_name, model.map_execute, model.map_execute_filter);
                }
                else if (model.query_execute != null && model.operation != EnumTipoOperazioneDB.Created)
                {
                    model.current_app.db.ExecuteCommand(model.query_execute);
                }
                else if (model.query_execute != null && model.operation == EnumTipoOperazioneDB.Created)
                {
                    var t = model.current_app.DbProvider.GetData<dynamic>(model.query_execute);
                    list_id = t.Select(r => ((IDictionary<string, object>)r)[model.id_field]).ToList();
                }

                if (values_post.Count() < 1)
                {
                    // When inserted IDs are known, the after-image is read by those IDs, because
                    // the original filter may not match the new rows. Otherwise query_value is run
                    // again.
                    if (list_id.Count() > 0)
                    {
                        values_post = model.current_app.db.GetData<dynamic>("select * from " + model.table_name + " where " + model.id_field + " in (" + model.current_app.ValidateValueListObj(list_id.ToList()) + ")");
                    }
                    else
                    {
                        values_post = model.current_app.db.GetData<dynamic>(query_value);
                    }
                }


                // The column list is used both to build the all-null before-image for created rows
                // and to compare rows.
                columns = table.GetColumns();
            }
            else
            {
                if (values_prev.Count() < 1)
                {
                    // Same steps as the synchronous branch, each one awaited.
                    values_prev = await model.current_app.db.GetDataAsync<dynamic>(query_value);
                }

                if (model.map_execute != null && model.operation != EnumTipoOperazioneDB.Created)
                {
                    await model.current_app.DbProvider.UpdateFieldsAsync(model.table_name, model.map_execute, model.map_execute_filter);
                }
                else if (model.query_execute != null && model.operation != EnumTipoOperazioneDB.Created)
                {
                    await model.current_app.db.ExecuteCommandAsync(model.query_execute);
                }
                else if (model.query_execute != null && model.operation == EnumTipoOperazioneDB.Created)
                {
                    var t = await model.current_app.DbProvider.GetDataAsync<dynamic>(model.query_execute);
                    list_id = t.Select(r => ((IDictionary<string, object>)r)[model.id_field]).ToList();
                }

                if (values_post.Count() < 1)
                {
                    if (list_id.Count() > 0)
                    {
                        values_post = await model.current_app.db.GetDataAsync<dynamic>("select * from " + model.table_name + " where " + model.id_field + " in (" + model.current_app.ValidateValueListObj(list_id.ToList()) + ")");
                    }
                    else
                    {
                        values_post = await model.current_app.db.GetDataAsync<dynamic>(query_value);
                    }
                }

                columns = await table.GetColumnsAsync();
            }

            // Maps every column name to null. It serves as the before-image of a created row, so
            // each column that is not null in the new row shows up as a change.
            var values_empty = new Dictionary<string, dynamic>();
            foreach (EVTAFENColumn p in columns)
            {
                values_empty.Add(p.Name, null);
            }

            string action = "";
            switch (model.operation)
            {
                case EnumTipoOperazioneDB.Created:
                    // Created has no before-rows to walk, so the loop walks the new rows instead.
                    values_prev = values_post;
                    action = "CREATED";
                    break;
                case EnumTipoOperazioneDB.Modify:
                    action = "MODIFIED";
                    break;
                case EnumTipoOperazioneDB.Deleted:
                    action = "DELETED";
                    break;
            }

            // Each before-row is paired with the after-row whose id_field text matches. A deleted
            // row finds no match, so post stays null.
            foreach (var value in values_prev)
            {
                IDictionary<string, object> prev = (IDictionary<string, object>)value;
                IDictionary<string, object> post = (IDictionary<string, object>)values_post.FirstOrDefault(v => ((IDictionary<string, object>)v)[model.id_field].ToString() == prev[model.id_field].ToString());

                if (model.operation == EnumTipoOperazioneDB.Created)
                {
                    // For a created row, the row itself becomes the after-image and is compared
                    // with the all-null row.
                    post = prev;
                    prev = values_empty;
                }

                List<ModifiedValues> changes = new List<ModifiedValues>();
                changes = EVTAFENUtilities.GetModifiedValues(prev, post, model.disabled_field, columns);

                // Rows without changes produce no master entry, unlike LogHistoryOfValues, which
                // saves a master row even when it has no details.
                if (changes.Count >= 1)
                {
                    var hov_master = new EVTAFENHistoryOfValues(m_evtafenApplication);
                    hov_master.TableName = model.table_name;
                    // All entries from one call share the timestamp taken before the change ran.
                    hov_master.Date = data_current;
                    hov_master.UserID = model.operatore;
                    hov_master.SysUserID = System.Environment.UserName;
                    hov_master.Software = m_evtafenApplication.ApplicationName;
                    // The key comes from the after-row when one exists, otherwise from the
                    // before-row, which covers deleted rows.
                    hov_master.Key = post != null && post[model.id_field] != null ? post[model.id_field].ToString() : prev[model.id_field].ToString();
                    hov_master.Note = model.note;
                    hov_master.Action = action;

                    var hov_details = new MDB_DBClassList<EVTAFENHistoryOfValuesDetail>(m_evtafenApplication);

                    foreach (ModifiedValues p in changes)
                    {
                        // A DBNull new value becomes null, while a DBNull old value becomes an
                        // empty string through ToString.
                        string newValue = p.NewValue != null && p.NewValue != DBNull.Value ? p.NewValue.ToString() : null;
                        string oldValue = p.OldValue != null ? p.OldValue.ToString() : null;

                        if (newValue.ToStringNotNull() == oldValue.ToStringNotNull())
                            continue;

                        hov_details.Add(new EVTAFENHistoryOfValuesDetail()
                        {
                            fieldname = p.FieldName,
                            newvalue = newValue,
                            oldvalue = oldValue,
                        });
                    }

                    if (sync)
                    {
                        hov_master.Save_ToDB();
                        hov_details.ForEach(p => p.id_hov = hov_master.ID);
                        hov_details.BulkInsert(100);
                    }
                    else
                    {
                        await hov_master.Save_ToDBAsync();
                        hov_details.ForEach(p => p.id_hov = hov_master.ID);
                        await hov_details.BulkInsertAsync(100);
                    }
                }

            }

            // Contains IDs only after a Created call that used query_execute; in every other case
            // it is empty.
            return list_id.ToList();
        }
    }

    /// <summary>
    /// Master history row mapped to $$HistoryOfValues with key ID. There is one row per logged
    /// record change, and the values of each field are kept in EVTAFENHistoryOfValuesDetail rows.
    /// </summary>
    [EVTAFEN_DBClass_Def(TableName = "$$HistoryOfValues", KeyFieldName = "ID")]
    public class EVTAFENHistoryOfValues : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int ID { get; set; }

        [EVTAFEN_DBColumn]
        public string CodificaElemento { get; set; }

        [EVTAFEN_DBColumn]
        public DateTime Date { get; set; }

        [EVTAFEN_DBColumn(Size = 255)]
        public string UserID { get; set; }

        [EVTAFEN_DBColumn(Size = 255)]
        public string SysUserID { get; set; }

        [EVTAFEN_DBColumn(Size = 16)]
        public string Software { get; set; }

        [EVTAFEN_DBColumn(Size = 20)]
        public string Action { get; set; }

        [EVTAFEN_DBColumn(Size = 255)]
        public string Key { get; set; }

        [EVTAFEN_DBColumn(Size = 255)]
        public string FieldName { get; set; }

        [EVTAFEN_DBColumn]
        public string OldValue { get; set; }

        [EVTAFEN_DBColumn]
        public string NewValue { get; set; }

        /// <summary>
        /// Combines UserID and Date as UserID - dd/MM/yyyy HH:mm:ss. It has no column attribute.
        /// </summary>
        public string UserAndData
        {
            get
            {
                return string.Format("{0} - {1}", UserID, Date.ToString("dd/MM/yyyy HH:mm:ss"));
            }
        }

        [EVTAFEN_DBColumn(Size = 50)]
        public string TableName { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string key_group { get; set; }

        [EVTAFEN_DBColumn]
        public string Note { get; set; }

        /// <summary>
        /// Has no EVTAFEN_DBColumn attribute, unlike the mapped properties around it.
        /// </summary>
        public string Sessione { get; set; }

        public EVTAFENHistoryOfValues()
        {
            Initialize(this);
        }

        public EVTAFENHistoryOfValues(EVTAFENApplication p_Application)
            : base(p_Application)
        {
            Initialize(this);
        }

    }

    /// <summary>
    /// Per-field detail row stored in $$HistoryOfValuesDetail. Its id_hov holds the ID of the
    /// master row it belongs to.
    /// </summary>
    [EVTAFEN_DBClass_Def(TableName = "$$HistoryOfValuesDetail", KeyFieldName = "id")]
    public class EVTAFENHistoryOfValuesDetail : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int id { get; set; }

        [EVTAFEN_DBColumn]
        public int id_hov { get; set; }

        [EVTAFEN_DBColumn(Size = 255)]
        public string fieldname { get; set; }

        [EVTAFEN_DBColumn]
        public string oldvalue { get; set; }

        [EVTAFEN_DBColumn]
        public string newvalue { get; set; }


        public EVTAFENHistoryOfValuesDetail()
        {
            Initialize(this);
        }

        public EVTAFENHistoryOfValuesDetail(EVTAFENApplication p_Application)
            : base(p_Application)
        {
            Initialize(this);
        }
    }

    /// <summary>
    /// Inputs for LogHistoryBySql: the table, a filter or query_data that selects the affected
    /// rows, id_field to pair before-rows with after-rows, and either map_execute or query_execute
    /// to perform the change.
    /// </summary>
    public class LogHistoryBySqlModel
    {
        public string table_name { get; set; }
        public string filter { get; set; }
        public string operatore { get; set; }
        public string query_data { get; set; }
        public string id_field { get; set; }
        public string note { get; set; }
        public EnumTipoOperazioneDB operation { get; set; }
        public string query_execute { get; set; }
        /// <summary>
        /// Passed to GetModifiedValues together with the column list.
        /// </summary>
        public List<string> disabled_field { get; set; }
        public EVTAFENMap map_execute { get; set; }
        public EVTAFENMap map_execute_filter { get; set; }
        /// <summary>
        /// Optional before-rows and after-rows read in advance. When either sequence is empty,
        /// those rows are read from the database instead.
        /// </summary>
        public IEnumerable<dynamic> values_prev { get; set; }
        public IEnumerable<dynamic> values_post { get; set; }

        public EVTAFENApplication current_app { get; set; }

        /// <summary>
        /// Sets empty defaults so that the Count() checks in LogHistoryBySql work without null
        /// checks.
        /// </summary>
        public LogHistoryBySqlModel()
        {
            values_prev = Enumerable.Empty<dynamic>();
            values_post = Enumerable.Empty<dynamic>();
            disabled_field = new List<string>();
        }

    }

}
