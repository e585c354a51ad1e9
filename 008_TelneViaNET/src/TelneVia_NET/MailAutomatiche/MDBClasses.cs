/*
 * Plain data classes for automatic mail. TipoModelli_res pairs a table name with a description.
 * Regole_req carries a rule request, with its recipients as old and new arrays of user and group
 * ids.
 */
namespace TelneVia.MailAutomatiche
{
    public class TipoModelli_res
    {
        public string nometabella { get; set; }
        public string descrizione { get; set; }
    }

    public class Regole_req
    {
        public string nome_regola { get; set; }
        public int id_modello { get; set; }
        public string utente_creazione { get; set; }
        public int id_destinatario { get; set; }
        public string espressione { get; set; }
        public string tabella { get; set; }
        public string vecchio_valore { get; set; }
        public string nuovo_valore { get; set; }
        public string nome_campo { get; set; }
        public int id_regola { get; set; }
        /// <summary>
        /// The old and new arrays match the old_list and new_list parameters of
        /// MDB_ma_utils.getLstDelete and getLstAdd.
        /// </summary>
        public int[] user_id_old { get; set; }
        public int[] group_id_old { get; set; }
        public int[] user_id_new { get; set; }
        public int[] group_id_new { get; set; }
        public string mail { get; set; }
    }
}
