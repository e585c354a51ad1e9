/*
 * Maps cerd_riuso_catalogo rows onto a catalogue item that has separate column groups suffixed
 * _ritiro and _consegna for contract, card, facility and operator. Deletion is overridden so that
 * the item's image link rows, and the catalogue documents they point to, are removed together with
 * the item row inside one provider transaction.
 */
using System;
using System.Data;
using TelneVia;

namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_riuso_catalogo")]
    public class MDB_cerd_riuso_catalogo : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn(Size = 100)]
        public string titolo { get; set; }
        [MDB_DBColumn(Size = 500)]
        public string descrizione { get; set; }
        /// <summary>
        /// Id categoria.
        /// </summary>
        [MDB_DBColumn]
        public int id_categoria { get; set; }
        [MDB_DBColumn]
        public int id_stato { get; set; }
        [MDB_DBColumn]
        public int punteggio { get; set; }
        [MDB_DBColumn]
        public string note { get; set; }
        [MDB_DBColumn]
        public DateTime data_ritiro { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string codice_tessera_ritiro { get; set; }
        [MDB_DBColumn(Size = 10)]
        public string id_contratto_ritiro { get; set; }
        [MDB_DBColumn]
        public DateTime? data_consegna { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string codice_tessera_consegna { get; set; }
        [MDB_DBColumn(Size = 10)]
        public string id_contratto_consegna { get; set; }
        [MDB_DBColumn]
        public int? id_cerd_impianto { get; set; }
        [MDB_DBColumn]
        public int? id_cerd_impianto_ritiro { get; set; }
        [MDB_DBColumn]
        public int? id_cerd_impianto_consegna { get; set; }
        [MDB_DBColumn(Size = 6)]
        public string codice_cer { get; set; }
        [MDB_DBColumn]
        public int? id_operatore { get; set; }
        [MDB_DBColumn]
        public int? id_operatore_ritiro { get; set; }
        [MDB_DBColumn]
        public int? id_operatore_consegna { get; set; }
        [MDB_DBColumn]
        public float? peso { get; set; }

        #region Constructors
        /// <summary>
        /// Skips Initialize, unlike the other two constructors.
        /// </summary>
        public MDB_cerd_riuso_catalogo() { }

        public MDB_cerd_riuso_catalogo(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public MDB_cerd_riuso_catalogo(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            Initialize(this);
            // Reads the row whose key equals p_id, after Initialize has run.
            Load_FromDB(p_id);
        }
        #endregion



        /// <summary>
        /// The order matters here. The linked document ids are read into dt first, because once the
        /// cerd_riuso_catalogo_immagini rows are deleted, nothing else here ties the item to those
        /// documents. Then each document is removed through DocumentCatalog, then the item row is
        /// removed through the base method, and only then is the transaction committed.
        /// </summary>
        public override void Delete_FromDB(bool p_escludiControlloMetodiCustom = false, string p_note_storico = null)
        {
            try
            {
                m_mdbApplication.DbProvider.BeginTransaction();

                // elimino immagini
                System.Data.DataTable dt = m_mdbApplication.DbProvider.GetTableData("select id_doccat_documents from cerd_riuso_catalogo_immagini where id_catalogo = " + m_mdbApplication.Vv(this.id));
                // The deletion removes every image link of this item in one command; dt still
                // holds their document ids for the loop below.
                string cmd = "delete from cerd_riuso_catalogo_immagini where id_catalogo = " + m_mdbApplication.Vv(this.id);
                m_mdbApplication.DbProvider.ExecuteCommand(cmd);

                // ora devo eliminare gli id dal catalogo documenti
                foreach (DataRow r in dt.Rows)
                    m_mdbApplication.DocumentCatalog.Documents.GetItemById(Convert.ToInt32(r["id_doccat_documents"])).DeleteAndMove();

                // Removes the item's own row only after its images and documents have been
                // handled.
                base.Delete_FromDB();

                m_mdbApplication.DbProvider.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Any failure in the steps above rolls back the transaction before the exception
                // is thrown again.
                m_mdbApplication.DbProvider.RollbackTransaction();
                throw ex;
            }
        }
   }
}
