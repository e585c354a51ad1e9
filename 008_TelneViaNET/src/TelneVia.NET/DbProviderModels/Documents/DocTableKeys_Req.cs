/*
 * Names a table and schema with a list of record keys, and holds get_thumbnails and size as plain
 * integers.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Documents
{
    public class DocTableKeys_Req
    {
        public string table { get; set; }
        public List<string> recordKeys { get; set; }
        public int get_thumbnails { get; set; }
        public int size { get; set; }
        public string schema { get; set; }
    }
}
