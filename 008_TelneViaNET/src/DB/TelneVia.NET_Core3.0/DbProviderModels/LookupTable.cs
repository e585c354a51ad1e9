/*
 * Describes how one column is resolved through a lookup: the source table or query,
 * TabellaOrigineVista and ChiaveOrigineVista, the value and description fields, the schema, a
 * filter with its parameters, the sort order, and whether more than one value can be selected.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    public class LookupTable
    {
        public string column { get; set; }
        public string lookupTable { get; set; }
        public string TabellaOrigineVista { get; set; }
        public string ChiaveOrigineVista { get; set; }
        public string descField { get; set; }
        public string valueField { get; set; }
        public string schema { get; set; }
        public string query { get; set; }
        public string filter { get; set; }
        public List<object> filterParams { get; set; }
        public bool is_multiselect { get; set; }
        public string order { get; set; }
    }
}
