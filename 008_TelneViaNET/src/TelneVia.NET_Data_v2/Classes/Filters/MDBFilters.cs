/*
 * Loads rows of the $$FILTER table into MDBFilter objects. Each constructor differs only in the
 * WHERE clause: all rows, one class code, a class code with a type, or one ID. Items are keyed by
 * the string form of their ID, and GetItemByID looks them up that way. Any read or conversion
 * error becomes an MDBException.
 */
using System;
using System.Data;

namespace TelneVia
{
    #region MDBFilters

    public class MDBFilters : MDBCollection<MDBFilter>
    {
        /// <summary>
        /// Remains null when the parameterless constructor is used.
        /// </summary>
        private MDBApplication m_Application;

        public MDBFilters() { }
        // constructor - retrieve
        public MDBFilters(MDBApplication a_Application)
        {
            try
            {
                // Loads every filter row without a condition. Here m_Application is set only after
                // all rows are added, so it stays unset if a row fails.
                MDBTable oTable = new MDBTable(a_Application, "$$FILTER", false);
                oTable.Fill();

                foreach (DataRow row in oTable.Rows)
                {
                    Add(new MDBFilter(a_Application, row));
                }
                m_Application = a_Application;
            }
            catch (MDBException exc)
            {
                throw new MDBException("[MDBFilters]: can't read filters from database", exc);
            }
            catch (Exception exc)
            {
                throw new MDBException("[MDBFilters]: can't read filters from database", exc);
            }
        }

        public MDBFilters(MDBApplication a_Application, string a_sClassCode)
        {
            try
            {
                m_Application = a_Application;
                // Both name and value pass through the provider's validation before being put into
                // the WHERE text.
                string sWhere = string.Format("{0}={1}", m_Application.DbProvider.ValidateName("ClassID"), m_Application.DbProvider.ValidateValue(a_sClassCode));

                MDBTable oTable = new MDBTable(a_Application, "$$FILTER", false);
                oTable.Fill(sWhere);

                foreach (DataRow row in oTable.Rows)
                {
                    Add(new MDBFilter(a_Application, row));
                }
            }
            catch (MDBException exc)
            {
                throw new MDBException("[MDBFilters]: can't read filters from database", exc);
            }
            catch (Exception exc)
            {
                throw new MDBException("[MDBFilters]: can't read filters from database", exc);
            }
        }

        public MDBFilters(MDBApplication a_Application, string a_sClassCode, int type)
        {
            try
            {
                m_Application = a_Application;
                // Both conditions must match. For example, class "X" with type 3 loads only rows
                // where ClassID is "X" and Type is 3.
                string sWhere = string.Format("{0}={1} AND {2}={3}", m_Application.DbProvider.ValidateName("ClassID"),
                    m_Application.DbProvider.ValidateValue(a_sClassCode), m_Application.DbProvider.ValidateName("Type"), m_Application.DbProvider.ValidateValue(type));

                MDBTable oTable = new MDBTable(a_Application, "$$FILTER", false);
                oTable.Fill(sWhere);

                foreach (DataRow row in oTable.Rows)
                {
                    Add(new MDBFilter(a_Application, row));
                }
            }
            catch (MDBException exc)
            {
                throw new MDBException("[MDBFilters]: can't read filters from database", exc);
            }
            catch (Exception exc)
            {
                throw new MDBException("[MDBFilters]: can't read filters from database", exc);
            }
        }

        public MDBFilters(MDBApplication a_Application, int a_iID)
        {
            try
            {
                m_Application = a_Application;
                // Filtering by ID gives at most the rows that share that ID.
                string sWhere = string.Format("{0}={1}", m_Application.DbProvider.ValidateName("ID"), m_Application.DbProvider.ValidateValue(a_iID));

                MDBTable oTable = new MDBTable(a_Application, "$$FILTER", false);
                oTable.Fill(sWhere);

                foreach (DataRow row in oTable.Rows)
                {
                    Add(new MDBFilter(a_Application, row));
                }
            }
            catch (MDBException exc)
            {
                throw new MDBException("[MDBFilters]: can't read filters from database", exc);
            }
            catch (Exception exc)
            {
                throw new MDBException("[MDBFilters]: can't read filters from database", exc);
            }
        }
        // retrieve element
        public MDBFilter GetItemByID(int a_nFilterID)
        {
            // Keys are ID strings, so ID 42 is looked up as "42".
            return this[a_nFilterID.ToString()];
        }

        /// <summary>
        /// Supplies the collection key for each filter: its ID as a string.
        /// </summary>
        protected override string GetIndexingProperty(MDBFilter a_Filter)
        {
            return a_Filter.ID.ToString();
        }

    }

    #endregion

    
    
}
