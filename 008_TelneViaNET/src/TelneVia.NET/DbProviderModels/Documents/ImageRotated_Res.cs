/*
 * Pairs an id and a fullpath with the string base64rotated.
 */
namespace TelneVia.DbProviderModels.Documents
{
    public class ImageRotated_Res
    {
        public int id { get; set; }
        public string fullpath { get; set; }
        public string base64rotated { get; set; }
    }
}
