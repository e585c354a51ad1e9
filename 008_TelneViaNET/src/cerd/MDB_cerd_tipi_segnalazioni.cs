/*
 * Maps cerd_tipi_segnalazioni rows: report types with a description, a priority, an optional
 * note_obbligatorie flag, management notes and an attivo flag.
 */
using TelneVia;

namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_tipi_segnalazioni")]
    public class MDB_cerd_tipi_segnalazioni : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string descrizione { get; set; }
        [MDB_DBColumn]
        public int priorita { get; set; }
        [MDB_DBColumn]
        public bool? note_obbligatorie { get; set; }
        [MDB_DBColumn]
        public string note_gestione { get; set; }
        /// <summary>
        /// GetTipologieSegnalazioni in MDB_cerd_impianto returns only the types whose attivo column
        /// is 1.
        /// </summary>
        [MDB_DBColumn]
        public bool attivo { get; set; }

        public MDB_cerd_tipi_segnalazioni()
        {
            Initialize(this);
        }

        public MDB_cerd_tipi_segnalazioni(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
