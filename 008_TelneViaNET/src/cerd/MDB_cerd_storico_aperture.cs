/*
 * Maps rows of cerd_storico_aperture, one per recorded opening of a cerd_impianto record. Each row
 * holds the code read, the user, the opening time, the time it was received and a stato_impianto
 * value.
 */
using System;
using TelneVia;

namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_storico_aperture")]
    public class MDB_cerd_storico_aperture : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_cerd_impianto { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string codice_letto { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string utente { get; set; }
        /// <summary>
        /// Both timestamps are non-nullable DateTime, so every row carries a value for each of
        /// them.
        /// </summary>
        [MDB_DBColumn]
        public DateTime data_apertura { get; set; }
        [MDB_DBColumn]
        public DateTime data_ricezione { get; set; }
        [MDB_DBColumn]
        public int stato_impianto { get; set; }


        public MDB_cerd_storico_aperture()
        {
            Initialize(this);
        }

        public MDB_cerd_storico_aperture(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
