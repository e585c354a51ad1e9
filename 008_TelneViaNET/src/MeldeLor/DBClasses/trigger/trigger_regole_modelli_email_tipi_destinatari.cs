/*
 * Maps the trigger_regole_modelli_email_tipi_destinatari table, an id paired with a description of
 * up to 250 characters. Both constructors call Initialize(this) after the base constructor.
 */
namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_regole_modelli_email_tipi_destinatari")]
    public class trigger_regole_modelli_email_tipi_destinatari : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn(Size=250)]
        public string descrizione { get; set; }

        public trigger_regole_modelli_email_tipi_destinatari() : base()
        {
            Initialize(this);
        }

        public trigger_regole_modelli_email_tipi_destinatari(MDBApplication application) : base(application)
        {
            Initialize(this);
        }
    }
}
