/*
 * Maps a giorni_festivi holiday row with a date, a type and an optional comune. In GetFestivita's
 * filter, a null id_comune makes the holiday apply to every comune. GetFestivita builds instances
 * through the DataRow constructor.
 */
using System;
using System.Data;

namespace TelneVia.oa
{
	[EVTAFEN_DBClass_Def(TableName = "giorni_festivi")]
	public class EVTAFEN_oa_giorni_festivi : EVTAFEN_DBClass
	{
		#region [ PROPRIETA ]		
		
		[EVTAFEN_DBColumn()]		
		public int id { get; set; }

		[EVTAFEN_DBColumn()]
		public DateTime data { get; set; }

		[EVTAFEN_DBColumn(Size = 150)]
		public string descrizione { get; set; }

		[EVTAFEN_DBColumn()]
		public int id_tipo_festivita { get; set; }

		[EVTAFEN_DBColumn(Size = 5)]
		public string id_dominio { get; set; }

		[EVTAFEN_DBColumn()]
		public int? id_comune { get; set; }

		/// <summary>
		/// These three carry no column attribute; they correspond to the extra columns that
		/// GetFestivita's query selects, namely the type description, abilitata and id_esclusione.
		/// </summary>
		public string descrizione_tipo_festivita { get; set; }

		public bool abilitata { get; set; }

		public int id_esclusione { get; set; }

		#endregion

		#region [ COSTRUTTORI ]

		public EVTAFEN_oa_giorni_festivi() { }

		public EVTAFEN_oa_giorni_festivi(EVTAFENApplication p_Application)
		   : base(p_Application)
		{
			Initialize(this);
		}

		public EVTAFEN_oa_giorni_festivi(EVTAFENApplication p_Application, DataRow p_dr)
			: base(p_Application)
		{
			Initialize(this);
			Load_FromDB(p_dr);
		}


		#endregion	
	}
}
