/*
 * Represents one saved version of a report, a row of the $$Reports_Storico table, and resolves
 * what that row points at in the application's metadata. An instance is built either from a light
 * DataRow produced by MDBReportVersions.Load or from a fully mapped MDB_ReportVersions row. Both
 * paths end in the same three-way choice: on-query versions get no class or table, simple versions
 * resolve a table by TableName, and the others resolve a class by ClassCode. The stored column key
 * string is then matched against that table or class, and each of its links is expanded into the
 * columns of its target table. Heavy fields such as Report are loaded on demand by FetchFullData,
 * which reads the whole row by ID and reapplies it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using TelneVia.DbProviderModels;
using NLog;


namespace TelneVia
{
    /// <summary>
    /// Report History element
    /// </summary>
    public class MDBReportVersion
    {
        #region Variables

        /// <summary>
        /// Supplies the database provider and the class and table metadata; every lookup and query
        /// in this type goes through it, so both constructors assign it before anything else runs.
        /// </summary>
        private MDBApplication m_Application;
        /// <summary>
        /// For a non-query version only one of m_Class and m_Table is resolved: simple versions use
        /// m_Table and leave m_Class null, and the others do the reverse. Both stay null for
        /// on-query versions and when the lookup fails.
        /// </summary>
        private MDBClass m_Class;
        private MDBTable m_Table;
        /// <summary>
        /// Resolved report columns; null until the constructor resolves them or the Columns getter
        /// builds them on first access.
        /// </summary>
        private MDBCollection<MDBColumn> m_Columns;
        /// <summary>
        /// For each link of the class or table, every column of that link's target table, as built
        /// by GetLinks.
        /// </summary>
        private Dictionary<MDBLink, List<MDBColumn>> m_dcLink;
        private MDBLinks m_Links;

        private int m_ID;
        private int m_Id_Report;
        private string m_VersionName;
        private string m_Name;
        private string m_Description;
        private string m_ClassCode;
        private string m_TableName;
        private bool m_Simple;
        /// <summary>
        /// m_Layout, m_PrintOrientation, m_LinkName, m_sLinkColumns, m_Report, m_DefaultWeb,
        /// m_Filter, m_ParentID, m_Errore, m_ID_MODULO, m_ERROR_OPEN, m_utente_LC and m_nome_PC are
        /// not among the columns the DataRow constructor reads, so they keep their default values
        /// until ApplyFullData runs.
        /// </summary>
        private int? m_Layout;
        private int? m_PrintOrientation;
        /// <summary>
        /// Raw column key string as stored in the Columns field; it is parsed by GetReportColumns
        /// and GetSimpleReportColumns.
        /// </summary>
        private string m_sColumns;
        private string m_LinkName;
        private string m_sLinkColumns;
        private string m_Report;
        private bool? m_DefaultWeb;
        private string m_Filter;
        private int? m_ParentID;
        private string m_Errore;
        private string m_ID_MODULO;
        private bool? m_ERROR_OPEN;
        private string m_Tipo_operazione;
        private string m_utente_LC;
        private string m_utente_PC;
        private string m_nome_PC;
        private DateTime m_DataOra;
        private bool m_Enabled;
        private bool m_Standard;
        private bool m_IsOnQuery;
        private string m_Codice;
        private string m_note;

        /// <summary>
        /// Set when the table or class named by the version cannot be found. Resolution then stops,
        /// both column parsers return empty collections, and FetchFullData returns without
        /// querying.
        /// </summary>
        private bool m_bMissingClassOrTable = false;
        /// <summary>
        /// True once ApplyFullData has finished for a resolved class or table, or after
        /// FetchFullData; the Report getter uses it to decide whether to load the full row.
        /// </summary>
        private bool m_bFullData = false;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor from the full report version data
        /// </summary>
        /// <param name="a_Application"></param>
        /// <param name="a_ReportVersion"></param>
        public MDBReportVersion(MDBApplication a_Application, MDB_ReportVersions a_ReportVersion)
        {
            // Must be assigned before ApplyFullData, which resolves the class or table through it.
            m_Application = a_Application;
            ApplyFullData(a_ReportVersion);
        }

        /// <summary>
        ///  Default Constructor
        /// </summary>
        /// <param name="a_Application">application object</param>
        /// <param name="a_DataRow">Report History datarow</param>
        public MDBReportVersion(MDBApplication a_Application, DataRow a_DataRow)
        {
            // Marks this instance as holding only the list fields, so the first read of Report
            // triggers FetchFullData.
            m_bFullData = false;

            m_Application = a_Application;
            try
            {

                // Every value passes through the MDBUtilities conversion helpers. The row must
                // contain each column named here, which are the ones MDBReportVersions.Load
                // selects. A column missing from the row throws, and the catch below reports it as
                // an MDBException.
                m_ID = MDBUtilities.ToInt(a_DataRow["ID"]);
                m_Id_Report = MDBUtilities.ToInt(a_DataRow["Id_Report"]);
                m_VersionName = MDBUtilities.ToString(a_DataRow["VersionName"]);
                m_Name = MDBUtilities.ToString(a_DataRow["Name"]);
                m_Description = MDBUtilities.ToString(a_DataRow["Description"]);

                m_ClassCode = MDBUtilities.ToString(a_DataRow["ClassCode"]);
                m_TableName = MDBUtilities.ToString(a_DataRow["TableName"]);
                m_Simple = MDBUtilities.ToBool(a_DataRow["Simple"]);

                m_Tipo_operazione = MDBUtilities.ToString(a_DataRow["Tipo_operazione"]);

                m_sColumns = MDBUtilities.ToString(a_DataRow["Columns"]);

                m_DataOra = MDBUtilities.ToDateTime(a_DataRow["DataOra"]);
                m_utente_PC = MDBUtilities.ToString(a_DataRow["utente_PC"]);
                m_Enabled = MDBUtilities.ToBool(a_DataRow["Enabled"]);
                m_Standard = MDBUtilities.ToBool(a_DataRow["Standard"]);
                m_IsOnQuery = MDBUtilities.ToBool(a_DataRow["is_on_query"]);
                m_Codice = MDBUtilities.ToString(a_DataRow["Codice"]);
                m_note = MDBUtilities.ToString(a_DataRow["note"]);

                // IsOnQuery is checked first, so an on-query version never resolves a class or
                // table, even when Simple or ClassCode are also set.
                if (this.IsOnQuery)
                {
                    m_Class = null;
                    m_Table = null;
                    m_Columns = null;
                    m_Links = null;
                    m_dcLink = null;
                }
                else if (this.Simple)
                {
                    //--- Get the reference Object
                    m_Class = null;
                    // A null result marks the version as missing and returns at once, so
                    // m_Columns, m_Links and m_dcLink stay null.
                    m_Table = m_Application.GetTable(m_TableName, false);
                    if (m_Table == null)
                    {
                        m_bMissingClassOrTable = true;
                        return;
                    }
                    //--- Analizzo le colonne per capire quali di queste non sono più presenti
                    //        e quali sono le caption che devo usare nel report
                    //--- analizzo le stringhe delle colonne per generare le nuove descrizioni
                    m_Columns = GetSimpleReportColumns(m_Table, m_sColumns);
                    m_Links = m_Table.Links;
                    m_dcLink = GetLinks(m_Links);
                }
                else
                {
                    //--- Get the reference Object
                    m_Class = m_Application.GetClass(m_ClassCode);
                    m_Table = null;
                    // A class that cannot be found stops resolution in the same way as a missing
                    // table.
                    if (m_Class == null)
                    {
                        m_bMissingClassOrTable = true;
                        return;
                    }
                    //--- Analizzo le colonne per capire quali di queste non sono più presenti
                    //        e quali sono le caption che devo usare nel report
                    //--- analizzo le stringhe delle colonne per generare le nuove descrizioni
                    m_Columns = GetReportColumns(m_Class, m_sColumns);
                    m_Links = m_Class.Links;
                    m_dcLink = GetLinks(m_Links);


                }

            }
            catch (Exception ex)
            {
                // Wraps any failure during reading or resolution, such as a missing row column or
                // a failing metadata lookup, and names the row's ID in the message.
                throw new MDBException(this,
                 "Errore leggendo i dati dello Storico dei Report con ID " + a_DataRow["ID"]?.ToString(), ex);
            }
        }

        #endregion

        #region links

        /// <summary>
        /// Null for on-query versions and for versions whose class or table was not found, so check
        /// MissingClassOrTable and IsOnQuery first.
        /// </summary>
        public Dictionary<MDBLink, List<MDBColumn>> dcLink { get { return m_dcLink; } }

        /// <summary>
        /// Maps each link to the full column list of its target table, in the order
        /// ToTable.GetColumns returns them. An empty links collection yields an empty map, and
        /// Dictionary.Add throws if the same link object occurs twice in a_Links.
        /// </summary>
        public Dictionary<MDBLink, List<MDBColumn>> GetLinks(MDBLinks a_Links)
        {
            Dictionary<MDBLink, List<MDBColumn>> dcLink = new Dictionary<MDBLink, List<MDBColumn>>();

            foreach (MDBLink oLink in a_Links)
            {

                List<MDBColumn> Columns = new List<MDBColumn>();

                foreach (MDBColumn oColumn in oLink.ToTable.GetColumns())
                {
                    Columns.Add(oColumn);
                }

                dcLink.Add(oLink, Columns);
            }


            return dcLink;
        }

        #endregion

        /// <summary>
        /// Turns the stored key string into the class columns it still names. The string is cut at
        /// each "),", and each piece is cut at '(' and ')', keeping the text before the first
        /// bracket as the column key. For example, "COD(Codice),DES(Descr)" splits into
        /// "COD(Codice" and "DES(Descr)", which gives the keys COD and DES. Keys the class no
        /// longer has are dropped without notice, so the result can be shorter than the stored
        /// list; the order follows the string.
        /// </summary>
        private MDBCollection<MDBColumn> GetReportColumns(MDBClass a_Class, string a_sColumns)
        {
            // Returns an empty collection instead of reading a class that was not found; the
            // Columns getter depends on this when it calls the parser with a null Class.
            if (m_bMissingClassOrTable)
                return new MDBCollection<MDBColumn>();

            MDBCollection<MDBColumn> Columns = new MDBCollection<MDBColumn>();

            foreach (string sColumn in a_sColumns.Split(new string[] { "),"}, StringSplitOptions.None))
            {
                // Empty pieces come from an empty stored string or from a trailing "),", and are
                // skipped.
                if (sColumn == "")
                    continue;
                string[] split = sColumn.Split(new char[] { '(', ')' });
                if (m_Class.GetColumns()[split[0]] != null)
                {
                    Columns.Add(a_Class.GetColumns()[split[0]]);
                }
            }
            return Columns;
        }
        /// <summary>
        /// Same parsing as GetReportColumns, but the keys are looked up among the table's columns;
        /// used for simple versions.
        /// </summary>
        private MDBCollection<MDBColumn> GetSimpleReportColumns(MDBTable a_Table, string a_sColumns)
        {
            if (m_bMissingClassOrTable)
                return new MDBCollection<MDBColumn>();

            MDBCollection<MDBColumn> Columns = new MDBCollection<MDBColumn>();
            foreach (string sColumn in a_sColumns.Split(new string[] { "),"}, StringSplitOptions.None))
            {
                if (sColumn == "")
                    continue;
                string[] split = sColumn.Split(new char[] { '(', ')' });
                if (m_Table.GetColumns()[split[0]] != null)
                {
                    Columns.Add(a_Table.GetColumns()[split[0]]);
                }
            }
            return Columns;
        }

        /// <summary>
        /// Loads every field of this version with one SELECT by ID and reapplies it through
        /// ApplyFullData, which also resolves the class or table, columns and links again. It does
        /// nothing if the full row is already present or if the class or table is missing. In the
        /// missing case Report keeps the value it already has, which is null for an instance built
        /// from a DataRow.
        /// </summary>
        public void FetchFullData()
        {
            if (m_bFullData || m_bMissingClassOrTable)
                return;

            // The placeholders are numbered out of order. {25} is the ID column, selected first;
            // {24} is the table; {26} is the ID value; {27} to {31} are the five names appended
            // after the first 24. The statement selects 30 columns, the same set as
            // MDBReportVersions.m_Fields.
            string query = string.Format("SELECT {25}, {0}, {1}, {2}, {3}, {4}, " + // all the fields
                                                              "{5}, {6}, {7}, {8}, {9}, " + // all the fields
                                                              "{10}, {11}, {12}, {13}, {14}, " + // all the fields
                                                              "{15}, {16}, {17}, {18}, {19}," + // all the fields
                                                              "{20}, {21}, {22}, {23}, {27}," + // all the fields
                                                              "{28}, {29}, {30}, {31} " + // all the fields
                                                             "FROM {24} WHERE {25} = {26}",
                                                                                            m_Application.DbProvider.ValidateName("Id_Report"),
                                                                                            m_Application.DbProvider.ValidateName("Name"),
                                                                                            m_Application.DbProvider.ValidateName("Description"),
                                                                                            m_Application.DbProvider.ValidateName("ClassCode"),
                                                                                            m_Application.DbProvider.ValidateName("Layout"),

                                                                                            m_Application.DbProvider.ValidateName("PrintOrientation"),
                                                                                            m_Application.DbProvider.ValidateName("Columns"),
                                                                                            m_Application.DbProvider.ValidateName("LinkName"),
                                                                                            m_Application.DbProvider.ValidateName("LinkColumns"),
                                                                                            m_Application.DbProvider.ValidateName("Report"),

                                                                                            m_Application.DbProvider.ValidateName("DefaultWeb"),
                                                                                            m_Application.DbProvider.ValidateName("Filter"),
                                                                                            m_Application.DbProvider.ValidateName("ParentID"),
                                                                                            m_Application.DbProvider.ValidateName("Errore"),
                                                                                            m_Application.DbProvider.ValidateName("ID_MODULO"),

                                                                                            m_Application.DbProvider.ValidateName("ERROR_OPEN"),
                                                                                            m_Application.DbProvider.ValidateName("Tipo_operazione"),
                                                                                            m_Application.DbProvider.ValidateName("utente_LC"),
                                                                                            m_Application.DbProvider.ValidateName("utente_PC"),
                                                                                            m_Application.DbProvider.ValidateName("nome_PC"),

                                                                                            m_Application.DbProvider.ValidateName("DataOra"),
                                                                                            m_Application.DbProvider.ValidateName("Simple"),
                                                                                            m_Application.DbProvider.ValidateName("TableName"),
                                                                                            m_Application.DbProvider.ValidateName("VersionName"),
                                                                                            m_Application.DbProvider.ValidateName("$$Reports_Storico"),

                                                                                            m_Application.DbProvider.ValidateName("ID"),
                                                                                            m_ID,
                                                                                            m_Application.DbProvider.ValidateName("Enabled"),
                                                                                            m_Application.DbProvider.ValidateName("Standard"),
                                                                                            m_Application.DbProvider.ValidateName("is_on_query"),
                                                                                            m_Application.DbProvider.ValidateName("Codice"),
                                                                                            m_Application.DbProvider.ValidateName("note"));
            // GetDataSingle maps the single result row onto the model's properties.
            MDB_ReportVersions rowFull = m_Application.DbProvider.GetDataSingle<MDB_ReportVersions>(query);

            ApplyFullData(rowFull);
            // Set here as well because ApplyFullData returns before setting it when the lookup
            // fails.
            m_bFullData = true;
        }


        /// <summary>
        /// Copies every field from the mapped row, then repeats the constructor's three-way
        /// resolution of class or table, columns and links. When a lookup fails it sets
        /// m_bMissingClassOrTable and returns without setting m_bFullData. It never clears
        /// m_bMissingClassOrTable, so a flag set earlier stays set.
        /// </summary>
        private void ApplyFullData(MDB_ReportVersions a_ReportVersion)
        {
            m_ID = a_ReportVersion.ID;
            m_Id_Report = a_ReportVersion.Id_Report;
            m_VersionName = a_ReportVersion.VersionName;
            m_Name = a_ReportVersion.Name;
            m_Description = a_ReportVersion.Description;

            m_ClassCode = a_ReportVersion.ClassCode;
            m_TableName = a_ReportVersion.TableName;
            m_Simple = a_ReportVersion.Simple;
            m_Layout = a_ReportVersion.Layout;
            m_PrintOrientation = a_ReportVersion.PrintOrientation;

            m_sColumns = a_ReportVersion.Columns;
            m_LinkName = a_ReportVersion.LinkName;
            m_sLinkColumns = a_ReportVersion.LinkColumns;
            m_Report = a_ReportVersion.Report;
            m_DefaultWeb = a_ReportVersion.DefaultWeb;

            m_Filter = a_ReportVersion.Filter;
            m_ParentID = a_ReportVersion.ParentID;
            m_Errore = a_ReportVersion.Errore;
            m_ID_MODULO = a_ReportVersion.ID_MODULO;
            m_ERROR_OPEN = a_ReportVersion.ERROR_OPEN;

            m_Tipo_operazione = a_ReportVersion.Tipo_operazione;
            m_utente_LC = a_ReportVersion.utente_LC;
            m_utente_PC = a_ReportVersion.utente_PC;
            m_nome_PC = a_ReportVersion.nome_PC;
            m_DataOra = a_ReportVersion.DataOra;
            m_Enabled = a_ReportVersion.Enabled;
            m_Standard = a_ReportVersion.Standard;
            m_IsOnQuery = a_ReportVersion.is_on_query;
            m_Codice = a_ReportVersion.Codice;
            m_note = a_ReportVersion.note;


            // Same order as in the DataRow constructor: on-query first, then simple, then
            // class-based.
            if (this.IsOnQuery)
            {
                m_Class = null;
                m_Table = null;
                m_Columns = null;
                m_Links = null;
                m_dcLink = null;
            }
            else if (this.Simple)
            {
                //--- Get the reference Object
                m_Class = null;
                m_Table = m_Application.GetTable(m_TableName, false);
                if (m_Table == null)
                {
                    m_bMissingClassOrTable = true;
                    return;
                }
                //--- Analizzo le colonne per capire quali di queste non sono più presenti
                //        e quali sono le caption che devo usare nel report
                //--- analizzo le stringhe delle colonne per generare le nuove descrizioni
                m_Columns = GetSimpleReportColumns(m_Table, m_sColumns);
                m_Links = m_Table.Links;
                m_dcLink = GetLinks(m_Links);
            }
            else
            {
                //--- Get the reference Object
                m_Class = m_Application.GetClass(m_ClassCode);
                m_Table = null;
                if (m_Class == null)
                {
                    m_bMissingClassOrTable = true;
                    return;
                }
                //--- Analizzo le colonne per capire quali di queste non sono più presenti
                //        e quali sono le caption che devo usare nel report
                //--- analizzo le stringhe delle colonne per generare le nuove descrizioni
                m_Columns = GetReportColumns(m_Class, m_sColumns);
                m_Links = m_Class.Links;
                m_dcLink = GetLinks(m_Links);


            }
            m_bFullData = true;
        }

        #region Properties
        /// <summary>
        /// The report body is not among the list fields. The first read on an instance built from a
        /// DataRow therefore runs FetchFullData, which issues a query, and later reads return the
        /// stored value.
        /// </summary>
        public string Report
        {
            get
            {
                if (m_bFullData == false)
                {
                    FetchFullData();
                }
                return m_Report;
            }
        }

        /// <summary>
        /// Report History Id
        /// </summary>
        public int ID
        {
            get { return m_ID; }
            private set { m_ID = value; }
        }

        /// <summary>
        /// Report History version name
        /// </summary>
        public string VersionName
        {
            get { return m_VersionName; }
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return m_Description; }
        }

        /// <summary>
        /// return true if the report is a simple report
        /// </summary>
        public bool Simple
        {
            get
            {
                return m_Simple;
            }
        }

        /// <summary>
        /// return true if the report is a on query report
        /// </summary>
        public bool IsOnQuery
        {
            get
            {
                return m_IsOnQuery;
            }
        }

        /// <summary>
        /// Service name
        /// </summary>
        public string Service
        {
            get
            {
                // Null for simple and on-query versions and for missing classes, because only
                // m_Class is null-checked before its Service is read.
                return m_Class?.Service.Description;
            }
        }
        /// <summary>
        /// Class of the report
        /// </summary>
        public MDBClass Class
        {
            get
            {
                // Null unless the version is class-based and its class was found.
                return m_Class;
            }
        }

        /// <summary>
        /// table of the report
        /// </summary>
        public MDBTable Table
        {
            get
            {
                // Null unless the version is simple and its table was found.
                return m_Table;
            }
        }


        /// <summary>
        /// Report Id
        /// </summary>
        public int ReportID
        {
            get
            {
                return m_Id_Report;
            }
        }


        /// <summary>
        /// Report History Operazione
        /// </summary>
        public string Operazione
        {
            get
            {
                return m_Tipo_operazione;
            }
        }

        /// <summary>
        /// Report History Layout
        /// </summary>
        public int Layout
        {
            get
            {
                // A null stored value reads as 0. Instances built from a DataRow also read 0 here
                // until FetchFullData has run, because this getter does not load the full row.
                return m_Layout ?? 0;
            }
        }

        /// <summary>
        /// Report Columns
        /// </summary>
        public MDBCollection<MDBColumn> Columns
        {
            // Builds the column list on first access if the constructor did not. On-query versions
            // get an empty collection, and versions with a missing class or table get an empty
            // collection from the parsers' early return. The result is kept in m_Columns for later
            // reads.
            get
            {
                if (m_Columns == null)
                {
                    if (m_IsOnQuery)
                    {
                        m_Columns = new MDBCollection<MDBColumn>();
                    }
                    else if (m_Simple)
                    {
                        m_Columns = GetSimpleReportColumns(this.Table, m_sColumns);
                    }
                    else
                    {
                        m_Columns = GetReportColumns(this.Class, m_sColumns);
                    }
                }
                return m_Columns;
            }
        }
        /// <summary>
        /// Report History Columns Key
        /// </summary>
        public string ColumnsString
        {
            get
            {
                // The unparsed key string; it can name columns that the Columns property no longer
                // returns.
                return m_sColumns;
            }
        }

        /// <summary>
        /// Report History Def Print Orientation
        /// </summary>
        public int PrintOrientation
        {
            get
            {
                // Same null-to-0 rule as Layout, and likewise only filled from the full row.
                return m_PrintOrientation ?? 0;
            }
        }

        /// <summary>
        /// Report History Generation time
        /// </summary>
        public DateTime DataOra
        {
            get
            {
                return m_DataOra;
            }
        }

        /// <summary>
        /// Report History Client PC User Name
        /// </summary>
        public string UtentePC
        {
            get
            {
                return m_utente_PC;
            }
        }

        /// <summary>
        /// Report Class
        /// </summary>
        public string ClassCode
        {
            get
            {
                return m_ClassCode;
            }
        }

        /// <summary>
        /// Report Table
        /// </summary>
        public string TableName
        {
            get
            {
                return m_TableName;
            }
        }

        /// <summary>
        /// Enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                return m_Enabled;
            }
        }

        /// <summary>
        /// Standard
        /// </summary>
        public bool Standard
        {
            get
            {
                return m_Standard;
            }
        }

        /// <summary>
        /// Codice
        /// </summary>
        public string Codice
        {
            get
            {
                return m_Codice;
            }
        }

        /// <summary>
        /// Note
        /// </summary>
        public string Note
        {
            get
            {
                return m_note;
            }
        }
        /// <summary>
        /// true if the class or the table of the report does not exist
        /// </summary>
        public bool MissingClassOrTable
        {
            get
            {
                // Check this before using Class, Table or dcLink, which are null when it is true.
                return m_bMissingClassOrTable;
            }
        }

        #endregion

        #region Functions
        /// <summary>
        /// Delete The report History
        /// </summary>
        public void Delete()
        {
            // Deletes only this version's row, by ID, inside a transaction. Any failure rolls back
            // and is rethrown wrapped in MDBException. The object itself is left unchanged,
            // including in any collection that still holds it.
            try
            {

                //--- delete first the ReportHistory
                m_Application.DbProvider.BeginTransaction();


                string query = string.Format("DELETE FROM {0} WHERE {1} = {2}",
                                                    m_Application.DbProvider.ValidateName("$$Reports_Storico"),
                                                    m_Application.DbProvider.ValidateName("ID"),
                                                    ID);

                m_Application.DbProvider.ExecuteCommand(query);

                m_Application.DbProvider.CommitTransaction();

            }
            catch (Exception ex)
            {
                m_Application.DbProvider.RollbackTransaction();
                throw new MDBException("[MDBReportVersion]: can't delete report history", ex);
            }

        }
        #endregion
    }


    /// <summary>
    /// Model for $$Reports_Storico table
    /// </summary>
    [MDB_DBClass_Def(TableName = "$$Reports_Storico",
                     KeyFieldName = "ID")]
    public class MDB_ReportVersions : MDB_DBClass
    {
        #region Properties

        /// <summary>
        /// Id (Key)
        /// </summary>
        [MDB_DBColumn]
        public int ID { get; set; }


        /// <summary>
        /// Report Id
        /// </summary>
        [MDB_DBColumn]
        public int Id_Report { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        [MDB_DBColumn(Size = 255)]
        public string Name { get; set; }
        /// <summary>
        /// Description
        /// </summary>
        [MDB_DBColumn(Size = 255)]
        public string Description { get; set; }


        /// <summary>
        /// Classcode
        /// </summary>
        [MDB_DBColumn(Size = 5)]
        public string ClassCode { get; set; }

        /// <summary>
        /// Layout costante
        /// </summary>
        [MDB_DBColumn]
        public int? Layout { get; set; }

        /// <summary>
        /// default orientation to print
        /// </summary>
        [MDB_DBColumn]
        public int? PrintOrientation { get; set; }

        /// <summary>
        /// Colonne del report
        /// </summary>
        [MDB_DBColumn]
        public string Columns { get; set; }

        /// <summary>
        /// Nome del link principale
        /// </summary>
        [MDB_DBColumn(Size = 255)]
        public string LinkName { get; set; }

        /// <summary>
        /// colonne del link principale utilizzate nel report
        /// </summary>
        [MDB_DBColumn]
        public string LinkColumns { get; set; }

        /// <summary>
        /// Report Xml
        /// </summary>
        [MDB_DBColumn]
        public string Report { get; set; }

        /// <summary>
        /// Print Default To web browser
        /// </summary>
        [MDB_DBColumn]
        public bool? DefaultWeb { get; set; }

        /// <summary>
        /// Filter
        /// </summary>
        [MDB_DBColumn]
        public string Filter { get; set; }

        /// <summary>
        /// Parent Id
        /// </summary>
        [MDB_DBColumn]
        public int? ParentID { get; set; }

        [MDB_DBColumn]
        public string Errore { get; set; }

        /// <summary>
        /// Id Modulo
        /// </summary>
        [MDB_DBColumn(Size = 20)]
        public string ID_MODULO { get; set; }

        [MDB_DBColumn]
        public bool? ERROR_OPEN { get; set; }

        /// <summary>
        /// Operazione effettuata
        /// </summary>
        [MDB_DBColumn(Size = 50)]
        public string Tipo_operazione { get; set; }

        /// <summary>
        /// user name of the server (Login user name)
        /// </summary>
        [MDB_DBColumn(Size = 50)]
        public string utente_LC { get; set; }

        /// <summary>
        /// user name of the Client
        /// </summary>
        [MDB_DBColumn(Size = 50)]
        public string utente_PC { get; set; }

        /// <summary>
        /// Host Name of the client
        /// </summary>
        [MDB_DBColumn(Size = 50)]
        public string nome_PC { get; set; }

        /// <summary>
        /// Operation Time
        /// </summary>
        [MDB_DBColumn]
        public DateTime DataOra { get; set; }

        /// <summary>
        /// Table Name
        /// </summary>
        [MDB_DBColumn(Size = 50)]
        public string TableName { get; set; }

        /// <summary>
        /// Report Type
        /// </summary>
        [MDB_DBColumn]
        public bool Simple { get; set; }

        /// <summary>
        /// VersionName, Enabled and Standard are also read by the list query, so they are filled
        /// for every instance, not only after a full load.
        /// </summary>
        [MDB_DBColumn(Size = 255)]
        public string VersionName { get; set; }

        [MDB_DBColumn]
        public bool Enabled { get; set; }

        [MDB_DBColumn]
        public bool Standard { get; set; }
        /// <summary>
        /// report created by wizard with Filter, ordering and position
        /// </summary>
        [MDB_DBColumn]
        public bool is_on_query { get; set; }

        /// <summary>
        /// codice identificativo del report 
        /// </summary>
        [MDB_DBColumn(Size = 150)]
        public string Codice { get; set; }

        /// <summary>
        /// note 
        /// </summary>
        [MDB_DBColumn()]
        public string note { get; set; }



        #endregion

        #region Constructors


        public MDB_ReportVersions()
        {
            Initialize(this);
        }

        /// <summary>
        /// Unlike the parameterless form, this passes the application on to the base constructor;
        /// both hand the new instance to Initialize.
        /// </summary>
        public MDB_ReportVersions(MDBApplication p_Application)
            : base(p_Application)
        {
            Initialize(this);
        }
        #endregion

    }
}
