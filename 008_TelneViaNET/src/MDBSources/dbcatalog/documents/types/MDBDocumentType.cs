/*
 * Represents one row of $$DOCCAT_DOCUMENT_TYPES: its name, extension list and maximum preview
 * size. The property setters write each change to the database through UpdateField, filtered by
 * ID, before updating the cached field. CreateType and Delete keep the application's
 * DocumentCatalog.Types in step with the table. Delete moves documents of the removed type to the
 * type ID returned by getDefaultTypeID.
 */
using System;
using System.Data;

namespace TelneVia 
{
    public class MDBDocumentType 
    {
        private MDBApplication m_Application=null;

        private int m_nID;
        private string m_sName=null;
        private string m_Extentions=null;
        private int m_nMaxPreviewSize = 0;

        public MDBDocumentType(MDBApplication a_Application) { m_Application = a_Application; }

        /// <summary>
        /// Reads ID, NAME, EXTENSIONS and MAXPREVIEWSIZE, converting the last one with
        /// MDBUtilities.ToInt. A missing column or a bad ID is rethrown as an MDBException.
        /// </summary>
        public MDBDocumentType(MDBApplication a_Application, DataRow a_Row) : this(a_Application) {
            try{

                m_nID = Convert.ToInt32(a_Row["ID"].ToString());
                m_sName = a_Row["NAME"].ToString();
                this.m_Extentions = a_Row["EXTENSIONS"].ToString();
                this.m_nMaxPreviewSize = MDBUtilities.ToInt(a_Row["MAXPREVIEWSIZE"]);
            }
            catch (MDBException ex) {
                throw new MDBException("[MDBDocumentType]: can't load document type", ex);
            }
            catch (Exception ex) {
                throw new MDBException("[MDBDocumentType]: can't load document type", ex);
            }
        }

        /// <summary>
        /// Inside one transaction, inserts name and extensions and then reads max(ID) as the new
        /// type's ID. The later MaxPreviewSize = 1 goes through the setter; because the field
        /// starts at 0, it issues an UPDATE of MAXPREVIEWSIZE in the same transaction before the
        /// type is added to the collection and committed.
        /// </summary>
        public static MDBDocumentType CreateType(MDBApplication a_Application, string a_sName, string a_sExtentions) {
            try {
                a_Application.DbProvider.BeginTransaction();
                MDBMap map = new MDBMap();
                map.Add("NAME", a_sName);
                map.Add("EXTENSIONS", a_sExtentions);
                a_Application.DbProvider.ExecuteInsert("$$DOCCAT_DOCUMENT_TYPES", map);
                MDBDocumentType newType = new MDBDocumentType(a_Application);
                string s = String.Format("select max({0}) from {1}", a_Application.DbProvider.ValidateName("ID"), a_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_TYPES"));
                newType.m_nID = Convert.ToInt32(a_Application.DbProvider.ExecuteScalar(s));
                newType.m_sName = a_sName;
                newType.m_Extentions = a_sExtentions;
                newType.MaxPreviewSize = 1;
                a_Application.DocumentCatalog.Types.Add(newType);
                a_Application.DbProvider.CommitTransaction();
                
                return newType;

            }
            catch (MDBException ex) {
                a_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBDocumentType]: can't create new type", ex);
            }
            catch (Exception ex) {
                a_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBDocumentType]: can't create new type", ex);
            }
        }

        /// <summary>
        /// Updates one column of the row whose ID equals this type's ID, passed as quoted text. Any
        /// failure is rethrown as an MDBException that names the field.
        /// </summary>
        private void UpdateField(string a_sField, object a_Value) 
        {
            try {
                string filter = String.Format("{0}={1}", m_Application.DbProvider.ValidateName("ID"), m_Application.DbProvider.ValidateValue(m_nID.ToString()));
                m_Application.DbProvider.UpdateField("$$DOCCAT_DOCUMENT_TYPES", a_sField, a_Value, filter);
            }
            catch(MDBException ex) {
                throw new MDBException("[MDBDocumentType]: can't update field [" + a_sField + "]", ex);
            }
            catch(Exception ex) {
                throw new MDBException("[MDBDocumentType]: can't update field [" + a_sField + "]", ex);
            }
        }

        #region PROPRIETï¿½

        public int ID { get { return m_nID; } }

        public string Name 
        {
            get { return m_sName; }
            set
            {
                // Null or empty names are rejected before the equality test, so an empty value
                // throws even when the current name is empty.
                if (String.IsNullOrEmpty(value)) { throw new MDBException("[MDBDocumentType]: name can't be empty"); }
                if (m_sName == value) { return; }

                UpdateField("NAME", value);
                this.m_sName = value;
            }
        }

        public string Extentions 
        {
            get { return m_Extentions; }
            set
            {
                // Unlike Name, Extentions accepts null or empty values; GetByExtension skips types
                // whose list is null.
                if (m_Extentions == value) return;

                UpdateField("EXTENSIONS", value);
                this.m_Extentions = value;
            }
        }

        public int MaxPreviewSize
        {
            get { return m_nMaxPreviewSize; }
            set
            {
                if (m_nMaxPreviewSize == value) return;

                UpdateField("MAXPREVIEWSIZE", value);
                this.m_nMaxPreviewSize = value;
            }
        }
        #endregion

        /// <summary>
        /// Reads the fallback type ID before the transaction starts. In one transaction it then
        /// deletes this type's row and moves every document with this TYPE_ID to the fallback. The
        /// type is removed from the application's collection only after the commit.
        /// </summary>
        public void Delete() {
            try {
                string type_id = getDefaultTypeID();
                string strSql = String.Format("delete from {0} where {1}={2}",
                    this.m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_TYPES"),
                    this.m_Application.DbProvider.ValidateName("ID"),
                    this.m_Application.DbProvider.ValidateValue(this.m_nID.ToString()));

                string strSql1 = String.Format("update {0} set type_id = {1} where {2}={3}",
                    m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENTS"),
                    this.m_Application.DbProvider.ValidateValue(type_id),
                    this.m_Application.DbProvider.ValidateName("TYPE_ID"),
                    this.m_Application.DbProvider.ValidateValue(this.m_nID.ToString()));

                m_Application.DbProvider.BeginTransaction();
                m_Application.DbProvider.ExecuteCommand(strSql);
                m_Application.DbProvider.ExecuteCommand(strSql1);
                m_Application.DbProvider.CommitTransaction();

                m_Application.DocumentCatalog.Types.Delete(this);
            }
            catch (MDBException ex) 
            {
                m_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBDocumentType]: can't delete type", ex);
            }
            catch (Exception ex) 
            {
                m_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBDocumentType]: can't delete type", ex);
            }
        }

        /// <summary>
        /// Returns, as text, the id of the first row the query gives whose NAME is 'unknown' or
        /// 'non definito'.
        /// </summary>
        public string getDefaultTypeID() {
            string strSQL = string.Format("select id from {0} where {1} in ('unknown', 'non definito')", m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_TYPES"), 
                m_Application.DbProvider.ValidateName("NAME"));
            return m_Application.DbProvider.GetTableData(strSQL).Rows[0]["id"].ToString();
        }

    }

}
