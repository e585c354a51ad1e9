/*
 * Maps trigger_regole_modelli_email_destinatari rows, each attached to an
 * id_trigger_regola_modello_email. Each names a user_id, a group_id, both or neither, since either
 * may be null. Both constructors call Initialize(this).
 */
namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_regole_modelli_email_destinatari")]
    public class trigger_regole_modelli_email_destinatari : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_trigger_regola_modello_email { get; set; }
        [MDB_DBColumn]
        public int? user_id { get; set; }
        [MDB_DBColumn]
        public int? group_id { get; set; }
        public trigger_regole_modelli_email_destinatari() : base()
        {
            Initialize(this);
        }

        public trigger_regole_modelli_email_destinatari(MDBApplication application) : base(application)
        {
            Initialize(this);
        }
    }
}
