/*
 * Maps an oa_modelli weekly schedule for an entity, valid from data_inizio to data_fine, with its
 * weekday slots loaded lazily from oa_orari. Display helpers hide the year-3000 end date and turn
 * id_tipo_utenza into a label. Delete_FromDB removes a model's slots and the model itself inside
 * one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelneVia.oa
{
	[EVTAFEN_DBClass_Def(TableName = "oa_modelli")]
	public class EVTAFEN_oa_modelli : EVTAFEN_DBClass
	{
		#region [ PROPRIETA ]		
		
		[EVTAFEN_DBColumn()]		
		public int id { get; set; }

		[EVTAFEN_DBColumn(Size = 150)]
		public string descrizione { get; set; }

		[EVTAFEN_DBColumn()]
		public int id_tipo_entita { get; set; }

		[EVTAFEN_DBColumn(Size = 150)]
		public string chiave_entita { get; set; }

		[EVTAFEN_DBColumn()]
		public DateTime data_inizio { get; set; }

		[EVTAFEN_DBColumn()]
		public DateTime data_fine { get; set; }

		[EVTAFEN_DBColumn()]
		public string note { get; set; }

		[EVTAFEN_DBColumn()]
		public int? id_tipo_utenza { get; set; }
		
		/// <summary>
		/// Not a column; EVTAFEN_oa_entita.Modelli sets it to true on the default model it builds.
		/// </summary>
		public bool predefinito { get; set; }

		public string data_inizio_str
		{
			get
			{
				// Year 3000 marks an open date, as in the default model's 3000-12-31, and is shown
				// as blank.
				if (data_inizio.Year == 3000)
					return "";
				return data_inizio.ToShortDateString();
			}

		}

		public string data_fine_str
		{
			get
			{
				if (data_fine.Year == 3000)
					return "";
				return data_fine.ToShortDateString();
			}
		}

		public string utenza
		{
			get
			{
				// Null, 0 and any code other than 1 or 2 all show as "Tutte".
				if (id_tipo_utenza is null || id_tipo_utenza == 0)
					return "Tutte";
				else if (id_tipo_utenza == 1)
					return "Domestica";
				else if (id_tipo_utenza == 2)
					return "Non Domestica";
				else
					return "Tutte";

			}
		}

		private List<EVTAFEN_oa_orari> m_Orari;
		public List<EVTAFEN_oa_orari> Orari
		{
			get
			{
				if (m_Orari == null)
				{
					m_Orari = new List<EVTAFEN_oa_orari>();

					// An id of -1 selects this entity's slots whose id_modello is null, that is,
					// slots stored without a model. Any other id selects that model's slots.
					DataTable _dt = m_mdbApplication.DbProvider.GetTableData(string.Format("select * from oa_orari where id_tipo_entita={0} and chiave_entita={1} and id_modello {2} ",
																	m_mdbApplication.DbProvider.ValidateValue(id_tipo_entita),
																	m_mdbApplication.DbProvider.ValidateValue(chiave_entita),
																	id == -1 ? "is null" : "=" + m_mdbApplication.DbProvider.ValidateValue(id)));
					foreach (DataRow dr in _dt.Rows)
					{
						EVTAFEN_oa_orari _Orario = new EVTAFEN_oa_orari(m_mdbApplication);
						_Orario.Load_FromDB(dr);
						m_Orari.Add(_Orario);
					}
				}
				return m_Orari;
			}
			set { m_Orari = value; }
		}

		#endregion

		#region [ COSTRUTTORI ]

		public EVTAFEN_oa_modelli() { }

		public EVTAFEN_oa_modelli(EVTAFENApplication p_Application)
		   : base(p_Application)
		{
			Initialize(this);
		}

		#endregion	

		#region [ METODI ]

		public void Delete_FromDB(int p_id)
		{			
			try
			{
				// The slots are deleted before the model row. A failure in either delete rolls
				// both back and rethrows.
				m_mdbApplication.DbProvider.BeginTransaction();
				EVTAFENMap map = new EVTAFENMap();
				map.Add("id_modello", p_id);
				m_mdbApplication.DbProvider.Delete("oa_orari", map);
				map = new EVTAFENMap();
				map.Add("id", p_id);
				m_mdbApplication.DbProvider.Delete(TableName, map);
				m_mdbApplication.DbProvider.CommitTransaction();
			}
			catch (Exception ex)
			{
				m_mdbApplication.DbProvider.RollbackTransaction();
				throw ex;
			}
		}

		public void Delete_Orari(int p_id_modello, int p_giorno)
		{
			EVTAFENMap map = new EVTAFENMap();
			map.Add("id_giorno", p_giorno);
			// -1 follows the same rule as Orari: it matches slots with a null id_modello, narrowed
			// to this entity's type and key. Otherwise only the model id and the weekday filter
			// the delete.
			if (p_id_modello == -1)
			{
				map.Add("id_modello", null);
				map.Add("id_tipo_entita", id_tipo_entita);
				map.Add("chiave_entita", chiave_entita);
			}
			else
				map.Add("id_modello", p_id_modello);
			m_mdbApplication.DbProvider.Delete("oa_orari", map);
		}

		#endregion
	}
}
