/*
 * Maps cerd_riferimenti_impianto rows, keyed by id_cerd_riferimento. Each row links a
 * cerd_impianto record to a clienti id, an optional role, contact details, a validity range
 * (inizio, fine) and an optional user id.
 */
using System;
using TelneVia;


namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_riferimenti_impianto", KeyFieldName = "id_cerd_riferimento")]
    public class MDB_cerd_riferimenti_impianto : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id_cerd_riferimento { get; set; }
        [MDB_DBColumn]
        public int? id_cerd_impianto { get; set; }
        [MDB_DBColumn(Size = 10)]
        public string id_cliente { get; set; }
        [MDB_DBColumn]
        public int? id_ruolo { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string telefono { get; set; }
        [MDB_DBColumn(Size = 255)]
        public string email { get; set; }
        [MDB_DBColumn]
        public string note { get; set; }
        [MDB_DBColumn]
        public DateTime? inizio { get; set; }
        [MDB_DBColumn]
        public DateTime? fine { get; set; }
        [MDB_DBColumn]
        public int? id_utente { get; set; }

        /// <summary>
        /// The properties below carry no column attribute. getRiferimentiImpianto in
        /// MDB_cerd_impianto selects denominazione, codice_fiscale and utente_associato under these
        /// exact names. Nome, cognome, username and password are not among its output columns,
        /// because nome and cognome are only used inside the denominazione expression.
        /// </summary>
        public string nome { get; set; }
        public string cognome { get; set; }
        public string denominazione { get; set; }
        public string codice_fiscale { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string utente_associato { get; set; }
        

        public MDB_cerd_riferimenti_impianto()
        {
            Initialize(this);
        }

        public MDB_cerd_riferimenti_impianto(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
   }
}
