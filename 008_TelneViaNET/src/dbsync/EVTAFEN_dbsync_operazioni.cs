using TelneVia;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelneVia.dbsync
{
    [EVTAFEN_DBClass_Def(TableName = "dbsync_operazioni")]
    public class EVTAFEN_dbsync_operazioni : EVTAFEN_DBClass

    {
        #region Private Properties
        private EVTAFEN_dbsync_datasource m_Datasource_a = null;
        private EVTAFEN_dbsync_datasource m_Datasource_b = null;
        #endregion

        #region Public Column Properties
        [EVTAFEN_DBColumn()]
        public int id { get; set; }

        [EVTAFEN_DBColumn()]
        public int id_transazione { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string nome { get; set; }

        [EVTAFEN_DBColumn()]
        public int ordine { get; set; }

        [EVTAFEN_DBColumn()]
        public int id_tipo_operazione { get; set; }

        /// <summary>datasource di destinazione (su cui viene eseguita l'operazione)</summary>
        [EVTAFEN_DBColumn()]
        public int id_datasource_a { get; set; }

        /// <summary>datasource di origine (stesso database o linked server)</summary>
        [EVTAFEN_DBColumn()]
        public int id_datasource_b { get; set; }

        [EVTAFEN_DBColumn(Size = 250)]
        public string tabella_a { get; set; }

        [EVTAFEN_DBColumn(Size = 250)]
        public string tabella_b { get; set; }

        [EVTAFEN_DBColumn()]
        public string campi { get; set; }

        [EVTAFEN_DBColumn()]
        public string filtro { get; set; }
        #endregion

        #region Public Foreign Record Properties
        public EVTAFEN_dbsync_datasource Datasource_a
        {
            get
            {
                if(m_Datasource_a == null) { m_Datasource_a = new EVTAFEN_dbsync_datasource(m_mdbApplication, id_datasource_a); }
                return m_Datasource_a;
            }
        }
        public EVTAFEN_dbsync_datasource Datasource_b
        {
            get
            {
                if(m_Datasource_b == null) { m_Datasource_b = new EVTAFEN_dbsync_datasource(m_mdbApplication, id_datasource_b); }
                return m_Datasource_b;
            }
        }
        #endregion

        #region Public Constructors and Destructors
        public EVTAFEN_dbsync_operazioni() { }
        public EVTAFEN_dbsync_operazioni(EVTAFENApplication p_Application, int p_id) : base(p_Application) { Initialize(this); Load_FromDB(p_id); }
        public EVTAFEN_dbsync_operazioni(EVTAFENApplication p_Application, DataRow p_dr) : base(p_Application) { Initialize(this); Load_FromDB(p_dr); }
        #endregion

        #region Funzioni
        /// <summary>
        /// Copia i record di tabella_b (datasource b) in tabella_a sul database di p_app (datasource a) e scrive il log della sessione.
        /// COPY e COPY_GEOMETRY svuotano prima la destinazione, COPY_APPEND accoda.
        /// </summary>
        public bool Esegui_Operazione(int p_id_sessione, EVTAFENApplication p_app)
        {
            EVTAFEN_dbsync_log log = new EVTAFEN_dbsync_log(m_mdbApplication) { data = DateTime.Now, id_operazione = id, id_sessione = p_id_sessione };
            try
            {
                string origine = string.IsNullOrEmpty(Datasource_b.linked_server) ? tabella_b : Datasource_b.linked_server + "." + tabella_b;
                string elencoCampi = string.IsNullOrEmpty(campi) ? "*" : campi;
                if ((MDB_dbsync_tipo_operazione)id_tipo_operazione != MDB_dbsync_tipo_operazione.COPY_APPEND)
                    p_app.DbProvider.ExecuteCommand("DELETE FROM " + tabella_a);

                string sql = string.Format("INSERT INTO {0} {1} SELECT {2} FROM {3}", tabella_a,
                    string.IsNullOrEmpty(campi) ? string.Empty : "(" + campi + ")", elencoCampi, origine);
                if (!string.IsNullOrEmpty(filtro))
                    sql += " WHERE " + filtro;

                log.numero_record = p_app.DbProvider.ExecuteCommand(sql);
                log.id_stato = (int)MDB_dbsync_stato_operazione.Terminato;
                log.testo = "Esegui_Operazione: " + nome;
                log.Save_ToDB();
                return true;
            }
            catch (Exception ee)
            {
                log.id_stato = (int)MDB_dbsync_stato_operazione.TerminatoConErrori;
                log.testo = "Esegui_Operazione: " + nome + " - " + ee.Message;
                log.Save_ToDB();
                throw;
            }
        }
        #endregion
    }
}
