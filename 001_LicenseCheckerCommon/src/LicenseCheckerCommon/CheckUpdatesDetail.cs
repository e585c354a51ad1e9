/*
 * Holds the outcome of an update check in five private fields, each exposed through a read-write
 * property with no checks, so unset values stay null or false.
 */
namespace LicenseCheckerCommon
{
    public class CheckUpdatesDetail
    {
        bool esito;
        bool newVersion;
        string message;
        string url;
        string notes;

        public bool Esito { get => esito; set => esito = value; }
        public bool NewVersion { get => newVersion; set => newVersion = value; }
        public string Message { get => message; set => message = value; }
        public string Url { get => url; set => url = value; }
        public string Notes { get => notes; set => notes = value; }
    }
}
