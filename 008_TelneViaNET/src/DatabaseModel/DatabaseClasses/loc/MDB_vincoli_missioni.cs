/*
 * Maps a mission constraint that pairs id_missione with a required vehicle tag, id_tag_mezzo. It
 * has the same shape as the vehicle constraint, which pairs a vehicle with a required operator
 * tag.
 */
namespace TelneVia.DBClasses.loc
{
    [MDB_DBClass_Def(TableName = "vincoli_missioni")]
    public class MDB_vincoli_missioni : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_missione { get; set; }
        [MDB_DBColumn]
        public int id_tag_mezzo { get; set; }

        public MDB_vincoli_missioni() { }

        public MDB_vincoli_missioni(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public MDB_vincoli_missioni(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            this.Initialize(this);
            this.Load_FromDB(p_id);
        }
    }
}
