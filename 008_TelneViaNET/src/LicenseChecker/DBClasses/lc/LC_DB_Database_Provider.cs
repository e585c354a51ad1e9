/*
 * Maps an LC_DB_Database_Provider row holding a description of up to 100 characters and an
 * id_provider value kept apart from the row's own id.
 */
using TelneVia.DBClasses.lc;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_DB_Database_Provider")]
    public class LC_DB_Database_Provider : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn(Size = 100)]
        public string description { get; set; }
        [MDB_DBColumn()]
        public int id_provider { get; set; }

        public LC_DB_Database_Provider() { this.Initialize(this); }
        public LC_DB_Database_Provider(MDBApplication application) : base(application) { this.Initialize(this); }
    }
}
