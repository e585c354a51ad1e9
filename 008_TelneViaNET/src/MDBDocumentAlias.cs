/*
 * Wraps one row of the $$DOCCAT_DOCUMENT_ALIASES table as an object holding its ID, NAME and PATH.
 * An instance is either built from an already loaded DataRow or produced by CreateAlias, which
 * inserts the row and reads its ID back inside one provider transaction. The Name and Path setters
 * write the changed column to the database through UpdateField before they change the cached
 * field. Delete removes the row in a transaction and then drops matching entries from the
 * application's document catalog alias list.
 */
using System;
using System.Linq;
using System.Data;

namespace TelneVia
{
    public class MDBDocumentAlias
    {
        /// <summary>
        /// Source of the DbProvider that runs all SQL for this alias and of the DocumentCatalog
        /// whose Aliases list Delete prunes.
        /// </summary>
        private MDBApplication m_Application;

        /// <summary>
        /// Key used in the filters of UpdateField and Delete; it stays 0 after the one-argument
        /// constructor until CreateAlias assigns it.
        /// </summary>
        private Int32 m_nID;
        private String m_sName;
        private String m_sPath;

        /// <summary>
        /// Leaves ID, name and path at their defaults; CreateAlias fills them right after the
        /// insert.
        /// </summary>
        public MDBDocumentAlias(MDBApplication a_Application)
        {
            m_Application = a_Application;
        }

        /// <summary>
        /// Any read failure, such as a missing column or an ID that does not parse, is rethrown as
        /// MDBException. A DBNull ID turns into "" through ToString, and Convert.ToInt32("") then
        /// throws FormatException, which is wrapped the same way.
        /// </summary>
        public MDBDocumentAlias(MDBApplication a_Application, DataRow a_Row)
            : this(a_Application)
        {
            try
            {
                m_nID = Convert.ToInt32(a_Row["ID"].ToString());
                m_sName = a_Row["NAME"].ToString();
                m_sPath = a_Row["PATH"].ToString();
            }
            catch (MDBException e)
            {
                throw new MDBException("[MDBDocumentAlias]: can't load alias", e);
            }
            catch (System.Exception e)
            {
                throw new MDBException("[MDBDocumentAlias]: can't load alias", e);
            }
        }

        /// <summary>
        /// The insert and the ID lookup share one transaction. Any failure rolls it back and is
        /// rethrown wrapped, so no half-created alias is returned. The new ID is taken as the
        /// largest ID in the table after the insert: if that maximum is 7, the returned alias gets
        /// ID 7.
        /// </summary>
        public static MDBDocumentAlias CreateAlias(MDBApplication a_Application, String a_sName, String a_sPath)
        {
            try
            {
                a_Application.DbProvider.BeginTransaction();

                MDBMap Map = new MDBMap();
                Map.Add("NAME", a_sName);
                Map.Add("PATH", a_sPath);
                a_Application.DbProvider.ExecuteInsert("$$DOCCAT_DOCUMENT_ALIASES", Map);

                MDBDocumentAlias NewAlias = new MDBDocumentAlias(a_Application);

                // Both the column and the table name go through ValidateName before they are
                // formatted into the select text.
                string sCommand = string.Format("select max({0}) from {1}",
                    a_Application.DbProvider.ValidateName("ID"),
                    a_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_ALIASES"));

                NewAlias.m_nID = Convert.ToInt32( a_Application.DbProvider.ExecuteScalar(sCommand));
                NewAlias.m_sName = a_sName;
                NewAlias.m_sPath = a_sPath;

                // Commit comes only after the ID has been read, so a failing max query also undoes
                // the insert.
                a_Application.DbProvider.CommitTransaction();
                return NewAlias;
            }
            catch (MDBException e)
            {
                a_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBDocumentAlias]: can't create new alias", e);
            }
            catch (System.Exception e)
            {
                a_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBDocumentAlias]: can't create new alias", e);
            }
        }

        /// <summary>
        /// Writes one column of this alias's row using the filter "&lt;ID&gt;=&lt;m_nID&gt;", with
        /// the column name passed through ValidateName. For m_nID 12 the filter ends in "=12". It
        /// opens no transaction of its own, and every error is wrapped with the field name.
        /// </summary>
        private void UpdateField(String a_sField, object a_Value)
        {
            try
            {
                String Filter = String.Format("{0}={1}",
                    m_Application.DbProvider.ValidateName("ID"),
                    m_nID.ToString());

                m_Application.DbProvider.UpdateField("$$DOCCAT_DOCUMENT_ALIASES",
                    a_sField, a_Value, Filter);
            }
            catch (MDBException e)
            {
                throw new MDBException("[MDBDocumentAlias]: can't update field [" + a_sField + "]", e);
            }
            catch (System.Exception e)
            {
                throw new MDBException("[MDBDocumentAlias]: can't update field [" + a_sField + "]", e);
            }
        }

        public Int32 ID
        {
            get
            {
                return m_nID;
            }
        }

        public String Name
        {
            get
            {
                return m_sName;
            }

            set
            {
                // Uses ordinal string equality, so an unchanged value costs no database write,
                // while a change only in letter case is still written.
                if (m_sName == value)
                    return;

                // The database is written first. If UpdateField throws, m_sName keeps its old
                // value and still matches the stored row.
                this.UpdateField("NAME", value);
                m_sName = value;
            }
        }

        public String Path
        {
            get
            {
                return m_sPath;
            }

            set
            {
                if (m_sPath == value)
                    return;

                // Same order as Name: the row is updated before the cached path, so a failed write
                // leaves the old path in place.
                this.UpdateField("PATH", value);
                m_sPath = value;
            }
        }

        /// <summary>
        /// Deletes by ID inside a transaction and rolls back on any error, wrapping the exception.
        /// </summary>
        public void Delete()
        {
            try
            {
                m_Application.DbProvider.BeginTransaction();

                string sSQL = string.Format("delete from {0} where {1}={2}",
                    m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_ALIASES"),
                    m_Application.DbProvider.ValidateName("ID"),
                    m_nID.ToString());

                m_Application.DbProvider.ExecuteCommand(sSQL);
            
                m_Application.DbProvider.CommitTransaction();
                // Runs after the commit, so the in-memory alias list changes only once the row is
                // gone. RemoveAll drops every entry carrying this ID.
                m_Application.DocumentCatalog.Aliases.RemoveAll(a => a.ID == ID);
            }
            catch (MDBException e)
            {
                m_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBDocumentAlias]: can't delete document alias", e);
            }
            catch (System.Exception e)
            {
                m_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBDocumentAlias]: can't delete document alias", e);
            }
        }
    }
}
