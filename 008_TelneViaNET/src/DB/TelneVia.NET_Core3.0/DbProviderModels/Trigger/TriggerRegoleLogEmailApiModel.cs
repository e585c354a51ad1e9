/*
 * One logged email about a value change: recipient, subject, body, send time and error flag, plus
 * the table, the field and the old and new values.
 */
using System;

namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleLogEmailApiModel
    {
        public string body { get; set; }
        public DateTime data_invio { get; set; }
        public bool error { get; set; }
        public int id { get; set; }
        public string nome_campo { get; set; }
        public string nome_tabella { get; set; }
        public string nuovo_valore { get; set; }
        public string subject { get; set; }
        public string to { get; set; }
        public string vecchio_valore { get; set; }
    }
}
