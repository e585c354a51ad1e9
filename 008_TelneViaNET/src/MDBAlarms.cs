/*
 * Holds MDBAlarm objects keyed by their ID as text, loaded from $$Alarms either in full or
 * restricted to one ClassCode. Each alarm runs its own expiry queries while being built, so one
 * bad row aborts the whole load with an MDBException. NewAlarm and Delete change the database
 * first and then the in-memory collection.
 */
using System;
using System.Data;
using TelneVia.DbProviderModels;

namespace TelneVia
{
	public class MDBAlarms : MDBCollection<MDBAlarm>
	{
		public MDBAlarms(MDBApplication a_Application)
		{
			m_Application = a_Application;

			try
			{
                var l_Alarms = new MDBTable(m_Application, "$$Alarms", false);
				l_Alarms.Fill();
				foreach (DataRow l_Row in l_Alarms.Rows)
				{
					Add(new MDBAlarm(a_Application, l_Row));
				}

				m_Application = a_Application;
			}
			catch (System.Exception e)
			{
				throw new MDBException("[MDBAlarms]: can't read Alarms from database", e);
			}
		}

		public MDBAlarms(MDBApplication a_Application, string a_sClassCode)
		{
			m_Application = a_Application;

			try
			{
				string l_sFilter = string.Format("{0}={1}", m_Application.DbProvider.ValidateName("ClassCode"), m_Application.DbProvider.ValidateValue(a_sClassCode));

                var l_Alarms = new MDBTable(a_Application, "$$Alarms", false);
				l_Alarms.Fill(new GetData_Par { Filter = l_sFilter });

				foreach (DataRow l_Row in l_Alarms.Rows)
				{
					Add(new MDBAlarm(a_Application, l_Row));
				}
			}
			catch (System.Exception e)
			{
				throw new MDBException("[MDBAlarms]: can't read Alarms from database", e);
			}
		}

		/// <summary>
		/// Goes through the base indexer so the lookup is by the ID key; this class's own string
		/// indexer searches by Name instead.
		/// </summary>
		public MDBAlarm GetItemByID(int a_nAlarmID)
		{
			return base[a_nAlarmID.ToString()];
		}

		/// <summary>
		/// Linear, case-sensitive scan returning the first alarm whose Name matches, or null when
		/// none does.
		/// </summary>
		public MDBAlarm this[string a_sAllarmName]
		{
			get
			{
				foreach (MDBAlarm alarm in this)
				{
					if (alarm.Name.Equals(a_sAllarmName))
						return alarm;
				}
				return null;
			}
		}

		public MDBAlarm this[int a_sAllarmId]
		{
			get
			{
				return base[a_sAllarmId.ToString()];
			}
		}

		/// <summary>
		/// Inserts a row holding only the class code, reloads it by the ID the saved row carries,
		/// and builds the alarm from that reloaded row, which also validates the class and runs the
		/// expiry check. Returns null if the reload finds no row.
		/// </summary>
		public MDBAlarm NewAlarm(string a_sClassCode)
		{
			var l_Alarms = new MDBTable(m_Application, "$$Alarms", false);
			MDBTableRow l_Row = l_Alarms.DataProvider.NewRow();
			l_Row["ClassCode"] = a_sClassCode;
			l_Row.Update();

			l_Alarms.DataProvider.Filter = string.Format("{0} = {1}", m_Application.DbProvider.ValidateName("ID"), m_Application.DbProvider.ValidateValue(l_Row["ID"]));
			l_Alarms.DataProvider.Load();
			if (l_Alarms.DataProvider.Rows.Count > 0)
			{
				MDBAlarm l_Alarm = new MDBAlarm(m_Application, l_Alarms.Rows[0]);
				AddNoCheck(l_Alarm);
				return l_Alarm;
			}
			return null;
		}

		public void Delete(int a_nAlarmID)
		{
            MDBTable l_Alarms = new MDBTable(m_Application, "$$Alarms", false);
			l_Alarms.DataProvider.Delete(string.Format("{0} = {1}", m_Application.DbProvider.ValidateName("ID"), m_Application.DbProvider.ValidateValue(a_nAlarmID)));
			Delete(GetItemByID(a_nAlarmID));
		}

		protected override string GetIndexingProperty(MDBAlarm a_Element)
		{
			return a_Element.ID.ToString();
		}

		private MDBApplication m_Application;

		public MDBApplication Application
		{
			get
			{
				return m_Application;
			}
		}
	}
}
