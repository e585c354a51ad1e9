/*
 * Builds one list of named configuration values from three layers: fixed defaults chosen by
 * application type, LicenseChecker extra data, and the CONFIG table joined to application
 * sections. LoadConfigs has to run before any lookup or HitExtraDataPath read, because m_Configs
 * stays null until then and is rebuilt from scratch on each call. GetValue takes the first
 * case-insensitive match in list order, so the order in which the layers are appended sets their
 * precedence. Each lookup can also be logged once to a file. MDBConstant wraps one $$COSTANTI row
 * and writes changes back by POSIZIONE, and MDBConstants loads every row when it is constructed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using TelneVia;
using TelneVia.DBClasses;
using TelneVia.DBClasses.lc;
using LicenseCheckerCommon;
using System.IO;

namespace TelneVia
{
    /// <summary>
    /// Gestore configurazioni di una applicazione.
    /// Le configurazioni possono avere 3 sorgenti: LicenseChecker, Application, Tabella Config
    /// </summary>
    public class MDBConfigProvider
    {
        /// <summary>
        /// Set at the start of LoadConfigs, before any source is read, so it records when the load
        /// began even if later steps fail.
        /// </summary>
        private DateTime lastConfigUpdate;
        /// <summary>
        /// Null until LoadConfigs runs. The order matters: defaults come first, then LicenseChecker
        /// entries, then CONFIG table entries, and lookups return the earliest match.
        /// </summary>
        private List<MDBConfigValue> m_Configs;          // Tutte le configurazioni lette
        /// <summary>
        /// Holds one entry per origin for each load: "Disabled", "OK (n config loaded)" or "Error
        /// (message)". A new dictionary is created on every load, so Add never meets a duplicate
        /// key.
        /// </summary>
        public Dictionary<MDBConfigOrigin, string> OriginStatus;
        internal MDBApplication MdbApplication { get; set; }

        /// <summary>
        /// Null means not yet computed and "" means hit logging is off. Once set, it is not reset
        /// by a later LoadConfigs.
        /// </summary>
        private string m_HitExtraDataPath;

        public List<MDBConfigValue> AllConfigs
        {
            // Returns the same list instance the provider uses, so changes made by a caller affect
            // later GetValue results.
            get { return m_Configs; }
        }

        public DateTime LastConfigUpdate
        {
            get { return lastConfigUpdate; }
        }

        /// <summary>
        /// Names that a LicenseChecker entry replaces rather than adds to: every existing entry
        /// with one of these names is removed, whatever its section, before the new entries are
        /// appended.
        /// </summary>
        List<string> lstToRewrite = new List<string>(new string[] { "InitialPage", "master_default", "InitialMobilePage" });
        public MDBConfigProvider(MDBApplication mdbApplication)
        {
            MdbApplication = mdbApplication;
        }

        public string HitExtraDataPath
        {
            get
            {
                // Computed lazily on first use. With m_Configs still null, this line throws. For
                // example, mdbApiLocalPath "C:\api" gives "C:\api\Log\HitConfigs.log" on Windows.
                if (m_HitExtraDataPath == null)
                {
                    MDBConfigValue hitLogDirPath = m_Configs.FirstOrDefault(p => string.IsNullOrEmpty(p.Section) && string.Equals(p.Name, "mdbApiLocalPath", StringComparison.OrdinalIgnoreCase));
                    if (hitLogDirPath != null)
                    {
                        m_HitExtraDataPath = Path.Combine(hitLogDirPath.Value, "Log", "HitConfigs.log");
                    }
                    else
                    {
                        // Storing "" instead of leaving null stops the search from repeating on
                        // every lookup when mdbApiLocalPath is absent.
                        m_HitExtraDataPath = "";
                    }
                }
                return m_HitExtraDataPath;
            }
        }

        /// <summary>
        /// Ritorna il valore della configurazione richiesta.
        /// </summary>
        /// <param name="p_ConfigName">Nome configurazione</param>
        public string GetValue(string p_ConfigName)
        {
            // The hit is recorded before the search, so names that are not found are logged too.
            CacheHitExtraData(p_ConfigName, null);
            // Only entries whose Section is null or empty can match. A missing name returns ""
            // rather than null, so callers cannot tell a missing entry from one that is set to
            // empty.
            MDBConfigValue obj = m_Configs.FirstOrDefault(p => string.IsNullOrEmpty(p.Section) && string.Equals(p.Name, p_ConfigName, StringComparison.OrdinalIgnoreCase));
            if (obj == null)
                return "";
            return obj.Value;
        }

        /// <summary>
        /// Ritorna il valore della configurazione richiesta.
        /// </summary>
        /// <param name="p_ConfigName">Nome configurazione</param>
        /// <param name="p_Section">Sezione</param>
        public string GetValue(string p_ConfigName, string p_Section)
        {
            CacheHitExtraData(p_ConfigName, p_Section);
            // Unlike the one-argument overload, string.Equals treats null and "" as different
            // here. Passing "" therefore does not find the defaults, which have a null Section.
            MDBConfigValue obj = m_Configs.FirstOrDefault(p => string.Equals(p.Name, p_ConfigName, StringComparison.OrdinalIgnoreCase) && string.Equals(p.Section, p_Section, StringComparison.OrdinalIgnoreCase));
            if (obj == null)
                return "";
            return obj.Value;
        }

        /// <summary>
        /// Appends "name|section;" to the hit file, for example "Title|;" when the section is null.
        /// The whole file is read on every call to check for an earlier entry. Every exception is
        /// swallowed so that logging cannot make a lookup fail.
        /// </summary>
        public void CacheHitExtraData(string p_ConfigName, string p_Section)
        {
            try
            {
                if(!HitExtraDataPath.HasValue())
                {
                    return;
                }
                string csvLine = p_ConfigName + "|" + p_Section + ";";

                bool exsits = System.IO.File.Exists(HitExtraDataPath);

                // The check is a plain substring test, so "Title|;" counts as present once
                // "SubTitle|;" is in the file.
                if (exsits && System.IO.File.ReadAllText(HitExtraDataPath).Contains(csvLine))
                    return;

                System.IO.File.AppendAllText(HitExtraDataPath, csvLine);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Steps run in a fixed order: reset the state, read the license id, add the defaults,
        /// merge LicenseChecker (or its local copy), then merge the CONFIG table.
        /// </summary>
        public void LoadConfigs()
        {
            lastConfigUpdate = DateTime.Now;
            m_Configs = new List<MDBConfigValue>();
            OriginStatus = new Dictionary<MDBConfigOrigin, string>();

            // Lettura configurazioni da TABELLA LICENSECHECKER
            MDB_DBClassList<LC_Config> lcConfigs = new MDB_DBClassList<LC_Config>(MdbApplication);
            // Reads the "valore" column of the row whose lowercased nome matches, either for this
            // application or with no application. That value is later converted to the
            // LicenseChecker id, and an empty value disables that source.
            MDBConfig src = new MDBConfig(MdbApplication);
            src.Load_FromDB(new Load_FromDB_Params
            {
                Campi = "valore",
                Filtro = string.Format("(id_application is null or id_application = {0}) and (LOWER(nome) = LOWER({1}))", (int)MdbApplication.Application, MdbApplication.Vv("LC_LicenseID"))
            });

            // Defaults go in first so that the LicenseChecker and CONFIG table merges can test
            // against them and replace them.
            LoadApplicationConfigs();

            // The provider begins, commits or rolls back a transaction only when none was active
            // on entry. A caller's own transaction is left for the caller to finish.
            bool tAlreadyActive = MdbApplication.DbProvider.TransactionActive; // Il prendere le configurazioni potrebbe essere chiamato all'interno di una transazione, quindi verifico che non ci sia

            if (string.IsNullOrEmpty(src.valore))
            {
                OriginStatus.Add(MDBConfigOrigin.LicenseChecker, "Disabled");
            }
            else
            {
                try
                {
                    // A non-numeric valore makes Convert.ToInt32 throw, which leads to the catch
                    // and the local-table fallback, the same as an unreachable LicenseChecker.
                    List<ExtraData> confs = new Common().GetExtraDataList(Convert.ToInt32(src.valore));

                    if (!tAlreadyActive)
                        MdbApplication.DbProvider.BeginTransaction();
                    // Filtro per applicazione, ma non per sezione: in questo modo ignoro configurazioni legacy
                    lcConfigs.Delete_FromDB(string.Format("id_application = {0}", (int)MdbApplication.Application), null);
                    // The local copy for this application is deleted and rewritten inside the
                    // transaction. Each row is stamped with the current time and the ModuleName
                    // becomes its section.
                    lcConfigs.AddRange(confs.Select(x => { return new LC_Config(MdbApplication) { id_application = (int)MdbApplication.Application, application_section = x.ModuleName, nome = x.Name, valore = x.Value, data_ins = DateTime.Now }; }));
                    lcConfigs.BulkInsert(100, false, null, false);
                    if (!tAlreadyActive)
                        MdbApplication.DbProvider.CommitTransaction();
                    // An entry is skipped only if an entry with the same section and name already
                    // exists and the incoming value is empty. For example, an empty
                    // "ApplicationTitle" with no section keeps the default, while a non-empty one
                    // is appended after the default.
                    List<MDBConfigValue> new_conf = lcConfigs
                        .Where(x => !m_Configs.Exists(p => string.Equals(p.Section, x.application_section, StringComparison.InvariantCultureIgnoreCase) && string.Equals(p.Name, x.nome, StringComparison.InvariantCultureIgnoreCase) && !x.valore.HasValue()))
                        .Select(x => { return new MDBConfigValue() { Name = x.nome, Value = x.valore, Section = x.application_section, Origin = MDBConfigOrigin.LicenseChecker }; })
                        .ToList();

                    // This query is lazy and runs again inside RemoveAll. It reads only new_conf,
                    // which does not change, so the result is the same each time. An incoming
                    // "InitialPage" removes the default "InitialPage".
                    var lstToRemove = new_conf.Where(c => lstToRewrite.Contains(c.Name)).Select(t => t.Name);
                    if (lstToRemove.Count() > 0)
                    {
                        m_Configs.RemoveAll(t => lstToRemove.Contains(t.Name));
                    }

                    m_Configs.AddRange(new_conf);

                    // The count is taken after the rewrite removals, so it covers only entries
                    // tagged LicenseChecker.
                    OriginStatus.Add(MDBConfigOrigin.LicenseChecker, string.Format("OK ({0} config loaded)", m_Configs.Count(p => p.Origin == MDBConfigOrigin.LicenseChecker)));
                }
                catch (Exception exLic)
                {
                    // Se il lc non è raggiungibile carico le configurazioni da tabella locale
                    if (!tAlreadyActive)
                        MdbApplication.DbProvider.RollbackTransaction();
                    // Falls back to the copy kept in the local table for this application. Unlike
                    // the online path, empty values are not filtered out here.
                    lcConfigs.Load_FromDB(string.Format("id_application = {0}", (int)MdbApplication.Application));
                    var lstToRemove = lcConfigs.Where(c => lstToRewrite.Contains(c.nome)).Select(t => t.nome);
                    if (lstToRemove.Count() > 0)
                    {
                        m_Configs.RemoveAll(t => lstToRemove.Contains(t.Name));
                    }
                    m_Configs.AddRange(lcConfigs.Select(x => { return new MDBConfigValue() { Name = x.nome, Value = x.valore, Section = x.application_section, Origin = MDBConfigOrigin.LicenseChecker }; }));

                    // Avviso che il LC non è disponibile
                    OriginStatus.Add(MDBConfigOrigin.LicenseChecker, string.Format("Error ({0})", exLic.Message));
                }
            }

            // Lettura configurazioni da TABELLA CONFIG
            try
            {
                // The left joins keep CONFIG rows whose section belongs to this application,
                // matched by name without regard to case, and also rows with no matching
                // application, such as rows with no section.
                string qry = string.Format("select {0}.*,{1}.name as sectionName from {0} left join {1} on {0}.id_application_section = {1}.id left join {2} on {1}.id_application = {2}.id where {2}.name IS NULL OR lower({2}.name) = lower({3})", MdbApplication.Vn("$$CONFIG"), MdbApplication.Vn("$$applications_sections"), MdbApplication.Vn("$$applications"), MdbApplication.Vv(MdbApplication.ApplicationName));

                MDB_DBClassList<MDBConfig> mdbConfigs = new MDB_DBClassList<MDBConfig>(MdbApplication);
                mdbConfigs.Load_FromQuery(qry);

                // A table row is added only when no entry with the same section and name exists.
                // Null sections compare as equal, so defaults and LicenseChecker values take
                // precedence over table rows.
                List<MDBConfigValue> new_conf = mdbConfigs
                        .Where(x => !m_Configs.Exists(p => string.Equals(p.Section, x.sectionName, StringComparison.InvariantCultureIgnoreCase) && string.Equals(p.Name, x.nome, StringComparison.InvariantCultureIgnoreCase)))
                        .Select(x => { return new MDBConfigValue() { Name = x.nome, Value = x.valore, Section = x.sectionName, Origin = MDBConfigOrigin.ConfigDBTable }; }).ToList();

                m_Configs.AddRange(new_conf);
                OriginStatus.Add(MDBConfigOrigin.ConfigDBTable, string.Format("OK ({0} config loaded)", m_Configs.Count(p => p.Origin == MDBConfigOrigin.ConfigDBTable)));
            }
            catch (Exception exCfg)
            {
                // A failure here is recorded in OriginStatus instead of being thrown. Entries
                // already loaded from earlier layers stay available.
                OriginStatus.Add(MDBConfigOrigin.ConfigDBTable, string.Format("Error ({0})", exCfg.Message));
            }
        }

        private void LoadApplicationConfigs()
        {
            // Application types not listed here get no defaults, and only the later layers fill
            // the list.
            switch (MdbApplication.Application)
            {
                case EApplication.DBWGest:
                    LoadApplicationConfigs_DBWGest();
                    break;

                case EApplication.LeoWeb:
                    LoadApplicationConfigs_LeoWeb();
                    break;

                case EApplication.IxrarixProject:
                    LoadApplicationConfigs_IxrarixProject();
                    break;

                case EApplication.Fluo:
                    LoadApplicationConfigs_Fluo();
                    break;

                case EApplication._3wCore:
                    LoadApplicationConfigs_3wCore();
                    break;

                case EApplication.LicenseChecker:
                    LoadApplicationConfigs_LicenseChecker();
                    break;
                case EApplication.SniffyWeb:
                    LoadApplicationConfigs_SniffyWeb();
                    break;
                case EApplication._3wGIS:
                    LoadApplicationConfigs_3wGIS();
                    break;
            }
        }

        /// <summary>
        /// Each default has a null Section, so only the one-argument GetValue finds it. The
        /// InitialPage and master_default defaults can be replaced by LicenseChecker data.
        /// </summary>
        private void LoadApplicationConfigs_LicenseChecker()
        {
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationMainColor", Value = "#424242", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationTitle", Value = "License Checker", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationSubTitle", Value = "Sistema di gestione licenze", Origin = MDBConfigOrigin.ApplicationConfig });
            // InitialPage is in lstToRewrite, so an InitialPage entry coming from LicenseChecker
            // removes this default.
            m_Configs.Add(new MDBConfigValue() { Name = "InitialPage", Value = "Admin/MDBGrid.aspx?Table=DD003", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "master_default", Value = "~/SidebarTemplate.Master", Origin = MDBConfigOrigin.ApplicationConfig });
        }

        private void LoadApplicationConfigs_3wCore()
        {
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationMainColor", Value = "#2064AE", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "master_default", Value = "~/DefaultPage.Master", Origin = MDBConfigOrigin.ApplicationConfig });
        }

        private void LoadApplicationConfigs_Fluo()
        {
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationMainColor", Value = "#2064AE", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationTitle", Value = "FLUO", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "InitialPage", Value = "CustomFiles/WF/Home.aspx", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "master_default", Value = "~/CustomFiles/WF/WF_Master.master", Origin = MDBConfigOrigin.ApplicationConfig });
        }

        private void LoadApplicationConfigs_IxrarixProject()
        {
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationMainColor", Value = "#8C1922", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationTitle", Value = "IXRARIXProject", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "InitialPage", Value = "CustomFiles/IxrarixProject/Riassunto.aspx", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "master_default", Value = "~/SidebarTemplate.Master", Origin = MDBConfigOrigin.ApplicationConfig });
        }

        private void LoadApplicationConfigs_LeoWeb()
        {
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationMainColor", Value = "#E5520F", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationTitle", Value = "LEO", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "InitialPage", Value = "Map/Trucks/Main.aspx", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "InitialMobilePage", Value = "Map/Mobile/Trucks/Main.aspx", Origin = MDBConfigOrigin.ApplicationConfig });
            // This default is not in lstToRewrite, so a LicenseChecker value with the same name is
            // appended after it, and a section-less lookup still returns this one.
            m_Configs.Add(new MDBConfigValue() { Name = "CheckInitialPageAuth", Value = "1", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "master_default", Value = "~/MapTemplate.Master", Origin = MDBConfigOrigin.ApplicationConfig });
        }

        private void LoadApplicationConfigs_DBWGest()
        {
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationMainColor", Value = "#218e4d", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationTitle", Value = "DBW", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "InitialPage", Value = "Benvenuto/Benvenuto.aspx", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "master_default", Value = "~/DefaultPage.Master", Origin = MDBConfigOrigin.ApplicationConfig });
        }

        private void LoadApplicationConfigs_SniffyWeb()
        {
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationMainColor", Value = "#25B9E7", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationTitle", Value = "SniffyWeb", Origin = MDBConfigOrigin.ApplicationConfig });
            // Only ApplicationMainColor, ApplicationTitle and master_default are set, so
            // InitialPage comes only from LicenseChecker or the CONFIG table.
            m_Configs.Add(new MDBConfigValue() { Name = "master_default", Value = "~/CustomFiles/SniffyWeb/SniffyWeb_Master.master", Origin = MDBConfigOrigin.ApplicationConfig });
        }
        private void LoadApplicationConfigs_3wGIS()
        {
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationMainColor", Value = "#9C4996", Origin = MDBConfigOrigin.ApplicationConfig });
            m_Configs.Add(new MDBConfigValue() { Name = "ApplicationTitle", Value = "3wGIS", Origin = MDBConfigOrigin.ApplicationConfig });
            // Same three defaults as SniffyWeb, with 3wGIS values.
            m_Configs.Add(new MDBConfigValue() { Name = "master_default", Value = "~/CustomFiles/3wGIS/3wGIS_Master.master", Origin = MDBConfigOrigin.ApplicationConfig });
        }
    }

    /// <summary>
    /// Classe per i valori di configurazione.
    /// </summary>
    public class MDBConfigValue
    {
        /// <summary>
        /// Matched without regard to case by GetValue and by the duplicate checks in LoadConfigs.
        /// </summary>
        public string Name { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Sezione della configurazione.
        /// Al momento è importante che stringa vuota = null
        /// </summary>
        public string Section { get; set; }
        /// <summary>
        /// Tags the layer that produced the entry. LoadConfigs counts these tags for the
        /// OriginStatus messages.
        /// </summary>
        public MDBConfigOrigin Origin { get; set; }
    }

    /// <summary>
    /// One row of $$COSTANTI. Only Description and SQLExpression can be changed, and each change is
    /// written straight to the database.
    /// </summary>
    public class MDBConstant
    {
        private MDBApplication m_Application = null;
        private int m_nPosition = 0;
        private string m_sName = "";
        private string m_sDescription = "";
        private string m_sSQLExpression = "";
        private double m_dValue = 0;

        /// <summary>
        /// Constructor for MDBConstant
        /// </summary>
        /// <param name="a_Application">Application</param>
        /// <param name="a_Row">DataRow with a record from the $$constants table</param>
        public MDBConstant(MDBApplication a_Application, DataRow a_Row)
        {
            // The direct casts need POSIZIONE to hold an int and VALORE a double. A DBNull or
            // another numeric type throws InvalidCastException and the constant is not built.
            this.m_nPosition = (int)a_Row["POSIZIONE"];
            this.m_sName = a_Row["NOME"].ToString();
            this.m_sDescription = a_Row["DESCRIZIONE"].ToString();
            this.m_sSQLExpression = a_Row["SQLEXPR"].ToString();
            this.m_dValue = (double)a_Row["VALORE"];

            this.m_Application = a_Application;
        }

        public int Position
        {
            get { return m_nPosition; }
        }

        public string Name
        {
            get { return m_sName; }
        }

        public string Description
        {
            get { return m_sDescription; }
            set
            {
                // HAS NOT CHANGED, OK

                if (m_sDescription == value) return;

                // TRY TO UPDATE

                UpdateField("DESCRIZIONE", value);
                // Assigned only after UpdateField returns, so a failed database update leaves the
                // in-memory value unchanged.
                m_sDescription = value;
            }
        }

        public string SQLExpression
        {
            get { return m_sSQLExpression; }
            set
            {
                // HAS NOT CHANGED, OK

                if (m_sSQLExpression == value) return;

                // TRY TO UPDATE

                UpdateField("SQLEXPR", value);
                // Same order as Description: the database first, then the field, so the two stay
                // in step when the update throws.
                m_sSQLExpression = value;
            }
        }

        public double Value
        {
            get { return m_dValue; }
        }

        #region PRIVATE PART

        /// <summary>
        /// Aggiorna il campo specificato della costante corrente in DB
        /// </summary>
        private void UpdateField(string a_sField, object a_Value)
        {
            try
            {
                // Builds a filter such as "POSIZIONE=3", with the column name passed through
                // ValidateName, so the row is found by its position.
                string filter = String.Format("{0}={1}", m_Application.DbProvider.ValidateName("POSIZIONE"), m_nPosition.ToString());

                m_Application.DbProvider.UpdateField("$$COSTANTI", a_sField, a_Value, filter);
            }
            catch (MDBException ex)
            {
                // Both handlers wrap the error in a new MDBException that names the field and
                // keeps the original as the inner exception.
                throw new MDBException(this, String.Format("can't update field [{0}]", a_sField), ex);
            }
            catch (Exception ex)
            {
                throw new MDBException(this, String.Format("can't update field [{0}]", a_sField), ex);
            }
        }

        #endregion PRIVATE PART
    }

    /// <summary>
    /// Summary description for MDBConstants
    /// </summary>
    public class MDBConstants : MDBCollection<MDBConstant>
    {
        /// <summary>
        /// Assigned only after every row has loaded, so if the constructor throws, no half-built
        /// collection remains.
        /// </summary>
        private MDBApplication m_Application = null;

        public MDBConstants(MDBApplication a_Application)
        {
            // Reads the whole $$COSTANTI table once at construction. Later database changes are
            // not seen until a new instance is created.
            MDBTable tbl = new MDBTable(a_Application, "$$COSTANTI", false);

            tbl.Fill();

            foreach (DataRow row in tbl.Rows)
            {
                Add(new MDBConstant(a_Application, row));
            }

            m_Application = a_Application;
        }

        /// <summary>
        /// Restituisce il nome usato per indicizzare l'elemento
        /// </summary>
        protected override string GetIndexingProperty(MDBConstant a_Constant)
        {
            // Constants are indexed by Name, which this indexer uses for lookups.
            return a_Constant.Name;
        }

        public MDBApplication Application
        {
            get { return m_Application; }
        }

        /// <summary>
        /// Default Indexer, by constant name
        /// </summary>
        public new MDBConstant this[string a_sName]
        {
            // Hides the base indexer so that callers get an MDBConstant by name without a cast.
            get { return base[a_sName]; }
        }
    }
}
