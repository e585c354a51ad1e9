/*
 * Plain model of a rule: id, active flag, name, description, rule type id, table name, optional
 * filter-rule id, condition, codename, and a FilterBuilderModel that holds the filter template and
 * its parameters.
 */
using Newtonsoft.Json;

namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleApiModel
    {
        public int id         { get; set; } 
        public bool attiva      { get; set; }
        public string nome       { get; set; }
        public string descrizione { get; set; }
        public int id_tipo_regola { get; set; }
        public string nome_tabella { get; set; }
        public int? id_regola_filtro { get; set; }
        public int condizione_regola { get; set; }
        public string codename    { get; set; }
        public FilterBuilderModel filterBuilderModel { get; set; }
    }
}
