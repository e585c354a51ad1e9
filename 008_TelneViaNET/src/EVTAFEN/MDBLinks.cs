/*
 * Builds collections of MDBLink objects in two ways. One constructor reads the $$Links rows whose
 * LinkType is CLDA, sorted by FromTable then LinkName, and wraps each row in an MDBLink. The other
 * picks, from the application's loaded Links, those whose source table matches a given table by
 * name. Both keep the application for later use and turn any failure into an MDBException with the
 * same message.
 */
using System;
using System.Data;

namespace TelneVia
{
	/// <summary>
	/// Summary description for MDBLinks.
	/// </summary>
	public class MDBLinks : MDBCollection<MDBLink>
	{
		private MDBApplication m_Application;
		
		public MDBLinks()
		{}
		
		public MDBLinks(MDBApplication a_Application)
		{
			try
			{
                // Filter and sort pass every name and value through the provider's ValidateName
                // and ValidateValue helpers rather than embedding them raw.
                DbProviderModels.GetData_Par getData_Par = new DbProviderModels.GetData_Par()
                {
                    Filter =
                        string.Format("{0}={1}",
                        a_Application.DbProvider.ValidateName("LinkType"),
                        a_Application.DbProvider.ValidateValue("CLDA")),
                        Sort = string.Format("{0},{1}", a_Application.DbProvider.ValidateName("FromTable"), a_Application.DbProvider.ValidateName("LinkName"))
                };

                MDBTable links = new MDBTable(a_Application, "$$Links",false);
				links.Fill(getData_Par);

				foreach(DataRow row in links.Rows)
				{
					Add(new MDBLink(a_Application,row));
				}

				m_Application = a_Application;
			}
			catch (MDBException exc)
			{
				throw new MDBException("[MDBLinks]: can't read links from database",exc);
			}
			catch (System.Exception exc)
			{
				throw new MDBException("[MDBLinks]: can't read links from database",exc);
			}
		}		
	
		public MDBLinks(MDBTable a_FromTable, MDBApplication a_Application)
		{
			try
			{
				// The null check sits inside the try, so callers receive it wrapped in the generic
				// "can't read links" MDBException.
				if (a_FromTable==null)
				{
					throw new MDBException("MDBLinks.ctor: argument 'a_FromTable' cann't be null.");
				}

				foreach (MDBLink link in a_Application.Links)
				{
					// Links whose FromTable resolves to null are skipped, and the name match
					// ignores case.
					if (link.FromTable!=null && String.Compare(link.FromTable.Name,a_FromTable.Name,true)==0)
					{
						Add(link);
					}
				}

				m_Application = a_Application;
			}
			catch (MDBException exc)
			{
				throw new MDBException("[MDBLinks]: can't read links from database",exc);
			}
			catch (System.Exception exc)
			{
				throw new MDBException("[MDBLinks]: can't read links from database",exc);
			}
		}

		/// <summary>
		/// Returns the link Name as the value this collection indexes links by.
		/// </summary>
		protected override string GetIndexingProperty(MDBLink a_Link)
		{
			return a_Link.Name;
		}
		
		public MDBApplication Application
		{	
			get { return m_Application; }	
		}
			
		public new MDBLink this[string a_sName]
		{
			get { return base[a_sName]; }
		}
	}

}
