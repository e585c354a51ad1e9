/*
 * Holds tabella_vista, chiavi_vista and nome_campo as three strings.
 */
namespace TelneVia.DbProviderModels.MultiSelect
{
    public class MultiSelectListaCampiApiModel
    {
        public string tabella_vista { get; set; }
        public string chiavi_vista { get; set; }
        public string nome_campo { get; set; }
    }
}
