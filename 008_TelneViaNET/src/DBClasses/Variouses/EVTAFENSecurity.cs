/*
 * Maps four security tables. EVTAFEN_S_LDAP_Hosts holds LDAP settings per host for an
 * id_auth_provider, with a PriorityOrder. EVTAFEN_S_LDAP_SyncLog records dated messages that can
 * point to a provider and a host. EVTAFEN_S_UsersAccessCodes stores a user's Codice of a given
 * type, and EVTAFEN_S_UsersAccessCodesTypes describes those types with a Descrizione, a Formato
 * and a GenerazioneAutomaticaAbilitata flag. Each constructor calls Initialize(this) after the
 * base constructor.
 */
using System;
using System.DirectoryServices.Protocols;
using TelneVia.DbProviderModels;

namespace TelneVia.DBClasses
{
    [EVTAFEN_DBClass_Def(TableName = "$$S_LDAP_Hosts", KeyFieldName = "ID")]
    public class EVTAFEN_S_LDAP_Hosts : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int ID { get; set; }

        [EVTAFEN_DBColumn]
        public int id_auth_provider { get; set; }

        [EVTAFEN_DBColumn(Size = 250)]
        public string Url { get; set; }

        [EVTAFEN_DBColumn(Size = 250)]
        public string Username { get; set; }

        /// <summary>
        /// Stored in a string column of at most 50 characters, while Url and Username allow 250.
        /// </summary>
        [EVTAFEN_DBColumn(Size = 50)]
        public string Password { get; set; }

        [EVTAFEN_DBColumn(Size = 150)]
        public string Filter { get; set; }

        [EVTAFEN_DBColumn]
        public int PriorityOrder { get; set; }

        [EVTAFEN_DBColumn(Size = 150)]
        public string FilterDN { get; set; }

        /// <summary>
        /// At 400 characters, this is the largest sized string column in this file.
        /// </summary>
        [EVTAFEN_DBColumn(Size = 400)]
        public string FilterUserTemplate { get; set; }	//template { USERNAME }

        [EVTAFEN_DBColumn]
        public bool UseSSL { get; set; }	//False default

        public EVTAFEN_S_LDAP_Hosts() : base()
        {
            Initialize(this);
        }

        public EVTAFEN_S_LDAP_Hosts(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }

    /// <summary>
    /// Unlike the other three classes here, this one gives no KeyFieldName for its table.
    /// </summary>
    [EVTAFEN_DBClass_Def(TableName = "$$S_LDAP_SyncLog")]
    public class EVTAFEN_S_LDAP_SyncLog : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int ID { get; set; }

        [EVTAFEN_DBColumn]
        public DateTime LogDate { get; set; }

        [EVTAFEN_DBColumn]
        public string Message { get; set; }

        /// <summary>
        /// Both links are nullable, so a log entry can name neither a provider nor a host, while
        /// id_auth_provider is required on EVTAFEN_S_LDAP_Hosts.
        /// </summary>
        [EVTAFEN_DBColumn]
        public int? id_auth_provider { get; set; }

        [EVTAFEN_DBColumn]
        public int? ID_LDAP_Host { get; set; }


        public EVTAFEN_S_LDAP_SyncLog() : base()
        {
            Initialize(this);
        }

        public EVTAFEN_S_LDAP_SyncLog(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }

    /// <summary>
    /// The only class in this file with HistoryEnabled set to true.
    /// </summary>
    [EVTAFEN_DBClass_Def(TableName = "$$S_UsersAccessCodes", KeyFieldName = "ID", HistoryEnabled = true)]
    public class EVTAFEN_S_UsersAccessCodes : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int ID { get; set; }

        [EVTAFEN_DBColumn]
        public int IDUsersAccessCodesTypes { get; set; }

        /// <summary>
        /// A plain int, so every access code row must name a user.
        /// </summary>
        [EVTAFEN_DBColumn]
        public int UserID { get; set; }

        /// <summary>
        /// Codice has no Size, while the Formato of its type is capped at 200 characters.
        /// </summary>
        [EVTAFEN_DBColumn]
        public string Codice { get; set; }

        /// <summary>
        /// Costruttore vuoto
        /// </summary>
        public EVTAFEN_S_UsersAccessCodes() : base()
        {
            Initialize(this);
        }

        /// <summary>
        /// Costruttore con applicazione
        /// </summary>
        public EVTAFEN_S_UsersAccessCodes(EVTAFENApplication application) : base(application)
        {
            Initialize(this);
        }
    }

    [EVTAFEN_DBClass_Def(TableName = "$$S_UsersAccessCodesTypes", KeyFieldName = "ID")]
    public class EVTAFEN_S_UsersAccessCodesTypes : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int ID { get; set; }

        [EVTAFEN_DBColumn(Size = 200)]
        public string Descrizione { get; set; }

        [EVTAFEN_DBColumn]
        public bool GenerazioneAutomaticaAbilitata { get; set; }

        [EVTAFEN_DBColumn(Size = 200)]
        public string Formato { get; set; }

        /// <summary>
        /// Costruttore vuoto
        /// </summary>
        public EVTAFEN_S_UsersAccessCodesTypes() : base()
        {
            Initialize(this);
        }

        /// <summary>
        /// Costruttore con applicazione
        /// </summary>
        public EVTAFEN_S_UsersAccessCodesTypes(EVTAFENApplication application) : base(application)
        {
            Initialize(this);
        }
    }
}
