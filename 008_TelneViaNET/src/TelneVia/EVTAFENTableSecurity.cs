using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia
{
	/// <summary>
	/// Sicurezza di riga di una tabella ($$S_Tables / $$S_RowSecurity).
	/// </summary>
	public class EVTAFENTableSecurity
	{
		private MDBApplication m_Application;
		private EVTAFENTable m_Table;
		private List<MDBRowSecurity> m_Rows;

		public EVTAFENTableSecurity(MDBApplication a_Application, EVTAFENTable a_Table)
		{
			m_Application = a_Application;
			m_Table = a_Table;
			ID = MDBClassUtils.GetTableSecurityId(m_Application, a_Table.Name);
		}

		/// <summary>
		/// ID della tabella in $$S_Tables.
		/// </summary>
		public int ID { get; private set; }

		/// <summary>
		/// Sicurezza di riga del gruppo indicato (null se non definita).
		/// </summary>
		public MDBRowSecurity this[MDBUserGroup a_UserGroup]
		{
			get { return Rows.FirstOrDefault(r => r.GroupID == a_UserGroup.ID); }
		}

		/// <summary>
		/// Filtro SQL dell'utente corrente: unione (or) dei filtri dei suoi gruppi.
		/// </summary>
		public string SQLFilter
		{
			get
			{
				if (m_Application.CurrentUser == null)
					return string.Empty;
				List<int> l_Groups = m_Application.CurrentUser.GetGroups().IDList;
				List<string> l_Filters = Rows.Where(r => l_Groups.Contains(r.GroupID) && !string.IsNullOrEmpty(r.Filter)).Select(r => "(" + r.Filter + ")").ToList();
				return string.Join(" or ", l_Filters);
			}
		}

		private List<MDBRowSecurity> Rows
		{
			get { return m_Rows ?? (m_Rows = LoadAsync(m_Application, m_Table.Name, null, true).GetAwaiter().GetResult()); }
		}

		/// <summary>
		/// Elimina la sicurezza della tabella.
		/// </summary>
		public void DeleteSecurity()
		{
			try
			{
				m_Application.DbProvider.ExecuteCommand(string.Format("delete from {0} where {1}={2}", m_Application.Vn("$$S_RowSecurity"), m_Application.Vn("TableID"), ID));
				m_Application.DbProvider.ExecuteCommand(string.Format("delete from {0} where {1}={2}", m_Application.Vn("$$S_Tables"), m_Application.Vn("ID"), ID));
				m_Rows = null;
			}
			catch (Exception e)
			{
				throw new EVTAFENException(this, string.Format("can't delete security of table [{0}]", m_Table.Name), e);
			}
		}

		/// <summary>
		/// Legge le righe di $$S_RowSecurity di una tabella (ed eventualmente di un solo gruppo).
		/// </summary>
		internal static async Task<List<MDBRowSecurity>> LoadAsync(MDBApplication a_Application, string a_sTableName, int? a_nGroupID, bool p_sync)
		{
			string l_sSQL = string.Format("select r.{0},r.{1},r.{2},r.{3} from {4} r join {5} t on t.{6}=r.{7} where t.{8}={9}",
				a_Application.Vn("GroupID"), a_Application.Vn("SQLFilter"), a_Application.Vn("AllowToCreate"), a_Application.Vn("AllowToDelete"),
				a_Application.Vn("$$S_RowSecurity"), a_Application.Vn("$$S_Tables"), a_Application.Vn("ID"), a_Application.Vn("TableID"),
				a_Application.Vn("Name"), a_Application.Vv(a_sTableName));
			if (a_nGroupID.HasValue)
				l_sSQL += string.Format(" and r.{0}={1}", a_Application.Vn("GroupID"), a_nGroupID.Value);
			DataTable l_DT = p_sync ? a_Application.DbProvider.GetTableData(l_sSQL) : await a_Application.DbProvider.GetTableDataAsync(l_sSQL);
			return l_DT.Rows.Cast<DataRow>().Select(r => new MDBRowSecurity
			{
				GroupID = MDBUtilities.ToInt(r[0]),
				Filter = MDBUtilities.ToString(r[1]),
				AllowToCreate = MDBUtilities.ToBool(r[2]),
				AllowToDelete = MDBUtilities.ToBool(r[3])
			}).ToList();
		}
	}
}
