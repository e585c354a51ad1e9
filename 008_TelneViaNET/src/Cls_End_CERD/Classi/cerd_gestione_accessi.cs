/*
 * Maps cerd_gestione_accessi rows, each tying an impianto to a comune, a via and an optional
 * civico range. GetEcocentriAbilitati reads these columns: a null mincivico or maxcivico leaves
 * that side of the range open, filtrocivici 1 admits only odd civici, and 2 admits only even ones.
 */
namespace TelneVia.DBClasses.cerd
{
	#region [Classe]

	[MDB_DBClass_Def(TableName = "cerd_gestione_accessi")]
	public class MDB_cerd_gestione_accessi : MDB_DBClass
	{

		[MDB_DBColumn]
		public int id {get; set;}

		[MDB_DBColumn]
		public int id_impianto {get; set;}

		[MDB_DBColumn(Size=11)]
		public string CodeVia {get; set;}

		[MDB_DBColumn(Size=5)]
		public string CodeComune {get; set;}

		[MDB_DBColumn]
		public int? mincivico {get; set;}

		[MDB_DBColumn]
		public int? maxcivico {get; set;}

		[MDB_DBColumn]
		public int? filtrocivici {get; set;}

		public MDB_cerd_gestione_accessi() : base() {
		}

		public MDB_cerd_gestione_accessi(MDBApplication p_Application) : base(p_Application) 
		{
			Initialize(this);
		}

		public MDB_cerd_gestione_accessi(MDBApplication p_Application, int p_id) : base(p_Application) 
		{
			Initialize(this);
			this.Load_FromDB(p_id);
		}

	}
	#endregion

}
