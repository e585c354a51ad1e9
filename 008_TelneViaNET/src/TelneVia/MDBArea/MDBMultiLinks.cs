using System;
using System.Data;

namespace TelneVia
{
	/// <summary>
	/// This collection contains all MDBMultiLink instances for the given MDBApplication
	/// </summary>
	public class MDBMultiLinks : MDBCollection<MDBMultiLink>
	{
		/// <summary>
		/// Read multilinks from the database using '$$Multilinks' table.
		/// </summary>
		/// <param name="a_Application">
		/// MDBApplication object
		/// </param>
		public MDBMultiLinks (MDBApplication a_Application)
		{
			// Loads every $$Multilinks row. Any failure, including a single bad row, aborts the
			// load as MDBException.
			try
			{
				MDBTable tRead = new MDBTable (a_Application, "$$Multilinks", false);
				tRead.Fill ();
				
				foreach(DataRow tRow in tRead.Rows)
				{	
					Add (new MDBMultiLink (a_Application, tRow));
				}

				// Assigned only after all rows have loaded.
				m_Application = a_Application;
			}
			catch (MDBException e)
			{
				throw new MDBException ("[MDBMultiLinks]: can't read links from database", e);
			}
			catch (Exception e)
			{
				throw new MDBException ("[MDBMultiLinks]: can't read links from database", e);
			}
		}
		
		/// <summary>
		/// Return the ID field of the instance of the MDBMultiLink in input.
		/// </summary>
		/// <param name="a_Element">
		/// the instance of the MDBMultiLink
		/// </param>
		/// <returns></returns>
		protected override string GetIndexingProperty (MDBMultiLink a_Element)
		{
			// Elements are indexed by ID as a string, so the lookup key for ID 12 is "12".
			return a_Element.ID.ToString();
		}
		
		/// <summary>
		/// Returns the application passed as argument in constructor.
		/// </summary>
		public MDBApplication Application
		{
			get{return m_Application;}
		}

		private MDBApplication m_Application;
	}
}
