/*
 * A Common_Response carrying a RowDocument list, which the constructor creates empty so it starts
 * out non-null.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Documents
{
    public class RowDocuments_Res : Common_Response
    {
        public List<RowDocument> Documents { get; set; }

        public RowDocuments_Res()
        {
            this.Documents = new List<RowDocument>();
        }
    }
}
