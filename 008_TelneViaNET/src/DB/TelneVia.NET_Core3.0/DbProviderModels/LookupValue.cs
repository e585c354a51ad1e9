/*
 * A single lookup entry with an untyped key and value.
 */
namespace TelneVia.DbProviderModels
{
    public class LookupValue
    {
        public object key { get; set; }
        public object value { get; set; }
    }
}
