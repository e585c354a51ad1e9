using System;
using System.Data;
using System.Data.OleDb;

namespace TelneVia
{
    /// <summary>
    ///	Collezione di istanze del tipo Service, che rappresentano i servizi di competenza dell'applicazione.
    ///	Tale collezione utilizzata per creare, modificare, cancellare, ordine di visualizzazione di servizi all'interno
    ///	dell'applicazione.
    /// </summary>
    public class MDBServices: MDBCollection<MDBService>
    {
        /// <summary>
        /// This member variable contains the MDBApplication object
        /// </summary>
        private MDBApplication m_Application;
        /// <summary>
        /// This function create a new object
        /// </summary>
        public MDBServices()
        {
        }
        /// <summary>
        /// This function initialize the object
        /// </summary>
        /// <param name="a_Application">the MDBApplication object</param>
        public MDBServices(MDBApplication a_Application)
        {
            try
            {
                // Loading in OrderNumber order keeps the collection order equal to the Position
                // order. MovePrevious and MoveNext rely on this when they swap adjacent entries.
                string sQuery = string.Format("select * from {0} order by {1}", 
                    a_Application.DbProvider.ValidateName("$$CATEGORIAELEMENTO"),
                    a_Application.DbProvider.ValidateName("OrderNumber"));

                DataTable table = a_Application.DbProvider.GetTableData(sQuery);
                foreach (DataRow row in table.Rows)
                {
                    this.Add(new MDBService(a_Application, row));
                }
                // Set only after every row has loaded. The parameterless constructor leaves it
                // null.
                m_Application = a_Application;
            }
            catch (MDBException ex)
            {
                throw new MDBException(this, "MDBServices reading error", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "MDBServices reading error", ex);
            }
        }

        /// <summary>
        /// This function return the indexing property
        /// </summary>
        /// <param name="a_Service">the service</param>
        protected override string GetIndexingProperty(MDBService a_Service)
        {
            // The code is the key used by this[string].
            return a_Service.Code;
        }

        /// <summary>
        /// This property lets you return the MDBApplication object
        /// </summary>
        public MDBApplication Application
        {
            get { return m_Application; }
        }
        /// <summary>
        /// This property lets you return the MDBService object
        /// </summary>
        /// <param name="a_sCode">the MDBService code</param>
        public MDBService this[string a_sCode]
        {
            get
            {
                return base[a_sCode];
            }
        }

        /// <summary>
        /// This function lets you return the index of the service
        /// </summary>
        /// <param name="a_sCode">the service code</param>
        internal int IndexByCode(string a_sCode)
        {
            // Linear scan with an ordinal, case-sensitive match; returns -1 when the code is
            // absent.
            for (int i = 0; i < this.Count; i++)
            {
                if (a_sCode == this[i].Code)
                    return i;
            }
            return -1;
        }
    }
}
