/*
 * Loads every row of the $$CustomProc table as an MDBCustomProcedure kept in a collection keyed by
 * ProgID. The parameterless constructor leaves it empty, with a null Application.
 */
using System.Data;

namespace TelneVia
{
    public class MDBCustomProcedures : MDBCollection<MDBCustomProcedure>
    {
        private MDBApplication m_Application;

        public MDBCustomProcedures()
    : base()
        {
        }

        public MDBCustomProcedures(MDBApplication a_Application) : base()
        {
            MDBTable mdbt = a_Application.GetTable("$$CustomProc", false);
            mdbt.Fill();
            foreach (DataRow dr in mdbt.Rows)
            {
                Add(new MDBCustomProcedure(a_Application, dr));
            }

            m_Application = a_Application;
        }

        /// <summary>
        /// The key comes from ProgID, the same value the procedure uses to find its own database
        /// row.
        /// </summary>
        protected override string GetIndexingProperty(MDBCustomProcedure a_Procedure)
        {
            return a_Procedure.ProgID;
        }

        public MDBApplication Application
        {
            get
            {
                return m_Application;
            }
        }
    }
}
