/*
 * Wraps the query of one lookup column together with an MDBLookupRows collection it owns, which is
 * created with this provider as its parent. The Load overloads hand paging values, parameters or a
 * key straight to the rows, and key loads return the first loaded row or null. GetValue and Count
 * then work on whatever rows the last load left.
 */
using System;

namespace TelneVia
{
	/// <summary>
	/// Summary description for MDBLookupDataProvider.
	/// </summary>
	public class MDBLookupDataProvider 
	{
		private MDBApplication			m_Application;
		private MDBColumn				m_Column;
		private MDBLookupRows			m_Rows;
		private string					m_sTemplateQuery;
		private bool					m_bIsParametric;
		private string					m_sFilter;
		private string					m_sExternalFilter;		
		private string					m_sClassFilter;
		private	string					m_sOrdering;

		internal MDBLookupDataProvider(MDBApplication a_Application, MDBColumn a_Column, string a_sTemplateQuery, bool a_bIsParametric)
		{
			m_Application	    = a_Application;
			m_Column		    = a_Column;
			m_Rows			    = new MDBLookupRows(a_Application, this);
			m_sTemplateQuery	= a_sTemplateQuery;
			m_bIsParametric 	= a_bIsParametric;
		}

		public MDBApplication Application
		{	
			get { return m_Application; }	
		}
		
		public MDBColumn Column
		{	
			get { return m_Column; }	
		}
		
		public MDBLookupRows Rows
		{	
			get { return m_Rows; }	
		}
		
		public void Load()
		{
			m_Rows.Load();
		}

        public void Load(int p_skip, int p_take)
        {
            m_Rows.Load(p_skip, p_take);
        }

        public void Load(MDBLookupParameters a_Parameters)
        {
            // Passes 0 for both skip and take.
            m_Rows.Load(a_Parameters, 0, 0);
        }

        public void Load(MDBLookupParameters a_Parameters, int p_skip, int p_take)
        {
            m_Rows.Load(a_Parameters, p_skip, p_take);
        }

        /// <summary>
        /// A null key returns null without touching the loaded rows; otherwise the rows are
        /// reloaded for that key and the first one, if any, is returned.
        /// </summary>
        public MDBLookupRow LoadRow(object a_Key)
        {
            if (a_Key == null)
            {
                return null;
            }
            m_Rows.Load(a_Key);
            if (m_Rows.Count != 0)
            {
                return m_Rows[0];
            }
            return null;

        }

		public MDBLookupRow Load(object a_Key, MDBLookupParameters a_Parameters)
		{
			if (a_Key == null)
			{
				return null;
			}
            m_Rows.Load(a_Key, a_Parameters);
			if(m_Rows.Count!=0)
			{
				return m_Rows[0];
			}
			return null;
		}
		
		/// <summary>
		/// Filter, ExternalFilter, ClassFilter and Ordering are plain stored strings, with no
		/// checks here.
		/// </summary>
		public string Filter
		{	
			get { return m_sFilter; }	
			set { m_sFilter = value; }
		}
		
		public string ExternalFilter
		{	
			get { return m_sExternalFilter; }	
			set { m_sExternalFilter = value; }
		}
		
		public string ClassFilter
		{	
			get { return m_sClassFilter; }	
			set { m_sClassFilter = value; }
		}
		
		public string Ordering
		{	
			get { return m_sOrdering; }	
			set { m_sOrdering = value; }
		}
		
		public int Count
		{	
			get { return m_Rows.Count; }	
		}
		
		internal string TemplateQuery
		{	
			get { return m_sTemplateQuery; }	
		}
		
		public string ValueColumnName
		{	
			get { return "DESCRIZIONE"; }	
		}
		
		/// <summary>
		/// Scans only the rows already loaded and compares with Equals, so types must match: a
		/// boxed int 5 does not equal the string "5"; returns null when no row matches.
		/// </summary>
		public object GetValue(object a_Key)
		{
			foreach (MDBLookupRow row in m_Rows)
			{
				if (row.Key.Equals(a_Key))
				{
					return row.Value;
				}
			}
			
			return null;
		}
	}
}
