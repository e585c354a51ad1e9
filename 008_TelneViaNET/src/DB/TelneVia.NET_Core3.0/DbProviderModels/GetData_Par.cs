/*
 * Arguments for reading rows from a table: linked server, schema and field list, paging by Skip
 * and Take, filter, sort and group-by text, an optional join and DISTINCT, plus lookups and column
 * metadata.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    public class GetData_Par
    {
        public string LinkedServer { get; set; }
        public string TableName { get; set; }
        public string[] Fields { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }
        public string Filter { get; set; }
        public string Sort { get; set; }
        public string GroupBy { get; set; }
        /// <summary>
        /// DecodeLookup and ConvertGeomToText are plain bools, so both start false here, unlike
        /// Data_Req, where convertGeomToText starts true.
        /// </summary>
        public bool DecodeLookup { get; set; }
        public bool ConvertGeomToText { get; set; }
        public string Schema { get; set; }
        public List<DBColumnProperty> DBColumnProperties { get; set; }
        public List<LookupTable> lookups { get; set; }
        public string Join { get; set; }
        public bool AddDistinct { get; set; }
    }
}
