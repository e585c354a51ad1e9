/*
 * Maps cerd_eventi_impianto, one event per row, with the plant id, read code, user, event time,
 * receive time, event type and device id.
 */
using System;

namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_eventi_impianto")]
    public class MDB_cerd_eventi_impianto : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_cerd_impianto { get; set; }      
        [MDB_DBColumn(Size = 50)]
        public string codice_letto { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string utente { get; set; }
        [MDB_DBColumn]
        public DateTime data { get; set; }
        [MDB_DBColumn]
        public DateTime data_ricezione { get; set; }
        [MDB_DBColumn(Size = 1)]
        public int id_tipo_evento { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string id_dispositivo { get; set; }

        /// <summary>
        /// This property and the next three have no MDB_DBColumn attribute, so they are outside the
        /// table mapping. They hold per-day report values: the day, the opening and closing
        /// moments, and the hours open.
        /// </summary>
        public DateTime giornata { get; set; } //giorno report data operazioni
        public DateTime apertura { get; set; } //momento apertura impianto
        public DateTime chiusura { get; set; } //momento chiusura impianto
        public float oreTotGG { get; set; } //ore impianto aperto nella giornata
        
        public MDB_cerd_eventi_impianto()
        {
            Initialize(this);
        }

        public MDB_cerd_eventi_impianto(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }

}
