/*
 * Maps a row of the tags table: an id, a tag name and a table name. Records are tagged through
 * tags_entita rows whose id_tag refers to this id.
 */
namespace TelneVia.DBClasses.loc
{
    [MDB_DBClass_Def(TableName = "tags")]
    public class MDB_tags : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public string nome { get; set; }
        [MDB_DBColumn]
        public string nome_tabella { get; set; }

        public MDB_tags() { }

        public MDB_tags(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public MDB_tags(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            this.Initialize(this);
            this.Load_FromDB(p_id);
        }
    }
}
