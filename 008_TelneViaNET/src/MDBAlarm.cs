/*
 * Loads one alarm definition from a data row, resolves its class and optional date column, and at
 * once runs two count queries on the class's table to set IsExpired and IsExpiring. Those flags
 * are computed only in the constructor, so they reflect the row as read. Each setter writes one
 * column of the $$Alarms row with the same ID through UpdateField and then updates the cached
 * value, without re-running CheckAlarm.
 */
using System;
using System.Data;

namespace TelneVia
{
	public class MDBAlarm
	{
		/// <summary>
		/// Order matters: the class must be resolved before the column lookup, and CheckAlarm runs
		/// last because it needs Class, FieldName, Interval and Anticipation already set. An empty
		/// or unknown class code, or a FieldName not among the class's columns, aborts
		/// construction; an empty FieldName is allowed and leaves Column null.
		/// </summary>
		internal MDBAlarm(MDBApplication a_Application, DataRow a_Row)
		{
			try
			{
				m_nAnticipation = MDBUtilities.ToInt(a_Row["Anticipation"]);
				m_nID = MDBUtilities.ToInt(a_Row["ID"]);
				m_nInterval = MDBUtilities.ToInt(a_Row["Interval"]);

				m_sClassCode = a_Row["ClassCode"].ToString();
				m_sFilter = a_Row["Filter"].ToString();
				m_sFieldName = a_Row["FieldName"].ToString();
				m_sIntervalType = a_Row["IntervalType"].ToString();
				m_sName = a_Row["Name"].ToString();
				m_sNote = a_Row["Note"].ToString();

				m_Application = a_Application;

				if(!string.IsNullOrEmpty(m_sClassCode))
				{
					m_Class = m_Application.GetClass(m_sClassCode);
					if(m_Class == null)
						throw new Exception("La classe " + m_sClassCode + ", impostata sull'Alarm " + m_nID.ToString() + " non esiste");
				}
				else
					throw new Exception("Classe non impostata sull'Alarm " + m_nID.ToString());

				if(string.IsNullOrEmpty(m_sFieldName))
					m_Column = null;
				else
				{
					m_Column = m_Class.GetColumns()[m_sFieldName];
					if(m_Column == null)
						throw new Exception("La colonna " + m_sFieldName + " non esiste nella classe " + m_sClassCode);
				}

				CheckAlarm();
			}
			catch (Exception e)
			{
				// Every inner error, including the query failure rethrown by CheckAlarm, is
				// rewrapped here keeping only its message.
				throw new MDBException(this, "can't read alarm data: " + e.Message);
			}
		}

		private void CheckAlarm()
		{
			m_bIsExpired = false;
			m_bIsExpiring = false;
			string l_sFilter = string.Empty;
			string l_sExpiringFilter = string.Empty;
			if(!string.IsNullOrEmpty(FieldName))
			{
				string f;
				// IntervalType picks the dateadd unit: "A" years, "M" months, "D" days; any other
				// value, including empty, falls back to years.
				switch (IntervalType)
				{
					case "A":
						f = "YYYY";
						break;
					case "M":
						f = "MM";
						break;
					case "D":
						f = "D";
						break;
					default:
						f = "YYYY";
						break;
				}
				// Expired means the field date plus Interval units is already past; with Interval
				// 12, type "M" and a field date 13 months ago, the row matches.
				l_sFilter = string.Format("dateadd({0},{1},{2}) < getdate()", f, Interval, FieldName);
				// Expiring means the due point is still ahead but within Anticipation days of now:
				// with Anticipation 30, a due point 10 days away matches, one 40 days away does
				// not.
				l_sExpiringFilter = string.Format("(dateadd(d,-{0},dateadd({1},{2},{3})) < getdate()) and (getdate() < dateadd({1},{2},{3}))", Anticipation, f, Interval, FieldName);

				if(!string.IsNullOrEmpty(Filter))
				{
					l_sFilter += " and " + Filter;
					l_sExpiringFilter += " and " + Filter;
				}
			}
			else
			{
				// Without a date field, Filter alone decides expiry, and the always-false " 1 = 0"
				// keeps IsExpiring false.
				l_sFilter = Filter;
				l_sExpiringFilter = " 1 = 0";
			}

			// With neither FieldName nor Filter the filter is empty, no query runs and both flags
			// stay false.
			if (Class != null && !string.IsNullOrEmpty(l_sFilter))
			{
				try
				{
					// Each flag is true when at least one row of the class's table matches.
					m_bIsExpired = (Convert.ToInt32(new MDBCommand(Application).ExecuteScalar(string.Format("select count(*) as TOT from {0} where {1}", Class.Table.Name, l_sFilter)))) > 0;
					m_bIsExpiring = (Convert.ToInt32(new MDBCommand(Application).ExecuteScalar(string.Format("select count(*) as TOT from {0} where {1}", Class.Table.Name, l_sExpiringFilter)))) > 0;
				}
				catch (Exception e)
				{
					throw new Exception(string.Format("Failed to check alarm {0}. Error: {1}", ID, e.Message));
				}
			}
		}

		/// <summary>
		/// Writes one column of this alarm's row in $$Alarms, selected by ID, with name and value
		/// passed through the provider's ValidateName and ValidateValue; errors are rethrown as
		/// MDBException with the original as inner exception.
		/// </summary>
		private void UpdateField(string a_sField, object a_Value)
		{
			try
			{
				string l_sFilter = string.Format("{0}={1}", m_Application.DbProvider.ValidateName("ID"), m_Application.DbProvider.ValidateValue(m_nID));
				m_Application.DbProvider.UpdateField("$$Alarms", a_sField, a_Value, l_sFilter);
			}
			catch (MDBException e)
			{
				throw new MDBException(this, String.Format("can't update field [{0}]", a_sField), e);
			}
			catch (Exception e)
			{
				throw new MDBException(this, String.Format("can't update field [{0}]", a_sField), e);
			}
		}

		public override string ToString()
		{
			return ID.ToString();
		}

		private MDBApplication	m_Application;

		public MDBApplication Application
		{
			get
			{
				return m_Application;
			}
		}

		private MDBClass		m_Class;

		public MDBClass Class
		{
			get
			{
				return m_Class;
			}
		}

		private MDBColumn	m_Column;

		public MDBColumn Column
		{
			get
			{
				return m_Column;
			}
		}

		private	int			m_nAnticipation;

		public int Anticipation
		{
			get
			{
				return m_nAnticipation;
			}
			set
			{
				// Setters skip equal values so no write happens, and write to the database before
				// the field, so a failed write leaves the in-memory value unchanged.
				if(m_nAnticipation == value)
					return;
				
				UpdateField("Anticipation", value);
				m_nAnticipation = value;
			}
		}
		
		private	int			m_nID;
		
		public int ID
		{
			get
			{
				return m_nID;
			}
		}

		private	int			m_nInterval;
		
		public int Interval
		{
			get
			{
				return m_nInterval;
			}
			set
			{
				if(m_nInterval == value)
					return;
				
				UpdateField("Interval", value);
				m_nInterval = value;
			}
		}

		private	string			m_sClassCode;
		
		public string ClassCode
		{
			get
			{
				return m_sClassCode;
			}
			set
			{
				if(m_sClassCode == value)
					return;
				
				UpdateField("ClassCode", value);
				m_sClassCode = value;
			}
		}

		private	string			m_sFilter;
		
		public string Filter
		{
			get
			{
				return m_sFilter;
			}
			set
			{
				if(m_sFilter == value)
					return;
				
				UpdateField("Filter", value);
				m_sFilter = value;
			}
		}

		private	string			m_sFieldName;
		
		public string FieldName
		{
			get
			{
				return m_sFieldName;
			}
			set
			{
				if(m_sFieldName == value)
					return;
				
				UpdateField("FieldName", value);
				m_sFieldName = value;
			}
		}

        private string m_sIntervalType;

		public string IntervalType
		{
			get
			{
				return m_sIntervalType;
			}
            set
            {
                if(m_sIntervalType == value)
                    return;

                UpdateField("IntervalType", value);
                m_sIntervalType = value;
            }
		}

		private	string			m_sName;
		
		public string Name
		{
			get
			{
				return m_sName;
			}
			set
			{
				if(m_sName == value)
					return;
				
				UpdateField("Name", value);
				m_sName = value;
			}
		}

		private	string			m_sNote;
		
		public string Note
		{
			get
			{
				return m_sNote;
			}
			set
			{
				if(m_sNote == value)
					return;
				
				UpdateField("Note", value);
				m_sNote = value;
			}
		}

		private	bool m_bIsExpired;

		public bool IsExpired
		{
			get
			{
				return m_bIsExpired;
			}
		}

		private	bool m_bIsExpiring;

		public bool IsExpiring
		{
			get
			{
				return m_bIsExpiring;
			}
		}
	}
}
