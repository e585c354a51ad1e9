namespace LicenseCheckerCommon
{
    /// <summary>
    /// LicenseId defaults to zero when not set, and every string field may be null.
    /// </summary>
    public class SaveHitPage_Req
    {
        public int LicenseId;
        // release nel formato 1.n.n (la release 2.n.n viene convertita automaticamente nella 1.13.n)
        public string Release;
        public string RequestIp;
        public string Username;
        public string Path;
        public string Url;
        public string UrlReferrer;
    }
}
