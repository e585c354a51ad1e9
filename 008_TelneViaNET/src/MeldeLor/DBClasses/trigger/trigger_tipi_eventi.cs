/*
 * Maps the trigger_tipi_eventi table: an id with a description of up to 200 characters, plus
 * immagine and colore strings of up to 50 characters each. Both constructors call Initialize(this)
 * after the base constructor.
 */
namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_tipi_eventi")]
    public class trigger_tipi_eventi : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn(Size = 200)]
        public string descrizione { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string immagine { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string colore { get; set; }

        public trigger_tipi_eventi() : base()
        {
            Initialize(this);
        }

        public trigger_tipi_eventi(MDBApplication application) : base(application)
        {
            Initialize(this);
        }
    }
}
