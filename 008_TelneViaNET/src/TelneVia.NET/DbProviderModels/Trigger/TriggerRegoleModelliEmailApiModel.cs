/*
 * Email template settings for a trigger rule: mittente and alias_mittente, expr_destinatari,
 * oggetto, testo, the template_predefinito flag, and recipients. gruppi and utenti are strings,
 * while id_gruppi and id_utenti are int lists. The class holds both forms and does not convert
 * between them.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleModelliEmailApiModel
    {
        public string alias_mittente { get; set; }
        public string expr_destinatari { get; set; }
        public string gruppi { get; set; }
        public int id { get; set; }
        public int? id_modello_email { get; set; }
        public int id_tipo_destinatario { get; set; }
        public int id_trigger_regola { get; set; }
        public string mittente { get; set; }
        public string oggetto { get; set; }
        public bool template_predefinito { get; set; }
        public string testo { get; set; }
        public string utenti { get; set; }
        /// <summary>
        /// email, id_gruppi and id_utenti start as empty lists, so they can be added to straight
        /// away.
        /// </summary>
        public List<string> email { get; set; } = new List<string>();
        public List<int> id_gruppi { get; set; } = new List<int>();
        public List<int> id_utenti { get; set; } = new List<int>();
    }
}
