/*
 * Maps one row of a database table onto a plain object and keeps the two in step. Initialize
 * attaches the object, reads the table settings from its MDB_DBClass_Def attribute and puts the
 * key into a "new" state. The columns are the object's properties that carry MDB_DBColumn, and
 * they are read and written through a FastMember accessor. The load methods fetch a single row
 * through MDBApp.DbProvider, copy the matching columns into the object and snapshot them as
 * original values. Save_ToDB compares the object against that snapshot to choose between an update
 * of the changed columns and an insert, then optionally logs history and refreshes the snapshot.
 * Each operation has sync and async entry points that share one private body driven by a p_sync
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Dapper;
using FastMember;
using TelneVia;
using TelneVia.DbProviderModels;
using Newtonsoft.Json;

namespace TelneVia
{
    /// <summary>
    /// Classe base per le tabelle gestite come oggetti (un record per oggetto)
    /// </summary>
    public class MDB_DBClass : IDisposable
    {
        /// <summary>
        /// The object being mapped. Set it only through the Instance property, so that the accessor
        /// is rebuilt together with it.
        /// </summary>
        private object m_Instance;

        /// <summary>
        /// Default key column name. Initialize replaces it when the class attribute supplies a
        /// KeyFieldName.
        /// </summary>
        private string m_IDFieldName = "id";

        private string m_TableName;

        protected MDBApplication m_mdbApplication;

        private string m_LinkedServer;

        private bool m_ReadOnlyTable = false;

        /// <summary>
        /// Snapshot of the column values taken at the last load or save, keyed by lowercased column
        /// name. Save_ToDB compares against it to find changed columns, and on an update an empty
        /// snapshot triggers a reload of the row from the table.
        /// </summary>
        private Dictionary<string, object> m_OriginalValues;

        /// <summary>
        /// Built lazily by ColumnProperties. It stays null until that property is first read.
        /// </summary>
        private List<ColumnProperty> m_ColumnProperties = null;

        private TypeAccessor m_Accessor = null;


        /// <summary>
        /// Replaced with a new list at the start of every save, so it only describes the columns
        /// changed by the latest update.
        /// </summary>
        private List<UpdatedValue> m_UpdatedValues = new List<UpdatedValue>();

        /// <summary>
        /// Three-state cache: null means the check for a geometry column has not run yet.
        /// </summary>
        private bool? m_GeometryColumnExist;

        private bool m_HistoryEnabled = false;

        //i campi di sistema possono essere modificati senza andare nello storico
        private bool m_SkipHistoryInsertUpdate = false;

        /// <summary>
        /// Cached attribute read from the mapped object's type, filled on first use by ClassDef.
        /// </summary>
        private MDB_DBClass_Def m_ClassDef;

        #region PROPERTY

        /// <summary>
        /// Restituisce la classe base di gestione di questa classe
        /// </summary>
        private MDB_DBClass_Def ClassDef
        {
            get
            {
                // The attribute is looked up only once per instance. Instance must already be set,
                // because GetType is called on it.
                if (m_ClassDef == null)
                {
                    m_ClassDef = Instance.GetType().GetCustomAttribute(typeof(MDB_DBClass_Def), true) as MDB_DBClass_Def;
                    // A type without the attribute gets an empty table name, and its other
                    // settings stay at the defaults of a new MDB_DBClass_Def.
                    if (m_ClassDef == null)
                    {
                        m_ClassDef = new MDB_DBClass_Def()
                        {
                            TableName = ""
                        };
                    }
                }
                return m_ClassDef;
            }
        }



        /// <summary>
        /// Nome della tabella sul DB
        /// </summary>
        [JsonIgnore]
        public string TableName { get => m_TableName; set => m_TableName = value; }


        /// <summary>
        /// Indica se per la tabella è abilitato lo storico
        /// </summary>
        [JsonIgnore]
        public bool HistoryEnabled { get => m_HistoryEnabled; set => m_HistoryEnabled = value; }


        /// <summary>
        /// I campi di sistema possono essere modificati senza andare nello storico
        /// </summary>
        [JsonIgnore]
        public bool SkipHistoryInsertUpdate { get => m_SkipHistoryInsertUpdate; set => m_SkipHistoryInsertUpdate = value; }


        [JsonIgnore]
        public string IDFieldName { get => m_IDFieldName; set => m_IDFieldName = value; }


        /// <summary>
        /// Istanza dell'oggetto in gestione
        /// </summary>
        [JsonIgnore]
        internal object Instance
        {
            get => m_Instance;
            set
            {
                m_Instance = value;
                // The accessor is built from the runtime type, so the value must not be null.
                // Every property read and write in this class goes through m_Accessor, so Instance
                // must be set (normally by Initialize) before any other member is used.
                m_Accessor = TypeAccessor.Create(m_Instance.GetType());
            }
        }


        /// <summary>
        /// Indica se la classe punta ad una tabella o una view in sola lettura
        /// </summary>
        [JsonIgnore]
        public bool ReadOnlyTable { get => m_ReadOnlyTable; set => m_ReadOnlyTable = value; }


        public string GetIDFieldName()
        {
            return m_IDFieldName;
        }

        /// <summary>
        /// Proprietà della tabella 
        /// </summary>
        [JsonIgnore]
        public List<ColumnProperty> ColumnProperties
        {
            get
            {
                // The result is not cached while Instance is null. GetColumnsProperties returns
                // null in that case, and the next read tries again.
                if (m_ColumnProperties == null) m_ColumnProperties = GetColumnsProperties();
                return m_ColumnProperties;
            }
            set => m_ColumnProperties = value;
        }


        /// <summary>
        /// Accessor per le proprietà dell'oggetto base
        /// </summary>
        [JsonIgnore]
        internal TypeAccessor Accessor { get => m_Accessor; }


        /// <summary>
        /// Campo e dimensioni dei campi variati
        /// </summary>
        [JsonIgnore]
        public List<UpdatedValue> UpdatedValues { get => m_UpdatedValues; }

        private List<ColumnProperty> GetColumnsProperties()
        {
            if (Instance == null) return null;
            List<ColumnProperty> columns = new List<ColumnProperty>();
            // Only public properties marked with MDB_DBColumn become columns. The property name is
            // used as the column name, so it must match the database column; other code compares
            // these names ignoring case.
            foreach (PropertyInfo l_prop in Instance.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(MDB_DBColumn))))
            {

                MDB_DBColumn dbColumn = l_prop.GetCustomAttributes(typeof(MDB_DBColumn), true).First() as MDB_DBColumn;
                ForceKeyStorico forceKeyStorico = l_prop.GetCustomAttribute<ForceKeyStorico>(true);
                var column = new ColumnProperty() { ColumnName = l_prop.Name, DataType = l_prop.PropertyType, ColumnSize= dbColumn.Size, ForceKeyStorico = forceKeyStorico != null };

                // The geometry flag drives ConvertGeomToText on loads and is passed as the custom
                // type with the values on saves.
                if (dbColumn.CustomDataType == MDB_DBColumn_CustomType.Geometry) column.CustomDataType = EColumnDataType.SqlGeometry;

                columns.Add(column);
            }

            return columns;
        }

        /// <summary>
        /// Indica se l'oggetto e' nuovo e non e' ancora stato sbrivivia nel DB
        /// </summary>
        /// <returns></returns>
        [JsonIgnore]
        public bool IsNew
        {
            get
            {
                // An object counts as new when its key is unset or still holds the "-1"
                // placeholder written by SetIdNew. For example, an int key of -1 gives GetID "-1",
                // so IsNew is true.
                string keyValue = GetID();
                if (keyValue == null || keyValue == "-1") return true;
                else return false;
            }
        }

        /// <summary>
        /// Contrario di IsNew
        /// </summary>
        [JsonIgnore]
        public bool ExistInDB
        {
            get
            {
                return !IsNew;
            }
        }


        /// <summary>
        /// MDBApp è un riferimento ad un oggetto di gestione deglia ccessi al DB
        /// </summary>
        [JsonIgnore]
        public MDBApplication MDBApp { get => m_mdbApplication; set => m_mdbApplication = value; }


        #endregion

        #region COSTRUTTORI

        public MDB_DBClass()
        {
            m_OriginalValues = new Dictionary<string, object>();
        }

        public MDB_DBClass(MDBApplication p_Application) : this()
        {
            m_mdbApplication = p_Application;
        }


        /// <summary>
        /// Inizializza la libreria passandogli l'oggetto in gestione
        /// </summary>
        /// <param name="p_Contest">Oggetto da gestire Es: Cittadino</param>
        public void Initialize(object p_Contest)
        {
            // The order matters here. ClassDef reads the attribute from Instance, and SetIdNew
            // needs the accessor that the Instance setter creates.
            Instance = p_Contest;
            m_TableName = ClassDef.TableName;
            m_HistoryEnabled = ClassDef.HistoryEnabled;
            m_SkipHistoryInsertUpdate = ClassDef.SkipHistoryInsertUpdate;
            // A missing or empty KeyFieldName falls back to "id".
            m_IDFieldName = string.IsNullOrEmpty(ClassDef.KeyFieldName) ? "id" : ClassDef.KeyFieldName;
            // Resetting the key makes the first Save_ToDB perform an insert rather than an update.
            SetIdNew();
        }

        /// <summary>
        /// Setta il campo ID (Primary Key) al valore di "nuovo", in modo da forzare una INSERT e non una UPDATE
        /// </summary>
        private void SetIdNew()
        {
            // Only string keys and plain Int16, Int32 or Int64 keys are reset. For a Nullable<int>
            // key, Type.Name is "Nullable`1", so such keys, and keys of any other type, keep their
            // current value.
            var l_key = GetIDMember();
            if (l_key == null) return;
            var l_type = l_key.Type.Name.ToLower();
            if (l_type == "string")
            {
                m_Accessor[Instance, l_key.Name] = "-1";
            }
            else if (l_type == "int16" || l_type == "int32")
            {
                m_Accessor[Instance, l_key.Name] = -1;
            }
            else if (l_type == "int64")
            {
                m_Accessor[Instance, l_key.Name] = -1L;
            }

        }

        #endregion

        #region DB ACCESS

        /// <summary>
        /// Scarica il record dalla tabella e convalorizza un oggetto (occorre conoscere la primary key)
        /// </summary>
        /// <param name="p_id"></param>
        /// <param name="p_campi">Campi da estrarre. lasciare vuoto per estrrare tutti i campi</param>
        public void Load_FromDB(object p_id, string p_campi = null)
        {
            // With p_sync true, the private body calls only the provider's synchronous methods.
            // The returned task is therefore already complete, and GetResult just unwraps its
            // result or rethrows its exception.
            Load_FromDBAsync(p_id, p_campi, true).GetAwaiter().GetResult();
        }

        public Task Load_FromDBAsync(object p_id, string p_campi = null)
        {
            return Load_FromDBAsync(p_id, p_campi, false);
        }


        public void Load_FromDB(Load_FromDB_Params p_par)
        {
            Load_FromDBAsync(ConvertDBParams(p_par), true).GetAwaiter().GetResult();
        }



        public Task Load_FromDBAsync(Load_FromDB_Params p_par)
        {
            return Load_FromDBAsync(ConvertDBParams(p_par), false);
        }

        /// <summary>
        /// Builds the query parameters from the caller's filter and sort. Campi is split on commas
        /// exactly as given, without the space removal used by the id and filter load paths, so "a,
        /// b" yields the fields "a" and " b".
        /// </summary>
        private GetData_Par ConvertDBParams(Load_FromDB_Params p_par)
        {
            GetData_Par l_params = new GetData_Par();
            l_params.LinkedServer = m_LinkedServer;
            l_params.TableName = m_TableName;
            l_params.Filter = p_par.Filtro;
            l_params.Schema = ClassDef.Schema;
            l_params.Fields = string.IsNullOrEmpty(p_par.Campi) ? null : p_par.Campi.Split(',');
            l_params.Sort = p_par.SortExpression;
            // Geometry columns are requested as text so that the dynamic row can carry them.
            l_params.ConvertGeomToText = GeometryColumnExist();
            return l_params;
        }

        /// <summary>
        /// Shared body of every load path: the provider turns the parameters into SQL, then fetches
        /// a single row as a Dapper dynamic. When no row is found, the object and its snapshot are
        /// left untouched.
        /// </summary>
        private async Task Load_FromDBAsync(GetData_Par p_params, bool p_sync)
        {
            string l_sql;
            if (p_sync) l_sql = MDBApp.DbProvider.GetQuery(p_params);
            else l_sql = await MDBApp.DbProvider.GetQueryAsync(p_params);

            dynamic l_row;
            if (p_sync) l_row = MDBApp.DbProvider.GetDataSingle<dynamic>(l_sql);
            else l_row = await MDBApp.DbProvider.GetDataSingleAsync<dynamic>(l_sql);

            if (l_row == null) return;
            // Dapper's dynamic rows implement IDictionary<string, object>, and this cast relies on
            // that.
            LoadFromDapperRow((IDictionary<string, object>)l_row);
        }



        private void LoadFromDapperRow(IDictionary<string, object> p_obj)
        {
            foreach (ColumnProperty l_prop in ColumnProperties)
            {
                // Only columns present in the row, matched ignoring case, are overwritten.
                // Properties left out of p_campi keep their previous values, but the snapshot
                // taken afterwards still records all columns.
                if (p_obj.Keys.Any(p => string.Equals(p, l_prop.ColumnName, StringComparison.InvariantCultureIgnoreCase)))
                    SetProperty(l_prop.ColumnName, p_obj.GetValueByName(l_prop.ColumnName));
            }
            RefreshOriginalValues();
        }

        private async Task Load_FromDBAsync(object p_id, string p_campi, bool p_sync)
        {
            if (MDBApp == null) throw new Exception("MDBApplication non impostata");

            GetData_Par l_params = new GetData_Par
            {
                LinkedServer = m_LinkedServer,
                TableName = m_TableName,
                Filter = $"{m_mdbApplication.DbProvider.ValidateName(m_IDFieldName)}={m_mdbApplication.DbProvider.ValidateValue(p_id)}",
                Schema = ClassDef.Schema,
                ConvertGeomToText = GeometryColumnExist(),
                Fields = string.IsNullOrEmpty(p_campi) ? null : p_campi.Replace(" ", "").Split(','),
            };

            if (p_sync) Load_FromDBAsync(l_params, p_sync).GetAwaiter().GetResult();
            else await Load_FromDBAsync(l_params, p_sync);
        }



        /// <summary>
        /// Carica un oggetto dal DB con query passata come parametro
        /// </summary>
        /// <param name="p_sql"></param>
        public void Load_FromQuery(string p_sql)
        {
            // The caller's SQL goes to the provider unchanged. Only the first row it returns is
            // used.
            Load_FromQueryAsync(p_sql, true).GetAwaiter().GetResult();
        }
        public Task Load_FromQueryAsync(string p_sql)
        {
            return Load_FromQueryAsync(p_sql, false);
        }



        private async Task Load_FromQueryAsync(string p_sql, bool p_sync)
        {
            dynamic l_row;
            if (p_sync) l_row = MDBApp.DbProvider.GetDataSingle<dynamic>(p_sql);
            else l_row = await MDBApp.DbProvider.GetDataSingleAsync<dynamic>(p_sql);
            if (l_row == null) return;
            LoadFromDapperRow((IDictionary<string, object>)l_row);

        }

        /// <summary>
        /// Carica un oggetto dal DB con il filtro passato come parametro
        /// </summary>
        /// <param name="p_filter"></param>
        /// <param name="p_campi"></param>
        public void Load_FromDBFilter(string p_filter, string p_campi = null)
        {
            Load_FromDBFilterAsync(p_filter, p_campi, true).GetAwaiter().GetResult();
        }

        public Task Load_FromDBFilterAsync(string p_filter, string p_campi = null)
        {
            return Load_FromDBFilterAsync(p_filter, p_campi, false);
        }


        private async Task Load_FromDBFilterAsync(string p_filter, string p_campi, bool p_sync)
        {
            if (MDBApp == null) throw new Exception("MDBApplication non impostata");
            // Same as the id load, except that p_filter is used as the whole condition text.
            GetData_Par l_params = new GetData_Par
            {
                LinkedServer = m_LinkedServer,
                TableName = m_TableName,
                Filter = p_filter,
                Schema = ClassDef.Schema,
                ConvertGeomToText = GeometryColumnExist(),
                Fields = string.IsNullOrEmpty(p_campi) ? null : p_campi.Replace(" ", "").Split(','),
            };

            if (p_sync) Load_FromDBAsync(l_params, p_sync).GetAwaiter().GetResult();
            else await Load_FromDBAsync(l_params, p_sync);
        }

        /// <summary>
        /// Carica un oggetto dal DB a partire da un DataRow
        /// </summary>
        /// <param name="p_dr"></param>
        public void Load_FromDB(DataRow p_dr)
        {
            // Every column of the row's table is offered to SetProperty. Columns without a
            // matching property are skipped because SetProperty returns false, while a value that
            // cannot be converted throws.
            foreach (DataColumn column in p_dr.Table.Columns)
            {
                SetProperty(column.ColumnName, p_dr[column]);
            }

            RefreshOriginalValues();
        }

        /// <summary>
        /// Makes the current property values the baseline for change detection. It is called after
        /// each load and each successful save, and it can be called directly to mark the object as
        /// unchanged. Because the keys are lowercased, two columns whose names differ only in case
        /// would make Add throw.
        /// </summary>
        public void RefreshOriginalValues()
        {

            m_OriginalValues.Clear();
            foreach (var l_column in ColumnProperties)
            {
                m_OriginalValues.Add(l_column.ColumnName.ToLower(), GetProperty(l_column.ColumnName));
            }
        }

        /// <summary>
        /// Salva la classe nel DB
        /// </summary>
        /// <param name="p_id">Se fornito viene impostato l'id nell'oggetto instance</param>
        /// <param name="p_note_storico">Note da registrare nello storico, opzionale</param>
        /// <returns>0 se non aggiorna nessun dato, >0 se aggiorna o inserisce il dato</returns>
        public virtual Task<int> Save_ToDBAsync(object p_id = null, bool p_escludiControlloMetodiCustom = false, string p_note_storico = null)
        {
            // Async entry point: passes p_sync false, so the provider's async methods are awaited.
            return Save_ToDBAsync(p_id, false, p_escludiControlloMetodiCustom, p_note_storico);
        }


        public virtual int Save_ToDB(object p_id = null, bool p_escludiControlloMetodiCustom = false, string p_note_storico = null)
        {
            // Sync entry point: the body runs on the provider's synchronous methods, so GetResult
            // returns without blocking on real I/O.
            return Save_ToDBAsync(p_id, true, p_escludiControlloMetodiCustom, p_note_storico).GetAwaiter().GetResult();
        }

        private async Task<int> Save_ToDBAsync(object p_id, bool p_sync, bool p_escludiControlloMetodiCustom = false, string p_note_storico = null)
        {
            if (MDBApp == null) throw new Exception("MDBApplication non impostata");

            int l_UpdatedValues = 0;
            MDBMap Values = new MDBMap();
            // This is checked before BeforeSaveActions, so the hook does not run for read-only
            // tables.
            if (m_ReadOnlyTable) throw new Exception("Non è possibile effetturare salvataggi su questa tabella");

            // The hook runs before the key is read, so it can still change values or the key. It
            // also runs when the save ends up writing nothing.
            BeforeSaveActions();

            var l_key = GetIDMember();
            // Without a key property, nothing is saved and the method returns 0.
            if (l_key == null) return 0;

            string l_id = MDBUtilities.ToStringNotNull(m_Accessor[Instance, l_key.Name]);
            //controlla se sto effettuando inserimento o update
            bool l_isUpdate = l_id != "" && l_id != "-1";
            //se specificato un id particolare effettua sempre una insert
            if (p_id != null) l_isUpdate = false;
            //ricarica l'eventuale record originale
            m_UpdatedValues = new List<UpdatedValue>();
            // When there is no snapshot (for example, the object was filled by hand with an
            // existing id), the stored row is reloaded to compare against. If that row is not
            // found, the snapshot stays empty, every column is skipped below and the save returns
            // 0 without writing.
            if (l_isUpdate && m_OriginalValues.Count == 0)
            {

                //controlla se c'e' il record corrente nella tabella
                GetData_Par l_params = new GetData_Par
                {
                    LinkedServer = m_LinkedServer,
                    TableName = m_TableName,
                    Filter = $"{m_mdbApplication.DbProvider.ValidateName(m_IDFieldName)}={m_mdbApplication.DbProvider.ValidateValue(GetID())}",
                    Schema = ClassDef.Schema,
                    ConvertGeomToText = GeometryColumnExist(),
                };

                string l_sql;
                if (p_sync) l_sql = MDBApp.DbProvider.GetQuery(l_params);
                else l_sql = await MDBApp.DbProvider.GetQueryAsync(l_params);

                dynamic l_row;
                if (p_sync) l_row = MDBApp.DbProvider.GetDataSingle<dynamic>(l_sql);
                else l_row = await MDBApp.DbProvider.GetDataSingleAsync<dynamic>(l_sql);
                if (l_row != null)
                {
                    IDictionary<string, object> l_dapperRow = (IDictionary<string, object>)l_row;
                    foreach (ColumnProperty l_property in ColumnProperties)
                    {
                        m_OriginalValues.Add(l_property.ColumnName.ToLower(), l_dapperRow.GetValueByName(l_property.ColumnName));
                    }
                }
            }

            // Builds the values to write. The key column is always left out, because the insert or
            // the filter handles it.
            foreach (ColumnProperty l_column in ColumnProperties)
            {
                if (string.Equals(l_column.ColumnName, m_IDFieldName, StringComparison.OrdinalIgnoreCase)) continue;

                var l_pi = m_Accessor.GetMembers().FirstOrDefault(p => string.Equals(p.Name, l_column.ColumnName, StringComparison.OrdinalIgnoreCase));
                if (l_pi == null) continue;

                object objVal = m_Accessor[Instance, l_pi.Name];
                // A DateTime whose text contains "0001", such as the default 01/01/0001 value, is
                // written as null.
                if (l_column.DataType.FullName == "System.DateTime")
                {
                    if (objVal.ToString().Contains("0001")) objVal = null;
                }
                // The first string that is too long aborts the whole save before anything is
                // written to the database.
                string vv = ValidateField(l_column, objVal);
                if (!string.IsNullOrEmpty(vv)) throw new MDBEndUserException(vv);



                //update
                if (l_isUpdate)
                {
                    //можно обновлять поле
                    if (m_OriginalValues.ContainsKey(l_column.ColumnName.ToLower()) && MDBUtilities.ToStringNotNull(objVal) != MDBUtilities.ToStringNotNull(m_OriginalValues[l_column.ColumnName.ToLower()]))
                    {
                        // Changes are detected by comparing text forms, so an original 5 and a
                        // current 5 count as equal and are skipped. A column missing from the
                        // snapshot is skipped as well. Changed columns are recorded with their old
                        // and new values for UpdatedValues.
                        m_UpdatedValues.Add(new UpdatedValue { ColumnName = l_column.ColumnName, OldValue = m_OriginalValues[l_column.ColumnName.ToLower()], NewValue = objVal });
                    }
                    else
                    {
                        continue;
                    }
                }

                // On an insert every non-key column is added; on an update only the changed ones
                // are. The counter becomes the return value.
                Values.Add(l_column.ColumnName, objVal, l_column.CustomDataType);
                l_UpdatedValues++;
            }

            // When nothing needs writing, the method returns 0 without touching the database,
            // logging history or refreshing the snapshot.
            if (l_UpdatedValues == 0) return 0;

            //ora inserisce
            string operation = null;
            if (l_isUpdate)
            {
                //update 
                MDBMap l_filter = new MDBMap();
                // Only int keys are converted to a number for the filter. Keys of any other type,
                // long included, filter on the key's text.
                if (l_key.Type == typeof(int))
                    l_filter.Add(m_IDFieldName, MDBUtilities.ToInt(l_id));
                else
                    l_filter.Add(m_IDFieldName, l_id);

                UpdateFields_Par l_params = new UpdateFields_Par { Filter = l_filter, Schema = ClassDef.Schema, TableName = m_TableName, Values = Values, LinkedServer = m_LinkedServer };

                if (p_sync)
                    m_mdbApplication.DbProvider.UpdateFields(l_params);
                else
                    await m_mdbApplication.DbProvider.UpdateFieldsAsync(l_params);
                operation = "MODIFIED";
            }
            else
            {



                //insert
                if (p_id == null)
                {
                    ExecuteInsert_GetIdentity_Par l_insert = new ExecuteInsert_GetIdentity_Par
                    {
                        TableName = m_TableName,
                        LinkedServer = m_LinkedServer,
                        Values = Values,
                        ID_FieldName = m_IDFieldName,
                        Schema = ClassDef.Schema
                    };

                    int l_newID = 0;

                    if (p_sync)
                        l_newID = m_mdbApplication.DbProvider.ExecuteInsert_GetIdentity(l_insert);
                    else
                        l_newID = await m_mdbApplication.DbProvider.ExecuteInsert_GetIdentityAsync(l_insert);

                    // The identity comes back as an int and is converted to the key's declared
                    // type by CreateValue; for example, 42 becomes "42" for a string key.
                    m_Accessor[Instance, l_key.Name] = CreateValue(l_key, l_newID);


                }
                else
                {
                    //scrive l'id fornito come valore della primary key
                    m_Accessor[Instance, l_key.Name] = p_id;
                    // The explicit id is written into the object as-is and added to the inserted
                    // values under the key member's name.
                    Values.Add(l_key.Name, p_id);
                    ExecuteInsert_Par l_insert = new ExecuteInsert_Par { TableName = m_TableName, LinkedServer = m_LinkedServer, Values = Values, Schema = ClassDef.Schema };

                    if (p_sync)
                        m_mdbApplication.DbProvider.ExecuteInsert(l_insert);
                    else
                        await m_mdbApplication.DbProvider.ExecuteInsertAsync(l_insert);
                }

                operation = "CREATED";

            }

            // History is written after the database change, only when it is enabled and not
            // skipped. On an update, Values holds only the changed columns, so only those are
            // logged.
            if (HistoryEnabled)
            {
                if (!SkipHistoryInsertUpdate)
                {
                    HistoryOfValueApiModel history = new HistoryOfValueApiModel
                    {
                        operation = operation,
                        TableName = TableName,
                        values = Values,
                        note = p_note_storico
                    };
                    if (p_sync)
                    {
                        MDBHistoryValues l_mdbStorico = new MDBHistoryValues(m_mdbApplication, this);
                        l_mdbStorico.LogHistoryOfValues(new List<HistoryOfValueApiModel> { history });
                    }
                    else
                    {
                        MDBHistoryValues l_mdbStorico = new MDBHistoryValues(m_mdbApplication, this);
                        await l_mdbStorico.LogHistoryOfValuesAsync(new List<HistoryOfValueApiModel> { history });
                    }

                }
            }

            // The saved values become the new baseline, so saving again without changes returns 0.
            RefreshOriginalValues();

            return l_UpdatedValues;
        }

        /// <summary>
        /// Runs the same per-column checks as Save_ToDB, skipping the key, but writes nothing. It
        /// returns the first error message, or "" when every column passes.
        /// </summary>
        public string ValidateRecord()
        {
            foreach (ColumnProperty l_column in ColumnProperties)
            {
                if (string.Equals(l_column.ColumnName, m_IDFieldName, StringComparison.OrdinalIgnoreCase)) continue;

                var l_pi = m_Accessor.GetMembers().FirstOrDefault(p => string.Equals(p.Name, l_column.ColumnName, StringComparison.OrdinalIgnoreCase));
                if (l_pi == null) continue;

                object objVal = m_Accessor[Instance, l_pi.Name];
                string vv = ValidateField(l_column, objVal);
                if (!string.IsNullOrEmpty(vv)) return vv;
            }
            return "";

        }

        /// <summary>
        /// Only string columns with a positive size are checked. For example, a size of 10 and a
        /// 12-character value return a message quoting 12 and 10. Null values, values of other
        /// types and columns of size 0 always pass.
        /// </summary>
        public string ValidateField(ColumnProperty p_column, object p_newValue)
        {
            //solo x campi varchar
            if (p_column.DataType.FullName == "System.String" && p_newValue != null && p_column.ColumnSize > 0)
            {
                int lunghezza = p_newValue.ToString().Length;
                if (lunghezza > p_column.ColumnSize)
                {
                    return $"Dimensione non corretta del campo {p_column.ColumnName} ({lunghezza}). Lunghezza massima {p_column.ColumnSize} ";
                }
            }

            return "";
        }



        /// <summary>
        /// Cancella questo record nel DB
        /// </summary>
        public virtual Task Delete_FromDBAsync(bool p_escludiControlloMetodiCustom = false, string p_note_storico = null)
        {
            return Delete_FromDBAsync(false, p_escludiControlloMetodiCustom, p_note_storico);
        }


        public virtual void Delete_FromDB(bool p_escludiControlloMetodiCustom = false, string p_note_storico = null)
        {
            Delete_FromDBAsync(true, p_escludiControlloMetodiCustom, p_note_storico).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Shared delete body. Like the other operations, it uses either the provider's sync or
        /// async calls depending on p_sync.
        /// </summary>
        private async Task Delete_FromDBAsync(bool p_sync, bool p_escludiControlloMetodiCustom = false, string p_note_storico = null)
        {
            if (MDBApp == null) throw new Exception("MDBApplication non impostata");

            if (m_ReadOnlyTable) throw new Exception("Non è possibile effetturare eliminazioni su questa tabella");

            //se il campo chiave non è valorizzato non cancella
            string l_id = GetID();
            // An object that was never saved (null or "-1" key) is silently left alone.
            if (l_id == null || l_id == "-1") return;


            MDBMap filtro = new MDBMap();
            // The filter uses the key's text form, whatever the key's type.
            filtro.Add(m_IDFieldName, l_id);

            Delete_Par l_par = new Delete_Par
            {
                LinkedServer = m_LinkedServer,
                TableName = m_TableName,
                Schema = ClassDef.Schema,
                Filter = filtro,
            };


            // The DELETED history entry is written before the row is removed from the table.
            if (HistoryEnabled)
            {
                HistoryOfValueApiModel history = new HistoryOfValueApiModel
                {
                    operation = "DELETED",
                    note = p_note_storico
                };
                if (p_sync)
                {
                    MDBHistoryValues l_mdbStorico = new MDBHistoryValues(m_mdbApplication, this);
                    l_mdbStorico.LogHistoryOfValues(new List<HistoryOfValueApiModel> { history });
                }
                else
                {
                    MDBHistoryValues l_mdbStorico = new MDBHistoryValues(m_mdbApplication, this);
                   await l_mdbStorico.LogHistoryOfValuesAsync(new List<HistoryOfValueApiModel> { history });
                }

            }

            if (p_sync)
                m_mdbApplication.DbProvider.Delete(l_par);
            else
                await m_mdbApplication.DbProvider.DeleteAsync(l_par);
        }

        /// <summary>
        /// Restituisce l'id (primary key) sotto forma di stringa
        /// </summary>
        /// <returns></returns>
        public string GetID()
        {
            var l_pi = GetIDMember();
            if (l_pi == null) return null;
            return MDBUtilities.ToString(m_Accessor[Instance, l_pi.Name]);
        }


        /// <summary>
        /// Sync-only cascading delete. It joins the caller's transaction if one is active;
        /// otherwise it opens its own, commits it, and on any exception rolls it back and rethrows.
        /// </summary>
        public virtual void Delete_FromDB_Cascade()
        {
            if (MDBApp == null) throw new Exception("MDBApplication non impostata");

            if (m_ReadOnlyTable) throw new Exception("Non è possibile effetturare eliminazioni su questa tabella");
            bool l_isTransactionActive = MDBApp.DbProvider.TransactionActive;
            try
            {

                if (!l_isTransactionActive) MDBApp.DbProvider.BeginTransaction();

                //se il campo chiave non è valorizzato non cancella
                string l_id = GetID();
                // Unlike Delete_FromDB, only a null id stops here; the "-1" placeholder goes on to
                // the delete.
                if (l_id == null) return;
                //aggiunge il record nello storico

                if (HistoryEnabled)

                {
                    HistoryOfValueApiModel history = new HistoryOfValueApiModel
                    {
                        operation = "DELETED"
                    };
                    MDBHistoryValues l_mdbStorico = new MDBHistoryValues(m_mdbApplication, this);
                    l_mdbStorico.LogHistoryOfValues(new List<HistoryOfValueApiModel> { history });
                }

                if (!string.IsNullOrEmpty(m_LinkedServer))
                {
                    throw new Exception("Delete cascade non implementato per linked server");
                }

                string l_filter = $"{m_mdbApplication.DbProvider.ValidateName(m_IDFieldName)}={m_mdbApplication.DbProvider.ValidateValue(l_id)}";

                // The provider performs the cascade, given only the table name and the text of the
                // key condition.
                m_mdbApplication.DbProvider.Delete_Cascade(m_TableName, l_filter);
                if (!l_isTransactionActive) MDBApp.DbProvider.CommitTransaction();
            }
            catch (Exception)
            {
                if (!l_isTransactionActive) MDBApp.DbProvider.RollbackTransaction();
                throw;

            }


        }

        #endregion


        #region NET FRAMEWORK ACCESS FOR FIELDS

        /// <summary>
        /// Nothing is released here; the method only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }




        /// <summary>
        /// Finds the key member by IDFieldName, ignoring case. It returns null before Initialize,
        /// when there is no accessor yet.
        /// </summary>
        public Member GetIDMember()
        {
            if (m_Accessor == null) return null;
            return m_Accessor.GetMembers().FirstOrDefault(p => string.Equals(p.Name, m_IDFieldName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Converte il valore (da DB di solito) in un valore castato per l'impostazione nell'oggetto
        /// </summary>
        /// <param name="l_pi"></param>
        /// <param name="objVal"></param>
        /// <returns></returns>
        private object CreateValue(Member l_pi, object objVal)
        {

            bool isNullable = l_pi.Type.IsGenericType && l_pi.Type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
            object finalValue = null;

            // Types are matched on lowercased FullName with Contains. Because a Nullable<int>
            // FullName contains "System.Int32", nullable and plain forms land in the same branch.
            // String is tested first.
            string l_type = l_pi.Type.FullName.ToLower();
            //stringhe
            if (l_type.Contains("string"))
            {
                finalValue = MDBUtilities.ToString(objVal);
            }
            //interi
            else if (l_type.Contains("int16") || l_type.Contains("int32") || l_type.Contains("int64"))
            {
                // A bool written into an integer property becomes 1 for true and 0 for false.
                if (objVal is bool || objVal is bool?)
                {

                    if (objVal == null)
                    {
                        if (isNullable)
                            finalValue = null;
                        else
                            finalValue = 0;
                    }
                    else
                    if (MDBUtilities.ToBool(objVal))
                    {
                        finalValue = 1;
                    }
                    else
                    {
                        finalValue = 0;
                    }
                }
                else
                  if (l_type.Contains("int16") || l_type.Contains("int32"))
                {
                    finalValue = isNullable ? (object)MDBUtilities.ToIntNull(objVal) : MDBUtilities.ToInt(objVal);
                }
                else
                      if (l_type.Contains("int64"))
                {
                    finalValue = isNullable ? (object)MDBUtilities.ToInt64Null(objVal) : MDBUtilities.ToInt64(objVal);
                }
            }

            //date
            else if (l_type.Contains("datetime"))
            {
                finalValue = isNullable ? (object)MDBUtilities.ToDateTimeNull(objVal) : MDBUtilities.ToDateTime(objVal);
            }

            //booleani
            else if (l_type.Contains("bool"))
            {
                finalValue = isNullable ? (object)MDBUtilities.ToBoolNull(objVal) : MDBUtilities.ToBool(objVal);
            }

            //timespan
            else if (l_type.Contains("timespan"))
            {
                finalValue = isNullable ? (object)MDBUtilities.ToTimeSpanNull(objVal) : MDBUtilities.ToTimeSpan(objVal);
            }
            //double
            else if (l_type.Contains("double"))
            {
                finalValue = isNullable ? (object)MDBUtilities.ToDoubleNull(objVal) : MDBUtilities.ToDouble(objVal);
            }
            //single
            else if (l_type.Contains("single"))
            {
                // A non-nullable float falls back to 0f when the conversion yields null.
                finalValue = isNullable ? (object)MDBUtilities.ToFloatNull(objVal) : MDBUtilities.ToFloatNull(objVal) ?? 0f;
            }


            // A type that matches no branch, such as decimal or Guid, produces null.
            return finalValue;

        }

        /// <summary>
        /// Returns false when no property matches nomeCampo, ignoring case. Otherwise the value is
        /// converted with CreateValue before it is assigned, and any failure surfaces as an
        /// exception naming the value and the field.
        /// </summary>
        public bool SetProperty(string nomeCampo, object value)
        {
            try
            {
                //выбор нужного поля
                var l_property = m_Accessor.GetMembers().FirstOrDefault(p => string.Equals(p.Name, nomeCampo, StringComparison.OrdinalIgnoreCase));
                if (l_property == null) return false;
                object finalValue = CreateValue(l_property, value);

                //применение установленого значения
                m_Accessor[Instance, l_property.Name] = finalValue;
                return true;
            }
            catch (Exception)
            {
                throw new Exception($"Impossibile impostare il valore {value} sul campo {nomeCampo}");
            }

        }

        /// <summary>
        /// Looks the member up ignoring case. It returns null both for an unknown name and for a
        /// property holding null.
        /// </summary>
        public object GetProperty(string nomeCampo)
        {
            var l_property = m_Accessor.GetMembers().FirstOrDefault(p => string.Equals(p.Name, nomeCampo, StringComparison.OrdinalIgnoreCase));
            if (l_property == null) return null;
            return m_Accessor[Instance, l_property.Name];
        }




        /// <summary>
        /// Forwards to MDBApp.Vv, so MDBApp must be set.
        /// </summary>
        public string Vv(object p_value)
        {
            return this.MDBApp.Vv(p_value);
        }



        /// <summary>
        /// Forwards to MDBApp.Vn, so MDBApp must be set.
        /// </summary>
        public string Vn(string p_value)
        {
            return this.MDBApp.Vn(p_value);
        }


        #endregion

        #region FUNZIONI DI UTILITY

        /// <summary>
        /// Asks the provider using TableName only; the schema from the class attribute is not
        /// passed.
        /// </summary>
        public string GetIdentitycolumn()
        {
            return MDBApp.DbProvider.GetIdentityColumn(TableName);
        }

        public Task<string> GetIdentitycolumnAsync()
        {
            return MDBApp.DbProvider.GetIdentityColumnAsync(TableName);
        }

        /// <summary>
        /// Verifica se esiste una geometry column
        /// </summary>
        public bool GeometryColumnExist()
        {
            // Computed once per instance. Assigning ColumnProperties later does not refresh this
            // cached result.
            if (m_GeometryColumnExist == null) m_GeometryColumnExist = ColumnProperties.Exists(p => p.CustomDataType == EColumnDataType.SqlGeometry);

            return m_GeometryColumnExist.Value;
        }

        /// <summary>
        /// Restituisce un DataRow
        /// </summary>
        /// <returns></returns>
        public DataRow GetDataRow()
        {
            // Each call builds a new table with one column per mapped property.
            DataTable l_dt = new DataTable();
            foreach (ColumnProperty l_prop in ColumnProperties)
            {
                // DataColumn cannot take a Nullable<T> type, so nullable properties are declared
                // with their underlying type.
                l_dt.Columns.Add(l_prop.ColumnName, l_prop.DataType.FullName.IndexOf("nullable", StringComparison.OrdinalIgnoreCase) >= 0 ? l_prop.DataType.GenericTypeArguments[0] : l_prop.DataType);
            }
            // The row is created from the table but never added to its Rows collection.
            DataRow l_dr = l_dt.NewRow();

            foreach (ColumnProperty l_prop in ColumnProperties)
            {
                object l_value = GetProperty(l_prop.ColumnName);
                // Null property values are stored as DBNull.Value, as DataRow requires.
                l_dr[l_prop.ColumnName] = l_value == null ? DBNull.Value : l_value;
            }

            return l_dr;
        }

        /// <summary>
        /// Restituisce un dizionario chiave/valore dell'oggetto
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetValuesDictionary()
        {
            // Keys keep the property names' original case, unlike the lowercased keys of the
            // snapshot.
            Dictionary<string, object> l_ret = new Dictionary<string, object>();

            foreach (ColumnProperty l_prop in ColumnProperties)
            {
                l_ret.Add(l_prop.ColumnName, GetProperty(l_prop.ColumnName));
            }

            return l_ret;
        }

        /// <summary>
        /// Restituisce una condizione where (senza parola where)  da usare su datagrid di filtro
        /// </summary>
        /// <returns></returns>
        public string GetSearchWhereCondition()
        {
            if (MDBApp == null) throw new Exception("MDB_DBClass.GetSearchWhereCondition(): Impostare MDBApp per procedere");
            // The "1=1" seed lets every condition be appended with " AND ", and it is returned
            // unchanged when no property has a value.
            string sRet = "1=1";
            foreach (ColumnProperty l_prop in ColumnProperties)
            {
                object value = GetProperty(l_prop.ColumnName);
                // The "-1" placeholder key is treated as unset, so a new object does not filter on
                // its id.
                if (l_prop.ColumnName == IDFieldName && MDBUtilities.ToStringNotNull(value) == "-1") value = null;
                // Non-nullable value types are never null once boxed, so an int 0 or a false bool
                // always adds a condition.
                if (value != null)
                {
                    string sql = "=";
                    // String properties are compared with LIKE, so any wildcards in the value take
                    // effect; all other types use "=".
                    if (l_prop.DataType == typeof(string)) sql = "LIKE";
                    sRet += $" AND {this.MDBApp.Vn(this.TableName)}.{this.MDBApp.Vn(l_prop.ColumnName)} {sql} {this.MDBApp.Vv(value)}";
                }
            }
            return sRet;
        }



        #endregion


        /// <summary>
        /// Override point called at the start of every save, before the key is examined and before
        /// any column is validated.
        /// </summary>
        public virtual void BeforeSaveActions()
        {

        }

    }
}
