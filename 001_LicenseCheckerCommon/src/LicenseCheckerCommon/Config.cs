/*
 * Keeps the registry prefix, license file folder and name, default service address and service
 * credentials as constants; const values compile into each caller, which must be rebuilt after a
 * change.
 */
namespace LicenseCheckerCommon
{
    public static class Config
    {
        public const string RegistryKeyPrefix = @"Software\IxraRix\";
        public const string LicenseDataFilePath = @"IxraRix\LC\";
        public const string LicenseDataFileName = "LC.licx";
        public const string DefaultWebServiceUrl = @"https://ws.ixrarix.example/LicenseCheckerServer/LicenseChecker.svc/restssl/";
        public const string WebServiceUsername = @"LicenseChecker";
        public const string WebServicePassword = @"<web-service-password>";
    }
}
