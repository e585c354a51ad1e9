/*
 * Pairs a code and a descrizione with a table_name.
 */
namespace TelneVia.DbProviderModels.Documents
{
    public class ClassWithTables
    {
        public string code { get; set; }
        public string descrizione { get; set; }
        public string table_name { get; set; }
    }
}
