/*
 * Maps an LC_DB_Applications_Host_List row linking one id_application to one id_host. Each pairing
 * is its own row with its own id.
 */
using TelneVia.DBClasses.lc;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_DB_Applications_Host_List")]
    public class LC_DB_Applications_Host_List : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn()]
        public int id_application { get; set; }
        [MDB_DBColumn()]
        public int id_host { get; set; }

        public LC_DB_Applications_Host_List() { this.Initialize(this); }
        public LC_DB_Applications_Host_List(MDBApplication application) : base(application) { this.Initialize(this); }
    }
}
