/*
 * Bundles the fields for an extra-data request; licenseID is nullable, so it can be left out.
 */
namespace LicenseCheckerCommon.CommonClasses
{
    public class Request_GetExtraData
    {
        public string appname;
        public string version;
        public string release;
        public string user;
        public string pwd;
        public int? licenseID;
    }
}
