/*
 * Settings for copying a table between a source and a destination application. Both schemas
 * default to dbo, chunkSize defaults to 50, and the destination table is not truncated before the
 * insert unless that is asked for.
 */
namespace TelneVia.DbProviderModels
{
    public class MigrateTable_Par
    {
        public EVTAFENApplication appSource { get; set; }
        public EVTAFENApplication appDest { get; set; }
        public string schemaFrom { get; set; } = "dbo";
        public string schemaTo { get; set; } = "dbo";
        public string table { get; set; }
        public string fromSQL { get; set; }
        public int chunkSize { get; set; } = 50;
        public bool truncateDestTableBeforeInsert { get; set; } = false;

    }
}
