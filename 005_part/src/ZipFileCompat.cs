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
                string destDir = Path.GetFullPath(destinationDirectoryName).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string path = Path.GetFullPath(Path.Combine(destinationDirectoryName, entry.FullName));
                    if (!path.StartsWith(destDir, StringComparison.Ordinal))
                        throw new IOException("Extracting Zip entry would have resulted in a file outside the specified destination directory.");
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    if (entry.Name.Length > 0)
                        entry.ExtractToFile(path, overwriteFiles);
                }
            }
        }
    }
}
