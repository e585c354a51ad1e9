/*
 * Reads from $$SCHED_FILTERS the field names configured as filters for one class, in POSIZIONE
 * order, and keeps those the class still has as columns.
 */
using System.Data;

namespace TelneVia
{
    public class MDBSchedulerFilters
    {
        #region Variables

        private string m_sClassCode = string.Empty;
        private string m_sNomeCampo = string.Empty;
        private MDBColumns m_sFilterColumns;
        #endregion
        #region Construttori

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p_Class"></param>
        public MDBSchedulerFilters(MDBClass p_Class)
        {
            // Selects only NOMECAMPO, from the rows whose CLASSCODE equals the given class's code;
            // the code is passed through ValidateValue.
            string query = string.Format("SELECT {0} " +
                "FROM {1} " +
                "WHERE {2} ={3} ORDER BY {4}"
                                            , p_Class.Application.DbProvider.ValidateName("NOMECAMPO")
                                            , p_Class.Application.DbProvider.ValidateName("$$SCHED_FILTERS")
                                            , p_Class.Application.DbProvider.ValidateName("CLASSCODE")
                                            , p_Class.Application.DbProvider.ValidateValue(p_Class.Code)
                                            , p_Class.Application.DbProvider.ValidateName("POSIZIONE"));

            m_sFilterColumns = new MDBColumns();
            DataTable t = p_Class.Application.DbProvider.GetTableData(query);
            foreach (DataRow row in t.Rows)
            {
                // Names that no longer match a class column are skipped, so FilterColumns can be
                // shorter than the stored list while keeping the stored order.
                if (p_Class.GetColumns()[row["NOMECAMPO"].ToString()] != null)
                {
                    m_sFilterColumns.Add(p_Class.GetColumns()[row["NOMECAMPO"].ToString()]);
                }
            }
        }
        #endregion

        #region Properties
        public string ClassCode
        {
            get { return m_sClassCode; }
        }

        public string NomeCampo
        {
            get { return m_sNomeCampo; }
        }

        public MDBColumns FilterColumns
        {
            get { return m_sFilterColumns; }
        }

        #endregion
    }
}
