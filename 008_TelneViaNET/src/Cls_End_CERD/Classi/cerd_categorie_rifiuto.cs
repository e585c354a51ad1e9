/*
 * Maps rows of cerd_categorie_rifiuto onto this class: the class attribute names the table, and
 * each MDB_DBColumn property is a column, with a Size on the string columns. The id constructor
 * calls Initialize before Load_FromDB. MDB_cerd_Utilities.carica_categoria_rifiuto selects only
 * nome and id.
 */
namespace TelneVia.DBClasses.cerd
{
	#region [Classe]

	[MDB_DBClass_Def(TableName = "cerd_categorie_rifiuto")]
	public class MDB_cerd_categorie_rifiuto : MDB_DBClass
	{

		[MDB_DBColumn]
		public int id {get; set;}

		[MDB_DBColumn(Size=50)]
		public string nome {get; set;}

		[MDB_DBColumn(Size=250)]
		public string descrizione {get; set;}

		[MDB_DBColumn(Size=7)]
		public string colore {get; set;}

		[MDB_DBColumn(Size=250)]
		public string immagine {get; set;}

		[MDB_DBColumn]
		public int? ordine {get; set;}

		public MDB_cerd_categorie_rifiuto() : base() {
		}

		public MDB_cerd_categorie_rifiuto(MDBApplication p_Application) : base(p_Application) 
		{
			Initialize(this);
		}

		public MDB_cerd_categorie_rifiuto(MDBApplication p_Application, int p_id) : base(p_Application) 
		{
			Initialize(this);
			this.Load_FromDB(p_id);
		}

	}
	#endregion

}
