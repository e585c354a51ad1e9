/*
 * Maps the log_import_scansioni table to the id, data_ora and messaggio columns. Its class
 * attribute names no KeyFieldName, and the class has no MDBRow and no load-by-id constructor.
 */
using System;
using Newtonsoft.Json;
using Dapper;
using NetTopologySuite.IO;
using TelneVia.DbProviderModels;
using NLog;

namespace TelneVia.DBClasses.carceri{
	[MDB_DBClass_Def(TableName = "log_import_scansioni")]
	public class log_import_scansioni : MDB_DBClass
	{
		[MDB_DBColumn]
		public int id { get; set; }
		[MDB_DBColumn]
		public DateTime data_ora { get; set; }
		[MDB_DBColumn]
		public string messaggio { get; set; }

		public log_import_scansioni() : base() { }
		public log_import_scansioni(MDBApplication p_Application) : base(p_Application) { Initialize(this); }
	}
}
