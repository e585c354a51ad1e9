/*
 * Carries a file name together with its content as raw bytes.
 */
namespace LicenseCheckerCommon
{
    public class GetReleaseFile_Res
    {
        public string FileName { get; set; }
        public byte[] FileContent { get; set; }
    }
}
