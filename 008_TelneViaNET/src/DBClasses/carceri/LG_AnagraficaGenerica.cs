/*
 * Maps LG_AnagraficaGenerica rows and adds a lazily loaded catalog row, plus a document id that is
 * filled by the join query in Import_Scansioni. That import uses each loaded instance to link a
 * scan to the generic registry entries of the scan's document.
 */
namespace TelneVia.DBClasses.carceri
{
    [MDB_DBClass_Def(TableName = "LG_AnagraficaGenerica", KeyFieldName = "id_anagrafica")]
    public class LG_AnagraficaGenerica : MDB_DBClass
    {
        private MDBDataRow m_MDBRow;
        /// <summary>
        /// Fetched on first read by id_anagrafica and cached. While the lookup returns null it is
        /// repeated on each read, and Import_Scansioni skips an entry whose row is null.
        /// </summary>
        public MDBDataRow MDBRow
        {
            get
            {
                if (m_MDBRow == null)
                {
                    m_MDBRow = MDBApp.GetClass(this.TableName).DataProvider.LoadRow(id_anagrafica.ToString());
                }
                return m_MDBRow;
            }
        }



        [MDB_DBColumn()]
        public int id_anagrafica { get; set; }
        [MDB_DBColumn()]
        public int? id_riservatezza_anagrafica { get; set; }
        [MDB_DBColumn(Size = 64)]
        public string cognome { get; set; }
        [MDB_DBColumn(Size = 64)]
        public string nome { get; set; }
        [MDB_DBColumn(Size = 64)]
        public string ragione_sociale { get; set; }
        [MDB_DBColumn()]
        public int? id_toponomastica { get; set; }
        [MDB_DBColumn(Size = 64)]
        public string via_piazza { get; set; }
        [MDB_DBColumn(Size = 16)]
        public string civico { get; set; }
        [MDB_DBColumn(Size = 16)]
        public string barrato { get; set; }
        [MDB_DBColumn(Size = 16)]
        public string interno { get; set; }
        [MDB_DBColumn(Size = 16)]
        public string CAP { get; set; }
        [MDB_DBColumn()]
        public int? comune { get; set; }
        [MDB_DBColumn()]
        public int? provincia { get; set; }
        [MDB_DBColumn()]
        public int? regione { get; set; }
        [MDB_DBColumn(Size = 30)]
        public string p_iva { get; set; }
        [MDB_DBColumn()]
        public int? fisica_giuridica { get; set; }
        [MDB_DBColumn(Size = 16)]
        public string cod_fiscale { get; set; }
        [MDB_DBColumn()]
        public int? n_note { get; set; }
        [MDB_DBColumn()]
        public int? tipo_anagrafica { get; set; }
        [MDB_DBColumn()]
        public int? nazione { get; set; }

        /// <summary>
        /// Has no MDB_DBColumn attribute. The import's join with LG_AnagraficheGenericheDocumenti
        /// supplies it, so the same entry appears once per linked document.
        /// </summary>
        public int? id_documento { get; set; }

        public LG_AnagraficaGenerica() : base() { }
        public LG_AnagraficaGenerica(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
