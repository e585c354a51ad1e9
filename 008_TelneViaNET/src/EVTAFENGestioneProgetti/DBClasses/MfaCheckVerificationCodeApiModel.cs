/*
 * API request and response shapes for MFA code generation and checking. Requests carry a mode
 * number and a challenge token. The response classes build on Common_Response to return an
 * outcome, or TOTP entry keys and a challenge token.
 */
using TelneVia.DbProviderModels;

namespace DbProviderModels.Security.Mfa
{
	public class MfaCheckVerificationCodeApiModel
	{
		public int mfa_mode { get; set; }
		public string mfa_challenge_token { get; set; }
		public string mfa_code { get; set; }
	}
	/// <summary>
	/// Reports whether the code matched and whether the challenge was cancelled, with a message and
	/// user name.
	/// </summary>
	public class MfaCheckVerificationCodeApiModelResponse: Common_Response
	{
		public bool verification_success { get; set; }
		public bool challenge_canceled { get; set; }
		public string message { get; set; }
		public string user_name { get; set; }
	}
	public class MfaGenerateVerificationCodeApiModel
	{
		public int mfa_mode { get; set; }
		public string mfa_challenge_token { get; set; }
	}
	public class MfaGenerateVerificationCodeApiModelResponse: Common_Response
	{
		public string toptManualEntryKey { get; set; }
		public string toptQrCodeEntryKey { get; set; }
		public string mfaChallengeToken { get; set; }
	}
}
