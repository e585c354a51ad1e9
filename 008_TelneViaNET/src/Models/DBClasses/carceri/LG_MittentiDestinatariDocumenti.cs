/*
 * Maps the LG_MittentiDestinatariDocumenti table, which pairs an id_documento with an
 * id_mittentedestinatario. The key column is id_mittentedestinatario_documento, the third
 * property, and no constructor takes an id to load.
 */
using Newtonsoft.Json;
using Dapper;
using NetTopologySuite.IO;
using TelneVia.DbProviderModels;
using NLog;

namespace TelneVia.DBClasses.carceri{
	[MDB_DBClass_Def(TableName = "LG_MittentiDestinatariDocumenti", KeyFieldName = "id_mittentedestinatario_documento")]
	public class LG_MittentiDestinatariDocumenti : MDB_DBClass
	{
		private MDBDataRow m_MDBRow;

		[MDB_DBColumn]
		public int? id_documento { get; set; }
		[MDB_DBColumn]
		public int? id_mittentedestinatario { get; set; }
		[MDB_DBColumn]
		public int id_mittentedestinatario_documento { get; set; }
		[MDB_DBColumn]
		public int? id_direzione { get; set; }
		[MDB_DBColumn]
		public int? id_competenza { get; set; }

		/// <summary>
		/// Carica (se non eisste già) la riga relativa al campo KeyFieldName
		/// </summary>
		public MDBDataRow MDBRow
		{
			get {
				// Uses id_mittentedestinatario_documento, not id_documento, as the LoadRow key;
				// the first loaded row is kept for the object's lifetime.
				if (m_MDBRow == null)
					m_MDBRow = MDBApp.GetClass(this.TableName).DataProvider.LoadRow(id_mittentedestinatario_documento.ToString());
				return m_MDBRow;
			}
		}

		public LG_MittentiDestinatariDocumenti() : base() { }
		public LG_MittentiDestinatariDocumenti(MDBApplication p_Application) : base(p_Application) { Initialize(this); }
	}
}
