/*
 * One filter condition in which type defaults to EQUAL_TO and logicalOperator defaults to AND.
 */
namespace TelneVia.DbProviderModels
{
    public class RpcFilter
    {
        public string type = "EQUAL_TO";
        public string field;
        public object value;
        public string sql;
        public string logicalOperator = "AND";
    }
}
