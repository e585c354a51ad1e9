/*
 * Maps trigger_regole_programmazioni rows, each linking an id_regola and an id_evento to an
 * hf_cron string and an hf_job_id string of up to 50 characters each. Both constructors call
 * Initialize(this) after the base constructor.
 */
namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_regole_programmazioni")]
    public class trigger_regole_programmazioni : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_regola { get; set; }
        [MDB_DBColumn]
        public int id_evento { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string hf_cron { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string hf_job_id { get; set; }

        public trigger_regole_programmazioni() : base()
        {
            Initialize(this);
        }

        public trigger_regole_programmazioni(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
