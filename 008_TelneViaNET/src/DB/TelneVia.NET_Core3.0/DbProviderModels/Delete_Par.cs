/*
 * Arguments for a delete: linked server, schema and table, with the filter given as an EVTAFENMap
 * or as a string.
 */
namespace TelneVia.DbProviderModels
{
    public class Delete_Par
    {
        public string LinkedServer { get; set; }
        public string Schema { get; set; }
        public string TableName { get; set; }
        public EVTAFENMap Filter { get; set; }
        public string FilterString { get; set; }
    }
}
