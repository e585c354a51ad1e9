/*
 * Holds an id string, a path_file, a nome_file and an optional id_doc.
 */
namespace TelneVia.DbProviderModels.Documents
{
    public class fileData
    {
        public string id { get; set; }
        public string path_file { get; set; }
        public string nome_file { get; set; }
        public int? id_doc { get; set; }
    }
}
