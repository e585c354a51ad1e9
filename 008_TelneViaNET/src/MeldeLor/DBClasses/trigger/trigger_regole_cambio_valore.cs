/*
 * Maps trigger_regole_cambio_valore rows, each holding for an id_regola a field name, an old and a
 * new value and an integer type id for each value. The class also implements ITriggerRegoleDetail,
 * so code that works on that interface can hold it. Both constructors call Initialize(this).
 */
namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_regole_cambio_valore")]
    public class trigger_regole_cambio_valore : MDB_DBClass, ITriggerRegoleDetail
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_regola { get; set; }
        [MDB_DBColumn(Size = 100)]
        public string nome_campo { get; set; }
        /// <summary>
        /// Both values are stored as text of up to 255 characters, and their types are kept in
        /// separate columns.
        /// </summary>
        [MDB_DBColumn(Size = 255)]
        public string valore_vecchio { get; set; }
        [MDB_DBColumn(Size = 255)]
        public string nuovo_valore { get; set; }
        [MDB_DBColumn()]
        public int id_tipo_valore_vecchio { get; set; }
        [MDB_DBColumn()]
        public int id_tipo_valore_nuovo { get; set; }

        public trigger_regole_cambio_valore() : base()
        {
            Initialize(this);
        }

        public trigger_regole_cambio_valore(MDBApplication application) : base(application)
        {
            Initialize(this);
        }

    }
}
