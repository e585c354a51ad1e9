/*
 * Inputs for writing the result of a query to a CSV file: the application, the query and its sort,
 * the class, an optional total count, the output path and a progress callback that takes two ints.
 */
using System;

namespace TelneVia.DbProviderModels
{
    public class QueryToCsv_Par
    {
        public EVTAFENApplication evtafenApplication { get; set; }
        public string query { get; set; }
        public string sortExpression { get; set; }
        public EVTAFENClass evtafenClass { get; set; }
        public int? totalCount { get; set; }
        public string filePath { get; set; }
        public Action<int, int> progressHandler { get; set; }
    }
}
