/*
 * Maps trigger_tipi_eventi_abilitati rows, each pairing an id_tipo_evento with an id_tipo_regola.
 * Both constructors call Initialize(this) after the base constructor.
 */
namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_tipi_eventi_abilitati")]
    public class trigger_tipi_eventi_abilitati : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_tipo_evento { get; set; }
        [MDB_DBColumn]
        public int id_tipo_regola { get; set; }

        public trigger_tipi_eventi_abilitati() : base()
        {
            Initialize(this);
        }

        public trigger_tipi_eventi_abilitati(MDBApplication application) : base(application)
        {
            Initialize(this);
        }
    }
}
