/*
 * Carries one category entry: its name, an optional parent_id and id_cat, a document count, and
 * edit and view security states.
 */
namespace TelneVia.DbProviderModels.Documents
{
    public class Category_Res
    {
        public string nome { get; set; }
        public int? parent_id { get; set; }
        public int? id_cat { get; set; }
        public int num_doc { get; set; }
        public ESecurityState edit { get; set; }
        public ESecurityState view { get; set; }
    }
}
