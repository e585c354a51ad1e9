/*
 * Reads, saves and deletes task records and their group permissions, and builds the query that
 * decides which tasks the current user may run. GetDataAsync lists tasks with their section and
 * type, then runs one more query per task to fill in its groups. Create, Update and UpdateSecurity
 * hand persistence to MDBTask. DeleteAsync removes a task's security rows before the task itself,
 * inside one transaction. getSqlTask builds the shared permission query used by
 * Check_TaskAuthorization, GetEnabledTasks and GetEnabledTasksAsync.
 */
using Dapper;
using TelneVia.DbProviderModels;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TelneVia
{
public static class MDBTaskSecurityUtils
{
	/// <summary>
	/// The field names match the column aliases SEZIONE and OPERAZIONE produced by getSqlTask.
	/// </summary>
	public class SingleTask
	{
		public string SEZIONE;

		public string OPERAZIONE;
	}

	public static async Task<BaseQueryRespApiModel> GetDataAsync(MDBApplication app, DataParams model)
	{
		StringBuilder baseSql = new StringBuilder();
		// The LEFT JOIN to task security can yield several rows per task, and the GROUP BY folds
		// them back to one. Wrapping the result as q lets the filter refer to aliases such as
		// sezione and tipo.
		baseSql.AppendFormat(@"SELECT *
							FROM (
								SELECT t.id, t.id_application_section, t.name, t.description, t.configurable, t.tasktypeid, t.gestione_auth,
								tt.description AS tipo,
								ts.descrizione AS sezione_descrizione,
								ts.name AS sezione
								FROM {0} AS t
								JOIN {1} AS ts ON t.id_application_section = ts.id
								JOIN {2} AS tt ON t.tasktypeid = tt.id
								LEFT JOIN {3} AS tsec ON t.id = tsec.taskid
								GROUP BY t.id, t.id_application_section, t.name, t.description, t.configurable, t.tasktypeid, t.gestione_auth,
								tt.description,
								ts.descrizione,
								ts.name
							) AS q ",
		app.Vn("$$s_tasks"), app.Vn("$$applications_sections"), app.Vn("$$s_tasktype"), app.Vn("$$s_tasksecurity"));

		// When the filter yields no text, no WHERE is added and every task is returned.
		string whereClause = app.handleFilter(model.filter, model.filterParams, null);
		if (whereClause.HasValue())
			baseSql.AppendFormat("WHERE {0} ", whereClause);

		// Data is cast to IEnumerable<MDBTaskModel> below, so it must hold that type.
		BaseQueryRespApiModel dataList = await app.db.GetCustomQueryRespAsync<MDBTaskModel>(model, baseSql);

		// Runs one extra query for each returned task.
		foreach (var data in (IEnumerable<MDBTaskModel>)dataList.Data)
		{
			StringBuilder sqlGruppi = new StringBuilder();
			// A groupid of 0 has no group row, so the CASE gives it id 0 and the label 'Super
			// Admin'. DISTINCT drops repeated groups.
			sqlGruppi.AppendFormat(@"SELECT DISTINCT 
					case when ts.groupid = 0 then 0 else g.{0} end as {0}, 
					case when ts.groupid = 0 then 'Super Admin' else g.{1} end as {1}
					FROM {2} AS ts
					left JOIN {3} AS g ON ts.groupid = g.{0}
					WHERE ts.taskid = {4}",
			app.Vn("ID"), app.Vn("Name"), app.Vn("$$s_tasksecurity"), app.Vn("$$S_Groups"), data.id);

			IEnumerable<MDBTaskModel> gruppiEnabled = await app.db.GetDataAsync<MDBTaskModel>(sqlGruppi.ToString());

			// For groups 0 and 3 named Admins, gruppi becomes "Super Admin,Admins" and num_gruppi
			// 2. When gestione_auth is false, gruppi is "Non gestiti" and the count is 0, but
			// id_gruppi is still filled.
			data.gruppi = data.gestione_auth ? String.Join(",", gruppiEnabled.Select(x => x.name).ToList<string>()) : "Non gestiti";
			data.id_gruppi = gruppiEnabled.Select(x => x.id).ToList<int>();
			data.num_gruppi = data.gestione_auth ? gruppiEnabled.Count() : 0;
		}

		return dataList;
	}
	
	/// <summary>
	/// Builds an MDBTask with no id, saves it and returns whatever id it holds after Save_ToDB.
	/// </summary>
	public static int Create(MDBApplication app, MDBTaskModel model)
	{
		MDBTask item = new MDBTask(app) { 
			Configurable = model.configurable, 
			Description = model.description, 
			GestioneAuth = model.gestione_auth,
			Name = model.name,
			id_application_section = model.id_application_section,
			TaskTypeID = model.tasktypeid
		};

		item.Save_ToDB();
		
		return item.id;
	}

	/// <summary>
	/// Same as Create, except the MDBTask is built with model.id.
	/// </summary>
	public static int Update(MDBApplication app, MDBTaskModel model)
	{
		MDBTask item = new MDBTask(app, model.id) {
			Configurable = model.configurable,
			Description = model.description,
			GestioneAuth = model.gestione_auth,
			Name = model.name,
			id_application_section = model.id_application_section,
			TaskTypeID = model.tasktypeid
		};

		item.Save_ToDB();
		
		return item.id;
	}

	public static void UpdateSecurity(MDBApplication app, MDBTaskModel model)
	{
		MDBTask item = new MDBTask(app, model.id); 
		item.UpdateSecurity(model.id_gruppi);
	}

	/// <summary>
	/// Any exception rolls back everything deleted so far and is rethrown.
	/// </summary>
	public static async Task DeleteAsync(MDBApplication app, int id)
	{
		try
		{
			app.db.BeginTransaction();

			// cancellazione dei collegamenti ad altre tabelle
			var sqlSecurity = new StringBuilder();
			sqlSecurity.AppendFormat(@"SELECT id FROM {0} WHERE taskid = {1}", app.Vn("$$s_tasksecurity"), id);

			// Security rows are deleted before the task they point to.
			IEnumerable<int> taskSecurityEnabled = await app.db.GetDataAsync<int>(sqlSecurity.ToString());

			foreach (var taskSecurity in taskSecurityEnabled)
			{
				MDBTaskSecurity item = new MDBTaskSecurity(app, taskSecurity);
				item.Delete_FromDB();
			}

			// cancellazione del task
			MDBTask item2 = new MDBTask(app, id); 
			item2.Delete_FromDB();

			app.db.CommitTransaction();
		}
		catch
		{
			app.db.RollbackTransaction();
			throw;
		}
	}

	public static string getSqlTask(MDBApplication p_app, string p_Sezione, string p_Operazione, string p_Tipo)
	{
		// For a super admin, rows with groupid 0 match every group in the join below, so the
		// user's name can match through any group they belong to.
		var super_admin = p_app.CurrentUser.IsSuperAdmin ? " or " + p_app.Vn("$$s_tasksecurity") + "." + p_app.Vn("groupid") + " = 0 " : "";

		StringBuilder sqlUserTasks = new StringBuilder();
		sqlUserTasks.AppendFormat(@"select distinct {0}.{1} as SEZIONE,{2}.{1} as OPERAZIONE from {2} join {0} on {2}.{3} = {0}.{4} ", 
			p_app.Vn("$$applications_sections"), p_app.Vn("name"), p_app.Vn("$$s_tasks"), p_app.Vn("id_application_section"), p_app.Vn("id"));
		sqlUserTasks.AppendFormat(@"LEFT join {0} on {1}.{2} = {0}.{3} ", p_app.Vn("$$s_tasksecurity"), p_app.Vn("$$s_tasks"), p_app.Vn("id"), p_app.Vn("taskid"));
		sqlUserTasks.AppendFormat(@"LEFT join {0} on {0}.{1} = {2}.{3} {4}", p_app.Vn("$$S_Groups"), p_app.Vn("ID"), p_app.Vn("$$s_tasksecurity"), p_app.Vn("groupid"), super_admin);
		sqlUserTasks.AppendFormat(@"LEFT join {0} on {0}.{1} = {2}.{3} ", p_app.Vn("$$S_Authority"), p_app.Vn("GroupID"), p_app.Vn("$$S_Groups"), p_app.Vn("ID"));
		sqlUserTasks.AppendFormat(@"LEFT join {0} on {0}.{1} = {2}.{3} ", p_app.Vn("$$S_Users"), p_app.Vn("ID"), p_app.Vn("$$S_Authority"), p_app.Vn("UserID"));
		// The task type table is joined only when a type filter is given, because only that filter
		// uses it.
		if (p_Tipo.HasValue())
			sqlUserTasks.AppendFormat(@"join {0} on {1}.{2} = {0}.{3} ", p_app.Vn("$$s_tasktype"), p_app.Vn("$$s_tasks"), p_app.Vn("tasktypeid"), p_app.Vn("id"));
		// A task matches when the user's name matches without regard to case, or when its
		// gestione_auth is false, which makes it open to everyone. The parentheses keep this OR
		// apart from the AND filters added after it.
		sqlUserTasks.AppendFormat(@"where (lower({0}.{1}) = lower({2}) OR {3}.gestione_auth = {4})", p_app.Vn("$$S_Users"), p_app.Vn("Name"), p_app.Vv(p_app.CurrentUser.Name), p_app.Vn("$$s_tasks"), p_app.Vv(false));

		// A null or empty section or operation adds no condition.
		if (!String.IsNullOrEmpty(p_Sezione))
			sqlUserTasks.AppendFormat(@"and lower({0}.{1}) = lower({2}) ", p_app.Vn("$$applications_sections"), p_app.Vn("name"), p_app.Vv(p_Sezione));

		if (!String.IsNullOrEmpty(p_Operazione))
			sqlUserTasks.AppendFormat(@"and lower({0}.{1}) = lower({2}) ", p_app.Vn("$$s_tasks"), p_app.Vn("name"), p_app.Vv(p_Operazione));

		if (p_Tipo.HasValue())
			sqlUserTasks.AppendFormat(@"and lower({0}.{1}) = lower({2}) ", p_app.Vn("$$s_tasktype"), p_app.Vn("name"), p_app.Vv(p_Tipo));

		return sqlUserTasks.ToString();
	}

	public static bool Check_TaskAuthorization(MDBApplication p_app, string p_Sezione, string p_Operazione)
	{
		// Returns true when the query yields at least one row.
		return p_app.DbProvider.GetData<SingleTask>(getSqlTask(p_app, p_Sezione, p_Operazione, null)).Count() > 0;
	}

	public static List<string> GetEnabledTasks(MDBApplication p_app, string p_Sezione)
	{
		IEnumerable<SingleTask> tasks_enabled = p_app.DbProvider.GetData<SingleTask>(getSqlTask(p_app, p_Sezione, null, null));

		// Returns the operation names allowed in the section. A null or empty section lists them
		// across all sections.
		return tasks_enabled.Select(p => p.OPERAZIONE).ToList();
	}

	public static async Task<List<string>> GetEnabledTasksAsync(MDBApplication p_app, string p_Sezione, string p_Tipo)
	{
		// Works like GetEnabledTasks, but can also filter by task type name.
		IEnumerable<SingleTask> tasks_enabled = await p_app.DbProvider.GetDataAsync<SingleTask>(getSqlTask(p_app, p_Sezione, null, p_Tipo));

		return tasks_enabled.Select(p => p.OPERAZIONE).ToList();
	}
}
}
