/*
 * Reads and writes group permissions on tables and their columns. The two query methods build SQL
 * that joins the `$$Lista` catalog to the security tables. They filter by group ids and by element
 * codes matched with LIKE: one query returns per-column view/edit rows, the other per-table
 * create/delete rows and SQL filters. `GetResponseObject` merges both result lists into one
 * `ClassManagerPermission_Res` per table, and `GetStatePermission` folds the rows of several
 * groups into Allowed, Denied or Undefined. `setPermissionColumnRowAsync` writes the opposite way:
 * it updates existing security rows for a set of groups inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Dapper;

namespace TelneVia.DBClasses.security
{
	public static class MDBClassPermissionUtils
	{
		/// <summary>
		/// Returns one row per column per group that has a `$$S_ColumnSecurity` entry, for every
		/// list element whose code matches `p_service`. The row carries the field's group name and
		/// ordering from `$$ListaCampi`, so `GetResponseObject` can arrange the columns. Rows come
		/// back ordered by the list description.
		/// </summary>
		public static async Task<IEnumerable<CMP_Class_Res>> GetClassGroupEditViewAsync( string[] p_service, int[] p_group, MDBApplication p_app)
		{
			StringBuilder l_sb = new StringBuilder();

			l_sb.AppendLine("select ");
			l_sb.AppendFormat(" {0}.{1} as table_description,", p_app.Vn("$$Lista"), p_app.Vn("Descrizione"));
			l_sb.AppendFormat(" {0}.{1} as table_name,", p_app.Vn("$$Lista"), p_app.Vn("NomeTabella"));
			l_sb.AppendFormat(" {0}.{1} as AllowToView,", p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("AllowToView"));
			l_sb.AppendFormat(" {0}.{1} as AllowToEdit,", p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("AllowToEdit"));
			l_sb.AppendFormat(" {0}.{1} as table_id,", p_app.Vn("$$S_Tables"), p_app.Vn("ID"));
			l_sb.AppendFormat(" {0}.{1} as cod_elemento,", p_app.Vn("$$Lista"), p_app.Vn("CodificaElemento"));
			l_sb.AppendFormat(" {0}.{1} as groupname,", p_app.Vn("$$S_Groups"), p_app.Vn("Name"));
			l_sb.AppendFormat(" {0}.{1} as groupid,", p_app.Vn("$$S_Groups"), p_app.Vn("ID"));
			l_sb.AppendFormat(" {0}.{1} as colname,", p_app.Vn("$$S_Columns"), p_app.Vn("Name"));
			l_sb.AppendFormat(" {0}.{1} as ordine_gruppo,", p_app.Vn("$$ListaCampi"), p_app.Vn("OrdineGruppo"));
			l_sb.AppendFormat(" {0}.{1} as ordine_campo,", p_app.Vn("$$ListaCampi"), p_app.Vn("OrdineCampo"));
			l_sb.AppendFormat(" {0}.{1} as colid,", p_app.Vn("$$S_Columns"), p_app.Vn("ID"));
			l_sb.AppendFormat(" {0}.{1} as nome_gruppo", p_app.Vn("$$ListaCampi"), p_app.Vn("NomeGruppo"));
			l_sb.AppendFormat(" from {0}", p_app.Vn("$$Lista"));
			l_sb.AppendFormat(" join {0} on {0}.{1}={2}.{3}", p_app.Vn("$$S_Tables"), p_app.Vn("Name"), p_app.Vn("$$Lista"), p_app.Vn("NomeTabella"));
			l_sb.AppendFormat(" join {0} on {1}.{3}={0}.{2}", p_app.Vn("$$S_Columns"), p_app.Vn("$$S_Tables"), p_app.Vn("TableID"), p_app.Vn("ID"));
			l_sb.AppendFormat(" join {0} on {0}.{1}={2}.{3}", p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("ColumnID"), p_app.Vn("$$S_Columns"), p_app.Vn("ID"));
			l_sb.AppendFormat(" join {0} on {1}.{2}={0}.{3}", p_app.Vn("$$S_Groups"), p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("GroupID"), p_app.Vn("ID"));
			// The `$$ListaCampi` join matches on both the field name and the table name, so a
			// column is not paired with a same-named field that belongs to another table.
			l_sb.AppendFormat(" join {0} on {1}.{2}={0}.{3} and {0}.{4}={5}.{4}", p_app.Vn("$$ListaCampi"), p_app.Vn("$$S_Columns"), p_app.Vn("Name"), p_app.Vn("NomeCampo"), p_app.Vn("NomeTabella"), p_app.Vn("$$Lista"));
			// With p_group {3,5} and p_service {"AB","CD"}, this yields "in (3,5) and (code like
			// %AB% or code like %CD%)". The parentheses keep the or terms from escaping the group
			// condition. Each service string is matched as a substring, not as an exact code.
			l_sb.AppendFormat(" where {0}.{1} in ({2}) and ({3})", p_app.Vn("$$S_Groups"), p_app.Vn("ID"), String.Join(",", p_group), String.Join(" or ", p_service.Select(t => p_app.Vn("$$Lista") + "." + p_app.Vn("CodificaElemento") + " like " + p_app.Vv("%" + t + "%") + " ")));
			l_sb.AppendFormat(" order by {0}.{1}", p_app.Vn("$$Lista"), p_app.Vn("Descrizione"));
			return await p_app.DbProvider.GetDataAsync<CMP_Class_Res>(l_sb.ToString());
		}

		/// <summary>
		/// Table-level counterpart of `GetClassGroupEditViewAsync`. It returns one row per table
		/// per group from `$$S_RowSecurity`, with the create/delete flags and the stored SQL
		/// filter, and applies the same group and code filters and ordering.
		/// </summary>
		public static async Task<IEnumerable<CMP_Table_Res>> GetTableGroupCreateDeleteAsync(string[] p_service, int[] p_group, MDBApplication p_app)
		{
			StringBuilder l_sb = new StringBuilder();

			l_sb.AppendLine("select ");
			l_sb.AppendFormat(" {0}.{1} as table_description,", p_app.Vn("$$Lista"), p_app.Vn("Descrizione"));
			l_sb.AppendFormat(" {0}.{1} as table_name,", p_app.Vn("$$Lista"), p_app.Vn("NomeTabella"));
			l_sb.AppendFormat(" {0}.{1} as AllowToCreate,", p_app.Vn("$$S_RowSecurity"), p_app.Vn("AllowToCreate"));
			l_sb.AppendFormat(" {0}.{1} as AllowToDelete,", p_app.Vn("$$S_RowSecurity"), p_app.Vn("AllowToDelete"));
			l_sb.AppendFormat(" {0}.{1} as table_id,", p_app.Vn("$$S_Tables"), p_app.Vn("ID"));
			l_sb.AppendFormat(" {0}.{1} as cod_elemento,", p_app.Vn("$$Lista"), p_app.Vn("CodificaElemento"));
			l_sb.AppendFormat(" {0}.{1} as groupname,", p_app.Vn("$$S_Groups"), p_app.Vn("Name"));
			l_sb.AppendFormat(" {0}.{1} as groupid,", p_app.Vn("$$S_Groups"), p_app.Vn("ID"));
			l_sb.AppendFormat(" {0}.{1} as sqlfilter", p_app.Vn("$$S_RowSecurity"), p_app.Vn("SQLFilter"));
			l_sb.AppendFormat(" from {0}", p_app.Vn("$$Lista"));
			l_sb.AppendFormat(" join {0} on {0}.{1}={2}.{3}", p_app.Vn("$$S_Tables"), p_app.Vn("Name"), p_app.Vn("$$Lista"), p_app.Vn("NomeTabella"));
			l_sb.AppendFormat(" join {0} on {0}.{1}={2}.{3}", p_app.Vn("$$S_RowSecurity"), p_app.Vn("TableID"), p_app.Vn("$$S_Tables"), p_app.Vn("ID"));
			l_sb.AppendFormat(" join {0} on {1}.{2}={0}.{3}", p_app.Vn("$$S_Groups"), p_app.Vn("$$S_RowSecurity"), p_app.Vn("GroupID"), p_app.Vn("ID"));
			l_sb.AppendFormat(" where {0}.{1} in ({2}) and ({3})", p_app.Vn("$$S_Groups"), p_app.Vn("ID"), String.Join(",", p_group), String.Join(" or ", p_service.Select(t => p_app.Vn("$$Lista") + "." + p_app.Vn("CodificaElemento") + " like " + p_app.Vv("%" + t + "%") + " ")));
			l_sb.AppendFormat(" order by {0}.{1}", p_app.Vn("$$Lista"), p_app.Vn("Descrizione"));
			return await p_app.DbProvider.GetDataAsync<CMP_Table_Res>(l_sb.ToString());
		}

		/// <summary>
		/// Ottiene lo stato di sicurezza dell'elemento
		/// </summary>
		/// <param name="p_sum">Somma degli elementi</param>
		/// <param name="p_total">Totale elementi</param>
		/// <returns></returns>
		public static ESecurityState GetStatePermission(int p_sum, int p_total)
		{
			ESecurityState l_ret_val = ESecurityState.Undefined;
			// Here p_sum counts the rows that are Allowed and p_total counts all rows considered.
			// With 3 of 3 the result is Allowed, with 0 of 3 it is Denied, and with 1 of 3 it
			// stays Undefined. When both are 0 the first branch wins, so an empty set yields
			// Allowed.
			if (p_sum == p_total)
			{
				l_ret_val = ESecurityState.Allowed;
			} else if (p_sum == 0)
			{
				l_ret_val = ESecurityState.Denied;
			}
			return l_ret_val;
		}

		/// <summary>
		/// Ottiene l'oggetto finale da passare al chiamante con l'insieme dei permessi.
		/// </summary>
		/// <param name="p_lst_view_edit"></param>
		/// <param name="p_lst_create_delete"></param>
		/// <returns></returns>
		public static List<ClassManagerPermission_Res> GetResponseObject(List<CMP_Class_Res> p_lst_view_edit, List<CMP_Table_Res> p_lst_create_delete)
		{
			List<ClassManagerPermission_Res> l_ret_val = new List<ClassManagerPermission_Res>();
			// Each distinct table_id of the view/edit rows becomes one result element. A table
			// that appears only in `p_lst_create_delete` produces no element.
			foreach (var item in p_lst_view_edit.GroupBy(c => c.table_id))
			{
				CMP_Class_Res l_first_info = item.First();
				// Every `p_lst_create_delete` lookup filters by this table's id. `First()` throws
				// if that list has no row for the table, and when several groups have rows, the
				// sqlfilter of the first one is used. For the table flags, a table with 4 columns
				// and 2 groups has 8 rows, and MainAllowToView is Allowed only if all 8 allow
				// viewing.
				ClassManagerPermission_Res l_main_elem = new ClassManagerPermission_Res
				{
					table_name = l_first_info.table_name,
					table_id = l_first_info.table_id,
					table_description = l_first_info.table_description,
					sqlfilter = p_lst_create_delete.Where(t => t.table_id == l_first_info.table_id).First().sqlfilter,
					MainAllowToView = GetStatePermission(item.Where(atv => atv.AllowToView == ESecurityState.Allowed).Count(), item.Select(atv => atv.AllowToView ).Count()),
					MainAllowToEdit = GetStatePermission(item.Where(ate => ate.AllowToEdit == ESecurityState.Allowed).Count(), item.Select(ate => ate.AllowToEdit ).Count()),
					AllowToCreate = GetStatePermission(p_lst_create_delete.Where(t => t.table_id == l_first_info.table_id).Where(atc => atc.AllowToCreate == ESecurityState.Allowed).Count(), p_lst_create_delete.Where(t => t.table_id == l_first_info.table_id).Select(atc => atc.AllowToCreate).Count()),
					AllowToDelete = GetStatePermission(p_lst_create_delete.Where(t => t.table_id == l_first_info.table_id).Where(atd => atd.AllowToDelete == ESecurityState.Allowed).Count(), p_lst_create_delete.Where(t => t.table_id == l_first_info.table_id).Select(atd => atd.AllowToDelete).Count()),
				};

				//elementi su ogni gruppo
				foreach (var field_grp in item.OrderBy(c => c.ordine_gruppo).GroupBy(c => c.nome_gruppo))
				{
					// The outer grouping keeps the order in which each `nome_gruppo` first appears
					// after sorting by `ordine_gruppo`. Inside a field group, fields follow
					// `ordine_campo`. The same column appears once per security group, so view and
					// edit are computed over all rows with that `colname` in the field group. For
					// example, allowed for group 1 but not group 2 gives 1 of 2, which is
					// Undefined.
					foreach (var l_first_sub_elm in field_grp.OrderBy(c => c.ordine_campo))
					{
						ClassManagerPermission_subElm l_sub_elem = new ClassManagerPermission_subElm
						{
							nome_gruppo = l_first_sub_elm.nome_gruppo,
							AllowToView = GetStatePermission(field_grp.Where(atv => atv.colname == l_first_sub_elm.colname && atv.AllowToView == ESecurityState.Allowed).Count(), field_grp.Where(atv => atv.colname == l_first_sub_elm.colname).Count()),
							AllowToEdit = GetStatePermission(field_grp.Where(atv => atv.colname == l_first_sub_elm.colname && atv.AllowToEdit == ESecurityState.Allowed).Count(), field_grp.Where(atv => atv.colname == l_first_sub_elm.colname).Count()),
							field_name = l_first_sub_elm.colname,
							field_id = l_first_sub_elm.colid,
						};
						// The duplicate rows of a column for other groups would add the same field
						// again. Only the first occurrence of a field name within the table is
						// kept, which preserves the order established above.
						if (l_main_elem.l_lst_elem.Where(t => t.field_name == l_first_sub_elm.colname).Count() < 1)
						{
							l_main_elem.l_lst_elem.Add(l_sub_elem);
						}
					}
				}
				//aggiungo l'elemento al ritorno
				l_ret_val.Add(l_main_elem);
			}
			return l_ret_val;
		}

		/// <summary>
		/// Each list in the request is applied independently: create and delete go to
		/// `$$S_RowSecurity` by table id, edit and view go to `$$S_ColumnSecurity` by column id,
		/// and the filters go to `$$S_RowSecurity`. Only existing rows for the given groups are
		/// updated, and no row is inserted. A null list makes its `Count()` throw inside the try,
		/// which rolls back.
		/// </summary>
		public static async Task setPermissionColumnRowAsync(ClassManagerPermissionSet_Req p_obj_permisison, MDBApplication p_app)
		{
			// Group ids are ints, so this joins to a plain list such as "3,5" for the in clauses
			// below.
			string groups = String.Join(",", p_obj_permisison.lst_groups.Select(p => p.ToString()));
			try
			{
				// All updates below share this transaction, so the request is applied entirely or,
				// after a failure, not at all.
				p_app.DbProvider.BeginTransaction();

				//creazione - canecllazione
				{
					IEnumerable<string> l_disable_state;
					if (p_obj_permisison.lst_AllowToCreate.Count() > 0)
					{
						// Only ids that parse as a long reach the SQL. Non-numeric ids are
						// dropped, and when none remain the update is skipped. The lazy query is
						// enumerated twice, once by `Count()` and once by `String.Join`.
						if ((l_disable_state = p_obj_permisison.lst_AllowToCreate.Where(o => o.AllowToCreate == ESecurityState.Allowed).Select(o => o.id).Where(id => long.TryParse(id, out _))).Count() > 0)
						{
							StringBuilder l_sb = new StringBuilder();
							l_sb.AppendFormat("update {0}", p_app.Vn("$$S_RowSecurity"));
							l_sb.AppendFormat(" set {0}={1}", p_app.Vn("AllowToCreate"), p_app.Vv(true));
							l_sb.AppendFormat(" where {0}.{1} in ({2})", p_app.Vn("$$S_RowSecurity"), p_app.Vn("GroupID"), groups);
							l_sb.AppendFormat(" and {0}.{1} in ({2})", p_app.Vn("$$S_RowSecurity"), p_app.Vn("TableID"), String.Join(",", l_disable_state));
							await p_app.DbProvider.ExecuteCommandAsync(l_sb.ToString());
						}

						// The same variable is reused for the Denied ids. Entries marked Undefined
						// match neither query, so their stored values stay unchanged.
						if ((l_disable_state = p_obj_permisison.lst_AllowToCreate.Where(o => o.AllowToCreate == ESecurityState.Denied).Select(o => o.id).Where(id => long.TryParse(id, out _))).Count() > 0)
						{
							StringBuilder l_sb = new StringBuilder();
							l_sb.AppendFormat("update {0}", p_app.Vn("$$S_RowSecurity"));
							l_sb.AppendFormat(" set {0}={1}", p_app.Vn("AllowToCreate"), p_app.Vv(false));
							l_sb.AppendFormat(" where {0}.{1} in ({2})", p_app.Vn("$$S_RowSecurity"), p_app.Vn("GroupID"), groups);
							l_sb.AppendFormat(" and {0}.{1} in ({2})", p_app.Vn("$$S_RowSecurity"), p_app.Vn("TableID"), String.Join(",", l_disable_state));
							await p_app.DbProvider.ExecuteCommandAsync(l_sb.ToString());
						}
					}

					if (p_obj_permisison.lst_AllowToDelete.Count() > 0)
					{
						if ((l_disable_state = p_obj_permisison.lst_AllowToDelete.Where(o => o.AllowToDelete == ESecurityState.Allowed).Select(o => o.id).Where(id => long.TryParse(id, out _))).Count() > 0)
						{
							StringBuilder l_sb = new StringBuilder();
							l_sb.AppendFormat("update {0}", p_app.Vn("$$S_RowSecurity"));
							l_sb.AppendFormat(" set {0}={1}", p_app.Vn("AllowToDelete"), p_app.Vv(true));
							l_sb.AppendFormat(" where {0}.{1} in ({2})", p_app.Vn("$$S_RowSecurity"), p_app.Vn("GroupID"), groups);
							l_sb.AppendFormat(" and {0}.{1} in ({2})", p_app.Vn("$$S_RowSecurity"), p_app.Vn("TableID"), String.Join(",", l_disable_state));
							await p_app.DbProvider.ExecuteCommandAsync(l_sb.ToString());
						}

						if ((l_disable_state = p_obj_permisison.lst_AllowToDelete.Where(o => o.AllowToDelete == ESecurityState.Denied).Select(o => o.id).Where(id => long.TryParse(id, out _))).Count() > 0)
						{
							StringBuilder l_sb = new StringBuilder();
							l_sb.AppendFormat("update {0}", p_app.Vn("$$S_RowSecurity"));
							l_sb.AppendFormat(" set {0}={1}", p_app.Vn("AllowToDelete"), p_app.Vv(false));
							l_sb.AppendFormat(" where {0}.{1} in ({2})", p_app.Vn("$$S_RowSecurity"), p_app.Vn("GroupID"), groups);
							l_sb.AppendFormat(" and {0}.{1} in ({2})", p_app.Vn("$$S_RowSecurity"), p_app.Vn("TableID"), String.Join(",", l_disable_state));
							await p_app.DbProvider.ExecuteCommandAsync(l_sb.ToString());
						}
					}
				}

				//modifica - visualizzazione
				{
					IEnumerable<string> l_disable_state;
					if (p_obj_permisison.lst_AllowToEdit.Count() > 0)
					{
						// Column permissions follow the same Allowed/Denied split as the table
						// flags, keyed by ColumnID instead of TableID.
						if ((l_disable_state = p_obj_permisison.lst_AllowToEdit.Where(o => o.AllowToEdit == ESecurityState.Allowed).Select(o => o.id).Where(id => long.TryParse(id, out _))).Count() > 0)
						{
							StringBuilder l_sb = new StringBuilder();
							l_sb.AppendFormat("update {0}", p_app.Vn("$$S_ColumnSecurity"));
							l_sb.AppendFormat(" set {0}={1}", p_app.Vn("AllowToEdit"), p_app.Vv(true));
							l_sb.AppendFormat(" where {0}.{1} in ({2})", p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("GroupID"), groups);
							l_sb.AppendFormat(" and {0}.{1} in ({2})", p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("ColumnID"), String.Join(",", l_disable_state));
							await p_app.DbProvider.ExecuteCommandAsync(l_sb.ToString());
						}

						if ((l_disable_state = p_obj_permisison.lst_AllowToEdit.Where(o => o.AllowToEdit == ESecurityState.Denied).Select(o => o.id).Where(id => long.TryParse(id, out _))).Count() > 0)
						{
							StringBuilder l_sb = new StringBuilder();
							l_sb.AppendFormat("update {0}", p_app.Vn("$$S_ColumnSecurity"));
							l_sb.AppendFormat(" set {0}={1}", p_app.Vn("AllowToEdit"), p_app.Vv(false));
							l_sb.AppendFormat(" where {0}.{1} in ({2})", p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("GroupID"), groups);
							l_sb.AppendFormat(" and {0}.{1} in ({2})", p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("ColumnID"), String.Join(",", l_disable_state));
							await p_app.DbProvider.ExecuteCommandAsync(l_sb.ToString());
						}
					}

					if (p_obj_permisison.lst_AllowToView.Count() > 0)
					{
						if ((l_disable_state = p_obj_permisison.lst_AllowToView.Where(o => o.AllowToView == ESecurityState.Allowed).Select(o => o.id).Where(id => long.TryParse(id, out _))).Count() > 0)
						{
							StringBuilder l_sb = new StringBuilder();
							l_sb.AppendFormat("update {0}", p_app.Vn("$$S_ColumnSecurity"));
							l_sb.AppendFormat(" set {0}={1}", p_app.Vn("AllowToView"), p_app.Vv(true));
							l_sb.AppendFormat(" where {0}.{1} in ({2})", p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("GroupID"), groups);
							l_sb.AppendFormat(" and {0}.{1} in ({2})", p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("ColumnID"), String.Join(",", l_disable_state));
							await p_app.DbProvider.ExecuteCommandAsync(l_sb.ToString());
						}

						if ((l_disable_state = p_obj_permisison.lst_AllowToView.Where(o => o.AllowToView == ESecurityState.Denied).Select(o => o.id).Where(id => long.TryParse(id, out _))).Count() > 0)
						{
							StringBuilder l_sb = new StringBuilder();
							l_sb.AppendFormat("update {0}", p_app.Vn("$$S_ColumnSecurity"));
							l_sb.AppendFormat(" set {0}={1}", p_app.Vn("AllowToView"), p_app.Vv(false));
							l_sb.AppendFormat(" where {0}.{1} in ({2})", p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("GroupID"), groups);
							l_sb.AppendFormat(" and {0}.{1} in ({2})", p_app.Vn("$$S_ColumnSecurity"), p_app.Vn("ColumnID"), String.Join(",", l_disable_state));
							await p_app.DbProvider.ExecuteCommandAsync(l_sb.ToString());
						}
					}
				}

				//impostazione filtri sql
				if (p_obj_permisison.lst_FilterSql.Count() > 0)
				{
					// Filters are written one table at a time, because each table carries its own
					// filter text. The same text is set for every group in `groups`.
					foreach (objSqlFilter sqlfiltr in p_obj_permisison.lst_FilterSql)
					{
						// An id that does not parse skips only this entry, and the remaining
						// filters are still written.
						if (!long.TryParse(sqlfiltr.id, out long l_table_id))
						{
							continue;
						}
						StringBuilder l_sb = new StringBuilder();
						l_sb.AppendFormat("update {0}", p_app.Vn("$$S_RowSecurity"));
						l_sb.AppendFormat(" set {0}={1}", p_app.Vn("SQLFilter"), p_app.Vv(sqlfiltr.textFiltro));
						l_sb.AppendFormat(" where {0}.{1} in ({2})", p_app.Vn("$$S_RowSecurity"), p_app.Vn("GroupID"), groups);
						l_sb.AppendFormat(" and {0}.{1}={2}", p_app.Vn("$$S_RowSecurity"), p_app.Vn("TableID"), l_table_id);
						await p_app.DbProvider.ExecuteCommandAsync(l_sb.ToString());
					}
				}
				// Commit is reached only after every update has run without throwing.
				p_app.DbProvider.CommitTransaction();

			} catch
			{
				// Any exception, including one from building the SQL or from a null list, undoes
				// the partial updates. The bare throw then rethrows it to the caller with its
				// original stack trace.
				p_app.DbProvider.RollbackTransaction();
				throw;
			}
		}
	}
}
