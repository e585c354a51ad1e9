/*
 * Loads every row of $$DOCCAT_DOCUMENT_ALIASES once, in the constructor, into an MDBCollection of
 * MDBDocumentAlias keyed by the alias ID as text.
 */
using System;

namespace TelneVia
{
    #region MDBDocumentAliases
    // *******************************************
    // MDBDocumentAliases collection class
    // *******************************************
    public class MDBDocumentAliases : MDBCollection<MDBDocumentAlias>
    {
        private MDBApplication m_Application;

        public MDBDocumentAliases(MDBApplication a_Application)
        {
            try
            {
                // Any failure while reading rows or building items is rethrown as an MDBException
                // with the same message, wrapping the original error.
                MDBTable dtAliases = a_Application.GetTable("$$DOCCAT_DOCUMENT_ALIASES");
                dtAliases.Fill();

                foreach (System.Data.DataRow dr in dtAliases.Rows)
                    Add(new MDBDocumentAlias(a_Application, dr));

                m_Application = a_Application;
            }
            catch (MDBException dbex)
            {
                throw new MDBException("[MDBDocumentAliases]: records reading error", dbex);
            }
            catch (Exception ex)
            {
                throw new MDBException("[MDBDocumentAliases]: records reading error", ex);
            }
        }

        /// <summary>
        /// Lookup by string key always throws; use GetItemById instead.
        /// </summary>
        protected MDBDocumentAlias this[string a_sIndexingProperty]
        {
            get { throw new System.Exception("Method is not implemented."); }
        }

        public MDBApplication Application
        {
            get { return m_Application; }
        }
        /// <summary>
        /// Scans the items in order and returns the first one whose ID matches, or null if none
        /// does.
        /// </summary>
        public MDBDocumentAlias GetItemById(int a_nID)
        {
            foreach (MDBDocumentAlias tmpItem in this)
            {
                if (tmpItem.ID == a_nID) return tmpItem;
            }
            return null;
        }
        /// <summary>
        /// The ID as a string is the key the base collection indexes by; ID 12 gives "12".
        /// </summary>
        protected override string GetIndexingProperty(MDBDocumentAlias a_Alias)
        {
            return a_Alias.ID.ToString();
        }
    }
    #endregion
}
