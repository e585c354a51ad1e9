/*
 * Holds the key/value pairs of one lookup column; values starts as an empty Dictionary but accepts
 * any sequence of pairs.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    public class LookupTableValue
    {
        public LookupTableValue()
        {
            values = new Dictionary<object, object>();
        }
        public string column { get; set; }
        public IEnumerable< KeyValuePair <object, object>> values { get; set; }
    }
}
