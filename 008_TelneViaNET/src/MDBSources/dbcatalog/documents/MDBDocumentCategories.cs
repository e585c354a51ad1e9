/*
 * Keeps an in-memory list of document categories read from the $$DOCCAT_DOCUMENT_CATEGORIES table,
 * and writes creations, renames and deletions back through the application's DbProvider. The
 * collection constructor fills a table sorted by NAME and turns each row into an
 * MDBDocumentCategory; lookups then scan that list in order by name or ID. CreateCategory and
 * Delete run their SQL inside a provider transaction and also add to or remove from
 * a_Application.DocumentCatalog.Categories. MDB_DocumentCategory is an attribute-mapped record for
 * the same table, which one category constructor turns into a DataRow and parses like a loaded
 * row. Failures are rethrown as MDBException, with the cause kept as the inner exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

namespace TelneVia 
{
    public class MDBDocumentCategories : MDBCollection<MDBDocumentCategory>
    {
        /// <summary>
        /// Builds an empty collection without touching the database.
        /// </summary>
        internal MDBDocumentCategories()
        {

        }
        public MDBDocumentCategories(MDBApplication a_Application) 
        {
            try
            {
                // Reads every category row once, ordered by NAME ascending, so enumeration order
                // follows the names; any failure here or in a row's parsing surfaces as one
                // wrapped MDBException.
                MDBTable tbl = a_Application.GetTable("$$DOCCAT_DOCUMENT_CATEGORIES", false);
                tbl.Fill(new DbProviderModels.GetData_Par { Sort = a_Application.DbProvider.ValidateName("NAME") + " asc" });
                foreach (DataRow row in tbl.Rows)
                    this.Add(new MDBDocumentCategory(a_Application, row));
            }
            catch (MDBException ex)
            {
                throw new MDBException("[MDBDocumentCategories]: can't load records", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException("[MDBDocumentCategories]: can't load records", ex);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match, unlike GetItemByName; the first match in list order wins
        /// when names repeat, and null means no match.
        /// </summary>
        public MDBDocumentCategory this[string a_sName] 
        {
            get 
            {
                foreach (MDBDocumentCategory category in this)
                    if (category.Name == a_sName) return category; 
                return null;
            }
        }

        public MDBDocumentCategory GetItemById(int a_nID) 
        {
            foreach (MDBDocumentCategory category in this)
                if (category.ID == a_nID) return category;
            return null;
        }

        /// <summary>
        /// Case-insensitive via ToLower on both sides, so "Invoices" finds "INVOICES"; a_sName must
        /// not be null, since ToLower is called on it for each category.
        /// </summary>
        public MDBDocumentCategory GetItemByName(string a_sName)
        {
            foreach (MDBDocumentCategory category in this)
                if (category.Name.ToLower().Equals(a_sName.ToLower()))
                    return category;
                
            return null;
        }

        /// <summary>
        /// Gives the base collection the ID as decimal text as this item's key, e.g. ID 7 gives
        /// "7".
        /// </summary>
        protected override string GetIndexingProperty(MDBDocumentCategory a_Category) { return a_Category.ID.ToString(); }

        /// <summary>
        /// Comma separated list of categories description.
        /// </summary>
        public string GetCommaSeparatedDesc()
        {
            string s = "";
            foreach (MDBDocumentCategory category in this)
            {
                // Every name gets a leading comma, and the first one is cut off below: names A and
                // B build ",A,B" and return "A,B"; an empty collection returns "".
                s += "," + category.Name;
            }
            if (s != "") s = s.Substring(1);
            return s;
        }

    }

    public class MDBDocumentCategory 
    {
        private MDBApplication m_Application = null;

        private int m_nID;
        private string m_sName = null;

        private int m_nParent_ID;

        public MDBDocumentCategory(MDBApplication a_Application) { m_Application = a_Application; }

        /// <summary>
        /// PARENT_ID is optional: when the column is missing or its text does not parse as an
        /// integer (a DBNull gives ""), m_nParent_ID stays 0. A missing or non-numeric ID, or a
        /// missing NAME column, is rethrown as MDBException.
        /// </summary>
        public MDBDocumentCategory(MDBApplication a_Application, DataRow a_Row)
            : this(a_Application)
        {
            if (a_Row.Table.Columns.Contains("PARENT_ID")) 
            { Int32.TryParse(a_Row["PARENT_ID"].ToString(), out m_nParent_ID); }

            try{

                m_nID = Convert.ToInt32(a_Row["ID"].ToString());
                m_sName = a_Row["NAME"].ToString();
            } catch(MDBException ex) 
            {
                throw new MDBException("[MDBDocumentCategory]: can't load document category", ex);
            } catch(Exception ex) {
                throw new MDBException("[MDBDocumentCategory]: can't load document category", ex);
            }
            
        }

        /// <summary>
        /// Reuses the row parser, so PARENT_ID is read only if the row from GetDataRow has that
        /// column.
        /// </summary>
        public MDBDocumentCategory(MDBApplication a_Application, MDB_DocumentCategory a_obj)
            : this(a_Application, a_obj.GetDataRow())
        { 
        }

        public static MDBDocumentCategory CreateCategory(MDBApplication a_Application, string a_sName)
        {
            try
            {
                a_Application.DbProvider.BeginTransaction();
                MDBMap map = new MDBMap();
                map.Add("NAME", a_sName);
                // The new ID comes from the insert itself, inside the open transaction; PARENT_ID
                // is not written, so the new object keeps Parent_ID 0.
                int l_newID = a_Application.DbProvider.ExecuteInsert_GetIdentity("$$DOCCAT_DOCUMENT_CATEGORIES", map);
                MDBDocumentCategory newCategory = new MDBDocumentCategory(a_Application);
                newCategory.m_nID = l_newID;
                newCategory.m_sName = a_sName;
                // The object joins the application's category collection before the commit.
                a_Application.DocumentCatalog.Categories.Add(newCategory);
                a_Application.DbProvider.CommitTransaction();

                return newCategory;

            }
            catch (MDBException ex)
            {
                a_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBDocumentCategory]: can't create new category", ex);
            }
            catch (Exception ex)
            {
                a_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBDocumentCategory]: can't create new category", ex);
            }
        }

        #region PROPRIETï¿½

        public int ID { get { return m_nID; } }
        public int Parent_ID { get { return m_nParent_ID; } }

        public string Name 
        {
            get { return m_sName; }
            // Assigning the current name does nothing. The database is updated first and m_sName
            // only after it succeeds, so on failure the object keeps its old name.
            set
            {
                if (m_sName == value) return;
                try
                {
                    // Filters on this category's ID, e.g. ID 7 gives a filter of the validated ID
                    // name, "=" and 7.
                    string filter = String.Format("{0}={1}", m_Application.DbProvider.ValidateName("ID"), m_nID.ToString());
                    m_Application.DbProvider.UpdateField("$$DOCCAT_DOCUMENT_CATEGORIES", "NAME", value, filter);
                    m_sName = value;
                }
                catch (MDBException ex)
                {
                    throw new MDBException("[MDBDocumentCategory]: can't update field [NAME]", ex);
                }
                catch (Exception ex)
                {
                    throw new MDBException("[MDBDocumentCategory]: can't update field [NAME]", ex);
                }
            }
        }

        #endregion

        /// <summary>
        /// Deletes the category row, then its rows in the document-link and authority tables that
        /// match on CATEGORY_ID, then drops it from the application's collection, all inside one
        /// transaction that is rolled back on any exception.
        /// </summary>
        public void Delete()
        {
            try
            {
                this.m_Application.DbProvider.BeginTransaction();
                StringBuilder strSql = new StringBuilder();
                strSql.AppendFormat("delete from {0} where {1}={2}",
                    this.m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES"),
                    this.m_Application.DbProvider.ValidateName("ID"),
                    this.m_Application.DbProvider.ValidateValue(this.m_nID));
                this.m_Application.DbProvider.ExecuteCommand(strSql.ToString());
                strSql.Remove(0, strSql.Length);
                strSql.AppendFormat("delete from {0} where {1}={2}",
                    this.m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS"),
                    this.m_Application.DbProvider.ValidateName("CATEGORY_ID"),
                    this.m_Application.DbProvider.ValidateValue(this.m_nID));
                this.m_Application.DbProvider.ExecuteCommand(strSql.ToString());
                strSql.Remove(0, strSql.Length);
                strSql.AppendFormat("delete from {0} where {1}={2}",
                    this.m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY"),
                    this.m_Application.DbProvider.ValidateName("CATEGORY_ID"),
                    this.m_Application.DbProvider.ValidateValue(this.m_nID));
                this.m_Application.DbProvider.ExecuteCommand(strSql.ToString());

                //rimuovo la tipologia dalla raccolta
                this.m_Application.DocumentCatalog.Categories.Delete(this);

                this.m_Application.DbProvider.CommitTransaction();
            }
            catch (Exception ex)
            {
                this.m_Application.DbProvider.RollbackTransaction();
                throw new MDBException(this, "removing operation error", ex);
            }
        }

    }

    /// <summary>
    /// Maps each property marked MDB_DBColumn to a column of the category table keyed on ID; Name
    /// has a size of 50.
    /// </summary>
    [MDB_DBClass_Def(TableName = "$$DOCCAT_DOCUMENT_CATEGORIES", KeyFieldName = "ID")]
    public class MDB_DocumentCategory : MDB_DBClass
    {
        [MDB_DBColumn]
        public int ID { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string Name { get; set; }

        [MDB_DBColumn]
        public int? PARENT_ID { get; set; }

        [MDB_DBColumn]
        public bool gestione_auth { get; set; }

        /// <summary>
        /// Both constructors pass the instance to Initialize; the second also hands the application
        /// to the base class.
        /// </summary>
        public MDB_DocumentCategory()
        {
            Initialize(this);
        }

        public MDB_DocumentCategory(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }

}
