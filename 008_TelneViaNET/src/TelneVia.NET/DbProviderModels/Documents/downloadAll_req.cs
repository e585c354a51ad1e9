/*
 * Names a table through nomeTabella, together with one recordKey.
 */
namespace TelneVia.DbProviderModels.Documents
{
    public class downloadAll_req
    {
        public string nomeTabella { get; set; }
        public string recordKey { get; set; }
    }
}
