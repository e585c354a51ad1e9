/*
 * Input for a multi-select query: the MDBTable with its name and schema, key and tag column lists,
 * lookup tables, a filter, lookup_query text, and flags for decoding lookups and for export. The
 * constructor creates the three lists empty. table, the strings and the flags start at their type
 * defaults.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.MultiSelect
{
    public class MultiSelectQueryApiModel
    {
        public MDBTable table { get; set; } 
        public string s_table { get; set; } 
        public string s_schema { get; set; } 
        public List<string> key_columns { get; set; } 
        public List<string> tag_columns { get; set; } 
        public List<LookupTable> table_lookup { get; set; } 
        public string filter { get; set; } 
        public bool decode_lookup { get; set; } 
        public string lookup_query { get; set; }
        public bool export { get; set; }

        public MultiSelectQueryApiModel()
        {
            key_columns = new List<string>();
            tag_columns = new List<string>();
            table_lookup = new List<LookupTable>();
        }
    }
}
