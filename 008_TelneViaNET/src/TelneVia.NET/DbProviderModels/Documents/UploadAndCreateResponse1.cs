/*
 * Pairs an integer DocID with a RecordKey string.
 */
namespace TelneVia.DbProviderModels.Documents
{
    public class UploadAndCreateResponse1
    {
        public int DocID { get; set; }
        public string RecordKey { get; set; }
    }
}
