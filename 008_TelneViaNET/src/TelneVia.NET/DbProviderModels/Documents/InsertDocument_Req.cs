/*
 * Request to insert a document against a table row, with its content, categories, meta properties,
 * type and notes. IsValid checks only some of these fields.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Documents
{
    public class InsertDocument_Req
    {
        public int ID { get; set; }
        public string TableName { get; set; }
        public string RecordKey { get ; set; }
        public string FileName { get; set; }
        public string FullPath { get; set; }
        public string FileContent { get; set; }
        public byte[] FileContentByte { get; set; }
        public List<int> Categories { get; set; } 
        public List<LookupValue> FileMetaProperties { get; set; }
        /// <summary>
        /// Returns false when TableName, RecordKey or FileName is null or empty, or when Categories
        /// or TypeID is null. An empty Categories list still passes, and so do a missing
        /// FileContent, FileContentByte and FullPath.
        /// </summary>
        public bool IsValid()
        {
            if (string.IsNullOrEmpty(this.TableName)
                || string.IsNullOrEmpty(this.RecordKey)
                || string.IsNullOrEmpty(this.FileName)
                || this.Categories == null
                || this.TypeID == null)
            {
                return false;
            }

            return true;
        }
        public int? TypeID { get; set; }
        public string Notes { get; set; }
    }
}
