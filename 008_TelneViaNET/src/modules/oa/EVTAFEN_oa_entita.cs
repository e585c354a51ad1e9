/*
 * Works out opening times for one entity, identified by a type id and a key, from three sources:
 * dated exceptions in oa_eccezioni, holidays in giorni_festivi for the entity's comune, and weekly
 * schedules in oa_modelli. ControllaApertura answers for a single instant by checking exceptions
 * first, then holidays, then the matching model. GetPeriodi expands a date range into
 * PeriodoApertura entries with the same priority and fills any uncovered days from the default
 * model. The entity type, models and exceptions load lazily and are cached per instance. Both
 * constructors that take an application set SkipSecurity on that application's DbProvider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelneVia.oa
{
	public class EVTAFEN_oa_entita 
	{
		#region [ VARIABILI ]

		EVTAFENApplication m_evtafenApplication;
		/// <summary>
		/// Caches for the lazy properties below; null means the data has not been loaded yet.
		/// </summary>
		EVTAFEN_oa_tipo_entita m_tipo_entita;
		List<EVTAFEN_oa_modelli> m_Modelli;
		List<EVTAFEN_oa_eccezioni> m_Eccezioni;		

		#endregion

		#region [ COSTRUTTORI ]
		
		/// <summary>
		/// Leaves the application null, and Modelli, Eccezioni and the query methods all
		/// dereference its DbProvider.
		/// </summary>
		public EVTAFEN_oa_entita() { }

		public EVTAFEN_oa_entita(EVTAFENApplication p_Application)
		{
			m_evtafenApplication = p_Application;
			// The flag is set on the application's provider, not on this object, so it applies to
			// every later query made through that provider.
			m_evtafenApplication.DbProvider.SkipSecurity = true;			
		}

		public EVTAFEN_oa_entita(EVTAFENApplication p_Application, int p_id_tipo_entita, string p_chiave_entita)
		{
			m_evtafenApplication = p_Application;
			this.m_evtafenApplication.DbProvider.SkipSecurity = true;
			id_tipo_entita = p_id_tipo_entita;
			chiave_entita = p_chiave_entita;
		}

		#endregion

		#region [ PROPRIETA ]

		public string chiave_entita { get; set; }

		public int id_tipo_entita { get; set; }

		public EVTAFEN_oa_tipo_entita Tipo_Entita
		{
			get
			{
				if (m_tipo_entita == null)
				{
					// Loaded with the id_tipo_entita held at first access; later changes to
					// id_tipo_entita are not picked up.
					m_tipo_entita = new EVTAFEN_oa_tipo_entita(m_evtafenApplication, id_tipo_entita);
				}
				return m_tipo_entita;
			}
		}

		public List<EVTAFEN_oa_modelli> Modelli
		{
			get
			{
				if (m_Modelli == null)
				{
					m_Modelli = new List<EVTAFEN_oa_modelli>();

					DataTable _dt = m_evtafenApplication.DbProvider.GetTableData(string.Format("select * from oa_modelli where id_tipo_entita={0} and chiave_entita={1}",
						m_evtafenApplication.DbProvider.ValidateValue(id_tipo_entita),
						m_evtafenApplication.DbProvider.ValidateValue(chiave_entita)));

					// A default model with no row of its own is always put first. It runs from
					// 1900-01-31 to 3000-12-31 and is flagged predefinito, so dates within that
					// span fall inside at least one model.
					EVTAFEN_oa_modelli _modello = new EVTAFEN_oa_modelli(m_evtafenApplication);
					_modello.id_tipo_entita = id_tipo_entita;
					_modello.chiave_entita = chiave_entita;
					_modello.descrizione = "Predefinito";
					_modello.data_inizio = new DateTime(1900, 1, 31);
					_modello.data_fine = new DateTime(3000, 12, 31);
					_modello.predefinito = true;
					m_Modelli.Add(_modello);

					// Stored models follow the default in query order.
					foreach (DataRow dr in _dt.Rows)
					{
						EVTAFEN_oa_modelli _modello_res= new EVTAFEN_oa_modelli(m_evtafenApplication);
						_modello_res.Load_FromDB(dr);
						m_Modelli.Add(_modello_res);
					}
				}
				return m_Modelli;
			}
			set { m_Modelli = value; }
		}

		public List<EVTAFEN_oa_eccezioni> Eccezioni
		{
			get
			{
				if (m_Eccezioni == null)
				{
					// Loads every exception for the entity with no date filter, unlike
					// GetEccezioni.
					m_Eccezioni = new List<EVTAFEN_oa_eccezioni>();

					DataTable _dt = m_evtafenApplication.DbProvider.GetTableData(string.Format("select * from oa_eccezioni where id_tipo_entita={0} and chiave_entita={1}", m_evtafenApplication.DbProvider.ValidateValue(id_tipo_entita), m_evtafenApplication.DbProvider.ValidateValue(chiave_entita)));
					foreach (DataRow dr in _dt.Rows)
					{
						EVTAFEN_oa_eccezioni _Eccezione = new EVTAFEN_oa_eccezioni(m_evtafenApplication);
						_Eccezione.Load_FromDB(dr);
						m_Eccezioni.Add(_Eccezione);
					}
				}
				return m_Eccezioni;
			}
			set { m_Eccezioni = value; }
		}

		#endregion

		#region [ METODI ]

		public string Get_Select_Comune()
        {
			// Turns the type's select_comune template into a runnable query by replacing the
			// placeholder built from the key field name with the validated key. For a key field
			// named X, the text #X# becomes the key value.
			return Tipo_Entita.select_comune.Replace(string.Format("#{0}#", Tipo_Entita.nome_campo_chiave), m_evtafenApplication.DbProvider.ValidateValue(chiave_entita));
		}

		public List<EVTAFEN_oa_giorni_festivi> GetFestivita(DateTime p_DataInizio, DateTime p_DataFine)
		{
			if (!Tipo_Entita.ExistInDB)
				throw new Exception(String.Format("Tipologia di entità con codice {0} in oa_tipo_entita", Tipo_Entita.id));

			List<EVTAFEN_oa_giorni_festivi> festivita = new List<EVTAFEN_oa_giorni_festivi>();
			// An empty template means no comune and so no holidays. A null template passes this
			// check but fails HasValue below, which leaves dt_comune empty so the method returns.
			if (Tipo_Entita.select_comune == "")
				return festivita;

			DataTable dt_comune = new DataTable();
			if (Tipo_Entita.select_comune.HasValue())
			{
				dt_comune = m_evtafenApplication.DbProvider.GetTableData(Get_Select_Comune());
			}
			if (dt_comune.Rows.Count == 0)
				return festivita;

			// Only the first column of the first comune row is used. The query keeps holidays
			// whose date lies between the two bounds, both inclusive, that belong to that comune
			// or to none, and that have id_tipo_festivita other than 1. The left join sets
			// abilitata to 0 and fills id_esclusione when an exclusion row exists for the holiday.
			string sql = String.Format(@"select giorni_festivi.*, [$tipo_festivita].descrizione as descrizione_tipo_festivita,
											case when oa_esclusione_giorni_festivi.id_festivita is null then 1 else 0 end as abilitata, oa_esclusione_giorni_festivi.id as id_esclusione 
											from giorni_festivi 
											join [$tipo_festivita] on [$tipo_festivita].id_tipo_festivita = giorni_festivi.id_tipo_festivita 
											left join oa_esclusione_giorni_festivi on oa_esclusione_giorni_festivi.id_festivita = giorni_festivi.id 
											where giorni_festivi.id_tipo_festivita <> 1 and data >= {0} and data <= {1} and (id_comune={2} or id_comune is null)",
											m_evtafenApplication.DbProvider.ValidateValue(p_DataInizio),
											m_evtafenApplication.DbProvider.ValidateValue(p_DataFine),
											m_evtafenApplication.DbProvider.ValidateValue(dt_comune.Rows[0][0]));
			DataTable dt = m_evtafenApplication.DbProvider.GetTableData(sql);
			foreach (DataRow dr in dt.Rows)
			{
				festivita.Add(new EVTAFEN_oa_giorni_festivi(m_evtafenApplication, dr));
			}

			return festivita;
		}

		public List<EVTAFEN_oa_eccezioni> GetEccezioni(DateTime p_DataInizio, DateTime p_DataFine)
		{
			List<EVTAFEN_oa_eccezioni> Eccezioni = new List<EVTAFEN_oa_eccezioni>();

			// Both date bounds are inclusive against the data column.
			string sql = String.Format(@"select * from oa_eccezioni where id_tipo_entita={0} and chiave_entita={1} and data >= {2} and data <= {3}",
											 m_evtafenApplication.DbProvider.ValidateValue(id_tipo_entita),
											 m_evtafenApplication.DbProvider.ValidateValue(chiave_entita),
											 m_evtafenApplication.DbProvider.ValidateValue(p_DataInizio),
											 m_evtafenApplication.DbProvider.ValidateValue(p_DataFine));

			DataTable dt = m_evtafenApplication.DbProvider.GetTableData(sql);
			foreach (DataRow dr in dt.Rows)
			{
				Eccezioni.Add(new EVTAFEN_oa_eccezioni(m_evtafenApplication, dr));
			}

			return Eccezioni;
		}

		public bool ControllaApertura(DateTime p_DataControllo, ref string p_OrariApertura)
		{            
			// The query range runs from midnight to the next midnight inclusive, so rows dated the
			// following day can come back. The Where keeps only rows on the checked date.
			List<EVTAFEN_oa_eccezioni> __Eccezioni = GetEccezioni(p_DataControllo.Date, p_DataControllo.AddDays(1).Date).Where(p => p.data == p_DataControllo.Date).ToList();
			if (__Eccezioni.Count > 0)
			{
				// Only the first exception's chiuso flag can close the day. When it is false,
				// every exception on that date acts as an opening slot.
				if (__Eccezioni[0].chiuso)
					return false;

				// Filled only when the caller passes a non-null string. Each slot is appended as
				// ", HH:mm - HH:mm", taken from the first five characters of the TimeSpan text,
				// and the leading two characters are then cut off. Example: slots 08:30-12:00 and
				// 14:00-18:00 added to "" give "08:30 - 12:00, 14:00 - 18:00".
				if (p_OrariApertura != null)
				{
					foreach (EVTAFEN_oa_eccezioni _Eccezioni in __Eccezioni)
						p_OrariApertura += $", {_Eccezioni.inizio.ToString().Substring(0, 5)} - {_Eccezioni.fine.ToString().Substring(0, 5)}";
					if (p_OrariApertura != "")
						p_OrariApertura = p_OrariApertura.Substring(2);
				}

				// Open if any exception slot contains the time of day, with both ends inclusive.
				if (__Eccezioni.Where(p => p.inizio <= p_DataControllo.TimeOfDay && p.fine >= p_DataControllo.TimeOfDay).Count() > 0)
					return true;

				return false;
			}

			// With no exception on the date, any holiday row returned for that date closes the
			// day.
			if (GetFestivita(p_DataControllo.Date, p_DataControllo.AddDays(1).Date).Exists(p => p.data == p_DataControllo.Date))
				return false;

			// OrderBy on predefinito puts false before true, so a stored model covering the date
			// wins over the default. The second lookup only matters for dates outside every
			// model's span.
			EVTAFEN_oa_modelli _Modello = Modelli.OrderBy(p => p.predefinito).FirstOrDefault(p => p.data_inizio <= p_DataControllo.Date && p.data_fine >= p_DataControllo.Date);
			if (_Modello == null)
				_Modello = Modelli.FirstOrDefault(p => p.predefinito);
            
			// Numbers Monday as 1 through Sunday as 7, because DayOfWeek numbers Sunday as 0. For
			// example, Sunday gives 7 and Wednesday gives 3.
			int l_id_giorno = (int)(p_DataControllo.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)p_DataControllo.DayOfWeek);
			EVTAFEN_oa_orari _Orario = _Modello.Orari.FirstOrDefault(p => p.id_giorno == l_id_giorno && p.inizio <= p_DataControllo.TimeOfDay && p.fine >= p_DataControllo.TimeOfDay);

			if (p_OrariApertura != null)
			{
				// Lists all of that weekday's slots, not only the one that contains the time.
				foreach (EVTAFEN_oa_orari _Orari in _Modello.Orari.Where(p => p.id_giorno == l_id_giorno))
					p_OrariApertura += $", {_Orari.inizio.ToString().Substring(0, 5)} - {_Orari.fine.ToString().Substring(0, 5)}";
				if (p_OrariApertura != "")
					p_OrariApertura = p_OrariApertura.Substring(2);
			}

			return (_Orario != null);
		}

		public List<PeriodoApertura> GetPeriodi(DateTime p_DataInizio, DateTime p_DataFine)
		{
			// Builds the result in passes: exceptions, then holidays, then models, then gaps
			// filled by the default model. Each pass skips dates that an earlier pass has already
			// claimed in ListaDateTrattate.
			List<PeriodoApertura> Risultato = new List<PeriodoApertura>();
			// Times are dropped so the range covers whole days, with both ends inclusive. For
			// example, 1 to 3 March puts three dates in ListaDateDaTrattare.
			p_DataInizio = p_DataInizio.Date;
			p_DataFine = p_DataFine.Date;

			List<DateTime> ListaDateTrattate = new List<DateTime>();
			List<DateTime> ListaDateDaTrattare = new List<DateTime>();
			for (DateTime d = p_DataInizio; d <= p_DataFine; d = d.AddDays(1))
				ListaDateDaTrattare.Add(d);

			foreach (EVTAFEN_oa_eccezioni _Eccezione in GetEccezioni(p_DataInizio, p_DataFine))
			{
				if (!ListaDateTrattate.Contains(_Eccezione.data))
					ListaDateTrattate.Add(_Eccezione.data);
				// Every exception is added, even when several share a date. A closed exception is
				// also marked all day, and its note, if any, follows "Eccezione: ".
				Risultato.Add(new PeriodoApertura(_Eccezione.data + _Eccezione.inizio, _Eccezione.data + _Eccezione.fine, 
															_Eccezione.chiuso, _Eccezione.chiuso, "Eccezione" + (string.IsNullOrEmpty(_Eccezione.note) ? "" : ": " + _Eccezione.note)));
			}

			foreach (EVTAFEN_oa_giorni_festivi _Festa in GetFestivita(p_DataInizio, p_DataFine))
			{
				// A holiday adds one all-day closed entry, and only on a date that no exception
				// has claimed.
				if (!ListaDateTrattate.Contains(_Festa.data))
				{
					ListaDateTrattate.Add(_Festa.data);
					Risultato.Add(new PeriodoApertura(_Festa.data, _Festa.data, true, true, _Festa.descrizione_tipo_festivita));
				}
			}

			// Keeps models that contain the start, contain the end, or lie inside the range. The
			// default qualifies whenever the range falls within its 1900 to 3000 span.
			List<EVTAFEN_oa_modelli> __Modelli = Modelli.Where(p => (p.data_inizio <= p_DataInizio && p.data_fine >= p_DataInizio) ||
																p.data_inizio <= p_DataFine && p.data_fine >= p_DataFine ||
																p.data_inizio >= p_DataInizio && p.data_fine <= p_DataFine).ToList();
			List<DatePeriod> __Periodi = new List<DatePeriod>();
			// Stored models come before the default, so the first stored model covering a day
			// claims it and the default takes only the days left over. Each model's span also goes
			// into __Periodi for the gap check below.
			foreach (EVTAFEN_oa_modelli dp in __Modelli.OrderBy(p => p.predefinito))
			{
				DatePeriod _Ritorno = new DatePeriod();
				_Ritorno.Start = dp.data_inizio;
				_Ritorno.End = dp.data_fine;
				__Periodi.Add(_Ritorno);

				foreach (DateTime _Data in ListaDateDaTrattare)
				{
					if (_Data > dp.data_fine)
						continue;

					if (_Data < dp.data_inizio)
						continue;

					if (ListaDateTrattate.Contains(_Data))
						continue;

					ListaDateTrattate.Add(_Data);
					int l_id_giorno = (int)(_Data.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)_Data.DayOfWeek);
					List<EVTAFEN_oa_orari> __Orari = dp.Orari.Where(p => p.id_giorno == l_id_giorno).ToList();
					// A weekday with no slots gives an all-day closed entry labelled with the
					// model's description. Otherwise there is one open entry per slot; for
					// example, a 08:00-12:00 Monday slot gives Monday 08:00 to Monday 12:00.
					if (__Orari.Count == 0)
						Risultato.Add(new PeriodoApertura(_Data, _Data, true, true, dp.descrizione));
					else
					{
						foreach (EVTAFEN_oa_orari _Orario in __Orari)
							Risultato.Add(new PeriodoApertura(_Data + _Orario.inizio, _Data + _Orario.fine, false, false, dp.descrizione));
					}
				}
			}
									
			// Days of the range that no collected model span covers are found by GetPeriodsGaps,
			// which is passed a 23-hour TimeSpan, and those days are filled from the default
			// model.
			DatePeriod __GapCheck = new DatePeriod();
			__GapCheck.Start = p_DataInizio;
			__GapCheck.End = p_DataFine;

			EVTAFEN_oa_modelli _ModelloPredefinito = Modelli.FirstOrDefault(p => p.predefinito);
			// Modelli normally holds the default, but its setter can replace the list; without a
			// default model, gap days are not filled.
			if (_ModelloPredefinito == null)
				return Risultato;

			foreach (DatePeriod _GAP in EVTAFENUtilities.GetPeriodsGaps(__GapCheck, __Periodi, new TimeSpan(23, 00, 00)))
			{
				// The date advances in every branch, and dates already claimed are skipped.
				for (DateTime d = _GAP.Start; d <= _GAP.End; )
				{
					if (ListaDateTrattate.Contains(d))
					{
						d = d.AddDays(1);
						continue;
					}

					ListaDateTrattate.Add(d);
					int l_id_giorno = (int)(d.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)d.DayOfWeek);
					List<EVTAFEN_oa_orari> __Orari = _ModelloPredefinito.Orari.Where(p => p.id_giorno == l_id_giorno).ToList();
					if (__Orari.Count == 0)
					{
						Risultato.Add(new PeriodoApertura(d, d, true, true, "Modello predefinito"));
						d = d.AddDays(1);
					}
					else
					{
						foreach (EVTAFEN_oa_orari _Orario in __Orari)
							Risultato.Add(new PeriodoApertura(d + _Orario.inizio, d + _Orario.fine, false, false, "Modello predefinito"));
						d = d.AddDays(1);
					}
				}
			}
			return Risultato;
		}

		#endregion
	}

	/// <summary>
	/// One entry of the GetPeriodi output: start and end instants, closed and all-day flags, and a
	/// label. Closed all-day entries use the day's midnight for both ends.
	/// </summary>
	public class PeriodoApertura
	{
		public DateTime Inizio { get; set; }
		public DateTime Fine { get; set; }
		public bool Chiuso { get; set; }
		public bool AllDay { get; set; }
		public string Descrizione { get; set; }

		public PeriodoApertura(DateTime p_Inizio, DateTime p_Fine, bool p_Chiuso, bool p_AllDay, string p_Descrizione)
		{
			Inizio = p_Inizio;
			Fine = p_Fine;
			Chiuso = p_Chiuso;
			AllDay = p_AllDay;
			Descrizione = p_Descrizione;
		}
	}
}
