/*
 * Holds one $$S_ColumnSecurity row: the view and edit rights a user group has on a column
 * identified by ID. Each setter skips unchanged values and writes the new value to the row matched
 * by GroupID and ColumnID. It updates the in-memory flag only after the write succeeds, so a
 * failed write leaves the old value in place.
 */
using System;
using TelneVia.DBClasses;

namespace TelneVia {
    internal class EVTAFENColumnSecurityAttribute {
        EVTAFENApplication m_Application;

        int m_nUserGroupID;

        int m_nColumnID;

        bool m_bAllowToView;

        bool m_bAllowToEdit;


        /// <summary>
        /// Only stores the values passed in; nothing is read from the database here.
        /// </summary>
        internal EVTAFENColumnSecurityAttribute(EVTAFENApplication a_Application, int a_nUserGroupID, int a_nColumnID, bool a_bAllowToView, bool a_bAllowToEdit) {
            m_nUserGroupID = a_nUserGroupID;
            m_nColumnID = a_nColumnID;
            m_bAllowToView = a_bAllowToView;
            m_bAllowToEdit = a_bAllowToEdit;

            m_Application = a_Application;
        }

        /// <summary>
        /// ID del gruppo
        /// </summary>
        public int UserGroupID {
            get { return m_nUserGroupID; }
        }

        /// <summary>
        /// ID della colonna
        /// </summary>
        public int ColumnID {
            get { return m_nColumnID; }
        }

        /// <summary>
        /// Indica se il gruppo corrente ha diritti di view sulla colonna corrente
        /// </summary>
        public bool AllowToView {
            get { return m_bAllowToView; }
            set {
                if (m_bAllowToView == value)
                    return;
                try {
                    UpdateField("AllowToView", value);
                    m_bAllowToView = value;
                } catch (EVTAFENException e) {
                    // Failures of any type are wrapped in an EVTAFENException naming the field,
                    // with the original as inner exception.
                    throw new EVTAFENException(this, "updating error [AllowToView]", e);
                } catch(Exception e) {
                    throw new EVTAFENException(this, "updating error [AllowToView]", e);
                }
            }
        }

        /// <summary>
        /// Indica se il gruppo corrente ha diritti di lock sulla colonna corrente
        /// </summary>
        public bool AllowToEdit {
            get { return m_bAllowToEdit; }
            set {
                if (m_bAllowToEdit == value)
                    return;
                try {
                    UpdateField("AllowToEdit", value);
                    m_bAllowToEdit = value;
                } catch (EVTAFENException e) {
                    throw new EVTAFENException(this, "updating error [AllowToEdit]", e);
                } catch(Exception e) {
                    throw new EVTAFENException(this, "updating error [AllowToEdit]", e);
                }
            }
        }


        /// <summary>
        /// The integer IDs go into the filter as their decimal text, while the column names pass
        /// through ValidateName. For example, group 4 and column 12 yield a filter equating GroupID
        /// to 4 and ColumnID to 12.
        /// </summary>
        private void UpdateField(string a_sField, object a_Value) {
            string Filter = string.Format("{0}={1} and {2}={3}",
                m_Application.DbProvider.ValidateName("GroupID"), m_nUserGroupID.ToString(),
                m_Application.DbProvider.ValidateName("ColumnID"), m_nColumnID.ToString());
            m_Application.DbProvider.UpdateField("$$S_ColumnSecurity", a_sField, a_Value, Filter);
        }
    }

}
