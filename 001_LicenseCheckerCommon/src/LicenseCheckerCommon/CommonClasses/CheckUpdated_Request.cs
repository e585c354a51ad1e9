/*
 * Pairs an application name and float version for an update request with a public-field twin of
 * the property-based CheckUpdatesDetail.
 */
namespace LicenseCheckerCommon.CommonClasses
{
    public class CheckUpdated_Request
    {
        public string appname;
        public float version;
    }

    public class CheckUpdatesDetail
    {
        public bool Esito;
        public bool NewVersion;
        public string Message;
        public string Url;
        public string Notes;
    }
}
