/*
 * A Common_Response carrying a ClassDocument list. The constructor creates the list empty, so
 * callers can add to it without a null check.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Documents
{
    public class ClassDocuments_Res : Common_Response
    {
        public List<ClassDocument> Documents { get; set; }

        public ClassDocuments_Res()
        {
            this.Documents = new List<ClassDocument>();
        }
    }
}
