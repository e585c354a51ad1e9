/*
 * Maps one task-section table row to an object holding an id and a name, and loads, saves and
 * deletes it through the database provider of the application passed in. An id of -1 marks an
 * object not yet stored, so Save_ToDB inserts it and keeps the new identity, and otherwise updates
 * the row with that id.
 */
using System.Data;

using TelneVia.DbProviderModels;

namespace TelneVia
{
    public class MDBTaskSection
    {
        public const string m_TableName = "$$s_tasksection";

        /// <summary>
        /// Load, save and delete all reach the provider through this field, and the parameterless
        /// constructor leaves it unset.
        /// </summary>
        MDBApplication m_mdbApplication;

        // Table Fields.
        public int id { get; set; }
        public string Name { get; set; }

        public MDBTaskSection()
        {
            id = -1;
        }

        public MDBTaskSection(MDBApplication p_Application)
        {
            id = -1;
            m_mdbApplication = p_Application;
        }

        public MDBTaskSection(MDBApplication p_Application, int p_id)
        {
            id = -1;
            m_mdbApplication = p_Application;
            // Security checks are turned off only for this load, and the earlier setting is then
            // put back.
            bool l_skipSec = m_mdbApplication.DbProvider.SkipSecurity;
            m_mdbApplication.DbProvider.SkipSecurity = true;
            Load_FromDB(p_id);
            m_mdbApplication.DbProvider.SkipSecurity = l_skipSec;
        }

        public void Load_FromDB(int p_id)
        {
            DbBaseProvider db = m_mdbApplication.DbProvider;
            GetData_Par par = new GetData_Par();
            par.TableName = m_TableName;
            par.Filter = "id=" + p_id.ToString();
            using (DataTable dt = db.GetTableData(par))
            {
                // If no row matches, id stays -1 and Name is unchanged, so the object still counts
                // as unsaved.
                if (dt.Rows.Count == 0)
                {
                    return;
                }
                Load_FromDB(dt.Rows[0]);
            }
        }

        public void Load_FromDB(DataRow p_dr)
        {
            id = MDBUtilities.ToInt(p_dr["id"]);
            Name = MDBUtilities.ToString(p_dr["name"]);           
        }

        public void Save_ToDB()
        {
            MDBMap saveMap = new MDBMap();
            saveMap.Add("name", Name);

            if (id != -1)
            {
                MDBMap whereMap = new MDBMap();
                whereMap.Add("id", id);
                m_mdbApplication.DbProvider.UpdateFields(m_TableName, saveMap, whereMap);
            }
            else
            {
                id = m_mdbApplication.DbProvider.ExecuteInsert_GetIdentity(m_TableName, saveMap);
            }
        }


        public void Delete_FromDB()
        {
            MDBMap whereMap = new MDBMap();
            whereMap.Add("id", id);
            m_mdbApplication.DbProvider.Delete(m_TableName, whereMap);
        }
    }
}
