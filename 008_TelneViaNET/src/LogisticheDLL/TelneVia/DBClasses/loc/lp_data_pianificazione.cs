/*
 * Plain holder for one planning row: its program, mission, vehicle and operator ids and
 * descriptions, plus the fields of one anomaly. It has no base class and no column attributes, so
 * it neither loads nor saves itself.
 */
using System;

namespace TelneVia.DBClasses.loc
{
    /// <summary>
    /// Classe per la memorizzazione del risultato della vista lp_data_pianificazione
    /// </summary>
    public class MDB_lp_data_pianificazione
    {
        public int id_pianificazione { get; set; }
        public int id_programma { get; set; }
        public int id_missione { get; set; }
        public int id_mezzo { get; set; }
        public int id_operatore { get; set; }
        public string desc_programma { get; set; }
        public string desc_missione { get; set; }
        public string desc_mezzo { get; set; }
        public string desc_operatore { get; set; }
        public DateTime data { get; set; }
        /// <summary>
        /// The anomaly fields are non-nullable ints, whereas id_mezzo and id_operatore in
        /// MDB_lp_anomalie are nullable.
        /// </summary>
        public int id_anomalia { get; set; }
        public int id_mezzo_anomalia { get; set; }
        public int id_operatore_anomalia { get; set; }
        public string desc_anomalia { get; set; }
    }
}
