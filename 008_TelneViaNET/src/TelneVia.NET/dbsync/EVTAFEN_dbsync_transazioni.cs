/*
 * Maps rows of dbsync_transazioni and runs a transaction's Operazioni against one shared data
 * source. Esegui_Transazione opens a new EVTAFENApplication on the first operation's connection
 * string and wraps the run in a database transaction, except for SQLServer_LinkedServer_Postgres
 * sources. Operazioni carries no column attribute, and nothing in this class fills it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneVia.DbProviderModels;

namespace TelneVia.dbsync
{
    [EVTAFEN_DBClass_Def(TableName = "dbsync_transazioni")]
    public class EVTAFEN_dbsync_transazioni : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int id { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string nome { get; set; }


        /// <summary>
        /// Elenco delle operazioni associate alla transazione
        /// </summary>
        public List<EVTAFEN_dbsync_operazioni> Operazioni { get; set; }


        #region Costruttori

        public EVTAFEN_dbsync_transazioni()
        {
        }

        public EVTAFEN_dbsync_transazioni(EVTAFENApplication p_Application, int p_id)
            : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_id);
        }

        #endregion


        #region Funzioni

        /// <summary>
        /// Returns true only if every operation that runs reports success. An empty or null
        /// Operazioni list, mixed connection strings or any exception end in a log row and a false
        /// result.
        /// </summary>
        public bool Esegui_Transazione(int p_id_sessione)
        {
            try
            {
                EVTAFEN_dbsync_operazioni firstOperation = Operazioni.FirstOrDefault();
                if (firstOperation == null)
                    throw new Exception("Esegui_Transazione: Nessuna opeazione all'interno della transazione " + this.id.ToString());

                using (EVTAFENApplication app = new EVTAFENApplication(firstOperation.Datasource_a.connectionstring))
                {
                    if (firstOperation.Datasource_a.type != EVTAFEN_dbsync_datasource_type.SQLServer_LinkedServer_Postgres)
                        app.DbProvider.BeginTransaction();

                    try
                    {
                        bool avanti = true;
                        foreach (EVTAFEN_dbsync_operazioni operazione in Operazioni)
                        {
                            // Every operation must share the first one's connection string; a
                            // mismatch throws into the catch below, which rolls back whatever has
                            // already run.
                            if (operazione.Datasource_a.connectionstring != firstOperation.Datasource_a.connectionstring)
                                throw new Exception("Esegui_Transazione: Sono presenti operazioni con datasource diversi sulla transazione " + this.id.ToString());

                            // && short-circuits: once an operation returns false, the later ones
                            // are not run, though their connection strings are still checked and
                            // the run still reaches the commit. For example, results true, false
                            // give avanti false, and a third operation is never called.
                            avanti = avanti && operazione.Esegui_Operazione(p_id_sessione, app);
                        }

                        if (firstOperation.Datasource_a.type != EVTAFEN_dbsync_datasource_type.SQLServer_LinkedServer_Postgres)
                            app.DbProvider.CommitTransaction();

                        return avanti;
                    }
                    catch (Exception eeT)
                    {
                        if (firstOperation.Datasource_a.type != EVTAFEN_dbsync_datasource_type.SQLServer_LinkedServer_Postgres)
                            app.DbProvider.RollbackTransaction();

                        // Only the message is carried over; the outer catch logs it and returns
                        // false.
                        throw new Exception(eeT.Message);
                    }
                }
            }
            catch (Exception ee)
            {
                // The log goes through the object's own application, not the app opened above,
                // which has already been disposed by the using block.
                EVTAFEN_dbsync_log log = new EVTAFEN_dbsync_log(m_mdbApplication);
                log.data = DateTime.Now;
                // The transaction's id is written into id_operazione.
                log.id_operazione = id;
                log.id_sessione = p_id_sessione;
                log.id_stato = 3;	//errore
                log.testo = "Esegui_Transazione: " + ee.Message;
                log.Save_ToDB();

                return false;

            }
        }

        #endregion
    }
}
