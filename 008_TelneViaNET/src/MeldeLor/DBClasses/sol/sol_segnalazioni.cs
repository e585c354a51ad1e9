/*
 * Maps sol_segnalazioni rows and attaches their answer attachments through the Allegati property.
 * On the first get, Allegati queries sol_risposte_allegati filtered on this record's id. It wraps
 * each returned row in an MDB_sol_risposte_allegati loaded from that DataRow and caches the list
 * in m_Allegati. Later gets return the cached list. The setter replaces the cache, and setting
 * null makes the next get query again.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace TelneVia.DBClasses.sol
{
    [MDB_DBClass_Def(TableName = "sol_segnalazioni")]
    public class MDB_sol_segnalazioni : MDB_DBClass
    { 
        /// <summary>
        /// null means the attachments are not yet loaded, while an empty list means they were
        /// loaded and none exist.
        /// </summary>
        private List<MDB_sol_risposte_allegati> m_Allegati = null;


        #region "========== P R O P E R T I E S ========"
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int? id_user { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string email { get; set; }
        [MDB_DBColumn]
        public int id_categoria { get; set; }
        [MDB_DBColumn]
        public string testo { get; set; }
        [MDB_DBColumn]
        public DateTime data_ora { get; set; }
        [MDB_DBColumn]
        public int id_stato { get; set; }
        [MDB_DBColumn]
        public int? n_doc { get; set; }
        [MDB_DBColumn]
        public string note { get; set; }
        [MDB_DBColumn]
        public DateTime? data_risposta { get; set; }
        [MDB_DBColumn]
        public string testo_risposta { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string operatore_risposta  {get;set;}

        public List<MDB_sol_risposte_allegati> Allegati
        {
            get
            {
                if (this.m_Allegati == null)
                {
                    // The list is assigned before the query runs. If GetTableData throws, the
                    // field already holds the empty list, and later gets return it without
                    // retrying.
                    this.m_Allegati = new List<MDB_sol_risposte_allegati>();

                    DbProviderModels.GetData_Par request = new DbProviderModels.GetData_Par()
                    {
                        TableName = "sol_risposte_allegati"
                    };
                    // The filter text is built from the integer id, so an id of 42 gives
                    // id_segnalazione=42. The text holds only digits and possibly a minus sign.
                    request.Filter = "id_segnalazione=" + this.id.ToString() ;
                    // This is a blocking call made inside a property getter.
                    DataTable dt = this.m_mdbApplication.DbProvider.GetTableData(request);

                    foreach (DataRow rw in dt.Rows)
                    {
                        // Each attachment gets the same application, which its own MDBDoc lookup
                        // uses later.
                        MDB_sol_risposte_allegati allegato = new MDB_sol_risposte_allegati(this.m_mdbApplication);
                        allegato.Load_FromDB(rw);
                        this.m_Allegati.Add(allegato);
                    }
                }
                    
                // The cached instance itself is returned, so callers who add or remove items
                // change what later gets see. Rows added to the database afterwards do not appear.
                return m_Allegati;
            }
            set
            {
                this.m_Allegati = value;
            }
        }


        #endregion

        #region "========== C O S T R U T T O R I ========"
        public MDB_sol_segnalazioni() : base()
        {
            Initialize(this);
        }

        public MDB_sol_segnalazioni(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public MDB_sol_segnalazioni(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            Initialize(this);
            base.Load_FromDB(p_id);
        }
        #endregion
    }
}
