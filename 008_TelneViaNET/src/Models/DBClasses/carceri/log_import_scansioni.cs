using System;
using Newtonsoft.Json;
using Dapper;
using NetTopologySuite.IO;
using GeoDataFrame;
using TelneVia.BgesDbClasses.Propagazioni;
using TelneVia.BgesDbClasses.Utils;
using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.Completamento;
using TelneVia.DbProviderModels.DBClasses;
using TelneVia.DbProviderModels.Events.Models;
using TelneVia.DbProviderModels.Model;
using TelneVia.DbProviderModels.Tabelle.FormPreDefiniti;
using TelneVia.NET.Classes.ClassiTemporanee.Completamento;
using NLog;
using static TelneVia.NET.Classes.ClassiTemporanee.Completamento.FormPreDefiniti;
using GeoDataTable;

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
