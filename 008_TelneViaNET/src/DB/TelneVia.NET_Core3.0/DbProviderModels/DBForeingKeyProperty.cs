/*
 * Describes a foreign key: the local column, the referenced schema, table and column, and the
 * cascade-delete and nullability flags.
 */
namespace TelneVia.DbProviderModels
{
    public class DBForeingKeyProperty
    {
        public string ColumnName;
        public string ForeignTableName;
        public string ForeignTableSchema;
        public string ForeignColumnName;
        public bool CascadeOnDelete;
        public bool IsNullable;
    }
}
