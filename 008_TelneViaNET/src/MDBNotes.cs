using System;
using System.Data;
using System.Text;
using TelneVia.DbProviderModels;

namespace TelneVia
{
	/// <summary>
	/// store notes which reference other MDBObject classes notes
	/// </summary>
	public class MDBNotes : MDBCollection<MDBNote>
	{
		private MDBApplication m_Application;
		public MDBApplication Application
		{ 
			get { return m_Application; }
		}

		public MDBNotes(MDBApplication a_Application)
		{
			m_Application = a_Application;
		}
		/// <summary>
		/// Loads at once. See Load for the filter rules.
		/// </summary>
		public MDBNotes(MDBApplication a_Application, string a_Filter)
		{
			m_Application = a_Application;
			Load(a_Filter);
		}

		///<summary> 
		///<para>Load data from database table</para>
		///</summary>
		///<param name="filter"> If filter is null or empty string all data loading | otherwise only rows that satisfies the condition.</param>
		///<example>
		///<strong>Examples:</strong>
		///<list type="table">
		///<item><description>filter = "";  //Load all rows</description></item>
		///<item><description>filter = "[$$NOTES].[ID_Tipo_Nota] = 1"; // Load only rows that satisfies the conditions</description></item>
		///</list>
		///</example>
		public void Load(string filter)
		{
			StringBuilder strSQL = new StringBuilder();

			//Statement for read notes
			strSQL.Append(@"SELECT [$$NOTES].[ID], ");
			strSQL.Append(@"[$$NOTES].[NomeTabella], ");
			strSQL.Append(@"[$$NOTES].[ID_Tipo_Nota], ");
			strSQL.Append(@"[$$NOTES].[ID_Tipo_Testo], ");
			strSQL.Append(@"[$$NOTES].[Testo], ");
			strSQL.Append(@"[$$NOTES].[Operatore], ");
			strSQL.Append(@"[$$NOTES].[Data_Ora] ");
			strSQL.Append("FROM [$$NOTES] ");
			// The inner join drops notes with no detail row and repeats a note once for each of
			// its detail rows.
			strSQL.Append(@"INNER JOIN [$$NOTES_DETAIL] on [$$NOTES_DETAIL].[ID_NOTA] = [$$NOTES].[ID] ");

			// The filter is appended verbatim after WHERE, so it must be a complete SQL condition
			// such as the bracketed example.
			if (!string.IsNullOrEmpty(filter))
			{
				strSQL.AppendFormat("WHERE {0}", filter);
			}


			try
			{
				DataTable sqlTbl = Application.DbProvider.GetTableData(strSQL.ToString());

				// Load does not clear the collection first, so every call appends rows to what is
				// already there.
				foreach (DataRow row in sqlTbl.Rows)
				{
					// Convert.ToInt32 and Convert.ToDateTime throw on DBNull, so one null ID, type
					// or date aborts the whole load.
					MDBNote new_elem = new MDBNote(m_Application,
										Convert.ToInt32(row["ID"]),
										row["NomeTabella"].ToString(),
										Convert.ToInt32(row["ID_Tipo_Nota"]),
										Convert.ToInt32(row["ID_Tipo_Testo"]),
										row["Testo"].ToString(),
										row["Operatore"].ToString(),
										Convert.ToDateTime(row["Data_Ora"]));
					this.Add(new_elem);
				}
			}
			catch (MDBException prevEx)
			{
				throw new MDBException(this, "MDBClasses reading error.", prevEx);

			}
			catch (Exception ex)
			{
				throw new MDBException(this, "MDBClasses reading error.", ex);
			}


		}


		///<summary>
		/// <para>Obtain a reference from a code</para>
		///</summary>
		///<param name="a_id"> Code identify the item</param>
		/// <returns  >Reference to object</returns>
		public new MDBNote this[int a_id]
		{
			get
			{
				return base[a_id];
			}
		}
		/// <summary>
		/// Ritorna l'indice della nota selezionata. Se non trovato ritorna -1
		/// </summary>
		/// <param name="a_id"></param>
		/// <returns></returns>
		internal int IndexByCode(int a_id)
		{
			// Linear scan. Returns the position of the first note with that Id, or -1 when none
			// matches.
			for (int i = 0; i < Count; i++)
			{
				if (a_id == this[i].Id) return i;
			}
			return -1;
		}
		protected override string GetIndexingProperty(MDBNote a_Element)
		{
			// Items are keyed by Id as text, for example Id 42 is keyed "42".
			return a_Element.Id.ToString();
		}
	}
}
