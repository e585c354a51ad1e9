/*
 * Detail of a rule, linked through id_regola: the field nome_campo with its old and new values and
 * the type id of each, exposed as an ITriggerRegoleDetailApiModel.
 */
namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleCambioValoreApiModel : ITriggerRegoleDetailApiModel
    {
        public int id { get; set; }
        public int id_regola { get; set; }
        public int id_tipo_valore_nuovo { get; set; }
        public int id_tipo_valore_vecchio { get; set; }
        public string nome_campo { get; set; }
        public string valore_vecchio { get; set; }
        public string nuovo_valore { get; set; }
    }
}
