using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    /// <summary>
    /// Request to record field changes in the history table.
    /// </summary>
    public class HistoryOfValueApiModel
    {
        /// <summary>
        /// values and dictionary_value start empty so fields can be added directly; key, key_group
        /// and TableName stay null until set.
        /// </summary>
        public HistoryOfValueApiModel()
        {
            values = new EVTAFENMap();
            dictionary_value = new Dictionary<string, object>();
        }
        /// <summary>
        /// Elenco dei campi da inserire nella tbl_storico_valori
        /// </summary>
        public EVTAFENMap values { get; set; }
        /// <summary>
        /// Campo su cui raggruppare le modifiche
        /// </summary>
        public string key { get; set; }
        /// <summary>
        /// Campo aggiuntivo su cui raggruppare le modifiche
        /// </summary>
        public string key_group { get; set; }
        /// <summary>
        /// Nota
        /// </summary>
        public string note { get; set; }
        /// <summary>
        /// Tipo di Operazione ( default = sistema )
        /// </summary>
        public string operation { get; set; }
        /// <summary>
        /// Tabella di riferimento
        /// </summary>
        public string TableName { get; set; }
        /// <summary>
        /// Dizionario di valori da copiare nel filter builder ex. {{demo14im_base.data}},{{demo14im_base.id}}
        /// </summary>
        public Dictionary<string, object> dictionary_value { get; set; }
    }
}
