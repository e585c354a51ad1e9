/*
 * Maps the LG_Documenti table to a typed object whose columns are all nullable except the
 * id_documento key. Properties marked MDB_DBColumn are the columns, with Size set only on strings.
 * MDBRow fetches the matching raw row on demand. The constructors give either a bare object, an
 * initialized one, or one passed to Load_FromDB with an id.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;
using Dapper;
using NetTopologySuite.IO;
using TelneVia.DbProviderModels;
using NLog;

namespace TelneVia.DBClasses.carceri{
	[MDB_DBClass_Def(TableName = "LG_Documenti", KeyFieldName = "id_documento")]
	public class LG_Documenti : MDB_DBClass
	{
		/// <summary>
		/// Holds the row MDBRow loads; null means it is not yet loaded or was not found.
		/// </summary>
		private MDBDataRow m_MDBRow;

		[MDB_DBColumn]
		public int id_documento { get; set; }
		[MDB_DBColumn]
		public int? id_struttura { get; set; }
		[MDB_DBColumn]
		public int? id_direzione { get; set; }
		[MDB_DBColumn(Size = 512)]
		public string oggetto { get; set; }
		[MDB_DBColumn]
		public DateTime? data { get; set; }
		[MDB_DBColumn(Size = 32)]
		public string numero { get; set; }
		[MDB_DBColumn(Size = 64)]
		public string codice { get; set; }
		[MDB_DBColumn(Size = 64)]
		public string numero_protocollo_anagrafica_mittente { get; set; }
		[MDB_DBColumn]
		public DateTime? data_protocollo_anagrafica_mittente { get; set; }
		[MDB_DBColumn]
		public DateTime? data_invio_ricezione { get; set; }
		[MDB_DBColumn]
		public int? id_mezzo_invio_ricezione { get; set; }
		[MDB_DBColumn]
		public int? id_tipo_documento { get; set; }
		[MDB_DBColumn]
		public int? id_riservatezza { get; set; }
		[MDB_DBColumn]
		public int? id_stato { get; set; }
		[MDB_DBColumn]
		public bool? valido { get; set; }
		[MDB_DBColumn]
		public int? id_lingua_redazione { get; set; }
		[MDB_DBColumn]
		public bool? asseverato { get; set; }
		[MDB_DBColumn]
		public bool? autenticato { get; set; }
		[MDB_DBColumn]
		public bool? legalizzato { get; set; }
		[MDB_DBColumn]
		public int? id_tipo_oggetto_scrivania { get; set; }
		[MDB_DBColumn]
		public DateTime? data_creazione { get; set; }
		[MDB_DBColumn]
		public int? n_documenti { get; set; }
		[MDB_DBColumn]
		public int? n_note { get; set; }
		[MDB_DBColumn]
		public int? competenza { get; set; }
		[MDB_DBColumn(Size = 64)]
		public string protocollo_mittente { get; set; }
		[MDB_DBColumn(Size = 64)]
		public string protocollo_arrivo { get; set; }
		[MDB_DBColumn]
		public DateTime? data_protocollo_arrivo { get; set; }
		[MDB_DBColumn]
		public DateTime? data_protocollo_mittente { get; set; }

		/// <summary>
		/// Carica (se non eisste già) la riga relativa al campo KeyFieldName
		/// </summary>
		public MDBDataRow MDBRow
		{
			// The key is turned into text for LoadRow, e.g. id_documento = 7 gives "7". The row
			// comes from the class registered under TableName, not from this instance's own
			// properties.
			get {
				if (m_MDBRow == null)
					m_MDBRow = MDBApp.GetClass(this.TableName).DataProvider.LoadRow(id_documento.ToString());
				return m_MDBRow;
			}
		}

		/// <summary>
		/// Calls neither Initialize nor Load_FromDB, unlike the other two constructors.
		/// </summary>
		public LG_Documenti() : base() { }
		public LG_Documenti(MDBApplication p_Application) : base(p_Application) { Initialize(this); }
		/// <summary>
		/// Initialize runs first on this instance, then Load_FromDB is called with p_id and a null
		/// second argument.
		/// </summary>
		public LG_Documenti(MDBApplication p_Application, int p_id) : base(p_Application)
			{ Initialize(this); Load_FromDB(p_id, null); }

	}
}
