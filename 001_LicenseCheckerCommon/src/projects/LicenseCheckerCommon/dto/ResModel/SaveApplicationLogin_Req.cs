/*
 * Records one application login for a license: date, release and build date as strings, login page
 * URL, request IP and username.
 */
namespace LicenseCheckerCommon
{
    public class SaveApplicationLogin_Req
    {
        public int LicenseId;
        public string Date;
        public string Release;
        public string LoginPageUrl;
        public string RequestIp;
        public string Username;
        public string ApplicationBuildDate;
    }
}
