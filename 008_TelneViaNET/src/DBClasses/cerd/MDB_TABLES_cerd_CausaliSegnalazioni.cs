/*
 * Maps rows of the cerd_causali table onto a record keyed by cod_segnalazione. The columns and
 * their sizes are declared through attributes, and both constructors call Initialize on the new
 * object.
 */
using TelneVia;

namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_causali", KeyFieldName = "cod_segnalazione")]
    public class MDB_cerd_causali : MDB_DBClass
    {
        [MDB_DBColumn(Size = 6)]
        public string cod_segnalazione { get; set; }
        [MDB_DBColumn(Size = 100)]
        public string descrizione { get; set; }
        [MDB_DBColumn]
        public bool enabled { get; set; }
        [MDB_DBColumn(Size = 5)]
        public string id_dominio { get; set; }
        [MDB_DBColumn]
        public bool? note_obbligatorie { get; set; }
        [MDB_DBColumn]
        public int id_tipo_causale { get; set; }

        /// <summary>
        /// Has no MDB_DBColumn attribute, unlike every property above, so it is not declared as a
        /// column of cerd_causali and no code in this class assigns it.
        /// </summary>
        public bool abilitata_su_rifiuto { get; set; }
        
        public MDB_cerd_causali()
        {
            Initialize(this);
        }

        public MDB_cerd_causali(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
   }
}
