/*
 * A LookupTableValue with two more strings, id_ref_value and id_ref_column.
 */
namespace TelneVia.DbProviderModels.MultiSelect
{
    public class MultiSelectTableValue : LookupTableValue
    {
        public string id_ref_value { get; set; }
        public string id_ref_column { get; set; }
    }
}
