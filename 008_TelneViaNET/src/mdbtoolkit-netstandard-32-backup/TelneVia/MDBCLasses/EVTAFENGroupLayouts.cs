/*
 * Holds the saved layouts of one column group, read from the "$$GroupLayouts" table as soon as the
 * collection is built. Loading turns the current user's group IDs into an IN list and filters rows
 * by class code, group name and those IDs. Each layout is keyed by class code, group name, user ID
 * and group ID, so UpdateLayout and the string indexer look entries up by that same key.
 * GetPreferedLayout chooses the current user's own layout over a shared one with UserID 0.
 */
using System;

namespace TelneVia
{
    public class EVTAFENGroupLayouts : MDBCollection<EVTAFENGroupLayout>
    {
        EVTAFENApplication m_Application;
        EVTAFENColumnGroup m_Group;
        bool m_Loaded;

        internal EVTAFENGroupLayouts(EVTAFENColumnGroup p_group)
        {
            m_Group = p_group;
            m_Application = p_group.Class.Application;
            if (!m_Loaded) Load();
        }

        private void Load()
        {
            string LTUID = string.Empty;
            Clear();
            foreach (EVTAFENUserGroup gg in m_Group.Class.Application.CurrentUser.GetGroups())
            { LTUID = LTUID + gg.ID.ToString() + ","; }
            // Drops the trailing comma, so groups 3 and 7 give "3,7" rather than "3,7,".
            if (LTUID.Length > 0) LTUID = LTUID.Substring(0, LTUID.Length - 1);
            EVTAFENTableDataProvider TDP = m_Application.GetTable("$$GroupLayouts", false).DataProvider;
            // Quotes in the names are doubled to keep them inside the SQL literals; with no groups
            // the list becomes IN (NULL), which matches no rows.
            TDP.Filter = string.Format("ClassCode='{0}' AND GroupName='{1}' AND GroupID IN ({2})", m_Group.Class.Code.Replace("'", "''"), m_Group.Name.Replace("'", "''"), LTUID.Length > 0 ? LTUID : "NULL");
            TDP.Load();
            foreach (EVTAFENTableRow TR in TDP.Rows)
            {
                AddNoCheck(new EVTAFENGroupLayout(TR, m_Group.Class.Application));
            }

            m_Loaded = true;
        }

        public void UpdateLayout(int p_userid, int p_groupid, string p_html)
        {
            // Builds the key in the same format that GetIndexingProperty stores, so it finds the
            // matching layout.
            this[GetIndexingPropertyValue(p_userid, p_groupid)].UpdateLayout(p_html);
        }

        public EVTAFENGroupLayout AddLayout(string ClassCode, string GroupName, int UserID, int GroupID, string Layout, int Def)
        {
            EVTAFENGroupLayout NewGroupLayout = new EVTAFENGroupLayout(ClassCode, GroupName, UserID, GroupID, Layout, Def, m_Application);
            Add(NewGroupLayout);
            return NewGroupLayout;
        }

        protected override string GetIndexingProperty(EVTAFENGroupLayout p_layout)
        {
            return GetIndexingPropertyValue(p_layout.UserID, p_layout.GroupID);
        }

        public string GetIndexingPropertyValue(int userID, int groupID)
        {
            // For class "INV", group "Main", user 5 and group 2, the key is "INV,Main,5,2".
            return string.Format("{0},{1},{2},{3}", m_Group.Class.Code, m_Group.Name, userID, groupID);
        }

        public EVTAFENGroupLayout GetPreferedLayout()
        {
            EVTAFENGroupLayout sGroupLayout = null;
            bool Ok = false;

            // A UserID 0 layout is taken only until one for the current user is found, which then
            // cannot be replaced by a later UserID 0 entry; if several match the user, the last
            // wins, and with neither the result is null.
            foreach (EVTAFENGroupLayout curGroupLayout in this)
            {
                if (curGroupLayout.UserID == 0 && !Ok)
                { sGroupLayout = curGroupLayout; }
                if (curGroupLayout.UserID == m_Group.Class.Application.CurrentUser.ID)
                {
                    sGroupLayout = curGroupLayout;
                    Ok = true;
                }
            }
            return sGroupLayout;

        }

        new public int Count
        {
            get { return base.Count; }
        }

        new public EVTAFENGroupLayout this[int a_nIndex]
        {
            get
            {
                try
                {
                    return base[a_nIndex];
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    // Rewraps the base error as an EVTAFENException, keeping the original as its
                    // inner exception.
                    throw new EVTAFENException(this, "this index value is out of range", ex);
                }
            }
        }

        new public EVTAFENGroupLayout this[string a_sIndexingProperty]
        {
            get
            {
                return Find(a_sIndexingProperty);
            }
        }
    }
}
