/*
 * Upload request naming a table, schema and record key, with file name, description, type and
 * notes. Categories come both as an id list and as the CategoriesUrl text. RecordKeys, created
 * empty by the constructor, sits beside the single RecordKey. RecordValues has no initializer and
 * starts null.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Documents
{
    public class UploadAndCreate_Req
    {
        public string TableName { get; set; }
        public string Schema { get; set; }
        public string RecordKey { get; set; }
        public string FileName { get; set; }
        public string Description { get; set; }
        public List<int> Categories { get; set; }
        public string CategoriesUrl { get; set; }
        public int? TypeID { get; set; }
        public string Notes { get; set; }
        public List<string> RecordKeys { get; set; }
        public Dictionary<string, object> RecordValues { get; set; }

        public UploadAndCreate_Req()
        {
            this.RecordKeys = new List<string>();
        }
    }
}
