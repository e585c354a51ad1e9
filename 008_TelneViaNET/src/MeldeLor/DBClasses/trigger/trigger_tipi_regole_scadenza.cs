/*
 * Maps the trigger_tipi_regole_scadenza table, an id with a description of up to 200 characters.
 * Both constructors call Initialize(this) after the base constructor.
 */
namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_tipi_regole_scadenza")]
    public class trigger_tipi_regole_scadenza : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn(Size=200)]
        public string descrizione { get; set; }

        public trigger_tipi_regole_scadenza() : base()
        {
            Initialize(this);
        }

        public trigger_tipi_regole_scadenza(MDBApplication application) : base(application)
        {
            Initialize(this);
        }
    }
}
