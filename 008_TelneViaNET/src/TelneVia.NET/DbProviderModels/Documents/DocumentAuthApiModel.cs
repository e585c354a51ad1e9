/*
 * Holds an id, a permission id and a name.
 */
namespace TelneVia.DbProviderModels.Documents
{
    public class DocumentAuthApiModel
    {
        public int id { get; set; }
        public int id_permission { get; set; }
        public string name { get; set; }
    }
}
