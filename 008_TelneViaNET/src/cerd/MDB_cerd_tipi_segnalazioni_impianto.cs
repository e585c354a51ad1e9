/*
 * Maps the link table cerd_tipi_segnalazioni_impianto, one row per pairing of a cerd_impianto
 * record with a report type. SalvaTipologieSegnalazioniAbilitate deletes and recreates these rows.
 */
using TelneVia;

namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_tipi_segnalazioni_impianto")]
    public class MDB_cerd_tipi_segnalazioni_impianto : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        /// <summary>
        /// Holds the id of a cerd_tipi_segnalazioni row, matched on cerd_tipi_segnalazioni.id in
        /// the join query.
        /// </summary>
        [MDB_DBColumn]
        public int id_tipo_segnalazione { get; set; }
        [MDB_DBColumn]
        public int id_cerd_impianto { get; set; }
        
        public MDB_cerd_tipi_segnalazioni_impianto()
        {
            Initialize(this);
        }

        public MDB_cerd_tipi_segnalazioni_impianto(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
