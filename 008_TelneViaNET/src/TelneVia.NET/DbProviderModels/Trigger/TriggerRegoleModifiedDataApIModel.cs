/*
 * Holds nome_campo with nuovo_valore and vecchio_valore, all three as strings.
 */
namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleModifiedDataApIModel
    {
        public string nome_campo { get; set; }
        public string nuovo_valore { get; set; }
        public string vecchio_valore { get; set; }
    }
}
