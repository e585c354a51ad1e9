using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TelneVia
{
    /// <summary>
    /// Applicazione TelneVia: una connessione a un database con le tabelle di sistema ($$Lista, $$ListaCampi, $$S_Users...).
    /// Sceglie il provider dalla stringa di connessione: "Provider=..." (OLE DB) => Access, altrimenti SQLite.
    /// Usata anche con il nome EVTAFENApplication (alias nel csproj).
    /// </summary>
    public partial class MDBApplication : IDisposable
    {
        #region campi
        private readonly string m_sConnectionString;
        private readonly DbBaseProvider m_DbProvider;
        private MDBUser m_CurrentUser;
        private string m_sApplicationName;
        private EApplication? m_eApplication;
        private CultureInfo m_CultureInfo;
        private string m_sSRID;

        private readonly Dictionary<string, EVTAFENTable> m_Tables = new Dictionary<string, EVTAFENTable>(StringComparer.OrdinalIgnoreCase);
        private EVTAFENClasses m_Classes;
        private readonly Dictionary<string, object> m_Cache = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        private MDBDocumentCatalog m_DocumentCatalog;
        private MDBSecurity m_Security;
        private MDBServices m_Services;
        private MDBNetworkKit m_NetworkKit;
        private MDBCustoms m_Customs;
        private MDBLinks m_Links;
        private MDBCustomProcedures m_CustomProcedures;
        private MDBOptions m_Options;
        private MDBFilters m_Filters;
        private MDBConstants m_Constants;
        private MDBNoteCatalog m_NoteCatalog;
        private MDBReports m_Reports;
        private MDBReportVersions m_ReportVersions;
        #endregion

        /// <summary>
        /// Apre l'applicazione sul database indicato dalla stringa di connessione.
        /// </summary>
        public MDBApplication(string a_sConnectionString)
        {
            if (string.IsNullOrWhiteSpace(a_sConnectionString))
                throw new MDBException(this, "connection string is empty.");
            m_sConnectionString = a_sConnectionString;
            if (IsOleDbConnectionString(a_sConnectionString))
                m_DbProvider = new DbAccessProvider(this, a_sConnectionString);
            else
                m_DbProvider = new DbSQLiteProvider(this, a_sConnectionString);
        }

        private static bool IsOleDbConnectionString(string a_sConnectionString)
        {
            return a_sConnectionString.Split(';')
                .Select(p => p.Split('=')[0].Trim())
                .Any(k => string.Equals(k, "Provider", StringComparison.OrdinalIgnoreCase));
        }

        #region database
        /// <summary>Provider del database</summary>
        public DbBaseProvider DbProvider { get { return m_DbProvider; } }

        /// <summary>Alias di DbProvider</summary>
        public DbBaseProvider db { get { return m_DbProvider; } }

        public string ConnectionString { get { return m_sConnectionString; } }

        public EDbProvider TypeProvider { get { return m_DbProvider.DbProvider; } }

        /// <summary>Quota un nome (tabella/campo)</summary>
        public string Vn(string a_sName) { return m_DbProvider.ValidateName(a_sName); }

        /// <summary>Rende un valore come letterale SQL</summary>
        public string Vv(object a_Value) { return m_DbProvider.ValidateValue(a_Value); }

        public string Vv(object a_Value, MDBColumn a_Column) { return m_DbProvider.ValidateValue(a_Value, a_Column); }

        public string Vv(object a_Value, EColumnDataType a_DataType) { return m_DbProvider.ValidateValue(a_Value, (EColumnDataType?)a_DataType, null); }

        /// <summary>Lista di valori SQL separati da virgola</summary>
        public string ValidateValueListObj(List<object> a_Values)
        {
            if (a_Values == null || a_Values.Count == 0) return "NULL";
            return string.Join(",", a_Values.Select(v => Vv(v)));
        }

        public string ValidateValueList(List<string> a_Values)
        {
            if (a_Values == null || a_Values.Count == 0) return "NULL";
            return string.Join(",", a_Values.Select(v => Vv(v)));
        }

        public void Close()
        {
            m_DbProvider.CloseConnection();
        }

        public void Dispose()
        {
            m_DbProvider.Dispose();
        }
        #endregion

        #region utente
        /// <summary>Utente collegato</summary>
        public MDBUser CurrentUser
        {
            get { return m_CurrentUser; }
            set { m_CurrentUser = value; }
        }

        /// <summary>Collega l'utente (senza password) leggendolo da $$S_Users</summary>
        public async Task LogonAsync(string a_sUserName)
        {
            MDBUser l_user = new MDBUser(this);
            if (!await l_user.LogonAsync(a_sUserName))
                throw new MDBEndUserException(string.Format("User '{0}' not found.", a_sUserName));
            m_CurrentUser = l_user;
            // procedure custom lette all'accesso: MDBCustomProcedure.CreateProcedure aggiunge le nuove alla lista già letta
            if (m_DbProvider.TableExist("$$CustomProc")) m_CustomProcedures = new MDBCustomProcedures(this);
        }
        #endregion

        #region tabelle e classi
        /// <summary>Tabella (dalla cache dell'applicazione)</summary>
        public EVTAFENTable GetTable(string a_sName)
        {
            return GetTable(a_sName, false);
        }

        public EVTAFENTable GetTable(string a_sName, bool p_fromClass)
        {
            return GetTable(a_sName, null, p_fromClass);
        }

        public EVTAFENTable GetTable(string a_sName, string a_sSchema, bool p_fromClass)
        {
            if (string.IsNullOrEmpty(a_sName)) return null;
            string l_key = string.IsNullOrEmpty(a_sSchema) ? a_sName : a_sSchema + "." + a_sName;
            lock (m_Tables)
            {
                if (!m_Tables.TryGetValue(l_key, out EVTAFENTable l_table))
                {
                    l_table = string.IsNullOrEmpty(a_sSchema)
                        ? new EVTAFENTable(this, a_sName, p_fromClass)
                        : new EVTAFENTable(this, a_sName, a_sSchema, p_fromClass);
                    m_Tables[l_key] = l_table;
                }
                return l_table;
            }
        }

        public void AddTable(EVTAFENTable a_Table)
        {
            lock (m_Tables) m_Tables[a_Table.Name] = a_Table;
        }

        public void RemoveTable(EVTAFENTable a_Table)
        {
            lock (m_Tables)
            {
                foreach (string l_key in m_Tables.Where(p => p.Value == a_Table).Select(p => p.Key).ToList())
                    m_Tables.Remove(l_key);
            }
        }

        /// <summary>Tutte le classi ($$Lista), lette una volta</summary>
        public EVTAFENClasses GetAllClasses()
        {
            if (m_Classes == null)
            {
                var l_classes = new EVTAFENClasses();
                l_classes.LoadAll(this);
                m_Classes = l_classes;
            }
            return m_Classes;
        }

        public async Task<EVTAFENClasses> GetAllClassesAsync()
        {
            if (m_Classes == null)
            {
                var l_classes = new EVTAFENClasses();
                await l_classes.LoadAllAsync(this);
                m_Classes = l_classes;
            }
            return m_Classes;
        }

        /// <summary>Rilegge le classi</summary>
        public EVTAFENClasses RefreshAllClasses()
        {
            m_Classes = null;
            return GetAllClasses();
        }

        /// <summary>Classe per codice (o per nome tabella); null se non esiste</summary>
        public MDBClass GetClass(string a_sCode)
        {
            if (string.IsNullOrEmpty(a_sCode)) return null;
            return FindClass(GetAllClasses(), a_sCode);
        }

        public async Task<MDBClass> GetClassAsync(string a_sCode)
        {
            if (string.IsNullOrEmpty(a_sCode)) return null;
            return FindClass(await GetAllClassesAsync(), a_sCode);
        }

        private static MDBClass FindClass(EVTAFENClasses a_Classes, string a_sCode)
        {
            return a_Classes.FirstOrDefault(c => string.Equals(c.Code, a_sCode, StringComparison.OrdinalIgnoreCase))
                ?? a_Classes.FirstOrDefault(c => string.Equals(c.TableName, a_sCode, StringComparison.OrdinalIgnoreCase));
        }

        public void AddClass(MDBClass a_Class)
        {
            GetAllClasses().Add(a_Class);
        }

        public void RemoveClass(MDBClass a_Class)
        {
            GetAllClasses().Delete(a_Class);
        }
        #endregion

        #region configurazione
        /// <summary>Nome applicazione (chiave delle configurazioni e della cache)</summary>
        public string ApplicationName
        {
            get { return m_sApplicationName; }
            set { m_sApplicationName = value; }
        }

        /// <summary>Tipo di applicazione: impostato, o ricavato dal nome applicazione</summary>
        public EApplication Application
        {
            get
            {
                if (m_eApplication.HasValue) return m_eApplication.Value;
                if (!string.IsNullOrEmpty(m_sApplicationName) && Enum.TryParse(m_sApplicationName.Replace(" ", ""), true, out EApplication l_app))
                    return l_app;
                return default(EApplication);
            }
            set { m_eApplication = value; }
        }

        /// <summary>Valore di configurazione ("" se non c'e')</summary>
        public string GetConfigValue(string a_sName)
        {
            return this.GetConfigProvider().GetValue(a_sName);
        }

        public string GetConfigValue(string a_sName, string a_sSection)
        {
            return this.GetConfigProvider().GetValue(a_sName, a_sSection);
        }

        public bool GetConfigValueBool(string a_sName)
        {
            return MDBUtilities.ParseBoolValue(GetConfigValue(a_sName));
        }

        /// <summary>Cultura dell'applicazione (configurazione "Culture", altrimenti quella corrente)</summary>
        public CultureInfo CultureInfo
        {
            get
            {
                if (m_CultureInfo == null)
                {
                    string l_name = SafeConfig("Culture");
                    m_CultureInfo = string.IsNullOrEmpty(l_name) ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo(l_name);
                }
                return m_CultureInfo;
            }
            set { m_CultureInfo = value; }
        }

        /// <summary>Sistema di riferimento dei dati geometrici (configurazione "SRID", altrimenti 4326)</summary>
        public string SRID
        {
            get
            {
                if (m_sSRID == null)
                {
                    string l_srid = SafeConfig("SRID");
                    m_sSRID = string.IsNullOrEmpty(l_srid) ? "4326" : l_srid;
                }
                return m_sSRID;
            }
            set { m_sSRID = value; }
        }

        /// <summary>Configurazione letta senza errori se le tabelle di configurazione mancano</summary>
        private string SafeConfig(string a_sName)
        {
            try { return GetConfigValue(a_sName); }
            catch (Exception) { return null; }
        }

        /// <summary>Se vero non si scrive lo storico dei valori</summary>
        public bool SkipHistoryOfValues { get; set; }

        /// <summary>Storico dei valori attivo (tabella $$HistoryOfValues presente e non escluso)</summary>
        public bool EnableHistoryOfValues
        {
            get { return !SkipHistoryOfValues && m_DbProvider.TableExist("$$HistoryOfValues"); }
        }
        #endregion

        #region e-mail
        public string EMailHost { get { return SafeConfig("EMailHost"); } }
        public int? EMailHost_Port { get { return MDBUtilities.ToIntNull(SafeConfig("EMailHost_Port")); } }
        public string EMailHost_Username { get { return SafeConfig("EMailHost_Username"); } }
        public string EMailHost_Password { get { return SafeConfig("EMailHost_Password"); } }
        public bool? EMailHost_UseSSL
        {
            get
            {
                string l_val = SafeConfig("EMailHost_UseSSL");
                return string.IsNullOrEmpty(l_val) ? (bool?)null : MDBUtilities.ParseBoolValue(l_val);
            }
        }
        public string EMailFrom { get { return SafeConfig("EMailFrom"); } }

        /// <summary>
        /// Inserisce il testo nel modello HTML delle e-mail (configurazione "EmailBodyTemplate", segnaposto {body});
        /// senza modello restituisce il testo.
        /// </summary>
        public string GetEmailBodyWithTemplate(string a_sBody)
        {
            string l_template = SafeConfig("EmailBodyTemplate");
            if (string.IsNullOrEmpty(l_template)) return a_sBody;
            return l_template.Replace("{body}", a_sBody);
        }
        #endregion

        #region oggetti collegati
        public MDBDocumentCatalog DocumentCatalog { get { return m_DocumentCatalog ?? (m_DocumentCatalog = new MDBDocumentCatalog(this)); } }
        public MDBSecurity Security { get { return m_Security ?? (m_Security = new MDBSecurity(this)); } }
        public MDBServices Services { get { return m_Services ?? (m_Services = new MDBServices(this)); } }
        public MDBNetworkKit NetworkKit { get { return m_NetworkKit ?? (m_NetworkKit = new MDBNetworkKit(this)); } }
        public MDBCustoms Customs { get { return m_Customs ?? (m_Customs = new MDBCustoms(this)); } }
        public MDBLinks Links { get { return m_Links ?? (m_Links = new MDBLinks(this)); } }
        public MDBCustomProcedures CustomProcedures { get { return m_CustomProcedures ?? (m_CustomProcedures = new MDBCustomProcedures(this)); } }
        public MDBOptions Options { get { return m_Options ?? (m_Options = new MDBOptions(this)); } }
        public MDBFilters Filters { get { return m_Filters ?? (m_Filters = new MDBFilters(this)); } }
        public MDBConstants Constants { get { return m_Constants ?? (m_Constants = new MDBConstants(this)); } }
        public MDBNoteCatalog NoteCatalog { get { return m_NoteCatalog ?? (m_NoteCatalog = new MDBNoteCatalog(this)); } }
        // ordinamento degli oggetti scelto dall'interfaccia (es. elenco classi)
        public EObjectSort Sorting { get; set; }
        // una collezione svuotata (Clear) viene riletta dal database al primo accesso
        public MDBReports Reports { get { return m_Reports != null && m_Reports.Count > 0 ? m_Reports : (m_Reports = new MDBReports(this)); } }
        public MDBReportVersions ReportVersions { get { return m_ReportVersions != null && m_ReportVersions.Count > 0 ? m_ReportVersions : (m_ReportVersions = new MDBReportVersions(this)); } }

        /// <summary>Rilegge i servizi</summary>
        public IEnumerable<MDBService> RefreshServices()
        {
            m_Services = new MDBServices(this);
            return m_Services;
        }

        /// <summary>Alias documentale di default (NAME = "DEFAULT", altrimenti il primo)</summary>
        public DBClasses.documents.MDBDocumentAlias DocumentDefaultAlias
        {
            get
            {
                var l_aliases = DocumentCatalog.Aliases;
                return l_aliases.FirstOrDefault(a => string.Equals(a.NAME, "DEFAULT", StringComparison.OrdinalIgnoreCase))
                    ?? l_aliases.OrderBy(a => a.ID).FirstOrDefault();
            }
        }
        #endregion

        #region cache
        public void SetCacheValue(string a_sName, object a_Value)
        {
            lock (m_Cache) m_Cache[a_sName] = a_Value;
        }

        public T GetCacheValue<T>(string a_sName)
        {
            lock (m_Cache)
            {
                if (m_Cache.TryGetValue(a_sName, out object l_val) && l_val is T l_typed)
                    return l_typed;
                return default(T);
            }
        }
        #endregion

        #region filtri
        private static readonly string[] s_InjectionWords = { ";", "--", "/*", "*/", "xp_", "exec ", "execute ", "drop ", "alter ", "truncate ", "insert ", "delete ", "update ", "create ", "grant ", "union ", "shutdown" };

        /// <summary>Solleva un errore se il testo contiene comandi SQL non ammessi in un filtro</summary>
        public void CheckSQLInjection(string a_sText)
        {
            CheckSQLInjection(a_sText, null);
        }

        public void CheckSQLInjection(string a_sText, List<string> a_SkipWords)
        {
            if (string.IsNullOrEmpty(a_sText)) return;
            string l_text = Regex.Replace(Regex.Replace(a_sText, "'([^']|'')*'", "''"), @"\s+", " ").ToLowerInvariant() + " ";
            foreach (string l_word in s_InjectionWords)
            {
                if (a_SkipWords != null && a_SkipWords.Any(w => string.Equals(w.Trim(), l_word.Trim(), StringComparison.OrdinalIgnoreCase)))
                    continue;
                if (l_text.Contains(l_word))
                    throw new MDBEndUserException("Filter not allowed: '" + l_word.Trim() + "'.");
            }
        }

        /// <summary>
        /// Compone un filtro SQL: i segnaposto @0, @1... (o {0}, {1}...) sono sostituiti dai valori dei parametri
        /// resi come letterali SQL; il testo del filtro e' controllato contro l'SQL injection.
        /// </summary>
        public string handleFilter(string a_sFilter, List<object> a_Params)
        {
            return handleFilter(a_sFilter, a_Params, null);
        }

        public string handleFilter(string a_sFilter, List<object> a_Params, List<string> a_SkipWords)
        {
            if (string.IsNullOrWhiteSpace(a_sFilter)) return string.Empty;
            CheckSQLInjection(a_sFilter, a_SkipWords);
            if (a_Params == null || a_Params.Count == 0) return a_sFilter;
            string l_ret = Regex.Replace(a_sFilter, @"@(\d+)|\{(\d+)\}", m =>
            {
                int l_idx = int.Parse(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value, CultureInfo.InvariantCulture);
                if (l_idx >= a_Params.Count)
                    throw new MDBEndUserException("Filter parameter " + l_idx + " missing.");
                object l_val = a_Params[l_idx];
                if (l_val is Newtonsoft.Json.Linq.JValue l_jv) l_val = l_jv.Value;
                return Vv(l_val);
            });
            return l_ret;
        }

        /// <summary>Come handleFilter, e limita ai record le cui chiavi sono nella lista</summary>
        public async Task<string> handleFilterWithKeysAsync(string a_sFilter, List<object> a_Params, List<string> a_Keys, EVTAFENTable a_Table, List<string> a_SkipWords)
        {
            string l_filter = handleFilter(a_sFilter, a_Params, a_SkipWords);
            if (a_Keys == null || a_Keys.Count == 0 || a_Table == null) return l_filter;
            EVTAFENColumns l_keyCols = await a_Table.GetKeyColumnsAsync();
            string l_keyExpr = l_keyCols.Count == 1
                ? Vn(l_keyCols[0].Name)
                : string.Join(TypeProvider == EDbProvider.MSSqlServer || TypeProvider == EDbProvider.MSAccess ? " + '|' + " : " || '|' || ",
                    l_keyCols.Cast<MDBColumn>().Select(c => TypeProvider == EDbProvider.MSAccess ? "CStr(" + Vn(c.Name) + ")" : "cast(" + Vn(c.Name) + " as varchar(255))"));
            string l_keysFilter = l_keyExpr + " in (" + ValidateValueList(a_Keys) + ")";
            return string.IsNullOrEmpty(l_filter) ? l_keysFilter : "(" + l_filter + ") and " + l_keysFilter;
        }
        #endregion

        #region log
        private static readonly NLog.Logger s_Logger = NLog.LogManager.GetLogger("TelneVia");

        /// <summary>Registra un errore nel log dell'applicazione</summary>
        public void Log_Error(Exception a_Exception)
        {
            s_Logger.Error(a_Exception, "[{0}] {1}", m_sApplicationName, a_Exception.Message);
        }
        #endregion
    }
}
