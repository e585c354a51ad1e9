using System.Data;
using System.Text;

namespace TelneVia
{
    public class MDBCustoms : MDBCollection<MDBCustom>
    {
        private MDBApplication m_Application;

        /// <summary>
        /// Constructor that create an empty collection
        /// </summary>
        public MDBCustoms()
        {
        }

        /// <summary>
        /// Constructor that populate collection with all application customs configured
        /// </summary>
        /// <param name="a_Application"></param>
        public MDBCustoms(MDBApplication a_Application)
        {
            m_Application = a_Application;

            MDBTable table = a_Application.GetTable("$$CUSTOM", false);
            // Rows already in the table are reused as they are; the sort by Name applies only when
            // this fill runs.
            if (table.Rows.Count == 0)
            {
                table.Fill(new DbProviderModels.GetData_Par()
                {
                    Sort = $"{a_Application.DbProvider.ValidateName("Name")} asc"
                });
            }

            foreach (DataRow dr in table.Rows)
            {
                Add(new MDBCustom(a_Application, dr));
            }
        }

        /// <summary>
        /// Constructor that populate collection with all customs associated to specified class
        /// </summary>
        /// <param name="a_Application"></param>
        public MDBCustoms(MDBApplication a_Application, MDBClass p_class)
        {
            m_Application = a_Application; // Save reference to the application
            // Ask to provider to fill object passing class code
            DataTable table = m_Application.DbProvider.GetClassCustoms(p_class.Code);

            // For each row in result table, create a new object
            foreach (DataRow row in table.Rows)
            {
                Add(new MDBCustom(m_Application, row));
            }
        }

        protected override string GetIndexingProperty(MDBCustom a_Custom)
        {
            return a_Custom.Name;
        }

        /// <summary>
        /// Returns customs linked to at least one class or column. DISTINCT folds the join rows: a
        /// custom with two classes and three columns joins to six rows but appears once. The result
        /// comes from the empty constructor and holds no application reference.
        /// </summary>
        public MDBCustoms GetOnlyClassOrColumnsCustoms()
        {
            MDBCustoms ret = new MDBCustoms();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT DISTINCT [$$CUSTOM].* ");
            sb.AppendLine("FROM[$$CUSTOM] ");
            sb.AppendLine("LEFT JOIN[$$CUSTOM_CLASSES] ON[$$CUSTOM].ID = [$$CUSTOM_CLASSES].ID_Custom ");
            sb.AppendLine("LEFT JOIN[$$CUSTOM_COLUMNS] ON[$$CUSTOM].ID = [$$CUSTOM_COLUMNS].ID_Custom ");
            sb.AppendLine("WHERE[$$CUSTOM_CLASSES].ID_Custom IS NOT NULL OR[$$CUSTOM_COLUMNS].ID_Custom IS NOT NULL ");

            DataTable qTable = m_Application.DbProvider.GetTableData(sb.ToString());

            foreach (DataRow qRow in qTable.Rows)
            {
                ret.Add(new MDBCustom(m_Application, qRow));
            }

            return ret;
        }

        /// <summary>
        /// Get a configuration from id
        /// </summary>
        /// <param name="a_nID"></param>
        /// <returns></returns>
        public MDBCustom GetItemByID(int a_nID)
        {
            // Linear scan that returns the first match, or null when no item has that ID.
            foreach (MDBCustom conf in this)
            {
                if (conf.ID == a_nID)
                    return conf;
            }
            return null;
        }

        /// <summary>
        /// Hides the base indexer to return MDBCustom directly; the lookup key is Name.
        /// </summary>
        public new MDBCustom this[string a_sName]
        {
            get
            {
                return ((MDBCustom)(base[a_sName]));
            }
        }
    }
}
