using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia
{
	/// <summary>
	/// Record della tabella $$S_Groups.
	/// </summary>
	[MDB_DBClass_Def(TableName = "$$S_Groups", KeyFieldName = "ID")]
	public class MDB_Group : MDB_DBClass
	{
		[MDB_DBColumn] public int ID { get; set; }
		[MDB_DBColumn(Size = 50)] public string Name { get; set; }
		[MDB_DBColumn] public int? ExpirationPassword { get; set; }

		public MDB_Group() : base() { Initialize(this); }
		public MDB_Group(MDBApplication p_Application) : base(p_Application) { Initialize(this); }
	}

	/// <summary>
	/// Gruppo di utenti: permessi su documenti e classi, appartenenza degli utenti ($$S_Authority).
	/// </summary>
	public class MDBUserGroup
	{
		private MDBApplication m_Application;

		public MDBUserGroup(MDBApplication a_Application, DataRow a_Row)
		{
			m_Application = a_Application;
			ID = MDBUtilities.ToInt(a_Row["ID"]);
			if (a_Row.Table.Columns.Contains("Name"))
				Name = MDBUtilities.ToString(a_Row["Name"]);
		}

		public MDBUserGroup(MDBApplication a_Application, MDB_Group a_Group)
		{
			m_Application = a_Application;
			ID = a_Group.ID;
			Name = a_Group.Name;
		}

		public int ID { get; private set; }
		public string Name { get; private set; }

		/// <summary>
		/// Crea un nuovo gruppo; il gruppo riceve la sicurezza (negata) su tutte le tabelle esistenti.
		/// </summary>
		public static MDBUserGroup CreateUserGroup(string a_sGroupName, MDBApplication a_Application)
		{
			if (string.IsNullOrEmpty(a_sGroupName))
				throw new MDBException("[MDBUserGroup]: group name can not be empty");
			if (a_Application.Security.UserGroups[a_sGroupName] != null)
				throw new MDBException(string.Format("[MDBUserGroup]: the group '{0}' already exist", a_sGroupName));
			try
			{
				a_Application.DbProvider.BeginTransaction();
				MDB_Group l_Group = new MDB_Group(a_Application) { Name = a_sGroupName };
				l_Group.Save_ToDB();
				a_Application.DbProvider.ExecuteCommand(string.Format("insert into {0} ({1},{2},{3},{4},{5}) select {6},{7},{8},{9},{9} from {10}",
					a_Application.Vn("$$S_RowSecurity"), a_Application.Vn("GroupID"), a_Application.Vn("TableID"), a_Application.Vn("SQLFilter"),
					a_Application.Vn("AllowToCreate"), a_Application.Vn("AllowToDelete"), a_Application.Vv(l_Group.ID), a_Application.Vn("ID"),
					a_Application.Vv(""), a_Application.Vv(false), a_Application.Vn("$$S_Tables")));
				a_Application.DbProvider.CommitTransaction();
				MDBUserGroup l_ret = new MDBUserGroup(a_Application, l_Group);
				a_Application.Security.UserGroups.Add(l_ret);
				return l_ret;
			}
			catch (Exception ex)
			{
				a_Application.DbProvider.RollbackTransaction();
				throw new MDBException("[MDBUserGroup]: can't create group " + a_sGroupName, ex);
			}
		}

		/// <summary>
		/// Associa l'utente al gruppo.
		/// </summary>
		public void AttachUser(MDBUser a_User)
		{
			MDBMap l_Map = new MDBMap();
			l_Map.Add("UserID", a_User.ID);
			l_Map.Add("GroupID", ID);
			m_Application.DbProvider.ExecuteInsert("$$S_Authority", l_Map);
			a_User.UserGroups?.Add(this);
		}

		/// <summary>
		/// Toglie l'utente dal gruppo.
		/// </summary>
		public void DettachUser(MDBUser a_User)
		{
			MDBMap l_Map = new MDBMap();
			l_Map.Add("UserID", a_User.ID);
			l_Map.Add("GroupID", ID);
			m_Application.DbProvider.Delete("$$S_Authority", l_Map);
			a_User.UserGroups?.Delete(this);
		}

		/// <summary>
		/// Permessi del gruppo sui documenti di una categoria (i permessi sono definiti per categoria).
		/// </summary>
		public MDBDocumentPermissions GetPermissions(MDBDocumentType a_Type, MDBDocumentCategory a_Category)
		{
			if (a_Category == null)
				return null;
			MDBDocumentAuthority l_Authority = m_Application.DocumentCatalog.Authorities[ID, a_Category.ID];
			return l_Authority == null ? null : new MDBDocumentPermissions { View = l_Authority.View, Edit = l_Authority.Edit };
		}

		/// <summary>
		/// Sicurezza di riga ($$S_RowSecurity) del gruppo sulla tabella della classe.
		/// </summary>
		public MDBRowSecurity GetPermissions(MDBClass a_Class)
		{
			return GetPermissionsAsync(a_Class, true).GetAwaiter().GetResult();
		}

		public Task<MDBRowSecurity> GetPermissionsAsync(MDBClass a_Class)
		{
			return GetPermissionsAsync(a_Class, false);
		}

		private async Task<MDBRowSecurity> GetPermissionsAsync(MDBClass a_Class, bool p_sync)
		{
			List<MDBRowSecurity> l_rows = await EVTAFENTableSecurity.LoadAsync(m_Application, a_Class.Table.Name, ID, p_sync);
			return l_rows.FirstOrDefault() ?? new MDBRowSecurity { GroupID = ID, Filter = string.Empty };
		}

		public class MDBDocumentPermissions
		{
			public ESecurityState View { get; internal set; }
			public ESecurityState Edit { get; internal set; }
		}
	}

	/// <summary>
	/// Riga di $$S_RowSecurity: filtro e diritti di creazione/cancellazione di un gruppo su una tabella.
	/// </summary>
	public class MDBRowSecurity
	{
		public int GroupID { get; internal set; }
		public string Filter { get; internal set; }
		public bool AllowToCreate { get; internal set; }
		public bool AllowToDelete { get; internal set; }
	}

	/// <summary>
	/// Collezione dei gruppi, indicizzata per nome.
	/// </summary>
	public class MDBUserGroups : MDBCollection<MDBUserGroup>
	{
		public MDBUserGroups() { }

		public MDBUserGroups(MDBApplication a_Application)
		{
			MDB_DBClassList<MDB_Group> l_Groups = new MDB_DBClassList<MDB_Group>(a_Application);
			l_Groups.Load_FromQuery(string.Format("select * from {0} order by {1}", a_Application.Vn("$$S_Groups"), a_Application.Vn("Name")));
			foreach (MDB_Group l_Group in l_Groups)
				Add(new MDBUserGroup(a_Application, l_Group));
		}

		public MDBUserGroup GetItemById(int a_nID)
		{
			return this.FirstOrDefault(g => g.ID == a_nID);
		}

		public List<int> IDList
		{
			get { return this.Select(g => g.ID).ToList(); }
		}

		/// <summary>
		/// ID dei gruppi separati da virgola, per clausole "in (...)"; -1 se non ci sono gruppi.
		/// </summary>
		public string get_CommaSeparatedIds()
		{
			return Count == 0 ? "-1" : string.Join(",", IDList);
		}

		protected override string GetIndexingProperty(MDBUserGroup a_Element)
		{
			return a_Element.Name;
		}
	}

	/// <summary>
	/// Collezione degli utenti, indicizzata per nome.
	/// </summary>
	public class MDBUsers : MDBCollection<MDBUser>
	{
		public MDBUsers() { }

		public MDBUsers(MDBApplication a_Application) { }

		public MDBUser GetItemById(short a_nID)
		{
			return this.FirstOrDefault(u => u.ID == a_nID);
		}

		protected override string GetIndexingProperty(MDBUser a_Element)
		{
			return a_Element.Name;
		}
	}

	/// <summary>
	/// Tema grafico dell'utente.
	/// </summary>
	public class MDBUserTheme
	{
		public MDBUserTheme(MDBApplication a_Application, int a_nUserID)
		{
			Application = a_Application;
			UserID = a_nUserID;
		}

		public MDBApplication Application { get; }
		public int UserID { get; }
	}
}
