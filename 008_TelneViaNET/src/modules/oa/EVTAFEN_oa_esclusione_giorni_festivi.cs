/*
 * Maps an oa_esclusione_giorni_festivi row that links an entity, by type and key, to the holiday
 * id it excludes. GetFestivita joins this table to set abilitata to 0 on such holidays.
 */
namespace TelneVia.oa
{
	[EVTAFEN_DBClass_Def(TableName = "oa_esclusione_giorni_festivi")]
	public class EVTAFEN_oa_esclusione_giorni_festivi : EVTAFEN_DBClass
	{
		#region [ PROPRIETA ]		
		
		[EVTAFEN_DBColumn()]		
		public int id { get; set; }

		[EVTAFEN_DBColumn()]
		public int id_tipo_entita { get; set; }

		[EVTAFEN_DBColumn(Size = 150)]
		public string chiave_entita { get; set; }

		[EVTAFEN_DBColumn()]
		public int id_festivita { get; set; }

		#endregion

		#region [ COSTRUTTORI ]

		public EVTAFEN_oa_esclusione_giorni_festivi() { }

		public EVTAFEN_oa_esclusione_giorni_festivi(EVTAFENApplication p_Application)
		   : base(p_Application)
		{
			Initialize(this);
		}

		public EVTAFEN_oa_esclusione_giorni_festivi(EVTAFENApplication p_Application, int p_id)
			: base(p_Application)
		{
			Initialize(this);
			Load_FromDB(p_id);
		}

		#endregion	

		#region [ METODI ]

		public void Delete_FromDB(int p_id)
		{
			// Deletes by the id that is passed in, not this instance's id, so the row does not
			// need to be loaded first.
			EVTAFENMap map = new EVTAFENMap();
			map.Add("id", p_id);
			m_mdbApplication.DbProvider.Delete(TableName, map);
		}
		#endregion
	}
}
