/*
 * MDBMultiSelect models one row of $$MultiSelect: a many-to-many link between a FromClass and a
 * ToClass, stored in a relation table whose columns are named <Table>_<KeyField>. Its Insert,
 * Delete and UpdateValuesRelation methods only build and return SQL text, and their key values are
 * pasted in verbatim. The two GetLinkDataSource methods run a left-join query marking which target
 * rows are linked. Class and table names are kept as strings and resolved through the application
 * on every access. MDBMultiSelects loads these rows, either all of them or those naming one class
 * on either side, and can split them by direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections.Specialized;

namespace TelneVia
{
    public class MDBMultiSelect
    {
        private int m_nID;
        private string m_sName;
        /// <summary>
        /// Stores table names rather than objects. FromClass, ToClass and the table properties
        /// resolve them through m_Application on every access.
        /// </summary>
        private string m_sFromTable;
        private string m_sToTable;
        private string m_sDescriptionFrom;
        private string m_sDescriptionTo;
        /// <summary>
        /// Filled from the row's "TableName" column and resolved by TableNameRelation. It names the
        /// link table that every generated statement targets.
        /// </summary>
        private string m_sTableNameRelation;
        private string m_sLayer;
        /// <summary>
        /// Stays null with the parameterless constructor. Every member that resolves a class or
        /// table, or writes a field, needs an instance built from a DataRow.
        /// </summary>
        private MDBApplication m_Application;

        public MDBMultiSelect()
        {
        }

        /// <summary>
        /// Not wrapped in try/catch, so a missing column or an unparsable ID propagates as the raw
        /// exception.
        /// </summary>
        public MDBMultiSelect(MDBApplication a_Application, System.Data.DataRow a_Row)
        {
            m_nID = Convert.ToInt32(a_Row["ID"].ToString());
            m_sName = a_Row["Name"].ToString();
            m_sFromTable = a_Row["FromTable"].ToString();
            m_sToTable = a_Row["ToTable"].ToString();
            m_sDescriptionFrom = a_Row["DescriptionFrom"].ToString();
            m_sDescriptionTo = a_Row["DescriptionTo"].ToString();
            m_sTableNameRelation = a_Row["TableName"].ToString();
            m_sLayer = a_Row["Layer"].ToString();
            m_Application = a_Application;
        }

        /// <summary>
        /// Writes one column of this row in $$MultiSelect. Unlike MDBDocumentAlias, the ID in the
        /// filter goes through ValidateValue, and errors are wrapped with the field name.
        /// </summary>
        private void UpdateField(string a_sField, object a_Value)
        {
            try
            {
                string Filter = String.Format("{0}={1}",
                    m_Application.DbProvider.ValidateName("ID"),
                    (m_Application.DbProvider.ValidateValue(m_nID)));

                m_Application.DbProvider.UpdateField("$$MultiSelect",
                    a_sField, a_Value, Filter);
            }
            catch (MDBException e)
            {
                throw new MDBException("[MDBMultiSelect]: can't update field [" + a_sField + "]", e);
            }
            catch (System.Exception e)
            {
                throw new MDBException("[MDBMultiSelect]: can't update field [" + a_sField + "]", e);
            }
        }

        /// <summary>
        /// Returns one INSERT that links a FromClass row to a ToClass row. keyFrom lists the
        /// FromClass key values, comma-separated, in key-column order. keys supplies the ToClass
        /// values by field name. With FromClass table A keyed on ID, ToClass table B keyed on CODE,
        /// relation table R, keyFrom "7" and keys["CODE"] = "'X'", the result is "INSERT INTO R
        /// (B_CODE, A_ID) VALUES ('X', 7); " followed by a newline.
        /// </summary>
        public String InsertFrom(String keyFrom, OrderedDictionary keys) 
        { 
            String sql = string.Empty;

            String FromClassFieldsNames = null;
            String FromClassFieldsValues = null;

            String ToClassFieldsNames = null;
            String ToClassFieldsValues = null;

            int i = 0;
            foreach (MDBColumn c in FromClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(FromClassFieldsNames))
                    FromClassFieldsNames = String.Format("{0}_{1}", FromClass.Table.Name, c.FieldName);
                else
                    FromClassFieldsNames += String.Format(", {0}_{1}", FromClass.Table.Name, c.FieldName);

                if (String.IsNullOrEmpty(FromClassFieldsValues))
                    FromClassFieldsValues = keyFrom.Split(',')[i];
                else
                    FromClassFieldsValues += String.Format(", {0}", keyFrom.Split(',')[i]);

                i++;
            }

            // Values come by field name here, so no counter is needed. A field missing from the
            // OrderedDictionary yields null, and ToString on it throws.
            foreach (MDBColumn c in ToClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(ToClassFieldsNames))
                    ToClassFieldsNames = String.Format("{0}_{1}", ToClass.Table.Name, c.FieldName);
                else
                    ToClassFieldsNames += String.Format(", {0}_{1}", ToClass.Table.Name, c.FieldName);

                if (String.IsNullOrEmpty(ToClassFieldsValues))
                    ToClassFieldsValues = keys[c.FieldName].ToString();
                else
                    ToClassFieldsValues += String.Format(", {0}", keys[c.FieldName].ToString());
            }

            // ToClass columns come before FromClass columns. The values follow the same order, so
            // each value lines up with its column.
            return String.Format("INSERT INTO {0} ({1}, {2}) VALUES ({3}, {4}); {5}", TableNameRelation.Name, ToClassFieldsNames, FromClassFieldsNames, ToClassFieldsValues, FromClassFieldsValues, Environment.NewLine);
        }

        /// <summary>
        /// Builds a DELETE matching both sides of one link, using the same inputs as InsertFrom.
        /// For the A/B example it gives "DELETE FROM R WHERE A_ID = 7 AND B_CODE = 'X' ; " and a
        /// newline. Each fragment ends in a space, which is why the ToClass loop can start with
        /// "AND" without one.
        /// </summary>
        public String DeleteFrom(String keyFrom, OrderedDictionary keys)
        {
            String sWhere = null;
            int i = 0;
            foreach (MDBColumn c in FromClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(sWhere))
                    sWhere = String.Format("{0}_{1} = {2} ", FromClass.Table.Name, c.FieldName, keyFrom.Split(',')[i]);
                else
                    sWhere += String.Format(" AND {0}_{1} = {2} ", FromClass.Table.Name, c.FieldName, keyFrom.Split(',')[i]);

                i++;
            }

            foreach (MDBColumn c in ToClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(sWhere))
                    sWhere = String.Format("{0}_{1} = {2} ", ToClass.Table.Name, c.FieldName, keys[c.FieldName].ToString());
                else
                    sWhere += String.Format("AND {0}_{1} = {2} ", ToClass.Table.Name, c.FieldName, keys[c.FieldName].ToString());
            }

            return string.Format("DELETE FROM {0} WHERE {1}; {2}", TableNameRelation.Name, sWhere, Environment.NewLine);
        }

        /// <summary>
        /// Replaces all links of one FromClass row. It first emits a DELETE of every relation row
        /// with that From key, then one INSERT per element of lKeyValue. An element is either a
        /// scalar, for a single-column ToClass key, or an object[] holding the key parts in ToClass
        /// key-column order. keyFrom "7" with [1, 2] gives the DELETE plus INSERTs of (1, 7) and
        /// (2, 7). An empty list leaves only the DELETE, which clears every link.
        /// </summary>
        public String UpdateValuesRelationFrom(String keyFrom, List<Object> lKeyValue)
        {
            String sSql = null;

            String sWhere = null;

            String FromClassFieldsNames = null;
            String FromClassFieldsValues = null;

            String ToClassFieldsNames = null;
            String ToClassFieldsValues = null;

            //CANCELLARE RELAZIONI ESISTENTI
            int i = 0;
            // A single pass builds both the WHERE filter for the DELETE and the column and value
            // lists reused by every INSERT.
            foreach (MDBColumn c in FromClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(sWhere))
                    sWhere = String.Format("{0}_{1} = {2}", FromClass.Table.Name, c.FieldName, keyFrom.Split(',')[i]);
                else
                    sWhere += String.Format(" AND {0}_{1} = {2}", FromClass.Table.Name, c.FieldName, keyFrom.Split(',')[i]);


                if (String.IsNullOrEmpty(FromClassFieldsNames))
                    FromClassFieldsNames = String.Format("{0}_{1}", FromClass.Table.Name, c.FieldName);
                else
                    FromClassFieldsNames += String.Format(", {0}_{1}", FromClass.Table.Name, c.FieldName);

                if (String.IsNullOrEmpty(FromClassFieldsValues))
                    FromClassFieldsValues = keyFrom.Split(',')[i];
                else
                    FromClassFieldsValues += String.Format(", {0}", keyFrom.Split(',')[i]);

                i++;
            }

            // Only names are collected for the ToClass side, because its values come from each
            // lKeyValue element.
            foreach (MDBColumn c in ToClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(ToClassFieldsNames))
                    ToClassFieldsNames = String.Format("{0}_{1}", ToClass.Table.Name, c.FieldName);
                else
                    ToClassFieldsNames += String.Format(", {0}_{1}", ToClass.Table.Name, c.FieldName);
            }

            sSql = String.Format("DELETE FROM {0} WHERE {1}; {2}", TableNameRelation.Name, sWhere, Environment.NewLine);

            //CREARE NUOVE RELAZIONI
            foreach (object obj in lKeyValue)
            {
                // Reset for each element, so the parts of one composite key do not carry over into
                // the next INSERT.
                ToClassFieldsValues = null;
                if (obj is object[])
                {
                    foreach (object rowObj in (object[])obj)
                    {
                        if (String.IsNullOrEmpty(ToClassFieldsValues))
                            ToClassFieldsValues = rowObj.ToString();
                        else
                            ToClassFieldsValues += String.Format(", {0}", rowObj);
                    }
                }
                else
                    ToClassFieldsValues = obj.ToString();

                // Statements are appended after the DELETE, each ending in "; " and a newline, so
                // the returned text runs the delete first.
                sSql += String.Format("INSERT INTO {0} ({1}, {2}) VALUES ({3}, {4}); {5}", TableNameRelation.Name, ToClassFieldsNames, FromClassFieldsNames, ToClassFieldsValues, FromClassFieldsValues, Environment.NewLine);
            }
            return sSql;
        }

        /// <summary>
        /// Mirror of InsertFrom. keyTo gives the ToClass key values by position, and keys gives the
        /// FromClass values by field name.
        /// </summary>
        public String InsertTo(String keyTo, OrderedDictionary keys)
        {
            String sql = string.Empty;

            String ToClassFieldsNames = null;
            String ToClassFieldsValues = null;

            String FromClassFieldsNames = null;
            String FromClassFieldsValues = null;

            int i = 0;
            foreach (MDBColumn c in ToClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(ToClassFieldsNames))
                    ToClassFieldsNames = String.Format("{0}_{1}", ToClass.Table.Name, c.FieldName);
                else
                    ToClassFieldsNames += String.Format(", {0}_{1}", ToClass.Table.Name, c.FieldName);

                if (String.IsNullOrEmpty(ToClassFieldsValues))
                    ToClassFieldsValues = keyTo.Split(',')[i];
                else
                    ToClassFieldsValues += String.Format(", {0}", keyTo.Split(',')[i]);

                i++;
            }

            foreach (MDBColumn c in FromClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(FromClassFieldsNames))
                    FromClassFieldsNames = String.Format("{0}_{1}", FromClass.Table.Name, c.FieldName);
                else
                    FromClassFieldsNames += String.Format(", {0}_{1}", FromClass.Table.Name, c.FieldName);

                if (String.IsNullOrEmpty(FromClassFieldsValues))
                    FromClassFieldsValues = keys[c.FieldName].ToString();
                else
                    FromClassFieldsValues += String.Format(", {0}", keys[c.FieldName].ToString());
            }

            // Lists the FromClass columns first, the reverse of InsertFrom. Names and values still
            // pair up, so the inserted relation row has the same content either way.
            return String.Format("INSERT INTO {0} ({1}, {2}) VALUES ({3}, {4}); {5}", TableNameRelation.Name, FromClassFieldsNames, ToClassFieldsNames, FromClassFieldsValues, ToClassFieldsValues, Environment.NewLine);
        }

        /// <summary>
        /// Mirror of DeleteFrom. The positional keyTo values match ToClass keys, and the named
        /// values in keys match FromClass keys.
        /// </summary>
        public String DeleteTo(String keyTo, OrderedDictionary keys)
        {
            String sWhere = null;

            int i = 0;
            foreach (MDBColumn c in ToClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(sWhere))
                    sWhere = String.Format("{0}_{1} = {2} ", ToClass.Table.Name, c.FieldName, keyTo.Split(',')[i]);
                else
                    sWhere += String.Format(" AND {0}_{1} = {2} ", ToClass.Table.Name, c.FieldName, keyTo.Split(',')[i]);

                i++;
            }

            foreach (MDBColumn c in FromClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(sWhere))
                    sWhere = String.Format("{0}_{1} = {2} ", FromClass.Table.Name, c.FieldName, keys[c.FieldName].ToString());
                else
                    sWhere += String.Format("AND {0}_{1} = {2} ", FromClass.Table.Name, c.FieldName, keys[c.FieldName].ToString());
            }

            return string.Format("DELETE FROM {0} WHERE {1}; {2}", TableNameRelation.Name, sWhere, Environment.NewLine);
        }

        /// <summary>
        /// Mirror of UpdateValuesRelationFrom. It deletes every link of one ToClass row, then
        /// inserts one link per lKeyValue element, each element giving FromClass key values as a
        /// scalar or an object[] in key-column order.
        /// </summary>
        public String UpdateValuesRelationTo(String keyTo, List<Object> lKeyValue)
        {
            String sSql = null;

            String sWhere = null;

            String ToClassFieldsNames = null;
            String ToClassFieldsValues = null;

            String FromClassFieldsNames = null;
            String FromClassFieldsValues = null;

            //CANCELLARE RELAZIONI ESISTENTI
            int i = 0;
            foreach (MDBColumn c in ToClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(sWhere))
                    sWhere = String.Format("{0}_{1} = {2}", ToClass.Table.Name, c.FieldName, keyTo.Split(',')[i]);
                else
                    sWhere += String.Format(" AND {0}_{1} = {2}", ToClass.Table.Name, c.FieldName, keyTo.Split(',')[i]);

                if (String.IsNullOrEmpty(ToClassFieldsNames))
                    ToClassFieldsNames = String.Format("{0}_{1}", ToClass.Table.Name, c.FieldName);
                else
                    ToClassFieldsNames += String.Format(", {0}_{1}", ToClass.Table.Name, c.FieldName);

                if (String.IsNullOrEmpty(ToClassFieldsValues))
                    ToClassFieldsValues = keyTo.Split(',')[i];
                else
                    ToClassFieldsValues += String.Format(", {0}", keyTo.Split(',')[i]);

                i++;
            }

            foreach (MDBColumn c in FromClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(FromClassFieldsNames))
                    FromClassFieldsNames = String.Format("{0}_{1}", FromClass.Table.Name, c.FieldName);
                else
                    FromClassFieldsNames += String.Format(", {0}_{1}", FromClass.Table.Name, c.FieldName);
            }

            sSql = String.Format("DELETE FROM {0} WHERE {1}; {2}", TableNameRelation.Name, sWhere, Environment.NewLine);

            //CREARE NUOVE RELAZIONI
            foreach (object obj in lKeyValue)
            {
                // Cleared for each element, so composite From keys do not accumulate across
                // INSERTs.
                FromClassFieldsValues = null;
                if (obj is object[])
                {
                    foreach (object rowObj in (object[])obj)
                    {
                        if (String.IsNullOrEmpty(FromClassFieldsValues))
                            FromClassFieldsValues = rowObj.ToString();
                        else
                            FromClassFieldsValues += String.Format(", {0}", rowObj);
                    }
                }
                else
                    FromClassFieldsValues = obj.ToString();

                sSql += String.Format("INSERT INTO {0} ({1}, {2}) VALUES ({3}, {4}); {5}", TableNameRelation.Name, FromClassFieldsNames, ToClassFieldsNames, FromClassFieldsValues, ToClassFieldsValues, Environment.NewLine);
            }
            return sSql;
        }

        /// <summary>
        /// Lists every ToClass row for one FromClass row, whose key values come comma-separated in
        /// key. Relation rows are left-joined, and SELECTED is 1 where the relation's primary-key
        /// column is neither NULL nor '' and 0 otherwise. The query text uses SQL Server syntax:
        /// ISNULL and a bracketed alias.
        /// </summary>
        public DataTable GetLinkDataSourceTo(String key)
        {
            String Sql = null;

            String sTablePrimaryKeyesy = null;

            String sWhere = null;
            String sKey = null;

            int i = 0;
            // Takes the first relation column flagged Real_PrimaryKey; the SELECTED test then
            // checks that column.
            foreach (MDBColumn c in TableNameRelation.GetColumns())
            {
                if (c.Real_PrimaryKey)
                {
                    sTablePrimaryKeyesy = c.FieldName;
                    break;
                }
            }

            foreach (MDBColumn c in ToClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(sWhere))
                    sWhere = String.Format("{0}.{2} = {1}.{0}_{2}", ToClass.Table.Name, TableNameRelation.Name, c.FieldName);
                else
                    sWhere += String.Format(" AND {0}.{2} = {1}.{0}_{2}", ToClass.Table.Name, TableNameRelation.Name, c.FieldName);
            }

            foreach (MDBColumn c in FromClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(sKey))
                    sKey = String.Format("{0}.{1}_{2} = {3}", TableNameRelation.Name, FromClass.Table.Name, c.FieldName, key.Split(',')[i]);
                else
                    sKey += String.Format(" AND {0}.{1}_{2} = {3}", TableNameRelation.Name, FromClass.Table.Name, c.FieldName, key.Split(',')[i]);

                i++;
            }

            Sql = String.Format("SELECT {0}.*, {1}.*, CASE ISNULL({1}.{2}, '') WHEN '' THEN 0 ELSE 1 END AS [SELECTED] FROM {0} LEFT JOIN {1} ON {3} AND {4}", ToClass.Table.Name, TableNameRelation.Name, sTablePrimaryKeyesy, sWhere, sKey);

            return m_Application.DbProvider.GetTableData(Sql);
        }

        /// <summary>
        /// Mirror of GetLinkDataSourceTo. key holds ToClass key values, and the result lists every
        /// FromClass row with a SELECTED flag for its link to that ToClass row.
        /// </summary>
        public DataTable GetLinkDataSourceFrom(String key)
        {
            String Sql = null;

            String sTablePrimaryKeyesy = null;

            String sWhere = null;
            String sKey = null;

            int i = 0;
            foreach (MDBColumn c in TableNameRelation.GetColumns())
            {
                if (c.Real_PrimaryKey)
                {
                    sTablePrimaryKeyesy = c.FieldName;
                    break;
                }
            }

            // Here sKey holds the join condition and sWhere the key filter, the reverse of their
            // roles in GetLinkDataSourceTo. Both still end up in the ON clause.
            foreach (MDBColumn c in FromClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(sKey))
                    sKey = String.Format("{0}.{2} = {1}.{0}_{2}", FromClass.Table.Name, TableNameRelation.Name, c.FieldName);
                else
                    sKey += String.Format(" AND {0}.{2} = {1}.{0}_{2}", FromClass.Table.Name, TableNameRelation.Name, c.FieldName);
            }

            foreach (MDBColumn c in ToClass.GetKeyColumns())
            {
                if (String.IsNullOrEmpty(sWhere))
                    sWhere = String.Format("{0}.{1}_{2} = {3}", TableNameRelation.Name, ToClass.Table.Name, c.FieldName, key.Split(',')[i]);
                else
                    sWhere += String.Format(" AND {0}.{1}_{2} = {3}", TableNameRelation.Name, ToClass.Table.Name, c.FieldName, key.Split(',')[i]);

                i++;
            }

            Sql = String.Format("SELECT {0}.*, {1}.*, CASE ISNULL({1}.{2}, '') WHEN '' THEN 0 ELSE 1 END AS [SELECTED] FROM {0} LEFT JOIN {1} ON {3} AND {4}", FromClass.Table.Name, TableNameRelation.Name, sTablePrimaryKeyesy, sKey, sWhere);

            return m_Application.DbProvider.GetTableData(Sql);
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
                // Ordinal comparison, so a change only in letter case is still written to the
                // database.
                if (m_sName == value)
                    return;

                this.UpdateField("Name", value);
                m_sName = value;
            }
        }

        public String DescriptionFrom
        {
            get
            {
                return m_sDescriptionFrom;
            }

            set
            {
                // Case-insensitive comparison, so a change only in letter case is treated as no
                // change and never written or cached.
                if (String.Compare(m_sDescriptionFrom, value, true) == 0)
                    return;

                this.UpdateField("DescriptionFrom", value);
                m_sDescriptionFrom = value;
            }
        }

        public String DescriptionTo
        {
            get
            {
                return m_sDescriptionTo;
            }

            set
            {
                if (String.Compare(m_sDescriptionTo, value, true) == 0)
                    return;

                this.UpdateField("DescriptionTo", value);
                m_sDescriptionTo = value;
            }
        }

        public String Layer
        {
            get
            {
                return m_sLayer;
            }

            set
            {
                if (m_sLayer == value)
                    return;

                this.UpdateField("Layer", value);
                m_sLayer = value;
            }
        }

        /// <summary>
        /// Looks up the class on every read and throws MDBException when none matches the stored
        /// name. Every SQL builder reads this, so a stale name breaks them all.
        /// </summary>
        public MDBClass FromClass
        {
            get
            {
                MDBClass Class = m_Application.GetClass(m_sFromTable);
                if (Class == null)
                    throw new MDBException("[MDBMultiSelect]: there aren't class with code '" + m_sFromTable + "'");
                else
                    return Class;
            }

            set
            {
                // Stores the class's table name, since the getter looks the class up by that name.
                String sClass = value.Table.Name;
                if (m_sFromTable == sClass)
                    return;

                this.UpdateField("FromTable", sClass);
                m_sFromTable = sClass;
            }
        }

        public MDBClass ToClass
        {
            get
            {
                MDBClass Class = m_Application.GetClass(m_sToTable);
                if (Class == null)
                    throw new MDBException("[MDBMultiSelect]: there aren't class with code '" + m_sToTable + "'");
                else
                    return Class;
            }

            set
            {
                String sClass = value.Table.Name;
                if (m_sToTable == sClass)
                    return;

                this.UpdateField("ToTable", sClass);
                m_sToTable = sClass;
            }
        }

        /// <summary>
        /// Unlike FromClass, returns whatever GetTable gives without a null check.
        /// </summary>
        public MDBTable FromTable
        {
            get
            {
                return m_Application.GetTable(m_sFromTable);
            }
        }

        public MDBTable ToTable
        {
            get
            {
                return m_Application.GetTable(m_sToTable);
            }
        }

        /// <summary>
        /// Resolved again on every access, and each SQL builder reads it once per statement it
        /// formats.
        /// </summary>
        public MDBTable TableNameRelation
        {
            get
            {
                return m_Application.GetTable(m_sTableNameRelation);
            }
        }
    }
    /// <summary>
    /// Collection of MDBMultiSelect entries keyed by their ID string. m_class is set only by the
    /// class-filtered constructor, and only then do the direction filters return a result.
    /// </summary>
    public class MDBMultiSelects : MDBCollection<MDBMultiSelect>
    {
        private MDBApplication m_Application;
        private MDBClass m_class;

        /// <summary>
        /// Leaves Application and m_class null; GetFromMultiSelect and GetToMultiSelect use it for
        /// their result collections.
        /// </summary>
        public MDBMultiSelects()
        {
        }

        /// <summary>
        /// Loads every $$MultiSelect row. m_Application is assigned only after loading succeeds,
        /// and m_class stays null, so the direction filters return null for this collection.
        /// </summary>
        public MDBMultiSelects(MDBApplication a_Application)
        {            
            try
            {
                MDBTable Table = new MDBTable(a_Application, "$$MultiSelect");
                Table.Fill();
                foreach (System.Data.DataRow Row in Table.Rows)
                {
                    Add(new MDBMultiSelect(a_Application, Row));
                }

                m_Application = a_Application;
            }
            catch (MDBException e)
            {
                throw new MDBException("[MDBMultiLinks]: can't read links from database", e);
            }
            catch (System.Exception e)
            {
                throw new MDBException("[MDBMultiLinks]: can't read links from database", e);
            }
        }

        /// <summary>
        /// Loads only the links that name pclass's table on either side. If $$MultiSelect does not
        /// exist, the collection stays empty and no exception is thrown.
        /// </summary>
        public MDBMultiSelects(MDBApplication a_Application, MDBClass pclass)
        {
            try
            {
               
                m_class = pclass;
                m_Application = a_Application;

                if (m_Application.DbProvider.TableExist("$$MultiSelect"))
                {
                    MDBTable Table = new MDBTable(a_Application, "$$MultiSelect");
                    // Single quotes are doubled for the SQL literal, so a table name O'T becomes
                    // O''T. A null name formats as an empty string.
                    string sTableName = pclass.Table.Name == null ? null : pclass.Table.Name.Replace("'", "''");
                    Table.Fill(string.Format("FromTable = '{0}' or ToTable = '{0}'", sTableName));

                    foreach (System.Data.DataRow Row in Table.Rows)
                    {
                        Add(new MDBMultiSelect(a_Application, Row));
                    }
                }
            }
            catch (MDBException e)
            {
                throw new MDBException("[MDBMultiLinks]: can't read links from database", e);
            }
            catch (System.Exception e)
            {
                throw new MDBException("[MDBMultiLinks]: can't read links from database", e);
            }
        }

        /// <summary>
        /// Returns the entries whose FromClass is the class this collection was loaded for, or null
        /// when m_class is unset. Each comparison resolves FromClass, which throws if an entry's
        /// class cannot be found. A link whose two sides are the same class appears in both this
        /// result and GetToMultiSelect's.
        /// </summary>
        internal MDBMultiSelects GetFromMultiSelect()
        {
            if (this.m_class != null)
            {
                // Built with the parameterless constructor, so the returned collection has no
                // Application and cannot be filtered by direction again.
                MDBMultiSelects oMultiSelects = new MDBMultiSelects();
                foreach (MDBMultiSelect item in this.Where(x => x.FromClass.Table.Name == this.m_class.Table.Name))
                {
                    oMultiSelects.Add(item);
                }
                return oMultiSelects;
            }
            return null;
        }

        /// <summary>
        /// Same as GetFromMultiSelect, but keeps the entries whose ToClass table matches m_class.
        /// </summary>
        internal MDBMultiSelects GetToMultiSelect()
        {
            if (this.m_class != null)
            {
                MDBMultiSelects oMultiSelects = new MDBMultiSelects();
                foreach (MDBMultiSelect item in this.Where(x => x.ToClass.Table.Name == this.m_class.Table.Name))
                {
                    oMultiSelects.Add(item);
                }
                return oMultiSelects;
            }
            return null;
        }

        /// <summary>
        /// Entries are indexed by their ID as a decimal string, for example "12".
        /// </summary>
        protected override String GetIndexingProperty(MDBMultiSelect a_Element)
        {
            return a_Element.ID.ToString();
        }

        /// <summary>
        /// Null for collections made with the parameterless constructor, which includes the results
        /// of the two direction filters.
        /// </summary>
        public MDBApplication Application
        {
            get
            {
                return m_Application;
            }
        }
    }
}
