/*
 * Options for exporting data to a file: filter text with its parameters and keys, output format,
 * an optional chunk size and known total count, the selected fields, a target SRID, lookup
 * handling, column-group export and a list of words for the SQL-injection check.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    public class EVTAFENClass_ExportToFilePar
    {
        public string filter { get; set; }
        public List<object> filterParams { get; set; }
        public List<string> filterKeys { get; set; }
        public string format { get; set; }
        public int? chunkSize { get; set; }
        public int? totalCount { get; set; }
        public List<string> selectFields { get; set; }
        public string srid { get; set; }
        public TelneVia.Export.EnumGestioneLookup gestioneLookup { get; set; }
        public bool? exportColumnGroups { get; set; }
        public List<string> skipWordsSQLInjection { get; set; }
    }
}
