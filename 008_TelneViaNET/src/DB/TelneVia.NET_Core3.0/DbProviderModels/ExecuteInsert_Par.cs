/*
 * Arguments for an insert: linked server, schema, table, and the column values as an EVTAFENMap.
 */
namespace TelneVia.DbProviderModels
{
    public class ExecuteInsert_Par
    {
        public string LinkedServer { get; set; }
        public string Schema { get; set; }
        public string TableName { get; set; }
        public EVTAFENMap Values { get; set; }

    }
}
