/*
 * Builds SQL text and loads records for one MDBClass through its MDBTable. Constructors store the
 * filter and ordering, and some fill the table at once. Load, LoadRow and NewRow fill m_Table
 * through GetData_Par and then rebuild MDBDataRows over it. The query builders read m_sFilter and
 * m_sOrdering, and so do the count properties. Load and RowsCount write the permission filter into
 * m_sFilter itself, so calls made after them see the combined filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Dapper;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using System.Linq;
using System.Threading.Tasks;
using TelneVia;

using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.MultiSelect;





namespace TelneVia
{
	public class MDBClassDataProvider
	{
		private MDBApplication m_Application;
		private MDBDataRows m_Rows;
		private MDBDocuments m_Documents;
		private MDBClass m_Class;
		private MDBTable m_Table;
		/// <summary>
		/// Paging values passed to Fill by Load only; they stay 0 unless set through Skip and Take.
		/// </summary>
		private int m_nSkip;
		private int m_nTake;
		/// <summary>
		/// A bare SQL condition without the "where" keyword; each builder adds " where " only when
		/// this is non-empty.
		/// </summary>
		private string m_sFilter = string.Empty;
		/// <summary>
		/// An order-by list without "order by". When it is empty, GetQuery and Load order by the
		/// key columns in the m_eSortByKey direction.
		/// </summary>
		public string m_sOrdering = string.Empty;
		/// <summary>
		/// Load splits this on commas, so the empty default gives Fields a one-element array
		/// holding an empty string.
		/// </summary>
		public string m_sSelectFields = String.Empty;
		private ESorting m_eSortByKey = ESorting.KeyAsc;


		/// <summary>
		/// Loads nothing. m_Rows stays null, and Rows returns null, until NewRow, Load or LoadRow
		/// runs.
		/// </summary>
		public MDBClassDataProvider(MDBApplication a_Application, MDBClass a_Class)
		{
			m_Application = a_Application;
			m_Class = a_Class;
			m_Table = m_Class.Table;
		}

		/// <summary>
		/// Fills the table right away. a_nSkip and a_nTake go only to this fill, so the Skip and
		/// Take properties still read 0 afterwards.
		/// </summary>
		public MDBClassDataProvider(MDBApplication a_Application, MDBClass a_Class, int a_nSkip, int a_nTake, string a_sFilter, ESorting a_eSorting)
		{
			m_Application = a_Application;
			m_Class = a_Class;
			try
			{
				this.m_sFilter = a_sFilter;
				foreach (var i_Col in m_Class.GetKeyColumns())
				{
					// Only the key column names are joined here; the direction is added once after
					// the list. For keys A and B with KeyAsc the result is "A,B asc", with each
					// name passed through ValidateName.
					this.m_sOrdering += m_Application.DbProvider.ValidateName(i_Col.Name) + ",";
				}

				this.m_sOrdering = this.m_sOrdering.TrimEnd(',');

				this.m_sOrdering += a_eSorting == ESorting.KeyAsc ? " asc" : " desc";
				m_Table = a_Class.Table;
				m_Table.Fill(new GetData_Par() { Skip = a_nSkip, Take = a_nTake, Filter = a_sFilter, Sort = m_sOrdering });
				// The rows are created after the fill so they read the freshly filled table.
				m_Rows = new MDBDataRows(a_Application, a_Class);
			}
			catch (MDBException e) { throw new MDBException(this, "can't load records.", e); }
			catch (Exception e) { throw new MDBException(this, "can't load records.", e); }

		}

		/// <summary>
		/// Takes the ordering text as given and fills with no paging.
		/// </summary>
		public MDBClassDataProvider(MDBApplication a_Application, MDBClass a_Class, string a_sFilter, string a_sOrdering)
		{
			m_Application = a_Application;
			m_Class = a_Class;
			try
			{
				this.m_sFilter = a_sFilter;
				this.m_sOrdering = a_sOrdering;
				m_Table = a_Class.Table;
				m_Table.Fill(new GetData_Par() { Filter = a_sFilter, Sort = a_sOrdering });
				m_Rows = new MDBDataRows(a_Application, a_Class);
			}
			catch (MDBException e) { throw new MDBException(this, "can't load records.", e); }
			catch (Exception e) { throw new MDBException(this, "can't load records.", e); }

		}

		public MDBApplication Application
		{
			get { return m_Application; }
		}

		public MDBDocuments Documents
		{
			get
			{
				if (m_Documents == null)
				{
					m_Documents = new MDBDocuments(this);
				}

				return m_Documents;
			}
		}

		/// <summary>
		/// Ensures m_Rows exists and is bound to the table before a row is added, so the new row
		/// carries the class columns.
		/// </summary>
		public MDBDataRow NewRow()
		{
			if (m_Rows == null)
			{
				m_Rows = new MDBDataRows(m_Application, m_Class);
			}

			if (m_Rows.Count == 0)
			{
				// "1=2" is never true, so this fill brings back no records before Load runs.
				m_Table.Fill(new GetData_Par() { Filter = "1=2" });
				m_Rows.Load();
			}

			MDBDataRow _row = m_Rows.NewRow();
			return _row;

		}

		/// <summary>
		/// Builds a select over the class columns other than geometry columns: all of them, or only
		/// key columns when p_OnlyKey is set. When p_XpoKey is set, all key values are joined into
		/// one text expression aliased __dxpk. A non-empty p_AncheNote adds a count of matching
		/// notes. If no column qualifies, or no key column exists, the Substring calls below throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public string GetLookupEncodedQuery(bool p_XpoKey, bool p_OnlyKey, string p_AncheNote = "")
		{
			string fields = string.Empty;
			string pkFields = string.Empty;
			List<string> pkeys = new List<string>();
			int removeCharLength = 1;
			foreach (MDBColumn col in m_Class.GetColumns())
			{
				if (col.DataType != EColumnDataType.SqlGeometry)
				{
					if (!p_OnlyKey || col.IsKey)
					{
						string colName = m_Application.DbProvider.ValidateName(col.Name);
						fields += string.Format(", {0}", colName);
						if (col.IsKey)
						{
							// Raw field names are kept here for the note join; they do not go
							// through ValidateName.
							pkeys.Add(col.FieldName);

							// With two or more key columns each value gets a "pkN" prefix in the
							// __dxpk text, numbered in key order. A single key gets no prefix.
							string synTag = m_Class.GetKeyColumns().Count > 1 ? "pk" + pkeys.Count.ToString() : "";
							if (m_Application.DbProvider.DbProvider == EDbProvider.PostgreSql)
							{
								// Each PostgreSQL part starts with "||", so two characters are cut
								// at the end instead of one.
								pkFields += string.Format("|| concat('{1}', coalesce(cast({0} as text),''))", colName, synTag);
								removeCharLength = 2;
							}
							else if (m_Application.DbProvider.DbProvider == EDbProvider.MSSqlServer)
							{
								if (col.Real_DataType.FullName == "System.String")
								{
									pkFields += string.Format("+ '{1}' + isnull({0},'')", colName, synTag);
								}
								else if (col.Real_DataType.FullName.Contains("Date"))
								{
									// Convert style 20 writes dates as yyyy-mm-dd hh:mi:ss, so
									// date keys give a fixed text form.
									pkFields += string.Format("+ '{1}' + isnull(convert(nvarchar,{0},20),'')", colName, synTag);
								}
								else
								{
									pkFields += string.Format("+ '{1}' + isnull(convert(nvarchar,{0}),'')", colName, synTag);
								}
							}
							else
							{
								// Providers other than PostgreSQL and SQL Server get the same SQL
								// Server-style expression as non-string, non-date columns.
								pkFields += string.Format("+ '{1}' + isnull(convert(nvarchar,{0}),'')", colName, synTag);
							}


						}
					}
				}

			}
			// Drops the leading comma. For two MSSQL keys A (string) and B (int), pkFields turns
			// from "+ 'pk1' + isnull(A,'')+ 'pk2' + isnull(convert(nvarchar,B),'')" into the same
			// text without its first "+".
			fields = fields.Substring(1);
			pkFields = pkFields.Substring(removeCharLength); //tolgo +

			string filter = (string.IsNullOrEmpty(m_sFilter)) ? string.Empty : " where " + m_sFilter;

			string tableName = m_Application.DbProvider.ValidateName(m_Class.Table.Name);
			// The derived table is aliased with the table's own name, so references qualified by
			// the table name still resolve.
			if (!m_Application.DbProvider.SkipSecurity && !string.IsNullOrEmpty(m_Class.Table.Security.SQLFilter))
			{
				//ATTENZIONE PER QUALE QUERY SI USA!!
				//per il multiselect si usano le join, quindi bisogna mettere la tabella con il suo nome
				tableName = String.Format("(SELECT * FROM {0} WHERE {1}){0}", m_Application.DbProvider.ValidateName(m_Class.Table.Name), m_Class.Table.Security.SQLFilter);
			}

			string sresult = null;

			if (!String.IsNullOrEmpty(p_AncheNote))
			{
				// Joins the key field names so that the note's Record_key is compared with the
				// comma-joined key values, for example T.A+','+T.B.
				string pkFieldsDot = String.Join("+','+{6}.", pkeys);
				// Written in SQL Server syntax. Notes are limited to this table name and to text
				// containing p_AncheNote, with quotes doubled. noteCercate is 0 for records with
				// no matching note. When a filter is present, records with matching notes are
				// returned even if they fail it.
				sresult = string.Format(
				@"select {3}{0}, isnull(CercaNote.num, 0) as noteCercate from {1} left join (
									select Record_key, count(*) as num
										from [$$NOTES_DETAIL]
										inner join [$$NOTES] on[$$NOTES_DETAIL].ID_Nota = [$$NOTES].ID and [$$NOTES].NomeTabella = '{5}'
										where[$$NOTES].Testo like '%{4}%'
										group by Record_key
									) as CercaNote on CercaNote.Record_Key = {6}." + pkFieldsDot + "{2} or CercaNote.num > 0", fields, tableName, filter, p_XpoKey ? pkFields + " AS __dxpk," : "", p_AncheNote.Replace("'", "''"), m_Class.Table.Name, m_Application.DbProvider.ValidateName(m_Class.Table.Name));

			}
			else
			{
				// Applies no ordering, unlike GetLookupDecodedQuery.
				sresult = string.Format(
				@"select {3}{0} from {1} {2}", fields, tableName, filter, p_XpoKey ? pkFields + " AS __dxpk," : "");


			}



			return sresult;
		}


		public string GetLookupDecodedQuery()
		{
			return GetLookupDecodedQuery(null, null);
		}

		public string GetLookupDecodedQuery(string p_visibleColumns)
		{
			return GetLookupDecodedQuery(p_visibleColumns, null);
		}

		/// <summary>
		/// p_visibleColumns is a comma list of column names; names the class does not know are
		/// dropped. ComboBox columns return the lookup's DESCRIZIONE as name_LOOKUP beside the raw
		/// code. UTC date columns go through the provider's local-time expression under their own
		/// name. An empty column set makes Substring throw.
		/// </summary>
		public string GetLookupDecodedQuery(string p_visibleColumns, int? p_top)
		{
			string fields = string.Empty;
			MDBColumns visibleColumns = new MDBColumns();

			if (!string.IsNullOrEmpty(p_visibleColumns))
			{
				foreach (var col in p_visibleColumns.Split(','))
				{
					if (m_Class.GetColumns()[col] != null)
					{
						visibleColumns.Add(m_Class.GetColumns()[col]);
					}
				}           
			}
			else
			{
				visibleColumns = m_Class.GetColumns();
			}

			foreach (MDBColumn l in visibleColumns)
			{
				if (l.VisualizationType == EColumnVisualizationType.ComboBox)
				{
					// Picks the description from the column's lookup query where CODICE equals
					// this table's value for the column.
					fields += string.Format(", (SELECT combo.{4} FROM ({0})combo  WHERE combo.{5} = {1}.{2}) as {3},{2} as {2}",
										l.Lookup.Query,
										m_Application.DbProvider.ValidateName(m_Class.Table.Name),
										m_Application.DbProvider.ValidateName(l.Name),
										m_Application.DbProvider.ValidateName(l.Name + "_LOOKUP"),
										m_Application.DbProvider.ValidateName("DESCRIZIONE"),
										m_Application.DbProvider.ValidateName("CODICE"));
				}
				else if (l.ColumnProperty.IsUTCDate)
				{
					fields += string.Format(", {0} AS {1}", m_Application.DbProvider.GetDateUtcToLocal(l.Name),
															m_Application.DbProvider.ValidateName(l.Name));
				}
				else
				{
					fields += string.Format(", {0}", m_Application.DbProvider.ValidateName(l.Name));
				}
			}

			fields = fields.Substring(1);
			string filter = (string.IsNullOrEmpty(m_sFilter)) ? string.Empty : " where " + m_sFilter;
			string orderBy = (string.IsNullOrEmpty(m_sOrdering)) ? string.Empty : " order by " + m_sOrdering;
			// T-SQL TOP placed right after select: p_top 10 gives "select  top 10 A, B from T
			// where f order by o".
			string Top = (p_top == null) ? string.Empty : " top " + MDBUtilities.ToString(p_top);

			string sresult = string.Format(
				@"select {4} {0} from {2}{1}{3}", fields, filter, m_Application.DbProvider.ValidateName(m_Class.Table.Name), orderBy, Top);

			return sresult;


		}

		/// <summary>
		/// With no stored ordering, each key gets its own direction, for example "A asc,B asc". The
		/// permission filter is combined into a local copy, so m_sFilter is not changed. No paging
		/// is applied.
		/// </summary>
		public string GetQuery()
		{
			try
			{
				string orderBy = string.Empty;
				if (string.IsNullOrEmpty(m_sOrdering))
				{
					foreach (var i_Col in m_Class.GetKeyColumns())
					{
						orderBy += m_Application.DbProvider.ValidateName(i_Col.Name);
						orderBy += m_eSortByKey == ESorting.KeyAsc ? " asc," : " desc,";
					}
					orderBy = orderBy.TrimEnd(',');
				}
				else
				{
					orderBy = m_sOrdering;
				}

				string securityFilter;
				string filter = m_sFilter;
				if (!m_Application.DbProvider.SkipSecurity)
				{
					securityFilter = m_Class.GetPermissions().GetFilter();
					if (!string.IsNullOrEmpty(securityFilter))
					{
						if (!string.IsNullOrEmpty(filter))
						{
							filter = filter + " and " + securityFilter;
						}
						else
						{
							filter = securityFilter;
						}
					}
				}
				filter = (string.IsNullOrEmpty(filter)) ? string.Empty : " where " + filter;
				orderBy = (string.IsNullOrEmpty(orderBy)) ? string.Empty : " order by " + orderBy;


				string fields = string.Empty;
				foreach (MDBColumn l in m_Class.GetColumns())
				{
					if (l.VisualizationType == EColumnVisualizationType.ComboBox)
					{
						// Here a ComboBox column returns only the lookup description, aliased with
						// the column's own name, so the code value is not in the result.
						fields += string.Format(
							" (SELECT combo.DESCRIZIONE FROM ({0}) as combo WHERE combo.CODICE = {1}.{2}) AS {2},",
							l.Lookup.Query, m_Application.DbProvider.ValidateName(m_Table.Name), m_Application.DbProvider.ValidateName(l.Name));
					}
					else if (l.DataType == EColumnDataType.SqlGeometry)
					{
						// Geometry columns go through GetGeomToWKT so the result holds text
						// instead of a geometry value.
						fields = fields + m_Application.db.GetGeomToWKT(l.Name) + ",";
					}
					else
					{
						fields += string.Format("{0}.{1},", m_Application.DbProvider.ValidateName(m_Table.Name), m_Application.DbProvider.ValidateName(l.Name));
					}
				}

				return string.Format("select {0} from {1} {2} {3}", fields.TrimEnd(','), m_Application.DbProvider.ValidateName(m_Table.Name), filter, orderBy);
			}
			catch (Exception e)
			{
				throw new MDBException(this, "can't generate query", e);
			}

		}

		/// <summary>
		/// Builds the same key ordering as GetQuery and fills one page. It then clears and reloads
		/// the existing m_Rows, or creates it on first use.
		/// </summary>
		public void Load()
		{
			string securityFilter=string.Empty;
			try
			{
								

				string orderBy = string.Empty;
				if (string.IsNullOrEmpty(m_sOrdering))
				{
					foreach (var i_Col in m_Class.GetKeyColumns())
					{
						orderBy += m_Application.DbProvider.ValidateName(i_Col.Name);
						orderBy += m_eSortByKey == ESorting.KeyAsc ? " asc," : " desc,";
					}
					orderBy = orderBy.TrimEnd(',');
				}
				else
				{
					orderBy = m_sOrdering;
				}



				if (!m_Application.DbProvider.SkipSecurity)
				{
					// The permission filter is added only when a current user exists. It is
					// appended to m_sFilter itself, so it persists for later calls.
					if (m_Class.Application.CurrentUser != null)
					{
						securityFilter = m_Class.GetPermissions().GetFilter();
						if (!string.IsNullOrEmpty(securityFilter))
						{
							if (!string.IsNullOrEmpty(m_sFilter))
							{
								m_sFilter = m_sFilter + " and " + securityFilter;
							}
							else
							{
								m_sFilter = securityFilter;
							}
						}
					}
				}

				m_Table.Fill(new GetData_Par()
				{
					Skip = m_nSkip,
					Take = m_nTake,
					Fields = m_sSelectFields.Split(','),
					Filter = m_sFilter,
					ConvertGeomToText = true,
					Sort = orderBy
				});

				if (m_Rows != null)
				{
					m_Rows.Clear();
				}
				else
				{
					m_Rows = new MDBDataRows(m_Application, m_Class);
				}

				m_Rows.Load();
			}
			catch (MDBException e) { throw new MDBException(this, "can't load records", e); }
			catch (Exception e) { throw new MDBException(this, "can't load records", e); }
		}
		
		/// <summary>
		/// A single body for both entry points. With p_sync true every await is skipped, so the
		/// method finishes synchronously and LoadRow's GetResult does not wait on pending work.
		/// </summary>
		private async Task<MDBDataRow> LoadRowAsync(string a_sKey, bool p_sync)
		{
			string securityFilter = string.Empty;
			try
			{
				// The key is comma-separated values in key-column order. A count mismatch, such as
				// "5" for a two-key class, returns null without touching the database.
				string[] sKeyArray = a_sKey.Split(',');

				MDBColumns a_KeyColumns;
				if (p_sync)
				{
					a_KeyColumns = m_Class.GetKeyColumns();
				}
				else
				{
					a_KeyColumns = await m_Class.GetKeyColumnsAsync();
				}
				
				
				if (a_KeyColumns.Count != sKeyArray.Length)
				{
					return null;
				}
							   
				StringBuilder sbFilter = new StringBuilder();

				for (int i = 0; i < a_KeyColumns.Count; i++)
				{
					sbFilter.AppendFormat("{0}={1} and ",
										   m_Application.DbProvider.ValidateName(a_KeyColumns[i].Name),
										   m_Application.DbProvider.ValidateValue(sKeyArray[i], a_KeyColumns[i]));
				}
				// Strips the trailing " and ", leaving for example "A=5 and B='x'". Each value
				// passes through ValidateValue with its own column.
				sbFilter.Remove(sbFilter.Length - " and ".Length, " and ".Length);

				

				if (!m_Application.DbProvider.SkipSecurity)
				{
					if (m_Application.CurrentUser != null)
					{
						if (p_sync)
						{
							securityFilter = m_Class.GetPermissions().GetFilter();
						}
						else
						{
							securityFilter = await (await m_Class.GetPermissionsAsync()).GetFilterAsync();
						}
					}
					if (!string.IsNullOrEmpty(securityFilter))
					{
						if (!string.IsNullOrEmpty(sbFilter.ToString()))
						{
							// The permission filter is wrapped in parentheses so any "or" inside
							// it cannot widen the key match.
							sbFilter.AppendFormat(" and ({0})", securityFilter);
						}
						else
						{
							sbFilter = new StringBuilder(securityFilter);
						}
					}
				}

				if (p_sync)
				{
					m_Table.Fill(new GetData_Par()
					{
						Filter = sbFilter.ToString(),
						ConvertGeomToText = true
					});
				}
				else
				{
					await m_Table.FillAsync(new GetData_Par()
					{
						Filter = sbFilter.ToString(),
						ConvertGeomToText = true
					});
				}


				// Replaces the content of m_Rows, so any page loaded earlier through Load is
				// discarded.
				if (m_Rows != null)
				{
					m_Rows.Clear();
				}
				else
				{
					m_Rows = new MDBDataRows(m_Application, m_Class);
				}

				m_Rows.Load();

				if (m_Rows.Count > 0)
				{
					MDBColumns cols = new MDBColumns();
					if(p_sync)
					{
						cols = m_Rows.Class.GetColumns();
					}
					else
					{
						cols = await m_Rows.Class.GetColumnsAsync();
					}
					


					// Tag-box columns are not stored in the class table, so their values are
					// gathered from multiselect link records and written into the first row.
					if (cols.Any(c => c.VisualizationType == EColumnVisualizationType.TagBox))
					{
						// Recupero i campi in TAGBOX
						var TagBoxCols = cols.Where(c => c.VisualizationType == EColumnVisualizationType.TagBox).Select(t => t.Name).ToList();

						// determino la chiave visualizzata
						var l_key = m_Rows.Class.GetStringKey(m_Rows[0].Values.ToDictionary());
						var opt = new MultiSelectQueryApiModel
						{
							s_table = m_Rows.Class.Table.Name
						};
						List<MultiSelectColumnApiModel> tagBoxColumns = new List<MultiSelectColumnApiModel>();

						if (p_sync)
						{
							tagBoxColumns= m_Application.DbProvider.GetListTagBoxColumns(opt, TagBoxCols, l_key, true);
						}
						else
						{
							tagBoxColumns = await m_Application.DbProvider.GetListTagBoxColumnsAsync(opt, TagBoxCols, l_key, true);
						}

						// leggo ricorsivamente sulle columns che hanno TagBox e per ognuna faccio una fill per verificare se la chiave è legata in tabMultiselect a quelli contenute in column.MultiSelectValue (validate values)
						foreach (var tagbox in tagBoxColumns)
						{
							var tagbxData = new MDB_DBClassList<DBClasses.EVTAFENMultiselect>(this.m_Application);

							// Uses the value of the key_rif_no_sql column when that name is set;
							// otherwise it uses the row's string key.
							var keyRif = MDBExtensions.HasValue(tagbox.key_rif_no_sql) ? m_Rows[0].Values[tagbox.key_rif_no_sql] : l_key;
							tagbxData.Load_FromDB(new Load_FromDB_Params()
							{
								Filtro = m_Application.Vn("NomeCampo") +" in ("+ m_Application.ValidateValueList(tagbox.l_column_tagbox) +") and "+ m_Application.Vn("NomeTabella") + "=" + m_Application.Vv(tagbox.tabella_rif) + " and "+ m_Application.Vn("FromKey")+"="+ m_Application.Vv(keyRif),
								SortExpression = m_Application.Vn("ToKey")
							});

							// Groups the ToKey values per field, in the ToKey sort order, into a
							// text with leading and trailing commas. ToKeys 3 and 7 give ",3,7,".
							foreach (var item in tagbxData.GroupBy(t => t.NomeCampo).ToDictionary(g=>g.Key,g=>"," + string.Join(",", g.Select(t => t.ToKey).ToList()) + ","))
							{
								m_Rows[0][item.Key] = item.Value;
							}
						}
					}
				}

				// Returns only the first loaded row, or null when the key matched nothing under
				// the filter.
				return (m_Rows.Count > 0) ? m_Rows[0] : null;
			}
			catch (Exception e) { throw new MDBException(this, "can't load records", e); }
		}

		public Task<MDBDataRow> LoadRowAsync(string a_sKey)
		{
			return LoadRowAsync(a_sKey, false);
		}
		public MDBDataRow LoadRow(string a_sKey)
		{
			
			var res = LoadRowAsync(a_sKey, true).GetAwaiter().GetResult();
			return res;
		}

		public int Skip
		{
			get { return m_nSkip; }
			set { m_nSkip = value; }
		}

		public int Take
		{
			get { return m_nTake; }
			set { m_nTake = value; }
		}

		/// <summary>
		/// Counts with m_sFilter only, so the permission filter is included only if Load or
		/// RowsCount already wrote it there. A scalar that is not an int fails the cast and is
		/// rethrown as MDBException.
		/// </summary>
		public int AffectedRowsCount
		{
			get
			{
				try
				{
					string filter = string.Empty;
					if (!string.IsNullOrEmpty(m_sFilter))
					{
						filter = string.Format(" where {0}", m_sFilter);
					}

					string sql = string.Format("select count(*) from {0} {1}", m_Application.DbProvider.ValidateName(m_Table.Name), filter);
					object scalar = m_Application.DbProvider.ExecuteScalar(sql);

					if (scalar == DBNull.Value)
					{
						return 0;
					}
					return (int)scalar;
				}
				catch (MDBException e) { throw new MDBException(this, "can't execute query 'AffectedRowsCount'", e); }
				catch (Exception e) { throw new MDBException(this, "can't execute query 'AffectedRowsCount'", e); }

			}
		}

		public ESorting OrderByKey
		{
			get
			{
				return m_eSortByKey;
			}
			set
			{
				m_eSortByKey = value;
			}
		}

		public MDBDocument GetDocument(int a_DocID)
		{
			try
			{
				return new MDBDocuments(m_Application, a_DocID)[0];
			}
			catch (MDBException e) { throw new MDBException(this, "can't form class documents collection.", e); }
			catch (Exception e) { throw new MDBException(this, "can't form class documents collection.", e); }
		}

		/// <summary>
		/// Keeps documents whose StoredName appears as many times as there are loaded rows, one
		/// entry per name. With 3 rows, a file found on all 3 is returned once, while a file found
		/// on 2 is left out.
		/// </summary>
		public MDBDocuments GetSharedDocuments()
		{
			MDBDocuments all = new MDBDocuments();

			foreach (MDBDataRow row in this.Rows)
			{
				foreach (MDBDocument doc in row.GetDocuments())
				{
					all.Add(doc);
				}
			}

			MDBDocuments okDocs = new MDBDocuments();
			okDocs.Application = m_Application;

			List<string> _processedLists = new List<string>();
			using (var _processedSharedDocs = all.GroupBy(c => c.StoredName).Where(c => c.Count() == this.Rows.Count).SelectMany(r => r).ToList().GetEnumerator())
			{
				while (_processedSharedDocs.MoveNext())
				{
					MDBDocument l_Doc = _processedSharedDocs.Current;

					if (_processedLists.Where(p => p == l_Doc.StoredName).Count() == 0)
					{
						okDocs.Add(l_Doc);
						_processedLists.Add(l_Doc.StoredName);
					}
				}
			}

			return okDocs;
		}

		public MDBDocuments GetTempDocuments(int a_iAlias, string doc_key)
		{
			MDBDocuments tempDocs = new MDBDocuments();
			tempDocs.Application = m_Application;

			// Temporary documents are looked up by "<table name>!<doc_key>" under the table's
			// document alias.
			string key = $"{Class.Table.Name}!{doc_key}";

			int alias = Class.Table.DocumentAlias.ID;
			var _processedTempDocs = new MDBDocuments(m_Application, key, alias);
			foreach (MDBDocument doc in _processedTempDocs)
			{
				tempDocs.Add(doc);
			}

			return tempDocs;
		}

		/// <summary>
		/// A_SEPARATED_VALUES é una stringa di chiavi separate da |, di cui ogni chiave è formata da valori
		/// separati  da virgole secondo lo schema della chiave della tabella relativa
		/// costruisce un filtro in base alla chiave, supporta anche più chiavi
		/// </summary>
		/// <param name="a_SeparatedValues"></param>
		/// <returns></returns>
		public string GetFilter(string a_SeparatedValues)
		{
			MDBColumns KeyColumns = m_Class.GetKeyColumns();
			List<string> SeparatedValuesList = new List<string>();

			//valori separati da "|": più chiavi. es. 13|15|21
			if (a_SeparatedValues.Contains("|"))
			{
				foreach (string keyValue in a_SeparatedValues.Split('|'))
				{
					SeparatedValuesList.Add(keyValue);
				}
			}
			else
			{
				SeparatedValuesList.Add(a_SeparatedValues);
			}

			string result = string.Empty;

			//elementi complessivi che identificano una chiave
			foreach (string values in SeparatedValuesList)
			{
				result += "(";
				string[] value = values.Split(',');
				for (int i = 0; i < value.Length; i++)
				{
					// The i-th value is matched to the i-th key column by position; more values
					// than key columns raises an index error. Values go through ValidateValue
					// without the column. "13,35|14,36" gives "(A=13 AND B=35)OR(A=14 AND B=36)".
					result += GetColumnFilter(KeyColumns[i], value[i]);
					if (i != value.Length - 1)
					{
						result += " AND ";
					}

				}
				result += ")OR";

				//lo stesso se ho delle virgole. es. 13,35
				//come su. es. categoria=13 AND prodotto=35
			}

			// Cuts the final "OR".
			return result.Substring(0, result.Length - 2);
		}

		private string GetColumnFilter(MDBColumn a_KeyColumn, string a_Value)
		{
			return string.Format("{0}={1}", m_Application.DbProvider.ValidateName(a_KeyColumn.Name), m_Application.DbProvider.ValidateValue(a_Value));
		}

		public MDBClass Class
		{
			get { return m_Class; }
		}

		public DataTable FilteredDataSource
		{
			get
			{
				// Returns the table as the last fill left it, filtered or paged.
				return m_Table.CoreTable;
			}
		}
		public DataTable DataSource
		{
			get
			{
				// Clears the table, then refills it through the parameterless Fill, replacing
				// whatever the last filtered fill loaded.
				if (m_Table.CoreTable.Rows.Count > 0)
				{
					m_Table.CoreTable.Clear();
				}
				m_Table.Fill();
				return m_Table.CoreTable;
			}
		}

		public bool EnabledLog
		{
			get { return m_Rows.EnabledLog; }
		}

		public MDBDataRows Rows
		{
			get { return m_Rows; }
		}

		public string Filter
		{
			get { return m_sFilter; }
			set { m_sFilter = value; }
		}

		public string SelectFields
		{
			get { return m_sSelectFields; }
			set { m_sSelectFields = value; }
		}

		/// <summary>
		/// Returns null when the link does not start from this table. Otherwise, for each position,
		/// the To column name is mapped to the current row's value in the matching From column, and
		/// the target table is filtered with that map.
		/// </summary>
		public DataRow[] GetLinkedRecords(MDBLink a_Link)
		{
			try
			{
				if (a_Link.FromTable.Name != m_Table.Name)
				{
					return null;
				}

				MDBMap a_Map = new MDBMap();
				DataRow a_Row = (DataRow)Rows.Current;
				MDBColumns a_Key = a_Link.FromColumns;
				MDBColumns a_Fields = a_Link.ToColumns;
				for (int i = 0; i < a_Link.FromColumns.Count; i++)
				{
					a_Map.Add(a_Fields[i].Name, m_Application.DbProvider.ValidateValue(a_Row[a_Key[i].Name]));
				}
				return a_Link.ToTable.Filter(a_Map);
			}
			catch (MDBException e) { throw new MDBException(this, "can't get linked records.", e); }
			catch (Exception e) { throw new MDBException(this, "can't get linked records.", e); }
		}

		public List<string> LoggedFields
		{
			get { return m_Rows.LoggedFields; }
			set { m_Rows.LoggedFields = value; }
		}

		public MDBLookupDataProvider GetLookupDataSource(string a_sCaption)
		{
			// Throws MDBException when the class has no column under that name.
			MDBColumn col = m_Class.GetColumns()[a_sCaption];
			if (col == null)
			{
				throw new MDBException(this, "there is now column [" + a_sCaption + "] in the class.");
			}
			return col.Lookup.DataProvider;
		}

		public string Ordering
		{
			get
			{
				return m_sOrdering;
			}
			set
			{
				m_sOrdering = value;
			}
		}

		/// <summary>
		/// Goes through LoadRow, so it replaces the loaded rows. An unknown key, or one with the
		/// wrong number of parts, deletes nothing.
		/// </summary>
		public void DeleteRow(string a_sKey)
		{
			MDBDataRow row = LoadRow(a_sKey);
			if (row != null)
			{
				row.Delete(true);
			}
		}

		public int RowsCount
		{
			get
			{
				string securityFilter = "";
				if (!m_Application.DbProvider.SkipSecurity)
				{
					// The permission filter is appended to m_sFilter itself, as in Load, so later
					// queries and counts include it.
					securityFilter = m_Class.GetPermissions().GetFilter();
					if (!string.IsNullOrEmpty(securityFilter))
					{
						if (!string.IsNullOrEmpty(m_sFilter))
						{
							m_sFilter = m_sFilter + " and " + securityFilter;
						}
						else
						{
							m_sFilter = securityFilter;
						}
					}
				}
				string filter = "";
				if (!string.IsNullOrEmpty(m_sFilter))
				{
					filter = string.Format("where {0} ", m_sFilter);
				}

				string sql = string.Format("select count(*) from {0} {1}", m_Class.Application.DbProvider.ValidateName(m_Table.Name), filter);
				object scalar = m_Application.DbProvider.ExecuteScalar(sql);
				// Returns 0 for null, DBNull or any scalar that is not an int.
				if (scalar == DBNull.Value || scalar == null || !(scalar is int))
				{
					return 0;
				}
				return (int)scalar;
			}
		}

		public DateTime? GetLastUpdate()
		{
			// Reads the date from the first entry the provider returns for this table.
			return m_Application.DbProvider.GetLastUpdate(new string[] { m_Class.Table.Name })[0].Date;
		}

		/// <summary>
		/// p_KeysString holds keys separated by "|", with parts separated by commas; XPO keys are
		/// first converted with GetClassKeyFromXPO. Two keys A,B give "(((A = 1) and (B = 'x')) or
		/// ((A = 2) and (B = 'y')))", and a single key gives "((A = 1) or (A = 2))". Column
		/// FieldName is used here, not Name, and fewer parts than key columns raises an index
		/// error.
		/// </summary>
		public string GetKeysFilter(string p_KeysString, bool p_XPO)
		{
			string[] l_keys = p_KeysString.Split('|');
			string l_filter = "(";

			for (int i = 0; i < l_keys.Length; i++)
			{
				if (i > 0)
				{
					l_filter += " or ";
				}

				string l_key = l_keys[i];

				if (p_XPO)
				{
					l_key = m_Class.GetClassKeyFromXPO(l_key);
				}

				string[] l_splittedKey = l_key.Split(',');

				if (m_Class.GetKeyColumns().Count > 1)
				{
					l_filter += "(";
				}

				for (int keyIndex = 0; keyIndex < m_Class.GetKeyColumns().Count; keyIndex++)
				{
					if (keyIndex > 0)
					{
						l_filter += " and ";
					}
					l_filter += "(";
					MDBColumn l_column = m_Class.GetKeyColumns()[keyIndex];
					l_filter += m_Application.DbProvider.ValidateName(l_column.FieldName) + " = " + m_Application.DbProvider.ValidateValue(l_splittedKey[keyIndex], l_column);
					l_filter += ")";
				}

				if (m_Class.GetKeyColumns().Count > 1)
				{
					l_filter += ")";
				}
			}

			l_filter += ")";

			return l_filter;
		}
	}
}
