/*
 * Arguments for counting the rows of a query: the EVTAFENTable, plus filter, group-by and schema
 * strings.
 */
namespace TelneVia.DbProviderModels
{
    public class GetQueryTotalCount_Par
    {
        public EVTAFENTable Table { get; set; }
        public string Filter { get; set; }
        public string GroupBy { get; set; }
        public string Schema { get; set; }
    }
}
