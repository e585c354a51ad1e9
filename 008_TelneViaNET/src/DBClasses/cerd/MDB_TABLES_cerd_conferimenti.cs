/*
 * Maps cerd_conferimenti rows, keyed by id_conferimento, onto a record whose attributed properties
 * declare the columns and their sizes. There are three constructors: a bare one, one bound to an
 * MDBApplication that calls Initialize, and one that also loads a row by key right after
 * Initialize.
 */
using System;
using TelneVia;


namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_conferimenti", KeyFieldName = "id_conferimento")]
    public class MDB_cerd_conferimenti : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id_conferimento { get; set; }
        [MDB_DBColumn]
        public int? id_servizio { get; set; }
        [MDB_DBColumn(Size = 10)]
        public string id_contratto { get; set; }
        [MDB_DBColumn(Size = 16)]
        public string cod_transponder { get; set; }
        [MDB_DBColumn]
        public DateTime data { get; set; }
        [MDB_DBColumn]
        public double quantita { get; set; }
        [MDB_DBColumn(Size = 6)]
        public string codice_cer { get; set; }
        [MDB_DBColumn(Size = 6)]
        public string segnalazione { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string identificativo { get; set; }
        [MDB_DBColumn]
        public int? id_cerd_impianto { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string targa { get; set; }
        [MDB_DBColumn]
        public int? id_operatore { get; set; }
        [MDB_DBColumn(Size = 250)]
        public string sessione { get; set; }
        [MDB_DBColumn(Size = 250)]
        public string cod_contenitore { get; set; }
        [MDB_DBColumn]
        public int? id_cerd_unita_misura { get; set; }

        /// <summary>
        /// These two quantities go with id_cerd_unita_misura and are nullable, so a row may leave
        /// them empty; quantita above is a non-nullable double and always has a value.
        /// </summary>
        [MDB_DBColumn]
        public double? quantita_unita_misura { get; set; }
        [MDB_DBColumn]
        public double? coeff_conversione_unita_misura { get; set; }
        [MDB_DBColumn]
        public bool? eliminato { get; set; }
        [MDB_DBColumn]
        public string info_eliminazione { get; set; }
        [MDB_DBColumn]
        public string note_segnalazione { get; set; }
        
        /// <summary>
        /// Unlike the other two constructors, this one neither binds an MDBApplication nor calls
        /// Initialize.
        /// </summary>
        public MDB_cerd_conferimenti() { }
        
        public MDB_cerd_conferimenti(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public MDB_cerd_conferimenti(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            Initialize(this);
            // Load_FromDB comes after Initialize, the same order the other application-bound
            // constructor follows for its setup, and reads the row whose key equals p_id into this
            // object.
            Load_FromDB(p_id);
        }
   }
}
