/*
 * Maps trigger_regole_modelli_email rows. Each ties an id_trigger_regola to an optional
 * id_modello_email, with sender, sender alias, subject, an id_tipo_destinatario and an
 * expr_destinatari text. Both constructors call Initialize(this).
 */
namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_regole_modelli_email")]
    public class trigger_regole_modelli_email : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_trigger_regola { get; set; }
        /// <summary>
        /// This column is nullable, so a row may point to no modello.
        /// </summary>
        [MDB_DBColumn]
        public int? id_modello_email { get; set; }
        [MDB_DBColumn(Size=250)]
        public string mittente { get; set; }
        [MDB_DBColumn(Size = 250)]
        public string alias_mittente { get; set; }
        [MDB_DBColumn]
        public int id_tipo_destinatario { get; set; }
        /// <summary>
        /// No Size is given, unlike the 250-character sender columns.
        /// </summary>
        [MDB_DBColumn]
        public string expr_destinatari { get; set; }
        [MDB_DBColumn]
        public string oggetto { get; set; }

        public trigger_regole_modelli_email() : base()
        {
            Initialize(this);
        }

        public trigger_regole_modelli_email(MDBApplication application) : base(application)
        {
            Initialize(this);
        }
    }
}
