/*
 * Reports three integer counts: numToResend, numOk and numErrors.
 */
namespace TelneVia.DbProviderModels.Email
{
    public class ResendMailErrorsFromLogResponseModel
    {
        public int numToResend { get; set; }
        public int numOk { get; set; }
        public int numErrors { get; set; }
    }
}
