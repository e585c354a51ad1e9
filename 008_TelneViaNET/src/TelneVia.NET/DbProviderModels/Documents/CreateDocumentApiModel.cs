/*
 * Input for creating a document tied to a tableName and recordKey, with its type, category ids,
 * file names, description, notes, aliasId and internalUse flag. The content has two carriers:
 * fileContent as text and fileContentByte as raw bytes.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Documents
{
    public class CreateDocumentApiModel
    {
        public string tableName { get; set; }
        public string recordKey { get; set; }
        public int type { get; set; }
        public IEnumerable<int> categories { get; set; }
        public string fileName { get; set; }
        public string storedName { get; set; }
        /// <summary>
        /// file with base 64 info
        /// </summary>
        public string fileContent { get; set; }
        public byte[] fileContentByte { get; set; }
        public string description { get; set; }
        public string notes { get; set; }
        public int? aliasId { get; set; }
        public bool internalUse { get; set; }
    }
}
