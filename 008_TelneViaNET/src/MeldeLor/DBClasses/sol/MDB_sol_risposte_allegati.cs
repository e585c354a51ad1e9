/*
 * Maps SOL_RISPOSTE_ALLEGATI rows, each tying an id_segnalazione to a stored document through
 * id_documento, and exposes read-only views of that document. MDBDoc loads the document through
 * MDBDocuments on first access and caches it in m_MDBDoc. categorie, note, nome_file and full_path
 * all read through MDBDoc. The constructor taking an id initializes the instance and then loads
 * that row.
 */
using System;

namespace TelneVia.DBClasses.sol
{
    [MDB_DBClass_Def(TableName = "SOL_RISPOSTE_ALLEGATI")]
    public class MDB_sol_risposte_allegati : MDB_DBClass
    {
        /// <summary>
        /// Stays null until MDBDoc finds a document. If none is found it remains null, and each
        /// later access queries again.
        /// </summary>
        private MDBDocument m_MDBDoc = null;


        #region "========== P R O P E R T I E S ========"
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_segnalazione { get; set; }
        [MDB_DBColumn(Size=50)]
        public string operatore { get; set; }
        [MDB_DBColumn]
        public DateTime data { get; set; }
        [MDB_DBColumn]
        public int id_documento { get; set; }


        /// <summary>
        /// These four properties dereference MDBDoc directly, so they throw NullReferenceException
        /// when no document matches id_documento.
        /// </summary>
        public string categorie
        {
            get
            {
                return this.MDBDoc.Categories.GetCommaSeparatedDesc();
            }
        }

        public string note
        {
            get
            {
                return this.MDBDoc.Notes;
            }
        }

        public string nome_file
        {
            get
            {
                return this.MDBDoc.OriginalName;
            }
        }

        public string full_path
        {
            get
            {
                return this.MDBDoc.GetFullPath();
            }
        }


        public MDBDocument MDBDoc
        {
            get
            {
                if (this.m_MDBDoc == null)
                {
                    // Uses id_documento as it stands at first access. Changing id_documento after
                    // a document is cached does not reload it.
                    MDBDocuments documents = new MDBDocuments(this.m_mdbApplication, this.id_documento);
                    if (documents.Count > 0)
                    {
                        // Only the first document returned is kept.
                        this.m_MDBDoc = documents[0];
                    }
                }
                
                return this.m_MDBDoc;
            }
        }

        #endregion



        #region "========== C O S T R U T T O R I ========"
        public MDB_sol_risposte_allegati() : base()
        {
            
        }

        public MDB_sol_risposte_allegati(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public MDB_sol_risposte_allegati(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            Initialize(this);
            // The row with the given id is loaded only after Initialize has prepared the instance.
            base.Load_FromDB(p_id);
        }
        #endregion
    }
}
