/*
 * Maps the $$S_Api_Authority table, whose rows pair an integer id_path with a GroupID. Both
 * constructors call Initialize(this) after the base constructor.
 */
namespace TelneVia.DBClasses.security
{
    [MDB_DBClass_Def(TableName = "$$S_Api_Authority")]
    public class MDB_Api_Authority : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_path { get; set; }
        [MDB_DBColumn]
        public int GroupID { get; set; }
        
        public MDB_Api_Authority() : base()
        {
			Initialize(this);
        }

        public MDB_Api_Authority(MDBApplication p_Application) : base(p_Application)
        {
			Initialize(this);
        }
    }
}
