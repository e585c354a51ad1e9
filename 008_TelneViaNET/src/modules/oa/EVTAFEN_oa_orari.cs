/*
 * Maps one oa_orari slot: a weekday numbered 1 for Monday through 7 for Sunday, as
 * EVTAFEN_oa_entita computes it, start and end times of day, and the entity and optional model it
 * belongs to. Delete_FromDB removes the row with the given id rather than this instance's id.
 */
using System;

namespace TelneVia.oa
{
	[EVTAFEN_DBClass_Def(TableName = "oa_orari")]
	public class EVTAFEN_oa_orari : EVTAFEN_DBClass
	{
		#region [ PROPRIETA ]		
		
		[EVTAFEN_DBColumn()]		
		public int id { get; set; }

		[EVTAFEN_DBColumn()]
		public int? id_modello { get; set; }

		[EVTAFEN_DBColumn()]
		public int id_giorno { get; set; }

		[EVTAFEN_DBColumn()]
		public TimeSpan inizio { get; set; }

		[EVTAFEN_DBColumn()]
		public TimeSpan fine { get; set; }

		[EVTAFEN_DBColumn(Size = 150)]
		public string chiave_entita { get; set; }

		[EVTAFEN_DBColumn()]
		public int id_tipo_entita { get; set; }

		#endregion

		#region [ COSTRUTTORI ]

		public EVTAFEN_oa_orari() { }

		public EVTAFEN_oa_orari(EVTAFENApplication p_Application)
		   : base(p_Application)
		{
			Initialize(this);
		}

		public void Delete_FromDB(int p_id)
		{
			EVTAFENMap map = new EVTAFENMap();
			map.Add("id", p_id);
			m_mdbApplication.DbProvider.Delete(TableName, map);
		}

		#endregion	
	}
}
