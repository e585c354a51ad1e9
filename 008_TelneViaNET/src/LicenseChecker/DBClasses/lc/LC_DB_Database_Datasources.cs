/*
 * Maps an LC_DB_Database_Datasources row with a display name, an internal name, a
 * path_programmi_ixrarix of up to 250 characters and a note. Its constructors call Initialize
 * without the this prefix, which behaves the same.
 */
using TelneVia;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_DB_Database_Datasources")]
    public class LC_DB_Database_Datasources : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string name { get; set; }
        [MDB_DBColumn(Size = 250)]
        public string path_programmi_ixrarix { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string name_internal { get; set; }
        [MDB_DBColumn(Size = 250)]
        public string note { get; set; }

        public LC_DB_Database_Datasources() { Initialize(this); }
        public LC_DB_Database_Datasources(MDBApplication application) : base(application) { Initialize(this); } 
    }
}
