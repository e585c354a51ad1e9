/*
 * Loads collections of document records from $$DOCCAT_DOCUMENTS, with each constructor applying a
 * different filter: all rows, rows linked to a class's filtered records, rows whose DOC_KEY starts
 * with a table name, or rows matched by exact key, type or document ID. The filters build DOC_KEY
 * as a table name, then "!", then key text, and the prefix filters and ConfirmTempDoc depend on
 * that form. Each loader wraps every row as an MDBDocument and then sets Application, which
 * AuthorizedDocuments reads. GetItemsByStoredName and AuthorizedDocuments return new collections
 * that share the same Application and document objects. Every failure while loading is rethrown as
 * an MDBException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using TelneVia.DBClasses.documents;

namespace TelneVia 
{

    public class MDBDocuments : MDBCollection<MDBDocument>
    {

        /// <summary>
        /// Set by each loader only after all rows are added; after the parameterless constructor it
        /// stays null until the Application setter is used.
        /// </summary>
        private MDBApplication m_Application;

        // constructor used for filtering
        public MDBDocuments()
        { }

        internal MDBDocuments(MDBApplication a_Application) 
        {
            try{
                MDBTable tbl = a_Application.GetTable("$$DOCCAT_DOCUMENTS", false);
                tbl.Fill();
                foreach (DataRow row in tbl.Rows) 
                    this.Add(new MDBDocument(a_Application, row));
                m_Application = a_Application; 
            }
            catch (MDBException ex) 
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
        }

        /// <summary>
        /// Builds a subquery that recomputes the DOC_KEY of every record of the provider's class
        /// that passes its filter, and keeps the documents whose DOC_KEY is in that set. The
        /// expression uses SQL Server syntax: convert, nvarchar(max) and bracket quoting.
        /// </summary>
        internal MDBDocuments(MDBClassDataProvider a_Provider)
        {
            try
            {
                string filter = "{0} in (select {1} from {2} where {3})";
                
                string s = a_Provider.Application.DbProvider.ValidateValue(
                    a_Provider.Class.Table.Name + "!");

                // For table ORDERS with key columns A and B, s becomes 'ORDERS!' +
                // convert(nvarchar(max),[A]) +',' + convert(nvarchar(max),[B]) +','. The Remove
                // below cuts the final +',' so the key values are joined by commas.
                foreach (MDBColumn col in a_Provider.Class.GetKeyColumns())
                { s = s + " + convert(nvarchar(max),[" + col.Name + "]) +','"; }

                filter = string.Format(filter,
                    a_Provider.Application.DbProvider.ValidateName("DOC_KEY"),
                    s.Remove(s.Length - 4,4),
                    a_Provider.Application.DbProvider.ValidateName(a_Provider.Class.Table.Name),
                    string.IsNullOrEmpty(a_Provider.Filter) ? "1 = 1" : a_Provider.Filter);
                
                MDBTable tbl = a_Provider.Application.GetTable("$$DOCCAT_DOCUMENTS", false);
                tbl.Fill(filter);

                foreach (DataRow row in tbl.Rows)
                    this.Add(new MDBDocument(a_Provider.Application, row));
                m_Application = a_Provider.Application;

            }
            catch (MDBException ex) {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
            catch (Exception ex) {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
        }

        /// <summary>
        /// Selects the documents of one table by comparing the first n+1 characters of DOC_KEY with
        /// the table name plus "!". Access and SQL Server use left and other providers use
        /// substring. For example, table ORDERS compares 7 characters with 'ORDERS!', so documents
        /// of a table named ORDERS2 do not match.
        /// </summary>
        internal MDBDocuments(MDBApplication a_Application, MDBTable a_Table) 
        {
            try{
                string filter = null;
                if (a_Application.TypeProvider == EDbProvider.MSAccess || a_Application.TypeProvider == EDbProvider.MSSqlServer)
                    filter = String.Format("left({0},{1})={2}", a_Application.DbProvider.ValidateName("DOC_KEY"),
                        a_Table.Name.Length + 1, a_Application.DbProvider.ValidateValue(a_Table.Name + "!"));
                else
                    filter = String.Format("substring({0},1,{1})={2}", a_Application.DbProvider.ValidateName("DOC_KEY"),
                        a_Table.Name.Length + 1, a_Application.DbProvider.ValidateValue(a_Table.Name + "!"));
                MDBTable tbl = a_Application.GetTable("$$DOCCAT_DOCUMENTS", false);
                tbl.Fill(filter);
                foreach (DataRow row in tbl.Rows)
                    this.Add(new MDBDocument(a_Application, row));
                
                m_Application = a_Application; 
            }
            catch (MDBException ex) {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
            catch (Exception ex) {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
        }

        /// <summary>
        /// Uses the same table-prefix filter as the constructor above and also requires Type_ID to
        /// equal the given type's ID.
        /// </summary>
        public MDBDocuments(MDBApplication a_Application, MDBTable a_Table, MDBDocumentType a_Type) 
        {
            try{
                string filter = null;
                if (a_Application.TypeProvider == EDbProvider.MSAccess || a_Application.TypeProvider == EDbProvider.MSSqlServer)
                    filter = String.Format("left({0},{1})={2} and {3}={4}", 
                        new object[]{
                            a_Application.DbProvider.ValidateName("DOC_KEY"),
                            a_Table.Name.Length + 1, 
                            a_Application.DbProvider.ValidateValue(a_Table.Name + "!"),
                            a_Application.DbProvider.ValidateName("Type_ID"), 
                            a_Application.DbProvider.ValidateValue(a_Type.ID)
                        });
                else
                    filter = String.Format("substring({0},1,{1})={2} and {3}={4}", new object[]{
                            a_Application.DbProvider.ValidateName("DOC_KEY"),
                            a_Table.Name.Length + 1, 
                            a_Application.DbProvider.ValidateValue(a_Table.Name + "!"),
                            a_Application.DbProvider.ValidateName("Type_ID"), 
                            a_Application.DbProvider.ValidateValue(a_Type.ID) 
                        });
                MDBTable tbl = a_Application.GetTable("$$DOCCAT_DOCUMENTS", false);
                tbl.Fill(filter);
                foreach (DataRow row in tbl.Rows)
                    this.Add(new MDBDocument(a_Application, row));
                m_Application = a_Application;
            }
            catch (MDBException ex) {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
            catch (Exception ex) {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
        }

        /// <summary>
        /// Matches DOC_KEY exactly and keeps the rows whose internal_use is null or false. Rows are
        /// sorted with the newest CREATION_TIME first.
        /// </summary>
        internal MDBDocuments(MDBApplication a_Application, string a_sKey, int a_alias_id)
        {
            try
            {
                MDBTable tbl = a_Application.GetTable("$$DOCCAT_DOCUMENTS", false);
                string filter =
                    String.Format("{0}={1} and (internal_use is null or internal_use = {2})",
                        a_Application.DbProvider.ValidateName("DOC_KEY"),
                        a_Application.DbProvider.ValidateValue(a_sKey),
                        a_Application.DbProvider.ValidateValue(false));
                tbl.Fill(new DbProviderModels.GetData_Par { Filter = filter , Sort = string.Format("{0} desc", a_Application.Vn("CREATION_TIME"))});
                foreach (DataRow row in tbl.Rows)
                    this.Add(new MDBDocument(a_Application, row));
                m_Application = a_Application;
            }
            catch (MDBException ex)
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
        }

        /// <summary>
        /// Loads the rows whose ID equals a_DocID.
        /// </summary>
        public MDBDocuments(MDBApplication a_Application, int a_DocID)
        {
            try
            {
                MDBTable tbl = a_Application.GetTable("$$DOCCAT_DOCUMENTS", false);
                string filter =
                    String.Format(
                        "{0}={1}",
                        a_Application.DbProvider.ValidateName("ID"),
                        a_Application.DbProvider.ValidateValue(a_DocID));
                tbl.Fill(filter);
                foreach (DataRow row in tbl.Rows)
                    this.Add(new MDBDocument(a_Application, row));
                m_Application = a_Application;
            }
            catch (MDBException ex)
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
        }

        /// <summary>
        /// Matches DOC_KEY exactly and Type_ID to the type's ID.
        /// </summary>
        internal MDBDocuments(MDBApplication a_Application, string a_sKey, MDBDocumentType a_Type)
        {
            try
            {
                MDBTable tbl = a_Application.GetTable("$$DOCCAT_DOCUMENTS", false);
                string filter =
                    String.Format("{0}={1} and {2}={3}", a_Application.DbProvider.ValidateName("DOC_KEY"),
                        a_Application.DbProvider.ValidateValue(a_sKey), a_Application.DbProvider.ValidateName("Type_ID"),
                        a_Application.DbProvider.ValidateValue(a_Type.ID));
                tbl.Fill(filter);
                foreach (DataRow row in tbl.Rows)
                    this.Add(new MDBDocument(a_Application, row));
                m_Application = a_Application;
            }
            catch (MDBException ex)
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
        }

        internal MDBDocuments(MDBApplication a_Application, string a_sKey, MDBDocumentType a_Type, MDBUser a_User)
        {
            try
            {
                MDBTable tbl = a_Application.GetTable("$$DOCCAT_DOCUMENTS", false);
                string filter =
                    String.Format("{0}={1} and {2}={3}", a_Application.DbProvider.ValidateName("DOC_KEY"),
                        a_Application.DbProvider.ValidateValue(a_sKey), a_Application.DbProvider.ValidateName("Type_ID"),
                        a_Application.DbProvider.ValidateValue(a_Type.ID));
                tbl.Fill(filter);
                foreach (DataRow row in tbl.Rows)
                    this.Add(new MDBDocument(a_Application, row));
                m_Application = a_Application;
            }
            catch (MDBException ex)
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
        }

        protected MDBDocument this[string a_sIndexingProperty]
        {
            get { throw new Exception("Method is not implemented."); }
        }

        public MDBApplication Application
        {
            get { return this.m_Application; }
            set { this.m_Application = value; }
        }

        /// <summary>
        /// Linear scan that returns the first document with this ID, or null.
        /// </summary>
        public MDBDocument GetItemById(int a_nID)
        {
            foreach (MDBDocument doc in this)
                if (doc.ID == a_nID) return doc;
            return null;
        }

        /// <summary>
        /// Keeps the documents that have an alias whose ID equals a_iAlias and whose StoredName
        /// equals a_sFileName ignoring case. It returns null instead of an empty collection when
        /// nothing matches, so callers must test for null.
        /// </summary>
        public MDBDocuments GetItemsByStoredName(string a_sFileName, int a_iAlias)
        {
            MDBDocuments docs = new MDBDocuments();
            docs.Application = this.Application;
            foreach (MDBDocument doc in this)
                if (doc.Alias != null)
                {
                    if (doc.StoredName.ToLower().Equals(a_sFileName.ToLower()))
                        if (doc.Alias.ID.Equals(a_iAlias))
                            docs.Add(doc);
                }
            if (docs.Count == 0) { return null; }
            return docs;
        }

        /// <summary>
        /// The base collection keys documents by the text of their ID.
        /// </summary>
        protected override string GetIndexingProperty(MDBDocument a_Document) { return a_Document.ID.ToString(); }

        /// <summary>
        /// Goes through AddNoCheck instead of the base Add; every constructor and AddDocuments add
        /// their rows through this override.
        /// </summary>
        public override void Add(MDBDocument a_Element) { base.AddNoCheck(a_Element); }

        /// <summary>
        /// Counts the documents in the same alias whose OriginalName equals p_FileName ignoring
        /// case. A count of 0 returns the name unchanged, and a count of n passes n to
        /// ComposeFileName; for example, two existing "report.pdf" files give
        /// ComposeFileName("report.pdf", 2).
        /// </summary>
        public string GetAvailableCopyName(string p_FileName, MDBDocumentAlias p_Alias)
        {
            int nCopyIndex = (from doc in this where doc.Alias != null && doc.Alias.ID == p_Alias.ID && doc.OriginalName != null && doc.OriginalName.ToLower() == p_FileName.ToLower() select doc.StoredName).Count();
            if (nCopyIndex == 0) { return p_FileName; }
            return MDBUtilities.ComposeFileName(p_FileName, nCopyIndex);
        }

        /// <summary>
        /// With no current user, every document is returned. Otherwise only documents whose
        /// Permission.View is Denied are left out, so other permission states are kept.
        /// </summary>
        public MDBDocuments AuthorizedDocuments
        {
            get
            {
                MDBDocuments auths = new MDBDocuments();
                auths.Application = this.Application;
                foreach (MDBDocument doc in this)
                {
                    if (Application.CurrentUser != null)
                    {
                        if ( doc.Permission.View != ESecurityState.Denied)
                            auths.Add(doc);
                    }
                    else { auths.Add(doc); }
                }
                return auths;
            }
        }

        /// <summary>
        /// For each document whose DOC_KEY contains sessionId, keeps the text before the first "!"
        /// and replaces the rest with "!" and classKey. For example, key ORDERS!abc123 with session
        /// abc123 and class key 42 becomes ORDERS!42. Uses SQL Server SUBSTRING, CHARINDEX and
        /// bracket quoting.
        /// </summary>
        public void ConfirmTempDoc(string sessionId, string classKey)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                sb.AppendFormat("UPDATE [$$DOCCAT_DOCUMENTS] SET [DOC_KEY] = SUBSTRING([DOC_KEY], 0, CHARINDEX('!', [DOC_KEY])) + '!' + {0} ", this.Application.DbProvider.ValidateValue(classKey));
                sb.AppendFormat("WHERE DOC_KEY LIKE {0} ", this.Application.DbProvider.ValidateValue("%" + sessionId + "%"));
                this.Application.DbProvider.ExecuteScalar(sb.ToString());
            }
            catch (Exception)
            {
                // Any failure is rethrown as a plain Exception with a fixed message and no inner
                // exception.
                throw new Exception("Errore nella conferma dei documenti.");
            }
        }

        /// <summary>
        /// aggiunge i documenti alla collection tramite il filtro
        /// </summary>
        public MDBDocuments AddDocuments(MDBApplication a_Application, string a_Filter)
        {
            try
            {
                // Appends the matching rows to this collection without clearing it, then sets
                // Application and returns this so calls can be chained.
                MDBTable tbl = a_Application.GetTable("$$DOCCAT_DOCUMENTS", false);
                tbl.Fill(a_Filter);
                foreach (DataRow row in tbl.Rows)
                    this.Add(new MDBDocument(a_Application, row));
                m_Application = a_Application;
                return this;
            }
            catch (MDBException ex)
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException("[MDBDocuments]: documents reading error", ex);
            }
        }
    }
}
