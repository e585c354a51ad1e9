/*
 * Maps one dbsync_log row: session, timestamp, operation, status, message text and record count.
 * An instance starts empty or is loaded from a given DataRow. Its operation object is fetched from
 * id_operazione on first access and then cached.
 */
using System;
using System.Data;

namespace TelneVia.dbsync
{
	[EVTAFEN_DBClass_Def(TableName = "dbsync_log")]
	public class EVTAFEN_dbsync_log : EVTAFEN_DBClass
	{
		#region [ PROPRIETA ]				

		[EVTAFEN_DBColumn()]		
		public int id { get; set; }

		[EVTAFEN_DBColumn()]
		public int? id_sessione { get; set; }

		[EVTAFEN_DBColumn()]
		public DateTime data { get; set; }

		[EVTAFEN_DBColumn()]
		public int id_operazione { get; set; }

		[EVTAFEN_DBColumn()]
		public int id_stato { get; set; }

		[EVTAFEN_DBColumn()]
		public string testo { get; set; }

		[EVTAFEN_DBColumn()]
		public int? numero_record { get; set; }

		private EVTAFEN_dbsync_operazioni m_Operazione;
		public EVTAFEN_dbsync_operazioni Operazione
		{
			get
			{
				if (m_Operazione is null)
				{
					// Built from the id_operazione present at first access; changing the id later
					// does not refresh the cached object.
					m_Operazione = new EVTAFEN_dbsync_operazioni(m_mdbApplication, id_operazione);
				}
				return m_Operazione;
			}			
		}

		#endregion

		#region [ COSTRUTTORI ]

		public EVTAFEN_dbsync_log() { }

		public EVTAFEN_dbsync_log(EVTAFENApplication p_Application) : base(p_Application)
		{
			Initialize(this);
		}

		public EVTAFEN_dbsync_log(EVTAFENApplication p_Application, DataRow p_dr) : base(p_Application)
		{
			Initialize(this);
			Load_FromDB(p_dr);
		}

		#endregion
	}
}
