/*
 * Upload request carrying a file name, description, category ids and notes, but no table or record
 * key.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Documents
{
    public class UploadAndCreateShared_Req
    {
        public string FileName { get; set; }
        public string Description { get; set; }
        public List<int> Categories { get; set; }
        public string Notes { get; set; }
    }
}
