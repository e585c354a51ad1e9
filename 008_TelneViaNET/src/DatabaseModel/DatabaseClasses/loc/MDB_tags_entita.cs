/*
 * Maps a link between a tag and one record of any table: nome_tabella names the table and
 * chiave_entita holds that record's key as text, so a single link table serves every tagged table.
 */
namespace TelneVia.DBClasses.loc
{
    [MDB_DBClass_Def(TableName = "tags_entita")]
    public class MDB_tags_entita : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_tag { get; set; }
        [MDB_DBColumn]
        public string nome_tabella { get; set; }
        [MDB_DBColumn]
        public string chiave_entita { get; set; }
        /// <summary>
        /// Has no column attribute; the vehicle class's tags query selects it as nome_tag, joined
        /// from tags.
        /// </summary>
        public string nome_tag { get; set; }

        public MDB_tags_entita() { }

        public MDB_tags_entita(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public MDB_tags_entita(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            this.Initialize(this);
            this.Load_FromDB(p_id);
        }
    }
}
