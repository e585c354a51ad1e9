/*
 * Maps the trigger_eventi table, whose rows link an id_regola to an id_tipo_evento. Both
 * constructors call Initialize(this) after the base constructor.
 */
namespace TelneVia.DBClasses.trigger
{
    [MDB_DBClass_Def(TableName = "trigger_eventi")]
    public class trigger_eventi : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id {get;set;}
		[MDB_DBColumn]
		public int id_regola { get; set; }
		[MDB_DBColumn]
		public int id_tipo_evento { get; set; }
        


        
        public trigger_eventi() : base()
        {
			Initialize(this);
        }

        public trigger_eventi(MDBApplication application) : base(application)
        {
			Initialize(this);
        }
    }
}
