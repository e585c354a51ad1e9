/*
 * Maps one dbsync_datasource row: id, name, two connection strings, a linked server name and a
 * numeric type code, which the type property turns into an enum value. The constructor that takes
 * an id sets up the mapping and loads that row.
 */
using System;

namespace TelneVia.dbsync
{
	[EVTAFEN_DBClass_Def(TableName = "dbsync_datasource")]
	public class EVTAFEN_dbsync_datasource : EVTAFEN_DBClass
	{
		#region [ PROPRIETA ]

		[EVTAFEN_DBColumn()]
		public int id {  get; set; }

		[EVTAFEN_DBColumn(Size = 50)]
		public string nome { get; set; }

		[EVTAFEN_DBColumn(Size = 250)]
		public string connectionstring { get; set; }

		[EVTAFEN_DBColumn(Size =250)]
		public string linked_server { get; set; }

		[EVTAFEN_DBColumn()]
		public int id_datasource_type { get; set; }

		[EVTAFEN_DBColumn(Size = 250)]
		public string connectionstring_direct { get; set; }

		public EVTAFEN_dbsync_datasource_type type {
			get {
				// Codes 1 to 4 map to the four source kinds. Any other code throws on every read,
				// including 0 on an instance that was never loaded.
				switch (this.id_datasource_type)
				{
					case 1:
						return EVTAFEN_dbsync_datasource_type.SQLServer;
					case 2:
						return EVTAFEN_dbsync_datasource_type.Postgres;
					case 3:
						return EVTAFEN_dbsync_datasource_type.SQLServer_LinkedServer_Postgres;
					case 4:
						return EVTAFEN_dbsync_datasource_type.SQLServer_LinkedServer_SQLServer;
						default:
						throw new Exception("DBProvider not supported");
				}
			}
		}
		#endregion

		#region [ COSTRUTTORI ]

		public EVTAFEN_dbsync_datasource() { }

		public EVTAFEN_dbsync_datasource(EVTAFENApplication p_Application, int p_id) : base(p_Application) {
			Initialize(this);
			Load_FromDB(p_id);
		}

		#endregion
	}
}
