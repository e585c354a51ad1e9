/*
 * Carries a file name with its content encoded as text rather than raw bytes.
 */
namespace LicenseCheckerCommon
{
    public class GetReleaseFileToTemp_Res
    {
        public string FileName { get; set; }
        public string FileContent { get; set; } //Base64
    }
}
