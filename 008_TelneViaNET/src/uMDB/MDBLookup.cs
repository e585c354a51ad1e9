/*
 * Holds the lookup definition of one column: a plain query, an optional parametric template and an
 * ordering, read from a metadata row and written back to $$ListaCampi. A lookup is parametric when
 * its OrigineValoriEdit value is present, and the template then feeds parameter parsing, row
 * counting and the data provider. Parameters and data providers are created lazily and cached. The
 * Query and TemplateQuery setters switch between the two modes and reset the cached parameters.
 */
using System;
using System.Data;

namespace TelneVia
{
	/// <summary>
	/// Summary description for MDBLookups.
	/// </summary>
	public class MDBLookup
	{
		private MDBApplication m_Application;
		private MDBColumn m_Column;
		private MDBLookupDataProvider m_DataProvider;
		private MDBLookupDataProvider m_DataProviderView;
		private string m_sQuery;
		private string m_sTemplateQuery;
		private string m_sOrder;
		private MDBLookupParameters m_LookupParameters;
		private bool m_bIsParametric;

		internal MDBLookup(MDBApplication a_Application, MDBColumn a_Column, DataRow a_row)
		{
			m_Application = a_Application;
			m_Column = a_Column;

			// Without an edit template the lookup is plain; otherwise both queries are kept and
			// the template drives parametric use.
			if (a_row["OrigineValoriEdit"] == null || a_row["OrigineValoriEdit"] == DBNull.Value || String.IsNullOrEmpty(a_row["OrigineValoriEdit"].ToString()))
			{
				m_sQuery = a_row["OrigineValori"].ToString();
			}
			else
			{
				m_sQuery = a_row["OrigineValori"].ToString();
				m_sTemplateQuery = a_row["OrigineValoriEdit"].ToString();
				m_bIsParametric = true;
			}
			// DISTINCT is added after the first select unless "distinct" appears anywhere, e.g.
			// "SELECT CODICE, DESCRIZIONE FROM T" becomes "select distinct CODICE, DESCRIZIONE
			// FROM T", with the keyword rewritten in lower case.
			if (m_sQuery.HasValue() && !m_sQuery.ToLower().Contains("distinct"))
			{
				int selectOccurente = m_sQuery.ToLower().IndexOf("select");
				if (selectOccurente >= 0)
				{
					string before = m_sQuery.Substring(0, selectOccurente);
					// Skips the six letters of select and keeps the rest of the string.
					string after = m_sQuery.Substring(selectOccurente + 6, m_sQuery.Length - before.Length - 6);
					m_sQuery = string.Format("{0}select distinct{1}",before ,after);
				}
			}
			if (a_row["OrigineValoriOrder"] != null || a_row["OrigineValoriOrder"] != DBNull.Value || string.IsNullOrEmpty(a_row["OrigineValoriOrder"].ToString()))
			{
				m_sOrder =  a_row["OrigineValoriOrder"].ToString();
			}
			
		}

		internal MDBLookup(MDBApplication a_Application, MDBColumn a_Column)
		{
			m_Application = a_Application;
			m_Column = a_Column;
		}
		
		public MDBApplication Application
		{	
			get { return m_Application; }	
		}
		
		public MDBColumn Column
		{	
			get { return m_Column; }	
		}
		
		public int RowsCount
		{
			get
			{
				string query = m_sQuery;

				if (m_bIsParametric)
				{
					// Parametric lookups fill the template from m_LookupParameters, the same set
					// the Parameters property returns.
					query = MDBQueryGenerator.Generate(m_sTemplateQuery, m_LookupParameters);
				}

				// This check sits outside the try, so it is not rewrapped as "can't read count".
				if (string.IsNullOrEmpty(query))
				{
					throw new MDBException(this, "can't read count. Lookup query is empty");
				}

				try
				{
					// The query becomes a derived table, "select count(*) from (select distinct
					// ...) Lookup"; a null or DBNull result counts as 0.
					string count = "select count(*) from " + "(" + query + ") Lookup";

					object qScalar = m_Application.DbProvider.ExecuteScalar(count);

					if (qScalar == null || qScalar == DBNull.Value)
					{
						return 0;
					}

					return int.Parse(qScalar.ToString());
				}
				catch (System.Exception exc)
				{
					throw new MDBException(this, "can't read count", exc);
				}
			}
		}
		
		public bool IsParametric
		{
			get { return m_bIsParametric; }
		}
			
		public bool HaveParameters
		{
			get
			{
				if (!IsParametric)
				{
					return false;
				}

				LookupQueryGenerator qGen = new LookupQueryGenerator(Column.Class);
				return qGen.IsQueryParametric(m_sTemplateQuery);
			}
		}
			
		public MDBLookupParameters Parameters
		{	
			get 
			{
				if (!m_bIsParametric)
				{
					return null;
				}

				// Parsed on first use and kept until the Query or TemplateQuery setter clears it.
				if (m_LookupParameters == null)
				{
					LookupQueryGenerator	qGen = new LookupQueryGenerator(Column.Class);
					m_LookupParameters		= qGen.ParseQuery(m_sTemplateQuery);
				}
				return m_LookupParameters;
			}
		}
		
		public MDBLookupDataProvider DataProvider
		{	
			get 
			{
				if (m_DataProvider == null)
				{
					// Uses the template for parametric lookups and the plain query otherwise; the
					// instance is created once.
					m_DataProvider = new MDBLookupDataProvider(m_Application, m_Column, m_bIsParametric ? m_sTemplateQuery : m_sQuery, m_bIsParametric);
				}
				return m_DataProvider;
			}	
		}
		public MDBLookupDataProvider DataProviderViewLookUp
		{
			get
			{
				if (m_DataProviderView == null)
				{
					// Always built from the plain query as a non-parametric provider, even for
					// parametric lookups.
					m_DataProviderView = new MDBLookupDataProvider(m_Application, m_Column, m_sQuery, false);
				}
				return m_DataProviderView;
			}
		}

		public string KeyColumnName
		{	
			get { return "CODICE"; }	
		}

		public string Order
		{
			get
			{
				return m_sOrder;
			}

			set
			{
				// An ordering is accepted only when a plain query exists, and the field changes
				// only after the database write, inside the same transaction.
				if (string.IsNullOrEmpty(Query))
				{
					throw new MDBException(this, "Query field must be filled");
				}
				try
				{
					Application.DbProvider.BeginTransaction();

					UpdateField("OrigineValoriOrder", value);

					m_sOrder = value;

					Application.DbProvider.CommitTransaction();
				}
				catch (System.Exception exc)
				{
					Application.DbProvider.RollbackTransaction();
					throw new MDBException(this, "field update error", exc);
				}
			}
		}

		public string ValueColumnName
		{	
			get { return "DESCRIZIONE"; }	
		}
		
		public string Query
		{	
			get { return m_sQuery; }
			set 
			{
				try
				{
					// A rejection is raised inside the try, so it surfaces as "field update
					// error"; the three column writes share one transaction, and in-memory state
					// moves to plain mode only after all of them succeed.
					if(IsParametricQuery(value))
					{
throw new MDBException(this, "invalid property value. Query must be non parametric");
					}

					Application.DbProvider.BeginTransaction();
					
					UpdateField("OrigineValori", value);
					UpdateField("OrigineValoriEdit", string.Empty);
					UpdateField("OrigineValoriOrder", string.Empty);

					m_sQuery = value;
					m_sTemplateQuery = string.Empty;
					m_sOrder = string.Empty;
					m_LookupParameters = null;
					m_bIsParametric = false;

					Application.DbProvider.CommitTransaction();
				}
				catch (System.Exception exc)
				{
					Application.DbProvider.RollbackTransaction();
					throw new MDBException(this, "field update error", exc);
				}
			}	
		}

		public string TemplateQuery
		{
			get {return m_sTemplateQuery;}
			set 
			{
				try
				{
					// Only OrigineValoriEdit is written and no transaction is opened; the plain
					// query is emptied in memory.
					if(!IsParametricQuery(value))
					{
						throw new MDBException(this, "invalid property value. Query must be parametric");
					}

					UpdateField("OrigineValoriEdit", value);									

					m_sTemplateQuery = value;
					m_sQuery = string.Empty;
					m_LookupParameters = null;
					m_bIsParametric = true;
				}
				catch (System.Exception exc)
				{
					throw new MDBException(this, "field update error", exc);
				}
			}
		}

		/// <summary>
		/// Returns true when "[*" is later followed by "]", or "{{" by "}}": "where A=[*Code]" and
		/// "where A={{x}}" are parametric, while "select a from t" is not.
		/// </summary>
		private bool IsParametricQuery(string a_sTamplateQuery)
		{
			if (a_sTamplateQuery.IndexOf("[*") == -1 || a_sTamplateQuery.IndexOf("]", a_sTamplateQuery.IndexOf("[*")) == -1)
			{
				if (a_sTamplateQuery.IndexOf("{{") == -1 || a_sTamplateQuery.IndexOf("}}", a_sTamplateQuery.IndexOf("{{")) == -1)
				{
					return false;
				}
			}
			return true;
		}

		private void UpdateField(string a_sField, object a_Value)
		{
			try
			{
				DbBaseProvider dbProvider = m_Application.DbProvider;

				// Targets the $$ListaCampi row whose NomeTabella and NomeCampo match this column's
				// table and name.
				string where = string.Format("{0}={1} and {2}={3}", 
					dbProvider.ValidateName("NomeTabella"), 
					dbProvider.ValidateValue(m_Column.Table.Name),
					dbProvider.ValidateName("NomeCampo"),
					dbProvider.ValidateValue(m_Column.Name));
				
				dbProvider.UpdateField("$$ListaCampi", a_sField, a_Value, where);
			}
			catch (System.Exception exc)
			{
				throw new MDBException(this, string.Format("error field [{0}] updating",a_sField) ,exc);
			}
		}
	}
}
