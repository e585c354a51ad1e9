/*
 * Maps the trigger_tipi_regole table: an id, a description of up to 500 characters and a
 * non-nullable abilitato flag. Both constructors call Initialize(this).
 */
namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_tipi_regole")]
    public class trigger_tipi_regole : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn(Size = 500)]
        public string descrizione { get; set; }
        [MDB_DBColumn()]
        public bool abilitato { get; set; }

        public trigger_tipi_regole() : base()
        {
            Initialize(this);
        }

        public trigger_tipi_regole(MDBApplication application) : base(application)
        {
            Initialize(this);
        }
    }
}
