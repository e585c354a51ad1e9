using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    /// <summary>
    /// Task row for scheduling. gruppi is a comma-separated string and id_gruppi a list, and each
    /// is set on its own. num_gruppi is nullable, so a missing count stays distinct from zero.
    /// </summary>
    public class EVTAFENTaskModel
    {
        /// <summary>
        /// Indica se la schedulazione è teoricamente possibile
        /// </summary>
        public bool configurable { get; set; }
        /// <summary>
        ///  descrizione task
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// flag che indica se il task è gestito dalla console Management Task
        /// </summary>
        public bool gestione_auth { get; set; }
        /// <summary>
        /// gruppi associati al task separati da una virgola
        /// </summary>
        public string gruppi { get; set; }
        /// <summary>
        /// Id di identificazione lato server
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// lista dei gruppi associati al task disponibili per la schedulazione
        /// </summary>
        public List<int> id_gruppi { get; set; }
        /// <summary>
        /// nome task
        /// </summary>
        public string name { get; set; }
        /// <summary>
        ///  numero dei gruppi associati al task
        /// </summary>
        public int? num_gruppi { get; set; }
        /// <summary>
        /// Area EVTAFEN
        /// </summary>
        public string sezione { get; set; }
        /// <summary>
        /// id globale della tabella dbo.application_sections
        /// </summary>
        public int id_application_section { get; set; }
        /// <summary>
        /// Id Tipo di Task (Es: 6 che identifica un task Registry)
        /// </summary>
        public int tasktypeid { get; set; }
        /// <summary>
        /// per tipo task wss_tasks si intende il menu di appartenenza dello stesso. Es: Menu task sono 'Task: di default', 'Task: Configurabili', 'Task: Registry', 'Task: Notifiche'
        /// L’utente potrà eseguire i task schedulabili con tipo =  'Task: di default' ed 'Task: Configurabili'
        /// </summary>
        public string tipo { get; set; }
    }
}
