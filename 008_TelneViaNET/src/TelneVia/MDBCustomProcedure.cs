using System;
using System.Data;
using System.Collections;

namespace TelneVia
{
    /// <summary>
    /// Object That represent one Record of [$$CustomProc] Table,
    /// and his possible action on that record
    /// </summary>
    public class MDBCustomProcedure
    {
        /// <summary>
        /// Reference to the owner Application
        /// </summary>
        private MDBApplication m_Application;

        /// <summary>
        /// Table Field Record
        /// </summary>
        private string m_sProgID;
        private string m_sDescription;
        private ArrayList m_arClassTemplates;
        private ArrayList m_arFields;
        /// <summary>
        /// Cached permission: -1 means not computed yet, 0 means denied, any other value means
        /// allowed. Once set it is kept for the life of this object, so a later change of user or
        /// group rights is not seen here.
        /// </summary>
        private int m_nAllowed = -1;

        public MDBCustomProcedure(MDBApplication a_Application)
        {
            m_Application = a_Application;
        }

        public MDBCustomProcedure(MDBApplication a_Application, DataRow a_Row)
            : this(a_Application)
        {
            // A DBNull column becomes an empty string through ToString, so an empty FIELDS column
            // gives a list with one empty entry rather than a null list.
            m_sProgID = a_Row["PROGID"].ToString();
            m_sDescription = a_Row["DESC"].ToString();
            m_arClassTemplates = Split(a_Row["CODIFICAELEMENTO"].ToString(), ';');
            m_arFields = Split(a_Row["FIELDS"].ToString(), ';');
        }

        /// <summary>
        /// Split a string object using a_chSeparator as separator
        /// </summary>
        /// <param name="a_sString"></param>
        /// <param name="a_chSeparator"></param>
        /// <returns></returns>
        private static ArrayList Split(string a_sString, char a_chSeparator)
        {
            ArrayList tempArrayList = new ArrayList();

            // Empty entries are kept and nothing is trimmed: "A;;B" gives three entries.
            string[] tempSplit = a_sString.Split(a_chSeparator);

            foreach (string sznSplit in tempSplit)
            {
                tempArrayList.Add(sznSplit);
            }

            return tempArrayList;
        }

        /// <summary>
        /// Internal function that update a field.
        /// The field is the specified field and the value is specified value.
        ///
        /// </summary>
        /// <param name="a_sField">
        /// Filed to be updated
        /// </param>
        /// <param name="a_Value">
        /// New Value for a_sField
        /// </param>
        private void UpdateField(string a_sField, object a_Value)
        {
            // The row is found by the ProgID held now, so m_sProgID must change only after this
            // update succeeds, or the filter would look for the new name.
            string sFilter = string.Format("{0}={1}", m_Application.DbProvider.ValidateName("ProgID"), m_Application.DbProvider.ValidateValue(m_sProgID));

            try
            {
                m_Application.DbProvider.UpdateField("$$CustomProc", a_sField, a_Value, sFilter);
            }
            catch (MDBException MDBE)
            {
                // Any failure surfaces as an MDBException naming the field, and the setters then
                // keep their old in-memory value.
                throw new MDBException(this, string.Format("can't update field [{0}]", a_sField), MDBE);
            }
            catch (Exception exc)
            {
                throw new MDBException(this, string.Format("can't update field [{0}]", a_sField), exc);
            }
        }

        /// <summary>
        /// Inserts the row first, then adds the object to the application's collection, so a failed
        /// insert leaves the collection untouched. a_ClassTemplates must be non-null and every list
        /// item a string, or the call fails with an MDBException.
        /// </summary>
        public static MDBCustomProcedure CreateProcedure(string a_sProgID, string a_sDescription, ArrayList a_ClassTemplates, ArrayList a_Fields, MDBApplication a_Application)
        {
            try
            {
                MDBMap tempData = new MDBMap();
                tempData.Add("ProgID", a_sProgID);
                tempData.Add("Desc", a_sDescription);

                string[] saClasses = (string[])a_ClassTemplates.ToArray(typeof(string));
                string sClasses = string.Join(";", saClasses);

                tempData.Add("CodificaElemento", sClasses);

                // A null field list leaves the Fields column out of the insert.
                if (a_Fields != null)
                {
                    string[] saFields = (string[])a_Fields.ToArray(typeof(string));
                    string sFields = string.Join(";", saFields);
                    tempData.Add("Fields", sFields);
                }

                a_Application.DbProvider.ExecuteInsert("$$CustomProc", tempData);

                // The new object keeps the caller's own lists, so later changes to them show
                // through ClassTemplates and Fields without reaching the database.
                MDBCustomProcedure newCustProc = new MDBCustomProcedure(a_Application);
                newCustProc.m_sProgID = a_sProgID;
                newCustProc.m_sDescription = a_sDescription;
                newCustProc.m_arClassTemplates = a_ClassTemplates;
                newCustProc.m_arFields = a_Fields;

                // Aggiungo il nuovo oggetto alla collezione
                a_Application.CustomProcedures.Add(newCustProc);

                return newCustProc;
            }
            catch (MDBException MDBEx)
            {
                throw new MDBException("[MDBCustomProcedure]: can't create new MDBCustomProcedure", MDBEx);
            }
            catch (Exception exc)
            {
                throw new MDBException("[MDBCustomProcedure]: can't create new MDBCustomProcedure", exc);
            }
        }

        /// <summary>
        /// Get/Set the identification name of the procedure
        /// </summary>
        public string ProgID
        {
            get { return m_sProgID; }
            set
            {
                // Nothing to change, the names are the same
                if (string.Compare(m_sProgID, value, true) == 0)
                    return;

                // Written before the field changes, because UpdateField locates the row by the
                // current m_sProgID.
                UpdateField("ProgID", value);
                m_sProgID = value;
            }
        }

        /// <summary>
        /// Get/Set description of the procedure
        /// </summary>
        public string Description
        {
            get { return m_sDescription; }
            set
            {
                // Nothing to change, the descriptions are the same
                if (string.Compare(m_sDescription, value, true) == 0)
                    return;

                UpdateField("Desc", value);
                m_sDescription = value;
            }
        }

        /// <summary>
        /// Get/Set ArrayList of classes where this procedure can be executed on
        /// </summary>
        public ArrayList ClassTemplates
        {
            get { return m_arClassTemplates; }
            set
            {
                // Nothing to change again !!!
                if (value == null)
                    return;

                string[] saNewClass = (string[])value.ToArray(typeof(string));
                string sNewKeys = string.Join(";", saNewClass);

                string[] saCurClass = (string[])m_arClassTemplates.ToArray(typeof(string));
                // Compared as joined text, ignoring case but not order: {"A","B"} and {"B","A"}
                // count as different and are written.
                if (string.Compare(string.Join(";", saCurClass), sNewKeys, true) == 0)
                    return;

                UpdateField("CodificaElemento", sNewKeys);

                // Store it locally only if the set has done
                m_arClassTemplates = value;
            }
        }

        /// <summary>
        /// Get/Set list of values among we can choose in this procedure
        /// </summary>
        public ArrayList Fields
        {
            get { return m_arFields; }
            set
            {
                string sNewFields = null;

                // If the argument value is null we set Fields to empty
                if (value == null)
                {
                    sNewFields = "";
                }
                else
                {
                    // Nothing to change again !!!
                    string[] saNewFields = (string[])value.ToArray(typeof(string));
                    sNewFields = string.Join(";", saNewFields);

                    // A null current list is compared as empty.
                    string[] saCurFields = m_arFields == null ? new string[0] : (string[])m_arFields.ToArray(typeof(string));
                    if (string.Compare(string.Join(";", saCurFields), sNewFields, true) == 0)
                        return;
                }

                UpdateField("Fields", sNewFields);

                // Store it locally only if the set has done
                m_arFields = value;
            }
        }

        public bool Allowed
        {
            get
            {
                if (m_nAllowed == -1)
                {
                    // No current user means denied.
                    if (m_Application.CurrentUser == null)
                    {
                        m_nAllowed = 0;
                    }
                    else
                    {
                        MDBUserGroups m_groups = m_Application.CurrentUser.GetGroups();
                        string sInClause = null;
                        foreach (MDBUserGroup m_group in m_groups)
                        {
                            // Group IDs form a plain list: groups 3 and 7 give "3,7" once the
                            // trailing comma is trimmed.
                            sInClause += m_group.ID.ToString() + ",";
                        }
                        // A user with no groups is denied without querying.
                        if (sInClause == null)
                        {
                            m_nAllowed = 0;
                            return false;
                        }
                        sInClause = sInClause.TrimEnd(',');

                        DbBaseProvider db = m_Application.DbProvider;

                        // max(Allowed) over all the user's groups, so a single group with a
                        // nonzero value is enough to grant access.
                        string sQuery = string.Format("select max({0}) from {1} where {1}.{2}={3} and {1}.{4} in ({5})",
                            db.ValidateName("Allowed"), db.ValidateName("$$S_ActionSecurity"), db.ValidateName("ActionName"),
                            db.ValidateValue(m_sProgID), db.ValidateName("GROUPID"), sInClause);

                        object oRes = db.ExecuteScalar(sQuery);

                        // No matching security row yields DBNull, which means denied.
                        if (oRes == System.DBNull.Value)
                        {
                            m_nAllowed = 0;
                        }
                        else
                        {
                            m_nAllowed = Convert.ToInt32(oRes);
                        }
                    }
                }

                return (m_nAllowed != 0);
            }
        }

        /// <summary>
        /// Remove this object from table "$$CustomProc"
        /// </summary>
        public void Delete()
        {
            // The row is deleted and committed before the object leaves the collection, so a
            // failed delete leaves both the row and the item in place.
            DbBaseProvider db = m_Application.DbProvider;

            string sQry = string.Format("delete from {0} where {1}={2}", db.ValidateName("$$CustomProc"), db.ValidateName("ProgID"), db.ValidateValue(m_sProgID));

            try
            {
                // Avvio la transazione per la cancellazione
                db.BeginTransaction();

                // Eseguo la cancellazione del record associato a questo oggetto
                db.ExecuteCommand(sQry);

                // Commit della cancellazione del record
                db.CommitTransaction();

                // Rimuovo questo oggetto alla collezione
                m_Application.CustomProcedures.Delete(this);
            }
            catch (MDBException MDBEx)
            {
                // RollBack di tutte le modifiche fino ad ora
                db.RollbackTransaction();

                throw new MDBException(this, "can't delete custom procedure", MDBEx);
            }
            catch (Exception exc)
            {
                // RollBack di tutte le modifiche fino ad ora
                db.RollbackTransaction();

                throw new MDBException(this, "can't delete custom procedure", exc);
            }
        }
    }
}
