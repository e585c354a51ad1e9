/*
 * Wraps a list of UploadAndCreateResponse1 records, each pairing a DocID with a RecordKey. The
 * list starts empty.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels.Documents
{
    public class UploadAndCreateResponse
    {
        public List<UploadAndCreateResponse1> Records { get; set; }

        public UploadAndCreateResponse()
        {
            this.Records = new List<UploadAndCreateResponse1>();
        }
    }
}
