/*
 * A file location as a path and a file name; FilePathDocument adds an original name, a description
 * and a key value.
 */
namespace TelneVia.DbProviderModels
{
    public class FilePath
    {
        public string path { get; set; }
        public string filename { get; set; }
    }
    public class FilePathDocument : FilePath
    {
        public string original_name { get; set; }
        public string description { get; set; }
        public string key_value { get; set; }

    }
}
