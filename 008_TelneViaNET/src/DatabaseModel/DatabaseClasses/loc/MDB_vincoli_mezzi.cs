/*
 * Maps a vehicle constraint: each row requires operators listed for vehicle id_mezzo to carry tag
 * id_tag_operatore. The vehicle class adds one tag join per row, so all of a vehicle's rows must
 * hold at once.
 */
namespace TelneVia.DBClasses.loc
{
    [MDB_DBClass_Def(TableName = "vincoli_mezzi")]
    public class MDB_vincoli_mezzi : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_mezzo { get; set; }
        [MDB_DBColumn]
        public int id_tag_operatore { get; set; }

        public MDB_vincoli_mezzi() { }

        public MDB_vincoli_mezzi(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public MDB_vincoli_mezzi(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            this.Initialize(this);
            this.Load_FromDB(p_id);
        }
    }
}
