/*
 * Groups the security attributes of one column, one per user group, keyed by the group ID as text.
 * It answers whether the current user may view or edit that column. A user with several groups
 * gets a right when any one of those groups has an attribute granting it, and with no current user
 * both rights are granted. DeleteSecurity removes the column's definition row and all of its group
 * rights from the database.
 */
using System;
using System.Data;
using System.Linq;
using TelneVia.DBClasses;

namespace TelneVia {
    internal class EVTAFENColumnSecurityAttributes : MDBCollection<EVTAFENColumnSecurityAttribute> {
        EVTAFENApplication m_Application;

        int m_nID;

        string m_sColumnName;

        /// <summary>
        /// Every row becomes an attribute for the group in its GroupID column. The column ID for
        /// all of them comes from a_iID, not from the rows.
        /// </summary>
        internal EVTAFENColumnSecurityAttributes(EVTAFENApplication a_Application, int a_iID, string a_sColumnName, DataRow[] a_Rows) {
            m_nID = a_iID;
            m_sColumnName = a_sColumnName;

            foreach (DataRow Row in a_Rows)
                AddNoCheck(new EVTAFENColumnSecurityAttribute(a_Application, Convert.ToInt32(Row["GroupID"]), m_nID, EVTAFENUtilities.ToBool(Row["AllowToView"]), EVTAFENUtilities.ToBool(Row["AllowToEdit"])));
            m_Application = a_Application;

        }

        internal EVTAFENColumnSecurityAttributes(EVTAFENApplication a_Application, int a_nID, string a_sColumnName) {
            m_Application = a_Application;
            m_nID = a_nID;
            m_sColumnName = a_sColumnName;

        }

        /// <summary>
        /// Hides the inherited string indexer so callers look up by EVTAFENUserGroup instead;
        /// calling this one always throws.
        /// </summary>
        protected new EVTAFENColumnSecurityAttribute this[string a_sIndexingProperty] {
            get {
                throw new Exception("Method is not implemented.");
            }
        }

        /// <summary>
        /// Esegue l'accesso ad un attributo tramite l'oggetto
        /// GroupDefinition
        /// </summary>
        /// <param name="a_UserGroup">gruppo</param>
        /// <returns>attributo di sicurezza corripondente</returns>
        public EVTAFENColumnSecurityAttribute this[EVTAFENUserGroup a_UserGroup] {
            // Looks up the base collection by the group ID converted to text, the same key that
            // GetIndexingProperty produces.
            get { return base[a_UserGroup.ID.ToString()]; }
        }

        /// <summary>
        /// Nome della colonna
        /// </summary>
        public string ColumnName {
            get { return m_sColumnName; }
        }

        /// <summary>
        /// ID della colonna
        /// </summary>
        public int ID {
            get { return m_nID; }
        }

        /// <summary>
        /// Indica se (l'utente corrente) ha diritti di view sulla colonna corrente
        /// </summary>
        public bool AllowToView {
            get {
                // se non abbiamo specificato un utente, allora concediamo di default il diritto
                if (m_Application.CurrentUser == null)
                    return true;

                // Any single granting group is enough. For example, a user in groups 3 and 7,
                // where group 3 has AllowToView false and group 7 has it true, gets true. Groups
                // with no attribute for this column are skipped, and if none grants, the result is
                // false.
                foreach (EVTAFENUserGroup UserGroup in m_Application.CurrentUser.GetGroups()) {
                    EVTAFENColumnSecurityAttribute Attribute = this[UserGroup];

                    if (Attribute != null && Attribute.AllowToView)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Indica se (l'utente corrente) ha diritti di lock sulla colonna corrente
        /// </summary>
        public bool AllowToEdit {
            get {
                // se non abbiamo specificato un utente, allora concediamo di default il diritto
                if (m_Application.CurrentUser == null)
                    return true;

                // Same rule as AllowToView, applied to the edit flag.
                foreach (EVTAFENUserGroup UserGroup in m_Application.CurrentUser.GetGroups()) {
                    EVTAFENColumnSecurityAttribute Attribute = this[UserGroup];

                    if (Attribute != null && Attribute.AllowToEdit)
                        return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Deletes the $$S_Columns row with this ID and then every $$S_ColumnSecurity row with this
        /// ColumnID; the in-memory attributes are left as they are. Errors are rethrown as
        /// EVTAFENException carrying the column name.
        /// </summary>
        internal void DeleteSecurity() {
            try {
                string Query = string.Format("delete from {0} where {1}={2}", m_Application.DbProvider.ValidateName("$$S_Columns"), m_Application.DbProvider.ValidateName("ID"), m_nID.ToString());
                m_Application.DbProvider.ExecuteCommand(Query);
                Query = string.Format("delete from {0} where {1}={2}", m_Application.DbProvider.ValidateName("$$S_ColumnSecurity"), m_Application.DbProvider.ValidateName("ColumnID"), m_nID.ToString());
                m_Application.DbProvider.ExecuteCommand(Query);
            } catch (EVTAFENException e) {
                throw new EVTAFENException(this, string.Format("can't delete security of column [{0}]", m_sColumnName), e);
            } catch(Exception e) {
                throw new EVTAFENException(this, string.Format("can't delete security of column [{0}]", m_sColumnName), e);
            }

        }

        protected override string GetIndexingProperty(EVTAFENColumnSecurityAttribute a_Attribute) {
            return a_Attribute.UserGroupID.ToString();
        }
    }

}
