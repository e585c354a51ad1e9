/*
 * Represents one saved filter row of the $$Filter table and keeps the in-memory copy in step with
 * that row. Filters come from a DataRow, from an MDB_Filter, or from CreateFilter, which inserts
 * the row first and then builds the object. The WhereSql text is split by CheckIfParametric: text
 * with [[..]] or {{..}} markers goes to the template query, and any other text goes to the plain
 * query. Setters write one column through UpdateField before they change the field, so a failed
 * write leaves the object unchanged. Parameters are parsed lazily from the template and dropped
 * whenever either query changes.
 */
using System;
using System.Data;
using System.Xml;
using System.Linq;
using TelneVia.DBClasses.filters;

namespace TelneVia
{
    public class MDBFilter
    {
        public MDBApplication Application { get { return m_Application; } }

        // metadata
        private int m_nFilterID;
        private string m_sClassID;
        private string m_sName;
        private string m_sDescription;
        private string m_sLayersName;
        private string m_sLinkID;
        /// <summary>
        /// Holds the value of the Type column, read through the Type property. LoadXml checks it,
        /// so it must be set before the XML is loaded.
        /// </summary>
        private int m_sType;
        private string m_sSection;
        private string m_sSectionFilters;
        /// <summary>
        /// Holds the raw InternalState text; m_XmlDocument holds the same text parsed as XML.
        /// </summary>
        private string m_sInternalState;
        private string m_STableName;
        private int? m_iUserID;
        private Boolean m_bPublicFilter;
        private XmlDocument m_XmlDocument;

        // query
        private string m_sWhereSQL = string.Empty;
        /// <summary>
        /// Only one of the two query fields is filled at a time. The other stays empty, matching
        /// m_bIsParametric.
        /// </summary>
        private string m_sTemplateQuery = string.Empty;
        private bool m_bIsParametric;

        // parent application
        private MDBApplication m_Application;

        /// <summary>
        /// Cache for the Parameters property; null means the template is parsed again on next read.
        /// </summary>
        private MDBFilterParameters m_Parameters;

        // constructor
        internal MDBFilter(MDBApplication a_Application, DataRow a_Row)
        {
            // Any failure while reading columns, such as a missing column or a non-numeric Id or
            // Type, is wrapped in an MDBException.
            try
            {
                m_nFilterID = Convert.ToInt32(a_Row["Id"].ToString());
                m_sClassID = MDBUtilities.ToString(a_Row["ClassID"]);

                // The single WhereSql column feeds either the template or the plain query, never
                // both.
                m_bIsParametric = CheckIfParametric(a_Row["WhereSql"].ToString());

                if (m_bIsParametric)
                {
                    m_sTemplateQuery = a_Row["WhereSql"].ToString();
                }
                else m_sWhereSQL = a_Row["WhereSql"].ToString();

                m_sName = a_Row["Description"].ToString();
                m_sDescription = a_Row["LongDescription"].ToString();
                m_sType = Convert.ToInt32(a_Row["Type"].ToString());

                m_sSection = MDBUtilities.ToString(a_Row["section"]);
                m_sSectionFilters = MDBUtilities.ToString(a_Row["section_filters"]);

                m_iUserID = MDBUtilities.ToIntNull(a_Row["userid"]);
                m_bPublicFilter = MDBUtilities.ToBool(a_Row["public_filter"]);
                m_STableName = MDBUtilities.ToString(a_Row["table_name"]);

                m_sInternalState = MDBUtilities.ToString(a_Row["InternalState"]);
                LoadXml(a_Row["InternalState"]);

                m_Application = a_Application;
            }
            catch (Exception exc)
            {
                throw new MDBException(this, "can't read filter data", exc);
            }
        }

        /// <summary>
        /// LayersName and LinkID are set only here. Filters built from a row leave them null. Type
        /// is not set here, so it is still 0 when LoadXml runs and the XML is always parsed.
        /// </summary>
        private MDBFilter(MDBApplication a_Application, int a_nFilterID, MDBClass a_Class,
            string a_sName, string a_sDescription, string a_sLayersName, string a_sLinkID,
            string a_sSqlStatement, string a_sXmlQuery, 
            string a_sSection = null, string a_sSectionFilter = null, int? a_iUserID = null, bool? a_bDefault = null,
            string a_sTableName = null, bool a_bPublicFilter = true)
        {
            m_nFilterID = a_nFilterID;
            m_sClassID = a_Class.Code;

            m_sName = a_sName;
            m_sDescription = a_sDescription;
            m_sLayersName = a_sLayersName;
            m_sLinkID = a_sLinkID;

            m_sSection = a_sSection;
            m_sSectionFilters = a_sSectionFilter;
            m_iUserID = a_iUserID;
            m_bPublicFilter = a_bPublicFilter;
            m_STableName = a_sTableName;

            m_bIsParametric = CheckIfParametric(a_sSqlStatement);

            if (m_bIsParametric)
            {
                m_sTemplateQuery = a_sSqlStatement;
            }
            else m_sWhereSQL = a_sSqlStatement;

            m_sInternalState = a_sXmlQuery;
            LoadXml(a_sXmlQuery);

            m_Application = a_Application;
        }
        /// <summary>
        /// Convenience overload that passes empty strings for the layers name and the link id.
        /// </summary>
        public static MDBFilter CreateFilter(MDBApplication a_Application, MDBClass a_Class,
            string a_sName, string a_sDescription, string a_sSqlStatement, string a_sInternalState)
        {
            return CreateFilter(a_Application, a_Class, a_sName, a_sDescription, string.Empty, string.Empty, a_sSqlStatement, a_sInternalState);
        }
        /// <summary>
        /// Gives the new filter the next ID (max ID + 1), inserts its row, and adds the object to
        /// Application.Filters.
        /// </summary>
        public static MDBFilter CreateFilter(MDBApplication a_Application, MDBClass a_Class,
            string a_sName, string a_sDescription, string a_sLayersName, string a_sLinkID, string a_sSqlStatement, string a_sInternalState)
        {
            try
            {
                string sSql = string.Format("select max({0}) from {1}",
                    a_Application.DbProvider.ValidateName("ID"),
                    a_Application.DbProvider.ValidateName("$$Filter"));

                int nFilterID = 1;
                object oResult = a_Application.DbProvider.ExecuteScalar(sSql);
                // max() returns DBNull on an empty table, so the first filter gets ID 1. If the
                // highest ID is 41, the new filter gets 42.
                if (oResult != DBNull.Value) nFilterID = Convert.ToInt32(oResult) + 1;

                MDBMap map = new MDBMap();
                map.Add("ID", nFilterID);
                map.Add("ClassID", a_Class.Code);
                map.Add("Description", a_sName);
                map.Add("LongDescription", a_sDescription);
                map.Add("WhereSQL", a_sSqlStatement);
                map.Add("InternalState", a_sInternalState);
                map.Add("LayersName", a_sLayersName);
                map.Add("LinkID", a_sLinkID);
                // Only these eight columns are written. The object is built with the constructor
                // defaults: no section, no user, a public filter and no table name.
                a_Application.DbProvider.ExecuteInsert("$$Filter", map);

                MDBFilter objFilter = new MDBFilter(a_Application, nFilterID, a_Class, a_sName, a_sDescription, a_sLayersName, a_sLinkID, a_sSqlStatement, a_sInternalState);
                a_Application.Filters.Add(objFilter);

                return objFilter;
            }
            catch (MDBException exc)
            {
                throw new MDBException("[MDBFilter]: can't create new filter", exc);
            }
            catch (Exception exc)
            {
                throw new MDBException("[MDBFilter]: can't create new filter", exc);
            }
        }
        private void LoadXml(object a_XmlObject)
        {
            // Filters with Type above 200 keep m_XmlDocument null, so XmlQuery returns null for
            // them.
            if (Type > 200)
            {
                return;
            }

            m_XmlDocument = new XmlDocument();

            // A null, DBNull or empty value leaves an empty XmlDocument rather than null.
            if (a_XmlObject != null && a_XmlObject != DBNull.Value && !String.IsNullOrEmpty(a_XmlObject.ToString()))
            {
                m_XmlDocument.LoadXml(a_XmlObject.ToString());
            }
        }

        // update data
        private void UpdateField(string a_sField, object a_Value)
        {
            try
            {
                // Limits the update to this filter's row by its ID. The ID value is passed through
                // ValidateValue.
                string sWhere = string.Format("{0}={1}", m_Application.DbProvider.ValidateName("ID"), m_Application.DbProvider.ValidateValue(m_nFilterID));
                m_Application.DbProvider.UpdateField("$$Filter", a_sField, a_Value, sWhere);
            }
            catch (MDBException exc)
            {
                throw new MDBException(this, string.Format("can't update field [{0}]", a_sField), exc);
            }
            catch (Exception exc)
            {
                throw new MDBException(this, string.Format("can't update field [{0}]", a_sField), exc);
            }
        }

        // properties
        public int ID { get { return m_nFilterID; } }
        public string Query
        {
            get
            {
                return m_sWhereSQL;
            }
            set
            {
                // A parametric text here is refused, so a plain query and a template cannot be
                // mixed through this setter.
                if (CheckIfParametric(value))
                {
                    throw new MDBException(this, "invalid property value. Query must be non parametric");
                }

                // The comparison ignores case. Changing "a=1" to "A=1" is skipped and nothing is
                // written.
                if (string.Compare(m_sWhereSQL, value, true) == 0) return;

                // The column is written first. If it throws, the fields below keep their old
                // values.
                this.UpdateField("WhereSQL", value);

                m_bIsParametric = false;
                m_sWhereSQL = value;

                // Switching to a plain query clears the template and the cached parameters.
                m_sTemplateQuery = string.Empty;
                m_Parameters = null;
            }
        }
        public string TemplateQuery
        {
            get
            {
                return m_sTemplateQuery;
            }
            set
            {
                // Mirror of Query: only parametric text is accepted, and it goes to the same
                // WhereSQL column.
                if (!CheckIfParametric(value))
                {
                    throw new MDBException(this, "invalid property value. Query must be parametric");
                }

                if (string.Compare(m_sTemplateQuery, value, true) == 0) return;

                this.UpdateField("WhereSQL", value);

                m_bIsParametric = true;
                m_sTemplateQuery = value;

                m_sWhereSQL = string.Empty;
                m_Parameters = null;
            }
        }
        public string Name
        {
            get
            {
                return m_sName;
            }
            set
            {
                // Like the other text setters, a change only in letter case is not saved.
                if (string.Compare(m_sName, value, true) == 0) return;

                this.UpdateField("Description", value);
                m_sName = value;
            }
        }
        public string Description
        {
            get
            {
                return m_sDescription;
            }
            set
            {
                if (string.Compare(m_sDescription, value, true) == 0) return;

                this.UpdateField("LongDescription", value);
                m_sDescription = value;
            }
        }
        public string LayersName
        {
            get
            {
                return m_sLayersName;
            }
            set
            {
                if (string.Compare(m_sLayersName, value, true) == 0) return;

                this.UpdateField("LayersName", value);
                m_sLayersName = value;
            }
        }
        public string LinkID
        {
            get
            {
                return m_sLinkID;
            }
            set
            {
                if (string.Compare(m_sLinkID, value, true) == 0) return;

                this.UpdateField("LinkID", value);
                m_sLinkID = value;
            }
        }
        public bool IsParametric { get { return m_bIsParametric; } }

        public string InternalState { get { return m_sInternalState; } }
        public string Section { get { return m_sSection; } }
        public string SectionFilters { get { return m_sSectionFilters; } }
        public string TableName { get { return m_STableName; } }
        public string ClassID { get { return m_sClassID; } }
        public Boolean PublicFilter { get { return m_bPublicFilter; } }
        public int? UserID { get { return m_iUserID; } }

        public MDBFilterParameters Parameters 
        {
            get
            {
                // Parsed once from the template and cached until Query or TemplateQuery is set.
                // For a non-parametric filter the template is an empty string.
                if (m_Parameters == null)
                {
                    FilterQueryGenerator Gen = new FilterQueryGenerator(this);

                    m_Parameters = Gen.ParseQuery(m_sTemplateQuery);
                }

                return m_Parameters;
            }
        }

        public int Type
        {
            get
            {
                return m_sType;
            }
            set
            {
                // Unlike the text setters, there is no equality check, so every assignment writes
                // the column.
                this.UpdateField("Type", value);
                m_sType = value;
            }
        }

        public XmlDocument XmlQuery { get { return m_XmlDocument; } }
        public MDBClass Class
        {
            get
            {
                // A filter with no class code has no class. A code that the application does not
                // know raises an exception.
                if (!MDBExtensions.HasValue(m_sClassID))
                {
                    return null;
                }

                MDBClass item = m_Application.GetClass(m_sClassID);
                if (item == null) throw new MDBException(this, "filter classID " + m_sClassID + " not valid");

                return item;
            }
            set
            {
                string sClassCode = value.Code;

                // This comparison is case-sensitive, unlike the text setters.
                if (m_sClassID == sClassCode) return;

                this.UpdateField("ClassID", sClassCode);
                m_sClassID = sClassCode;
            }
        }

        // delete filter
        public void Delete()
        {
            try
            {
                // The delete runs inside a transaction. The filter leaves Application.Filters only
                // after the commit succeeds.
                m_Application.DbProvider.BeginTransaction();

                string sWhere = string.Format("delete from {0} where {1}={2}", m_Application.DbProvider.ValidateName("$$Filter"),
                    m_Application.DbProvider.ValidateName("ID"), m_Application.DbProvider.ValidateValue(m_nFilterID));
                m_Application.DbProvider.ExecuteCommand(sWhere);

                m_Application.DbProvider.CommitTransaction();
                m_Application.Filters.Delete(this);
            }
            catch (MDBException exc)
            {
                // On failure the transaction is rolled back and the filter stays in the
                // collection.
                m_Application.DbProvider.RollbackTransaction();
                throw new MDBException(this, "can't delete filter", exc);
            }
            catch (Exception exc)
            {
                m_Application.DbProvider.RollbackTransaction();
                throw new MDBException(this, "can't delete filter", exc);
            }
        }

        /// <summary>
        /// A query is parametric if it has "[[" followed later by "]]", or "{{" followed later by
        /// "}}". "x=[[a]]" is parametric. "x=]] [[" is not, because "]]" is searched only after
        /// "[[".
        /// </summary>
        internal bool CheckIfParametric(string a_Query)
        {
            if (!a_Query.HasValue())
            {
                return false;
            }

            if ((a_Query.IndexOf("[[") == -1 || a_Query.IndexOf("]]", a_Query.IndexOf("[[")) == -1) &&
                (a_Query.IndexOf("{{") == -1 || a_Query.IndexOf("}}", a_Query.IndexOf("{{")) == -1))
            {
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Turns the MDB_Filter into a DataRow and reuses the row constructor, so the same column
        /// rules apply.
        /// </summary>
        public MDBFilter(MDBApplication a_Application, MDB_Filter a_obj)
            : this(
            a_Application,
            a_obj.GetDataRow())
        {
        }
    }
}
