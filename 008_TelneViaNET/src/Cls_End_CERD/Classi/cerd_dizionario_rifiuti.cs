/*
 * Maps rows of cerd_dizionario_rifiuti: an id, a description of up to 150 characters and a
 * six-character codice_cer. The constructors call Initialize and then, when given an id,
 * Load_FromDB, like the other table classes.
 */
namespace TelneVia.DBClasses.cerd
{
	#region [Classe]

	[MDB_DBClass_Def(TableName = "cerd_dizionario_rifiuti")]
	public class MDB_cerd_dizionario_rifiuti : MDB_DBClass
	{

		[MDB_DBColumn]
		public int id {get; set;}

		[MDB_DBColumn(Size=150)]
		public string descrizione {get; set;}

		[MDB_DBColumn(Size=6)]
		public string codice_cer {get; set;}

		public MDB_cerd_dizionario_rifiuti() : base() {
		}

		public MDB_cerd_dizionario_rifiuti(MDBApplication p_Application) : base(p_Application) 
		{
			Initialize(this);
		}

		public MDB_cerd_dizionario_rifiuti(MDBApplication p_Application, int p_id) : base(p_Application) 
		{
			Initialize(this);
			this.Load_FromDB(p_id);
		}

	}
	#endregion

}
