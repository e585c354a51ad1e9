/*
 * One selectable field, with a string id, a description, a field type and a display type.
 */
namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleListaCampiApiModel
    {
        public string id { get; set; }
        public string descrizione { get; set; }
        public string tipo_campo { get; set; }
        public string tipo_visualizzazione_campo { get; set; }
    }
}
