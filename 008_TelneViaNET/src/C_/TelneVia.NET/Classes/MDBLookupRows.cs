/*
 * Builds SQL text around a lookup provider's template query, runs it through the application's
 * database provider and keeps the resulting rows as MDBLookupRow objects in an in-memory list,
 * read by position, by key or by enumeration. Four Load overloads cover a filtered and sorted
 * page, a page of a parameterised template filled in by MDBQueryGenerator, a single key, and a
 * single key or key list against a parameterised template. Each overload empties the list before
 * running its query, so the list only ever holds the last load's rows. Errors raised while the
 * query is built or run are rethrown wrapped in an MDBException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Dapper;
using TelneVia.DbProviderModels.MultiSelect;

namespace TelneVia
{
	public class MDBLookupRows : IEnumerable<MDBLookupRow>
	{
		MDBApplication m_Application;
		List<MDBLookupRow> m_Collection;
		/// <summary>
		/// Supplies the template query, filters and ordering; Load(int, int) also writes a default
		/// ordering back into it.
		/// </summary>
		MDBLookupDataProvider m_Provider;

		#region costructors

		internal MDBLookupRows(MDBApplication a_Application, MDBLookupDataProvider a_Provider)
		{
			this.m_Application = a_Application;
			this.m_Provider = a_Provider;
			this.m_Collection = new List<MDBLookupRow>();
		}

		public MDBLookupDataProvider DataProvider => m_Provider;

		#endregion costructors

		#region load data

		internal void Load()
		{
			Load(0, 0);
		}

		/// <summary>
		/// Query shape: select * from (template + Filter) q where 1=1 [and ExternalFilter] [and
		/// class-filter clause] ORDER BY column, plus paging when p_take is not 0. Filter is
		/// appended inside the parentheses, so it acts on the template itself, while the other
		/// clauses act on the wrapped result q.
		/// </summary>
		internal void Load(int p_skip, int p_take)
		{
			string query_multiselect = null;
			#region Validazioni Input

			// Checked before the list is cleared, so a missing query leaves the previous rows in
			// place.
			if (string.IsNullOrEmpty(m_Provider.TemplateQuery))
				throw new MDBException(this, "lookup query is missing");

			#endregion

			this.m_Collection.Clear();

			try
			{
				//Gestione filtro:
				string filter = string.Empty;
				if (!string.IsNullOrEmpty(m_Provider.Filter))
				{
					// Case-sensitive test for lowercase 'where ' anywhere in the text: 'a=1'
					// becomes ' where a=1', while text that already holds 'where ' is used
					// unchanged.
					if (m_Provider.Filter.IndexOf("where ") == -1)
						filter = string.Format(" where {0}", m_Provider.Filter);
					else
						filter = m_Provider.Filter;
				}

				//-------------------------------------------------
				//Gestione ordine
				string sOrdering = string.Empty;

				//Seleziono come ordinamento di default la colonna DESCRIZIONE
				if (!m_Provider.Ordering.HasValue())
				{
					// This writes into the shared provider, so the default persists for later
					// loads and the ordering checks below see a value.
					m_Provider.Ordering = "DESCRIZIONE";
				}

				//Applico l'ordinamento
				if (!string.IsNullOrEmpty(m_Provider.Ordering))
				{
					String m_ProviderOrdering = m_Provider.Ordering;
					// A ' desc' only counts when it is found after position 0; e.g. 'NOME desc'
					// gives iDesc 4, the column part 'NOME' with its spaces removed, and DESC in
					// the clause.
					int iDesc = m_Provider.Ordering.ToLower().IndexOf(" desc");
					if (iDesc > 0)
					{
						m_ProviderOrdering = m_Provider.Ordering.Substring(0, iDesc).Replace(" ", "");
					}

					//Pulisco il campo prima del controllo sulla presenza del campo 
					//si rischia, in caso di campo con charset sporchi, di non trovare il campo su cui ordinare
					m_ProviderOrdering = m_ProviderOrdering.RemoveChars(@"[]"" ".ToCharArray());

					// E.g. 'NOME desc' yields ' ORDER BY ' + Vn("NOME") + ' DESC'; without ' desc'
					// the direction slot stays empty and the database's default direction applies.
					sOrdering = string.Format(" ORDER BY {0} {1}", m_Application.Vn(m_ProviderOrdering), (iDesc > 0 ? "DESC" : ""));
				}

				//-------------------------------------------------
				//Gestione filtro esterno
				string innerFilter = "1=1";
				// innerFilter starts as 1=1 so each clause added here and below can simply be
				// joined with AND.
				if (!string.IsNullOrEmpty(m_Provider.ExternalFilter))
				{
					innerFilter += " AND (" + m_Provider.ExternalFilter + ")";
				}

				//-------------------------------------------------
				//Gestione filtro delle classi
				if (!string.IsNullOrEmpty(m_Provider.ClassFilter))
				{
					// For TagBox columns the matching tag values are fetched first: the join query
					// selects the column's values for rows passing ClassFilter, each
					// comma-separated value is split apart, and CODICE is then restricted to the
					// collected list.
					if (DataProvider.Column.VisualizationType == EColumnVisualizationType.TagBox)
					{
						var multiselectapimodel = new MultiSelectQueryApiModel
						{
							filter = m_Provider.ClassFilter,
							s_table = DataProvider.Column.Table.Name,
							tag_columns = new List<string> { DataProvider.Column.Name }
						};
						string joinMultiselectQuery = m_Application.DbProvider.GetJoinMultiselectQuery(multiselectapimodel);

						string tagParentColumn = multiselectapimodel.tag_columns.First();

						string query_multiselectFilter = multiselectapimodel.filter;

						string tagParentQuery = (@$"select {tagParentColumn}
											from {m_Application.Vn(DataProvider.Column.Table.Name)}
											{joinMultiselectQuery} where {query_multiselectFilter}");

						IEnumerable<string> tagParentColumnValuesList = m_Application.db.GetData<string>(tagParentQuery);
						var resultList = new List<object>();
						foreach (var value in tagParentColumnValuesList)
						{
							// Rows whose tag column is null add no values.
							if (value is null)
							{
								continue;
							}
							// Outer commas are stripped before splitting, e.g. ',A,B,' gives 'A'
							// and 'B'; values repeated across rows are kept as duplicates.
							String[] multiSelectStringList = value.ToString().TrimStart(',').TrimEnd(',').Split(',');
							List<object> multiSelectObjectList = multiSelectStringList.ToList().Cast<Object>().ToList();
							resultList.AddRange(multiSelectObjectList);
						}
						innerFilter += " and " + m_Application.Vn("CODICE") + @$" in
										(
											{ m_Application.ValidateValueListObj(resultList)}
										)";
					}
					else
					{
						var classApiModel = new MultiSelectQueryApiModel
						{
							filter = m_Provider.ClassFilter,
							s_table = DataProvider.Column.Table.Name
						};

						string joinMultiselectQuery = m_Application.DbProvider.GetJoinMultiselectQuery(classApiModel);
						string fromClause = $"\tfrom {m_Application.Vn(DataProvider.Column.Table.Name)}\r\n\t\t\t\t\t\t\t\t\t\t{joinMultiselectQuery} where {m_Provider.ClassFilter}";

						// With a join, the subquery reuses fromClause (from table, join, where
						// ClassFilter); without one it is a plain from table where ClassFilter.
						if (joinMultiselectQuery.HasValue())
						{
							innerFilter += string.Format(" and {0} in (select {1} {2} )",
								m_Application.Vn("CODICE"),
								m_Application.Vn(DataProvider.Column.FieldName),
								fromClause);
						}
						else
						{
							innerFilter += string.Format(" and {0} in (select {1} from {2} where {3})",
								m_Application.Vn("CODICE"),
								m_Application.Vn(DataProvider.Column.FieldName),
								m_Application.Vn(DataProvider.Column.Table.Name),
								m_Provider.ClassFilter);
						}
					}
				}
				else if (
					DataProvider.Column.VisualizationType == EColumnVisualizationType.TagBox
					&& m_Provider.Ordering.HasValue() == true
					&& !m_Provider.Ordering.ToLower().Contains("descrizione"))
				{
					// Trova tutte le colonne menzionate in m_Provider.Ordering, le rimuove gli spazi (inevitabili nella query templatizzata) e le aggiunge come SELECT DISTINCT subito dopo il primo campo
					var columnList = string.Join(", ",
						m_Provider.Ordering
							.Split(',') // Dividi per virgole
							.Select(segment => Regex.Replace(segment, @"\s+(asc|desc)\b", "", RegexOptions.IgnoreCase).Trim())
							.Where(s => s.Length > 0) // Rimuove eventuali entries vuote
					);
					// For TagBox without ClassFilter and with ordering not on DESCRIZIONE, the
					// ordering columns are added to the template's select distinct list so the
					// outer ORDER BY can reach them through q. E.g. 'NOME desc, ETA' gives
					// columnList 'NOME, ETA' and 'select distinct NOME, ETA, ...'. Replace is
					// case-sensitive and hits every occurrence of the lowercase text.
					query_multiselect = m_Provider.TemplateQuery.Replace("select distinct", $@"select distinct {columnList},");
				}

				//-------------------------------------------------
				//Applicazione filtro mediante la sintassi di WHERE
				string sFilter = string.Format(@"select * from ({0}{1})q where {2} {3} ", 
					query_multiselect.HasValue() ? query_multiselect : m_Provider.TemplateQuery,
					filter,
					innerFilter,
					sOrdering
				);

				//-------------------------------------------------
				// Applicazione limiti di selezione

				//1) take= 0 -> non applico limiti

				if (p_take != 0)
				{
					// Paging only applies when p_take is not 0, and p_skip alone is ignored. SQL
					// Server's OFFSET needs an ORDER BY, which sOrdering provides here.
					switch (m_Application.DbProvider.DbProvider)
					{
						case EDbProvider.MSSqlServer:
							// E.g. skip 20 and take 10 give OFFSET 20 ROWS FETCH NEXT 10 ROWS
							// ONLY; PostgreSQL gets limit 10 offset 20.
							sFilter += string.Format(@" OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY", p_skip, p_take);
							break;
						case EDbProvider.PostgreSql:
							sFilter += string.Format(" limit {0} offset {1} ", p_take, p_skip);
							break;
						// Other providers fail here, and the catch below wraps the error.
						default: throw new NotImplementedException();
					}
				}

				DataTable dt = m_Application.DbProvider.GetTableData(sFilter);
				foreach (DataRow dr in dt.Rows)
				{
					// Each DataRow becomes an MDBLookupRow that keeps a back-reference to this
					// collection.
					this.m_Collection.Add(new MDBLookupRow(this.m_Application, this, dr));
				}
			}
			catch (MDBException ex)
			{
				// Both handlers wrap with the same message, so callers get one MDBException whose
				// inner exception holds the cause.
				throw new MDBException(this, "data loading error", ex);
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "data loading error", ex);
			}
		}

		/// <summary>
		/// Paging works as above, but the template is first filled in from a_Parameters by
		/// MDBQueryGenerator, and Filter and ExternalFilter are merged into one where clause on q.
		/// No default ordering and no class filter are applied.
		/// </summary>
		internal void Load(MDBLookupParameters a_Parameters, int p_skip, int p_take)
		{
			#region Validazioni Input

			// Unlike Load(object, MDBLookupParameters), this overload also requires IsInitialized.
			if (a_Parameters == null || !a_Parameters.IsInitialized)
				throw new MDBException(this, "lookup parameters were not initialized");

			if (string.IsNullOrEmpty(m_Provider.TemplateQuery))
				throw new MDBException(this, "lookup query is missing");

			#endregion

			this.m_Collection.Clear();

			try
			{

				string sFilter = string.Empty;

				//prendo il valore del filtro sulle classi...
				if (!string.IsNullOrEmpty(m_Provider.Filter))
				{
					if (m_Provider.Filter.IndexOf("where ") == -1)
						sFilter = string.Format(" where {0}", m_Provider.Filter);
					else
						sFilter = m_Provider.Filter;
				}

				if (!string.IsNullOrEmpty(m_Provider.ExternalFilter))
				{
					// If Filter produced no 'where', ExternalFilter alone becomes the where
					// clause; otherwise it is appended with and, e.g. ' where a=1 and b=2 '.
					if (sFilter.IndexOf("where") == -1)
						sFilter = string.Format(" where {0}", m_Provider.ExternalFilter);
					else
						sFilter += string.Format(" and {0} ", m_Provider.ExternalFilter);
				}

				//prendo il valore dell'ordinamento...
				string ordering = string.Empty;
				if (!string.IsNullOrEmpty(m_Provider.Ordering))
				{
					string ordering2 = m_Application.Vn(m_Provider.Ordering);
					// E.g. 'NOME desc' gives nDesc 4, so only 'NOME' goes through Vn. The clause
					// becomes ' order by replace(..., ' ', '') desc', which sorts on the value
					// with its spaces removed.
					int nDesc = m_Provider.Ordering.ToLower().IndexOf(" desc");
					if (nDesc > 0)
					{
						ordering2 = m_Application.Vn(m_Provider.Ordering.Substring(0, nDesc));
					}
					ordering = string.Format(" order by replace({0},' ','') {1}", ordering2, (nDesc > 0 ? "desc" : ""));
				}



				string sResult = MDBQueryGenerator.Generate(m_Provider.TemplateQuery, a_Parameters);
				if (m_Application.DbProvider.DbProvider == EDbProvider.MSSqlServer)
				{
					sResult = string.Format("select * from ({0})q {1} {2}", sResult, sFilter, ordering);
				}
				else
				{
					sResult = string.Format("select * from ({0})q {1} {2}", sResult, sFilter, ordering);
				}

				if (p_take != 0)
				{
					switch (m_Application.DbProvider.DbProvider)
					{
						case EDbProvider.MSSqlServer:
							// SQL Server rejects OFFSET without ORDER BY, so an empty ordering
							// gets the no-op ORDER BY (SELECT NULL).
							if (string.IsNullOrEmpty(ordering))
								sResult += " ORDER BY (SELECT NULL)";
							sResult += string.Format(@" OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY", p_skip, p_take);
							break;
						case EDbProvider.PostgreSql:
							sResult += string.Format(" limit {0} offset {1} ", p_take, p_skip);
							break;
						default: throw new NotImplementedException();
					}
				}

				DataTable dt = m_Application.DbProvider.GetTableData(sResult);


				foreach (DataRow dr in dt.Rows)
				{
					this.m_Collection.Add(new MDBLookupRow(this.m_Application, this, dr));
				}
			}
			catch (MDBException ex)
			{
				throw new MDBException(this, "data loading error", ex);
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "data loading error", ex);
			}
		}

		/// <summary>
		/// Loads the rows whose CODICE equals the key, with the template wrapped under the alias LT
		/// and the key passed through ValidateValue. Unlike the other overloads, it does not check
		/// for a missing template first.
		/// </summary>
		internal void Load(object a_Key)
		{
			try
			{
				this.m_Collection.Clear();

				string sResult = string.Format(@"select * from ({0}) as {2} where {3}={1}",
					m_Provider.TemplateQuery,
					m_Application.DbProvider.ValidateValue(a_Key),
					m_Application.DbProvider.ValidateName("LT"),
					m_Application.DbProvider.ValidateName("CODICE"));

				DataTable dt = m_Application.DbProvider.GetTableData(sResult);
				foreach (DataRow dr in dt.Rows)
				{
					this.m_Collection.Add(new MDBLookupRow(this.m_Application, this, dr));
				}
			}
			catch (MDBException ex)
			{
				throw new MDBException(this, "data loading error", ex);
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "data loading error", ex);
			}
		}

		/// <summary>
		/// A string key that both starts and ends with a comma is read as a list: ',3,7,' gives '3'
		/// and '7' and an in(...) filter on CODICE. Any other key, including 'A,B' without outer
		/// commas, is matched with =.
		/// </summary>
		internal void Load(object a_Key, MDBLookupParameters a_Parameters)
		{
			#region Validazione parametri

			// Only null is rejected here; IsInitialized is not checked.
			if (a_Parameters == null)
				throw new MDBException(this, "lookup parameters were not initialized");

			if (string.IsNullOrEmpty(m_Provider.TemplateQuery))
				throw new MDBException(this, "lookup query is missing");

			#endregion

			try
			{
				m_Collection.Clear();

				string sResult = MDBQueryGenerator.Generate(m_Provider.TemplateQuery, a_Parameters);

				string sQuery = null;

				if (a_Key is string && a_Key.ToString().StartsWith(",") && a_Key.ToString().EndsWith(","))
				{
					var keyList = a_Key.ToString().TrimStart(',').TrimEnd(',').Split(',').ToList().Cast<Object>().ToList();
					sQuery = string.Format(@"select * from ({0}) as {2} where {3} in({1})",
						sResult,
						m_Application.ValidateValueListObj(keyList),
						m_Application.DbProvider.ValidateName("LT"),
						m_Application.DbProvider.ValidateName("CODICE"));
				}
				else
				{
					sQuery = string.Format(@"select * from ({0}) as {2} where {3} ={1}",
						sResult,
						m_Application.DbProvider.ValidateValue(a_Key),
						m_Application.DbProvider.ValidateName("LT"),
						m_Application.DbProvider.ValidateName("CODICE"));
				}

				DataTable dt = m_Application.DbProvider.GetTableData(sQuery);
				foreach (DataRow dr in dt.Rows)
				{
					this.m_Collection.Add(new MDBLookupRow(this.m_Application, this, dr));
				}
			}
			catch (MDBException ex)
			{
				// The messages here name MDBLookupDataProvider and leave out the source object
				// that the other overloads pass.
				throw new MDBException("[MDBLookupDataProvider]: data loading error", ex);
			}
			catch (Exception ex)
			{
				throw new MDBException("[MDBLookupDataProvider]: data loading error", ex);
			}
		}

		/// <summary>
		/// Empties the rows without touching the provider.
		/// </summary>
		public void Clear()
		{
			this.m_Collection.Clear();
		}

		#endregion load data

		#region properties and indexers

		public int IndexOf(MDBLookupRow a_Row)
		{
			return m_Collection.IndexOf(a_Row);
		}

		public int Count
		{
			get { return m_Collection.Count; }
		}

		/// <summary>
		/// A bad index raises List's ArgumentOutOfRangeException.
		/// </summary>
		public MDBLookupRow this[int a_nIndex]
		{
			get { return m_Collection[a_nIndex]; }
		}

		/// <summary>
		/// Linear search that returns the first row whose Key.Equals the argument, or null when
		/// none matches. Equals on boxed values is type-sensitive, so int 5 does not match string
		/// "5".
		/// </summary>
		public MDBLookupRow this[object a_Key]
		{
			get
			{
				foreach (MDBLookupRow oRow in m_Collection)
				{
					if (oRow.Key.Equals(a_Key))
						return oRow;
				}
				return null;
			}
		}

		public IEnumerator<MDBLookupRow> GetEnumerator()
		{
			return this.m_Collection.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.m_Collection.GetEnumerator();
		}
		#endregion

	}
}
