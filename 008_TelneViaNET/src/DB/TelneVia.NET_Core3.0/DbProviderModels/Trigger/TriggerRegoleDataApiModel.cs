/*
 * Extends the rule model with listing data: creation date and user, table description, event ids
 * held as one string, the filter builder's internal state and the senza_tabella flag.
 */
using System;

namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleDataApiModel : TriggerRegoleApiModel
    {
        public DateTime? data_creazione { get; set; }
        public string descrizione_tabella { get; set; }
        public string id_eventi { get; set; }
        public string utente_creazione { get; set; }
        public string filter_builder_internal_state { get; set; }

        public bool senza_tabella { get; set; }
    }
}
