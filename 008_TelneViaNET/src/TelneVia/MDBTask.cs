using System.Collections.Generic;

namespace TelneVia
{
	/// <summary>
	/// Operazione (task) abilitabile per gruppi: tabella $$s_tasks.
	/// </summary>
	[MDB_DBClass_Def(TableName = "$$s_tasks", KeyFieldName = "id")]
	public class MDBTask : MDB_DBClass
	{
		[MDB_DBColumn] public int id { get; set; }
		[MDB_DBColumn] public int id_application_section { get; set; }
		[MDB_DBColumn(Size = 255)] public string Name { get; set; }
		[MDB_DBColumn(Size = 255)] public string Description { get; set; }
		[MDB_DBColumn] public bool Configurable { get; set; }
		[MDB_DBColumn] public int TaskTypeID { get; set; }
		[MDB_DBColumn] public bool gestione_auth { get; set; }

		/// <summary>
		/// Indica se l'accesso al task è gestito per gruppi (campo gestione_auth).
		/// </summary>
		public bool GestioneAuth { get => gestione_auth; set => gestione_auth = value; }

		public MDBTask() : base() { Initialize(this); }
		public MDBTask(MDBApplication p_Application) : base(p_Application) { Initialize(this); }
		public MDBTask(MDBApplication p_Application, int p_id) : base(p_Application)
		{
			Initialize(this);
			Load_FromDB(p_id);
		}

		/// <summary>
		/// Sostituisce i gruppi abilitati al task ($$s_tasksecurity).
		/// </summary>
		public void UpdateSecurity(List<int> p_id_gruppi)
		{
			try
			{
				m_mdbApplication.db.BeginTransaction();
				m_mdbApplication.db.ExecuteCommand(string.Format("DELETE FROM {0} WHERE {1} = {2}", Vn("$$s_tasksecurity"), Vn("taskid"), Vv(id)));
				foreach (int l_idGruppo in p_id_gruppi ?? new List<int>())
					new MDBTaskSecurity(m_mdbApplication) { taskid = id, groupid = l_idGruppo }.Save_ToDB();
				m_mdbApplication.db.CommitTransaction();
			}
			catch
			{
				m_mdbApplication.db.RollbackTransaction();
				throw;
			}
		}
	}

	/// <summary>
	/// Abilitazione di un gruppo a un task: tabella $$s_tasksecurity (groupid 0 = super admin).
	/// </summary>
	[MDB_DBClass_Def(TableName = "$$s_tasksecurity", KeyFieldName = "id")]
	public class MDBTaskSecurity : MDB_DBClass
	{
		[MDB_DBColumn] public int id { get; set; }
		[MDB_DBColumn] public int taskid { get; set; }
		[MDB_DBColumn] public int groupid { get; set; }

		public MDBTaskSecurity() : base() { Initialize(this); }
		public MDBTaskSecurity(MDBApplication p_Application) : base(p_Application) { Initialize(this); }
		public MDBTaskSecurity(MDBApplication p_Application, int p_id) : base(p_Application)
		{
			Initialize(this);
			Load_FromDB(p_id);
		}
	}
}
