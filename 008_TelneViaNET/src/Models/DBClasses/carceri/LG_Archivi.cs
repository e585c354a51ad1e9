/*
 * Maps the LG_Archivi table to a typed object. Attributes bind each property to a column, and
 * MDBRow fetches the raw row by the id_archivio key through the data provider of the class
 * registered under TableName.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;
using Dapper;
using NetTopologySuite.IO;
using TelneVia.DbProviderModels;
using NLog;

namespace TelneVia.DBClasses.carceri{
	[MDB_DBClass_Def(TableName = "LG_Archivi", KeyFieldName = "id_archivio")]
	public class LG_Archivi : MDB_DBClass
	{
		/// <summary>
		/// Cache behind MDBRow; stays null until the first read.
		/// </summary>
		private MDBDataRow m_MDBRow;

		[MDB_DBColumn]
		public int id_archivio { get; set; }
		[MDB_DBColumn]
		public int? id_tipo_archivio { get; set; }
		[MDB_DBColumn]
		public bool? annuale { get; set; }
		[MDB_DBColumn]
		public DateTime? data_inizio { get; set; }
		[MDB_DBColumn]
		public DateTime? data_fine { get; set; }
		[MDB_DBColumn]
		public DateTime? data_scarto_complessiva { get; set; }
		[MDB_DBColumn]
		public int? id_struttura { get; set; }
		[MDB_DBColumn(Size = 128)]
		public string descrizione_archivio { get; set; }
		[MDB_DBColumn(Size = 128)]
		public string descrizione_aggiuntiva_archivio { get; set; }
		[MDB_DBColumn]
		public int? id_stato { get; set; }
		[MDB_DBColumn]
		public int? n_note { get; set; }

		/// <summary>
		/// Carica (se non eisste già) la riga relativa al campo KeyFieldName
		/// </summary>
		public MDBDataRow MDBRow
		{
			// Loads once and keeps the result: with id_archivio = 42 it calls LoadRow("42"). A
			// later change to id_archivio still returns the cached row, while a null result is
			// retried on the next read.
			get {
				if (m_MDBRow == null)
					m_MDBRow = MDBApp.GetClass(this.TableName).DataProvider.LoadRow(id_archivio.ToString());
				return m_MDBRow;
			}
		}

		public LG_Archivi() : base() { }
		public LG_Archivi(MDBApplication p_Application) : base(p_Application) { Initialize(this); }
		public LG_Archivi(MDBApplication p_Application, int p_id) : base(p_Application)
			{ Initialize(this); Load_FromDB(p_id, null); }

	}
}
