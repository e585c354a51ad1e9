/*
 * Holds a column name and a flag, both as settable properties.
 */
namespace TelneVia
{
    public class GestioneLookup
    {
        public string col_name { get; set; }

        public bool tocontinue { get; set; }
    }
}
