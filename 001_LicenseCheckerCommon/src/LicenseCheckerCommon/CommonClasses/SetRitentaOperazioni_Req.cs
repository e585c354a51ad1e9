/*
 * Carries a release string and an optional licenseID for one request.
 */
namespace LicenseCheckerCommon
{
    public struct SetRitentaOperazioni_Req
    {
        public string release;
        public int? licenseID;
    }

}
