/*
 * Links an id_trigger_regola_modello_email to an optional group and an optional user, each given
 * as an id and a name.
 */
namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleModelliEmailDestinatariApiModel
    {
        public int? group_id { get; set; }
        public string gruppo { get; set; }
        public int? user_id { get; set; }
        public string utente { get; set; }
        public int id_trigger_regola_modello_email { get; set; }
    }
}
