/*
 * Maps trigger_regole_scadenza rows. For an id_regola, each holds a field name, an optional
 * giorni_anticipo, a scadenza type id, an intervallo, filter text, notes and an ordine value. Like
 * trigger_regole_cambio_valore, the class implements ITriggerRegoleDetail. Both constructors call
 * Initialize(this).
 */
namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_regole_scadenza")]
    public class trigger_regole_scadenza : MDB_DBClass, ITriggerRegoleDetail
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_regola { get; set; }
        [MDB_DBColumn(Size = 100)]
        public string nome_campo { get; set; }
        /// <summary>
        /// giorni_anticipo is nullable, while intervallo and ordine always hold a number.
        /// </summary>
        [MDB_DBColumn]
        public int? giorni_anticipo { get; set; }
        [MDB_DBColumn]
        public int id_tipo_regola_scadenza { get; set; }
        [MDB_DBColumn]
        public int intervallo { get; set; }
        [MDB_DBColumn]
        public string filtro { get; set; }
        [MDB_DBColumn]
        public string note { get; set; }
        [MDB_DBColumn]
        public int ordine { get; set; }


        public trigger_regole_scadenza() : base()
        {
            Initialize(this);
        }

        public trigger_regole_scadenza(MDBApplication application) : base(application)
        {
            Initialize(this);
        }
    }
}
