/*
 * Describes one database column by name, default, nullability, identity flag, type name and size;
 * IsUTCDate stays false unless set.
 */
namespace TelneVia.DbProviderModels
{
    public class DBColumnProperty
    {
        public string ColumnName { get; set; }
        public string ColumnDefault { get; set; }
        public bool IsNullable { get; set; }
        public bool IsIdentity { get; set; }
        public string DataType { get; set; }
        public int Size { get; set; }
        public bool IsUTCDate { get; set; } = false;
    }
}
