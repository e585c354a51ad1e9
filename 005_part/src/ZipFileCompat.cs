using System.IO;

namespace System.IO.Compression
{
    /// <summary>
    /// ZipFile.ExtractToDirectory con sovrascrittura, che il .NET Framework 4.8 non ha
    /// </summary>
    internal static class ZipFile
    {
        public static void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName)
        {
            ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName, false);
        }

        public static void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, bool overwriteFiles)
        {
            using (ZipArchive archive = new ZipArchive(File.OpenRead(sourceArchiveFileName), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string path = Path.GetFullPath(Path.Combine(destinationDirectoryName, entry.FullName));
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    if (entry.Name.Length > 0)
                        entry.ExtractToFile(path, overwriteFiles);
                }
            }
        }
    }
}
