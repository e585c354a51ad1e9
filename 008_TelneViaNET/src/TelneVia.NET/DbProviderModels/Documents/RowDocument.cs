/*
 * One document attached to a record: its id, type, key, file name, category ids, notes, record
 * key, thumbnail, image flag, creation time, creator name and description. Categories has no
 * initializer, so it stays null until it is set.
 */
using System;
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Documents
{
    public class RowDocument
    {
        public int Id { get; set; }
        public int TypeID { get; set; }
        public string DocKey { get; set; }
        public string FileName { get; set; }
        public List<int> Categories { get; set; }
        public string Notes { get; set; }
        public string RecordKey { get; set; }
        public string ThumbContent { get; set; }
        public bool IsImage { get; set; }
        public DateTime CreationTime { get; set; }
        public string CreatorName { get; set; }
        public string Description { get; set; }
    }
}
