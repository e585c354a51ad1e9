/*
 * Holds a reference table, key_rif and key_rif_no_sql, and the tag-box column names. from_view is
 * a public field rather than a property.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.MultiSelect
{
    public class MultiSelectColumnApiModel
    {
        public string tabella_rif { get; set; }
        public string key_rif { get; set; }
        public string key_rif_no_sql { get; set; }
        public List<string> l_column_tagbox { get; set; }
        public bool from_view;
    }
}
