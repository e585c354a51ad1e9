/*
 * Request and response shapes for generating an MFA verification code: the request gives a mode
 * and an email, and the response adds two entry keys.
 */
using TelneVia.DBClasses.security;
using TelneVia.DbProviderModels;

namespace TelneVia.NET.VS140.DbProviderModels.Security.Mfa
{
    public class MfaGenerateVerificationCodeApiModel
    {
        public int mfaMode { get; set; }
        public string emailToVerify { get; set; }
    }


    public class MfaGenerateVerificationCodeApiModelResponse : Common_Response
    {
        public string toptManualEntryKey { get; set; }
        public string toptQrCodeEntryKey { get; set; }
    }
}
