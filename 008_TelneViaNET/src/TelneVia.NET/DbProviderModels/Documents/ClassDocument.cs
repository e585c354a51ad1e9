/*
 * A RowDocument with its own RecordKey, which hides the inherited RecordKey.
 */
namespace TelneVia.DbProviderModels.Documents
{
    public class ClassDocument : RowDocument
    {
        public string RecordKey { get; set; }
    }
}
