/*
 * Loads and manages the report versions stored in $$Reports_Storico. A collection instance runs
 * one light query, optionally restricted by report ID or by raw filter text, and turns each
 * qualifying row into an MDBReportVersion. Rows that fail are recorded as error text instead of
 * stopping the load. The static methods work on the table directly: they read one version with all
 * its fields, copy or move a report's history to another report, and trim each report's history to
 * its newest entries. Lookup by version ID searches the loaded items.
 */
using System;
using System.Data;
using System.Text;
using TelneVia.DbProviderModels;
using NLog;

namespace TelneVia
{
    /// <summary>
    /// Collection of Report History objects
    /// </summary>
    public class MDBReportVersions : MDBCollection<MDBReportVersion>
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_Application">Database Application Object</param>
        public MDBReportVersions(MDBApplication a_Application, int a_ReportID = -1)
        {
            // -1 means no restriction; any other value becomes a raw Id_Report condition on the
            // history table.
            string sFilter = string.Empty;
            if (a_ReportID != -1)
            {
                sFilter = string.Format("Id_Report = {0}", a_ReportID);
            }
            Load(a_Application, sFilter);
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_Application">Database Application Object</param>
        public MDBReportVersions(MDBApplication a_Application, string a_Filter)
        {
            // a_Filter goes unchanged into the query's filter, so it must be condition text the
            // provider accepts; the int constructor uses an empty string to mean no restriction.
            Load(a_Application, a_Filter);
        }


        /// <summary>
        /// Fills a table object for $$Reports_Storico with only the fields the MDBReportVersion
        /// DataRow constructor reads, then adds one version for each row that passes the type check
        /// below. Load adds to whatever the collection already holds and appends to m_Errors; it
        /// clears neither.
        /// </summary>
        public void Load(MDBApplication a_Application, string a_Filter)
        {
            try
            {
                MDBTable o_ReportsTable = new MDBTable(a_Application, "$$Reports_Storico", false);
                // These 17 names must match the columns read by the DataRow constructor; a name
                // missing here makes that constructor throw for every row.
                string[] fields = { "ID","Id_Report","Name","Description","ClassCode","Simple","TableName",
                                    "VersionName","Tipo_operazione","Columns","DataOra","utente_PC",
                                    "Enabled","Standard","is_on_query","Codice","note"};
                GetData_Par parForSelect = new GetData_Par()
                {
                    Filter = a_Filter
                    , Fields = fields
                };
                // A failure here aborts the whole load and is rethrown by the outer catch.
                o_ReportsTable.Fill(parForSelect);

                /// Generate an MDBReportVersion class for each report
                foreach (DataRow row in o_ReportsTable.Rows)
                {
                    // A row is kept only in these cases: it is on-query; or Simple is null or
                    // false and ClassCode is set; or Simple is true and TableName is set. For
                    // example, Simple = true with a null TableName is skipped without an error
                    // entry. Simple = false with ClassCode "ABC" is added even if class ABC does
                    // not exist, and that version then reports MissingClassOrTable.
                    try
                    {
                        //--- se non ho il campo classcode allora vuol dire che ho un report semplice

                        if (row["is_on_query"] != System.DBNull.Value && (bool)row["is_on_query"] ||
                                 row["Simple"] == System.DBNull.Value && row["ClassCode"] != System.DBNull.Value ||
                                row["Simple"] != System.DBNull.Value && (!(bool)row["Simple"] && row["ClassCode"] != System.DBNull.Value ||
                                (bool)row["Simple"] && row["TableName"] != System.DBNull.Value))
                            Add(new MDBReportVersion(a_Application, row));

                    }
                    catch (Exception ex)
                    {
                        // A failing row is recorded and skipped, so one bad row does not drop the
                        // rest; callers read the text through GetErrors.
                        Exception InnerEx = new MDBException("[MDBReportVersions]: Impossibile leggere lo storico dei report dal database.\n", ex);

                        // Each entry starts with a dashed separator line and ends with a newline;
                        // the text keeps growing across repeated loads.
                        m_Errors += "------------------------------------------------\n" + InnerEx.ToString() + "\n";
                    }
                }
            }
            catch (Exception ex)
            {
                throw new MDBException("[MDBReportVersions]: can't read History from database", ex);
            }
        }

        /// <summary>
        /// Empty when every qualifying row loaded; nothing else signals that rows were skipped
        /// because of errors.
        /// </summary>
        public string GetErrors()
        {
            return m_Errors;
        }


        private string m_Errors = "";

        #endregion

        #region DataBase methods
        /// <summary>
        /// Reads a single report version with all its data
        /// </summary>
        /// <param name="a_Application"></param>
        /// <param name="a_ReportVersionId"></param>
        public static MDBReportVersion GetReportVersion(MDBApplication a_Application, int a_ReportVersionId)
        {
            // Builds a SELECT of all 30 names in m_Fields for the row with the given ID and maps
            // the result through GetDataSingle.
            StringBuilder query = new StringBuilder("SELECT ");

            bool firstField = true;
            // firstField puts the ", \n" separator before every field except the first.
            foreach (string sField in m_Fields)
            {
                if (!firstField) query.Append(", \n");
                else firstField = false;

                query.Append(a_Application.DbProvider.ValidateName(sField));
            }
            query.AppendFormat("\nFROM {0} WHERE {1} = {2}",
                                a_Application.DbProvider.ValidateName("$$Reports_Storico"),
                                a_Application.DbProvider.ValidateName("ID"),
                                a_Application.DbProvider.ValidateValue(a_ReportVersionId));

            MDB_ReportVersions rowFull = a_Application.DbProvider.GetDataSingle<MDB_ReportVersions>(query.ToString());
            // The full-data constructor resolves the class or table right away. The returned
            // object is not added to any collection.
            return new MDBReportVersion(a_Application, rowFull);
        }




        /// <summary>
        /// The argument is compared with the version ID, not the report ID: it goes straight to
        /// Find, which compares MDBReportVersion.ID.
        /// </summary>
        public MDBReportVersion GetItemByID(int a_nReportID)
        {
            return Find(a_nReportID);
        }

        /// <summary>
        /// internal search function
        /// </summary>
        /// <param name="a_nReportVersionID"></param>
        /// <returns></returns>
        internal MDBReportVersion Find(int a_nReportVersionID)
        {
            // Hands a predicate to the base Find overload that matches a version whose ID equals
            // the argument, checking the loaded items only, without any database query.
            return Find(
                delegate (MDBReportVersion ReportVersion)
                {
                    if (a_nReportVersionID == GetIdProperty(ReportVersion)) return true;

                    return false;
                }
                );
        }



        protected override string GetIndexingProperty(MDBReportVersion a_Element)
        {
            // Supplies the version ID, as text, for the base collection's indexing.
            return a_Element.ID.ToString();
        }

        protected int GetIdProperty(MDBReportVersion a_ReportVersion)
        {
            return a_ReportVersion.ID;
        }
        #endregion

        /// <summary>
        /// Empty the list
        /// </summary>
        public new void Clear()
        {
            // Hides the base Clear only to call it; m_Errors is not reset.
            base.Clear();
        }


        #region $$Reports_Storico methods

        public static void CopyHistoryToCopiedReport(MDBApplication a_Application, int a_iSrcId, int a_iDestId)
        {
            // Duplicates every history row of report a_iSrcId as a new row of report a_iDestId
            // with one INSERT ... SELECT. The insert list names Id_Report and 28 other fields but
            // not ID. The select list puts the destination ID value ({25}) in Id_Report's place
            // and repeats the same 28 fields, so each copy keeps its source's name, columns,
            // report body, DataOra and flags.
            StringBuilder query = new StringBuilder();

            query.AppendFormat("INSERT INTO {0} " +
            "({1}, {2}, {3}, {4}, {5}, " +
            "{6}, {7}, {8}, {9}, {10}, " +
            "{11}, {12}, {13}, {14}, {15}, " +
            "{16}, {17}, {18}, {19}, {20}, " +
            "{21}, {22}, {23}, {24}, {27},\r\n" +
                                                              "{28}, {29}, {30}, {31}) " + // all the fields
                                                             "SELECT {25}, {2}, {3}, {4}, {5}, " +
                                                              "{6}, {7}, {8}, {9}, {10}, " +
                                                              "{11}, {12}, {13}, {14}, {15}, " +
                                                              "{16}, {17}, {18}, {19}, {20}, " +
                                                              "{21}, {22}, {23}, {24}, {27},\r\n" +
                                                              "{28}, {29}, {30}, {31}\r\n" + // all the fields
                                                             "FROM {0} WHERE Id_Report = {26}",
                                                                                            a_Application.DbProvider.ValidateName("$$Reports_Storico"),
                                                                                            a_Application.DbProvider.ValidateName("Id_Report"),
                                                                                            a_Application.DbProvider.ValidateName("Name"),
                                                                                            a_Application.DbProvider.ValidateName("Description"),
                                                                                            a_Application.DbProvider.ValidateName("ClassCode"),
                                                                                            a_Application.DbProvider.ValidateName("Layout"),

                                                                                            a_Application.DbProvider.ValidateName("PrintOrientation"),
                                                                                            a_Application.DbProvider.ValidateName("Columns"),
                                                                                            a_Application.DbProvider.ValidateName("LinkName"),
                                                                                            a_Application.DbProvider.ValidateName("LinkColumns"),
                                                                                            a_Application.DbProvider.ValidateName("Report"),

                                                                                            a_Application.DbProvider.ValidateName("DefaultWeb"),
                                                                                            a_Application.DbProvider.ValidateName("Filter"),
                                                                                            a_Application.DbProvider.ValidateName("ParentID"),
                                                                                            a_Application.DbProvider.ValidateName("Errore"),
                                                                                            a_Application.DbProvider.ValidateName("ID_MODULO"),

                                                                                            a_Application.DbProvider.ValidateName("ERROR_OPEN"),
                                                                                            a_Application.DbProvider.ValidateName("Tipo_operazione"),
                                                                                            a_Application.DbProvider.ValidateName("utente_LC"),
                                                                                            a_Application.DbProvider.ValidateName("utente_PC"),
                                                                                            a_Application.DbProvider.ValidateName("nome_PC"),

                                                                                            a_Application.DbProvider.ValidateName("DataOra"),
                                                                                            a_Application.DbProvider.ValidateName("Simple"),
                                                                                            a_Application.DbProvider.ValidateName("TableName"),
                                                                                            a_Application.DbProvider.ValidateName("VersionName"),
                                                                                            a_Application.DbProvider.ValidateValue(a_iDestId),
                                                                                            a_Application.DbProvider.ValidateValue(a_iSrcId),
                                                                                            a_Application.DbProvider.ValidateName("Enabled"),
                                                                                            a_Application.DbProvider.ValidateName("Standard"),
                                                                                            a_Application.DbProvider.ValidateName("is_on_query"),
                                                                                            a_Application.DbProvider.ValidateName("Codice"),
                                                                                            a_Application.DbProvider.ValidateName("note"));

            a_Application.DbProvider.ExecuteCommand(query.ToString());
        }


        /// <summary>
        /// Sposta la storia di un copia e sostituisci
        /// </summary>
        /// <param name="a_Application">Application</param>
        /// <param name="a_iSrcId">source report id</param>
        /// <param name="a_iDestId">destination report id</param>
        public static void MoveHistoryToReport(MDBApplication a_Application, int a_iSrcId, int a_iDestId)
        {
            // Reassigns every history row of the source report to the destination report in place,
            // so the source keeps no history afterwards; IDs and all other fields are unchanged.
            string query = string.Format("UPDATE {0} SET Id_Report = {1} WHERE Id_Report = {2}",
                                            a_Application.DbProvider.ValidateName("$$Reports_Storico"),
                                            a_Application.DbProvider.ValidateValue(a_iDestId),
                                            a_Application.DbProvider.ValidateValue(a_iSrcId));
            a_Application.DbProvider.ExecuteCommand(query);
        }


        /// <summary>
        /// Pulisce lo storico
        /// </summary>
        /// <param name="a_Application"></param>
        /// <param name="a_iRetention"></param>
        public static void ClearHistory(MDBApplication a_Application, int a_iRetention)
        {
            // Keeps, for each Id_Report, the a_iRetention newest rows by DataOra and deletes the
            // rest. The innermost query picks the newest N IDs of the same report as the outer row
            // t1, and rows not among them are deleted. For example, with a_iRetention = 3 and five
            // versions of report 7, the two with the oldest DataOra are removed; with 0, every row
            // is deleted.
            string sTOP = string.Empty;
            string sLIMIT = string.Empty;
            // SQL Server providers take the row cap as TOP right after SELECT, and every other
            // provider gets LIMIT after ORDER BY. Only one of the two placeholders is filled; the
            // other stays an empty string.
            if (a_Application.DbProvider.DbProvider == EDbProvider.MSSqlServer || a_Application.DbProvider.DbProvider == EDbProvider.odbc_mssql)
            {
                sTOP = string.Format("TOP {0}", a_iRetention);
            }
            else
            {
                sLIMIT = string.Format("LIMIT {0}", a_iRetention);
            }

            string query = string.Format("DELETE FROM {0} WHERE {1} IN (SELECT {1} FROM {0} t1 WHERE {1} NOT IN (SELECT {2} {1} FROM {0} t2 WHERE t1.{4} = t2.{4} ORDER BY {5} DESC {3}))",
                                                a_Application.DbProvider.ValidateName("$$Reports_Storico"),
                                                a_Application.DbProvider.ValidateName("ID"),
                                                sTOP,
                                                sLIMIT,
                                                a_Application.DbProvider.ValidateName("Id_Report"),
                                                a_Application.DbProvider.ValidateName("DataOra"));

            a_Application.DbProvider.ExecuteCommand(query);
        }


        /// <summary>
        /// All 30 columns of $$Reports_Storico, in the order used for the full-row read in
        /// GetReportVersion. This is the same set MDBReportVersion.FetchFullData selects.
        /// </summary>
        private readonly static string[] m_Fields = {"ID",
                                                        "Id_Report",
                                                        "Name",
                                                        "Description",
                                                        "ClassCode",
                                                        "Layout",
                                                        "PrintOrientation",
                                                        "Columns",
                                                        "LinkName",
                                                        "LinkColumns",
                                                        "Report",
                                                        "DefaultWeb",
                                                        "Filter",
                                                        "ParentID",
                                                        "Errore",
                                                        "ID_MODULO",
                                                        "ERROR_OPEN",
                                                        "Tipo_operazione",
                                                        "utente_LC",
                                                        "utente_PC",
                                                        "nome_PC",
                                                        "DataOra",
                                                        "Simple",
                                                        "TableName",
                                                        "VersionName",
                                                        "Enabled",
                                                        "Standard",
                                                        "is_on_query",
                                                        "Codice",
                                                        "note"};

        #endregion






    }
}
