/*
 * Describes one document for output through IApiModel: its keys, names, creator, thumbnail, type,
 * description, categories and table. The constructor creates Categories empty, so the list is not
 * null unless it is reassigned.
 */
using System;
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Documents
{
    public class DocumentShared_Res : IApiModel
    {
        public string DOC_KEY { get; set; }
        public string FileName { get; set; }
        public int Id { get; set; }
        public int CREATOR_ID { get; set; }
        /// <summary>
        /// Creation time is held twice, as an int here and as a nullable DateTime below. Nothing in
        /// this class keeps the two values in step.
        /// </summary>
        public int creation_time { get; set; }
        public DateTime? creation_time_date { get; set; }
        public string ThumbContent { get; set; }
        public string file_type { get; set; }
        public bool IsImage { get; set; }
        public string notes { get; set; }
        public string DESCRIPTION { get; set; }
        public string CATEGORY_ID { get; set; }
        public List<int> Categories { get; set; }
        public string NomeTabella { get; set; }
        public int Type_ID { get; set; }
        public string serviceCode { get; set; }
        public string ORIGINAL_NAME { get; set; }
        public DocumentShared_Res()
        {
            this.Categories = new List<int>();
        }
    }
}
