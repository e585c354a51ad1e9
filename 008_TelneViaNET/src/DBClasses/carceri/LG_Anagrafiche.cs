/*
 * Maps LG_Anagrafiche person records, with a lazily loaded catalog row and an unmapped document id
 * used when scans are linked to people. Import_Scansioni fills instances from a join with
 * LG_AnagraficheDocumenti, so one person appears once per linked document, and it catalogs the
 * scan under each person whose row exists.
 */
using System;

namespace TelneVia.DBClasses.carceri
{
    [MDB_DBClass_Def(TableName = "LG_Anagrafiche")]
    public class LG_Anagrafiche : MDB_DBClass
    {
        private MDBDataRow m_MDBRow;
        /// <summary>
        /// Loaded on first access through the application class registered for this table, keyed by
        /// id_anagrafica as text, and kept once it is non-null. A null result means the record has
        /// no catalog row, and the import then skips it.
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
        public int? id_tipo_anagrafica { get; set; }
        [MDB_DBColumn()]
        public int? id_riservatezza_anagrafica { get; set; }
        [MDB_DBColumn()]
        public int? id_struttura { get; set; }
        [MDB_DBColumn(Size = 256)]
        public string cognome { get; set; }
        [MDB_DBColumn(Size = 256)]
        public string nome { get; set; }
        [MDB_DBColumn(Size = 256)]
        public string ragione_sociale { get; set; }
        [MDB_DBColumn()]
        public int? id_toponomastica { get; set; }
        [MDB_DBColumn(Size = 256)]
        public string via_piazza { get; set; }
        [MDB_DBColumn(Size = 16)]
        public string civico { get; set; }
        [MDB_DBColumn(Size = 16)]
        public string barrato { get; set; }
        [MDB_DBColumn(Size = 16)]
        public string interno { get; set; }
        [MDB_DBColumn(Size = 8)]
        public string CAP { get; set; }
        [MDB_DBColumn()]
        public int? comune { get; set; }
        [MDB_DBColumn()]
        public int? nazione { get; set; }
        [MDB_DBColumn(Size = 32)]
        public string p_iva { get; set; }
        [MDB_DBColumn(Size = 32)]
        public string fisica_giuridica { get; set; }
        [MDB_DBColumn()]
        public bool? valido { get; set; }
        [MDB_DBColumn()]
        public DateTime? data_creazione { get; set; }
        [MDB_DBColumn()]
        public int? n_note { get; set; }
        [MDB_DBColumn(Size = 16)]
        public string cod_fiscale { get; set; }
        [MDB_DBColumn()]
        public int? data_nascita { get; set; }
        [MDB_DBColumn()]
        public DateTime? data_nsacita { get; set; }
        [MDB_DBColumn(Size = 512)]
        public string generalita { get; set; }
        [MDB_DBColumn()]
        public int? nazione_nascita { get; set; }
        [MDB_DBColumn()]
        public bool? senza_fissa_dimora { get; set; }

        /// <summary>
        /// Has no MDB_DBColumn attribute. The import's join query supplies it as the id of the
        /// linked document, and the import filters people by it.
        /// </summary>
        public int? id_documento { get; set; }

        public LG_Anagrafiche() : base() { }
        public LG_Anagrafiche(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
