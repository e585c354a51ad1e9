/*
 * Export result: the total row count and a list of files, which the constructor creates empty.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    public class EVTAFENClass_ExportToFilePar_Res
    {
        public EVTAFENClass_ExportToFilePar_Res()
        {
            files = new List<string>();
        }

        public int totalCount { get; set; }
        public List<string> files { get; set; }
    }
}
