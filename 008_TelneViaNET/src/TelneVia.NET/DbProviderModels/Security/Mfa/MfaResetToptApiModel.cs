/*
 * Pairs an mfa_challenge_token string with a user_id.
 */
namespace TelneVia.DbProviderModels.Security.Mfa
{
    public class MfaResetToptApiModel
    {
        public string mfa_challenge_token { get; set; }
        public int user_id { get; set; }
    }
}
