/*
 * Loads every $$NOTES_TYPES row through the application's table object, sorted by DESCRIZIONE
 * ascending, into MDBNoteType items, and finds items by ID.
 */
using System;
using System.Data;
using TelneVia.DbProviderModels;

namespace TelneVia
{
	public class MDBNotesTypes : MDBCollection<MDBNoteType>
	{
		public MDBNotesTypes()
		{

		}

		public MDBNotesTypes(MDBApplication a_Application)
		{
			try
			{
				MDBTable t = a_Application.GetTable("$$NOTES_TYPES", false);

				t.Fill(new GetData_Par() { Sort = a_Application.DbProvider.ValidateName("DESCRIZIONE") + " asc" });

				foreach (DataRow r in t.Rows)
				{
					this.Add(new MDBNoteType(a_Application, r));
				}
			}
			catch (MDBException prex)
			{
				throw new MDBException("[MDBNotesTypes]: can't load records", prex);
			}
			catch (Exception ex)
			{
				throw new MDBException("[MDBNotesTypes]: can't load records", ex);
			}

		}

		/// <summary>
		/// Linear scan returning the first item whose ID equals a_nID, or null; items with a null
		/// ID never match.
		/// </summary>
		public MDBNoteType GetItemById(int a_nID)
		{
			foreach (MDBNoteType itm in this)
			{
				if (itm.ID == a_nID)
				{
					return itm;
				}
			}
			return null;
		}

	}
}
