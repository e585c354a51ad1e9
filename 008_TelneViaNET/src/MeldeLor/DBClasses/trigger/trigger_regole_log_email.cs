/*
 * Maps trigger_regole_log_email rows, each recording an id_regola and id_log together with a table
 * name, a field name and the old and new values as strings. Both constructors call
 * Initialize(this) after the base constructor.
 */
namespace TelneVia.DBClasses.trigger
{
    /// <summary>
    /// Log dell'invio delle emial determinata da un'azione di cambio valore
    /// </summary>
    [MDB_DBClass_Def(TableName = "trigger_regole_log_email")]
    public class trigger_regole_log_email : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_regola { get; set; }
        [MDB_DBColumn]
        public int id_log { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string nome_tabella { get; set; }
        [MDB_DBColumn(Size = 100)]
        public string nome_campo { get; set; }
        /// <summary>
        /// vecchio_valore and nuovo_valore use the same 255-character size as the value columns of
        /// trigger_regole_cambio_valore.
        /// </summary>
        [MDB_DBColumn(Size = 255)]
        public string vecchio_valore { get; set; }
        [MDB_DBColumn(Size = 255)]
        public string nuovo_valore { get; set; }

        public trigger_regole_log_email() : base()
        {
            Initialize(this);
        }

        public trigger_regole_log_email(MDBApplication application) : base(application)
        {
            Initialize(this);
        }
        
    }
}
