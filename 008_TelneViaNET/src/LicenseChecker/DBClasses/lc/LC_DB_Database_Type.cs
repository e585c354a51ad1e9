/*
 * Maps an LC_DB_Database_Type row: an id and a description of up to 100 characters, with
 * constructors that pass the instance to Initialize.
 */
using TelneVia.DBClasses.lc;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_DB_Database_Type")]
    public class LC_DB_Database_Type : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn(Size =100)]
        public string description { get; set; }
        public LC_DB_Database_Type() { this.Initialize(this); }
        public LC_DB_Database_Type(MDBApplication application) : base(application) { this.Initialize(this); }
    }
}
