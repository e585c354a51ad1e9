/*
 * Loads, for one table, the security attributes of each column, restricted to the current user's
 * groups. It stores one EVTAFENColumnSecurityAttributes per column name, and that name is also the
 * lookup key. LoadFromTable and LoadFromTableAsync share one private method, and the synchronous
 * form issues only synchronous database calls.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia {
    internal class EVTAFENColumnsSecurity : MDBCollection<EVTAFENColumnSecurityAttributes> {
        private EVTAFENApplication m_Application;

        public EVTAFENColumnsSecurity(EVTAFENApplication p_Application) {
            m_Application = p_Application;
        }

        public Task LoadFromTableAsync(EVTAFENTable p_table) {
            return LoadFromTableAsync(p_table, false);
        }

        public void LoadFromTable(EVTAFENTable p_table) {
            LoadFromTableAsync(p_table, true).GetAwaiter().GetResult();
        }

        private async Task LoadFromTableAsync(EVTAFENTable p_table, bool p_sync) {
            string GroupFilter = null;
            // If the current user belongs to no group, the load stops with an end-user error;
            // otherwise only rows for the user's group IDs are read. With no current user, the
            // rows of every group are loaded.
            if (m_Application.CurrentUser != null) {
                if (m_Application.CurrentUser.GetGroups().Count == 0)
                    throw new EVTAFENEndUserException("L'utente " + m_Application.CurrentUser.Name + " non è abilitato su nessun gruppo'");
                GroupFilter = " and " + m_Application.Vn("GroupID") + " in (" + String.Join(",", m_Application.CurrentUser.GetGroups().IDList) + ")";
            }

            // Returns the column name, GroupID, ColumnID and both flags from $$S_ColumnSecurity
            // joined to $$S_Columns on ID. The rows are limited to columns whose TableID belongs
            // to the $$S_Tables row named like p_table, and are ordered by ColumnID.
            string query = String.Format("select {0}.{1},{2},{3},{4},{5} from {6},{0} where {3} in (select {0}.{7} from {0} where {0}.{8} in (select {7} from {9} where {1}={10})) and {0}.{7}={3} {11} order by {3}",
            m_Application.Vn("$$S_Columns"), m_Application.Vn("Name"),
            m_Application.Vn("GroupID"), m_Application.Vn("ColumnID"),
            m_Application.Vn("AllowToView"), m_Application.Vn("AllowToEdit"),
            m_Application.Vn("$$S_ColumnSecurity"),
            m_Application.Vn("ID"), m_Application.Vn("TableID"),
            m_Application.Vn("$$S_Tables"), m_Application.Vv(p_table.Name),GroupFilter);



            DataTable TableData;
            if (p_sync)
                TableData = m_Application.DbProvider.GetTableData(query);
            else
                TableData = await m_Application.DbProvider.GetTableDataAsync(query);
            // No rows: the collection is left unchanged.
            if (!TableData.HasRows())
                return;

            // Grouping by Name yields one representative row per distinct column name. The
            // matching rows are then fetched again by name, with quotes doubled, and turned into
            // one attribute collection whose ID comes from the representative row.
            foreach (DataRow Row in TableData.AsEnumerable().GroupBy(r => new { Name = r["Name"] }).Select(g => g.OrderBy(r => r["Name"]).First()).CopyToDataTable().Rows) {
                DataRow[] Rows = TableData.Select(string.Format("Name = '{0}'", Convert.ToString(Row["Name"]).Replace("'", "''")));

                EVTAFENColumnSecurityAttributes Attributes = new EVTAFENColumnSecurityAttributes(m_Application,
                    EVTAFENUtilities.ToInt(Row["ColumnID"]), EVTAFENUtilities.ToString(Row["Name"]), Rows);
                AddNoCheck(Attributes);
            }
        }

        protected override string GetIndexingProperty(EVTAFENColumnSecurityAttributes a_Attributes) {
            return a_Attributes.ColumnName;
        }

        /// <summary>
        /// Ritorna la collezione degli attributi di sicurezza di un determinato 
        /// </summary>
        public EVTAFENColumnSecurityAttributes this[string a_sColumnName] {
            get { return base[a_sColumnName]; }
        }

    }
}
