/*
 * Maps one dbsync_sessioni row and adds two related records that are loaded lazily. Stato loads
 * the dbsync_stati record whose id matches id_stato, and Logs queries the dbsync_log rows whose
 * id_sessione equals id. Each result is cached in a private field the first time it is read.
 * Neither cache is cleared when id or id_stato change later.
 */
using TelneVia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;

namespace TelneVia.dbsync
{
    [EVTAFEN_DBClass_Def(TableName = "dbsync_sessioni")]
    public class EVTAFEN_dbsync_sessioni : EVTAFEN_DBClass

    {
        #region Private Properties
        /// <summary>
        /// Both caches stay null until their property is first read. After that, null means "not
        /// loaded yet".
        /// </summary>
        private EVTAFEN_dbsync_stati m_Stato = null;
        private List<EVTAFEN_dbsync_log> m_Logs = null;
        #endregion

        #region Public Column Properties
        [EVTAFEN_DBColumn()]
        public int id { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string utente { get; set; }

        [EVTAFEN_DBColumn()]
        public DateTime inizio { get; set; }

        [EVTAFEN_DBColumn()]
        public DateTime? fine { get; set; }

        [EVTAFEN_DBColumn()]
        public int id_stato { get; set; }
        #endregion

        #region Public Foreign Record Properties
        public EVTAFEN_dbsync_stati Stato
        {
            get
            {
                // The state is loaded only once. It has no setter, so changing id_stato afterwards
                // still returns the first loaded state.
                if(m_Stato == null) { m_Stato = new EVTAFEN_dbsync_stati(m_mdbApplication, id_stato); }
                return m_Stato;
            }
        }
        public List<EVTAFEN_dbsync_log> Logs
        {
            get
            {
                if(m_Logs == null) 
                {
                    m_Logs = new List<EVTAFEN_dbsync_log>();
                    // The id is put into the SQL text itself, so for id 7 the query ends "where
                    // id_sessione = 7". If no rows match, the cached list is empty and is not
                    // queried again.
                    foreach(DataRow dr in m_mdbApplication.DbProvider.GetTableData("select * from dbsync_log where id_sessione = " + id.ToString()).Rows) { m_Logs.Add(new EVTAFEN_dbsync_log(m_mdbApplication, dr)); }
                }
                return m_Logs;
            }
            // Setting null makes the next read query the database again.
            set { m_Logs = value; }
        }
        #endregion

        #region Public Constructors and Destructors
        public EVTAFEN_dbsync_sessioni() { }
        public EVTAFEN_dbsync_sessioni(EVTAFENApplication p_Application) : base(p_Application) { Initialize(this); }
        #endregion
    }


}
