/*
 * A rule detail row marked ITriggerRegoleDetailApiModel. It has the same fields as
 * TriggerRegoleScadenzaApiModel, except that giorni_anticipo is nullable here. It adds
 * id_tipologia and the optional id_categoria and id_categoria_manutenzione.
 */
namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleScadenziarioHelpDeskApiModel : ITriggerRegoleDetailApiModel
    {
        public int id { get; set; }
        public int id_regola { get; set; }
        public string nome_campo { get; set; }
        public int? giorni_anticipo { get; set; }
        public int id_tipologia { get; set; }
        public int? id_categoria { get; set; }
        public int? id_categoria_manutenzione { get; set; }
        public int id_tipo_regola_scadenza { get; set; }
        public int intervallo { get; set; }
        public string filtro { get; set; }
        public string note { get; set; }
        public int ordine { get; set; }
    }
}
