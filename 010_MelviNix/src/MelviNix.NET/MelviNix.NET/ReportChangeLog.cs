/*
 * Builds a Liquibase XML changelog that inserts or updates one report's metadata rows, and writes
 * it to a timestamped file. The constructor loads the report and its parameters, where the user
 * may be asked which global parameters to include. It then loads either the report's queries or
 * its join links and views, depending on IsOnQuery; the Create* methods later read these fields.
 * ExportAsXml calls FormatChangeLog, which adds the report change sets first, then queries or
 * views and links, then parameters. Each change set takes the next number from _ChangeSetId, and
 * dependent rows find their report through a Codice subquery rather than the local ID.
 */
using TelneVia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Linq;
using MessageBox = System.Windows.Forms.MessageBox;

namespace MelviNix
{
    internal class ReportChangeLog
    {
        private readonly Localizer _Localizer;
        private readonly MDBApplication _App;
        private readonly MDBReport _Report;
        private MDBTables _Views;
        private MDBLinks _Links;
        private MDBReportQueries _Queries;
        private MDBReportParameters _Parameters;
        private string _FileName;
        private readonly string _Path;
        /// <summary>
        /// Next changeSet id. CreateChangeSetElement increments it, so ids run 1, 2, 3 in creation
        /// order.
        /// </summary>
        private int _ChangeSetId = 1;
        /// <summary>
        /// A subquery that resolves the target database's $$Reports ID from the report's Codice. It
        /// is embedded wherever a row needs id_report, including where clauses and insert values.
        /// </summary>
        private readonly string _QueryIdReportDaCodice;
        /// <summary>
        /// Set when the user dismisses the global parameter dialog. The constructor keeps running
        /// after that, and ExportAsXml does not read this flag.
        /// </summary>
        public bool ExportCancelled = false;
        /// <summary>
        /// Cleared by AddViews when any link target is not a view. The report's own table is added
        /// without this check.
        /// </summary>
        public bool AllTablesAreViews = true;

        /// <summary>
        /// Standard global parameter names. Globals with these names are never offered in the
        /// selection dialog and are never exported.
        /// </summary>
        private readonly string[] _StdParams = 
        {
            "report_nome", "report_descrizione", "cliente_logo", "cliente_denominazione", "cliente_colore_principale",
            "cliente_colore_secondario", "applicazione_logo", "applicazione_logo_nome", "applicazione_logo_bianco",
            "applicazione_nome", "applicazione_descrizione", "utente", "ixrarix_logo", "ixrarix_logo_bianco", "ixrarix_denominazione"
        };
        /// <summary>
        /// The getter returns whatever is stored. The constructor stores the bare name, and only
        /// ExportAsXml passes it through the setter.
        /// </summary>
        private string Name
        {
            get { return _FileName; }
            set
            {
                // Spaces and hyphens become underscores, and a timestamp prefix is added:
                // "Sales-Q1 v2" becomes "<yyyyMMdd_HHmmss>_rp_Sales_Q1_v2.xml".
                var dateTimeString = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                _FileName = dateTimeString + "_rp_" + value.Replace(" ", "_").Replace("-", "_") + ".xml";
            }
        }
        public ReportChangeLog(MDBApplication app, Localizer localizer, int reportId, string name, string path)
        {
            _App = app;
            _Localizer = localizer;
            _Report = MDBReports.GetReport(app, reportId);
            _FileName = name;
            _Path = path;
            // _Report must be loaded first, because this subquery embeds its Codice as a quoted
            // literal.
            _QueryIdReportDaCodice = $"(SELECT {_App.DbProvider.ValidateName("ID")} FROM {_App.DbProvider.ValidateName("$$Reports")} WHERE {_App.DbProvider.ValidateName("Codice")} = {_App.DbProvider.ValidateValue(_Report.Codice)})";
            // AddParameters may show a modal dialog. Queries or links and views are still loaded
            // even if the user cancels it.
            AddParameters();
            if (_Report.IsOnQuery)
            {
                AddQueries();
            }
            else
            {
                AddLinks();
                AddViews();
            }
        }

        /// <summary>
        /// _Views starts with the report's main table and then holds each link target that the
        /// provider reports as a view. The order matters because drop change sets are emitted in
        /// reverse.
        /// </summary>
        private void AddViews()
        {
            _Views = new MDBTables();
            // In the constructor AddLinks has already run. This branch only builds the links when
            // AddViews is called on its own.
            if (_Links is null)
            {
                AddLinks();
            }
            _Views.Add(_Report.Table);
            foreach (var table in _Links.Select(link => link.ToTable))
            {
                if (_App.DbProvider.CheckIfObjectIsView(table.Name, table.DbSchema))
                {
                    _Views.Add(table);
                }
                else
                {
                    AllTablesAreViews = false;
                }
            }
        }
        private void AddLinks()
        {
            // The links are built from the table the application returns for that name, not from
            // _Report.Table itself.
            MDBTable table = _App.GetTable(_Report.Table.Name, false);
            _Links = new MDBLinks(table, _App);
        }
        private void AddParameters()
        {
            _Parameters = new MDBReportParameters(_App, _Report.ID);

            // Only non-standard globals are offered. When there are none, no dialog is shown and
            // every parameter is kept.
            var globalParams = _Parameters.Where(param => param.Global && !_StdParams.Contains(param.Name));
            if (!globalParams.Any())
            {
                return;
            }

            var parameters = new DataTable();
            var firstCol = new DataColumn("Name");
            parameters.Columns.Add(firstCol);
            parameters.Columns.Add("Description");
            // Name is the primary key so that Rows.Contains(name) can find a parameter after
            // filtering.
            parameters.PrimaryKey = new[] { firstCol };
            foreach (MDBReportParameter param in globalParams)
            {
                DataRow row = parameters.NewRow();
                row["Name"] = param.Name;
                row["Description"] = param.Description;
                parameters.Rows.Add(row);
            }
            var options = new ChecklistFilterOptions(true, false, 0, _Localizer["Selezione_param_globali_esportazione"], _Localizer["Selezione_param_globali"]);
            var filter = new ChecklistFilter(parameters, options, _Localizer);
            // On cancel, _Parameters is left unfiltered.
            if (filter.ShowDialog() is not DialogResult.OK)
            {
                ExportCancelled = true;
                return;
            }

            parameters = filter.FilteredItems;

            // ToList collects the names before any deletion, so _Parameters is not changed while
            // it is being enumerated. Any global whose name is missing from the returned table is
            // deleted, including the standard globals that were never offered.
            foreach (var paramName in _Parameters.Where(param => param.Global && !parameters.Rows.Contains(param.Name)).Select(param => param.Name).ToList())
            {
                _Parameters.Delete(_Parameters.First(param => param.Name == paramName));
            }
        }
        private void AddQueries()
        {
            _Queries = new MDBReportQueries(_App, _Report.ID);
        }
        private XDocument FormatChangeLog()
        {
            var doc = new XDocument
            {
                Declaration = new XDeclaration("1.1", "UTF-8", "no"),
            };
            // The report change sets come first, so the later Codice subqueries can find its row
            // when Liquibase runs them in document order.
            XElement changeLogRoot = CreateChangeLogRoot();
            changeLogRoot.Add(CreateReportChangeSet());
            if (_Report.IsOnQuery)
            {
                changeLogRoot.Add(CreateAllQueriesChangeSet());
            }
            else
            {
                changeLogRoot.Add(CreateAllViewChangeSets());
                changeLogRoot.Add(CreateAllLinkChangeSets());
            }
            changeLogRoot.Add(CreateAllParametersChangeSets());

            doc.Add(changeLogRoot);
            return doc;
        }
        /// <summary>
        /// The root is in the changelog namespace, but the children are created without a
        /// namespace. LINQ to XML therefore gives them xmlns="", which ExportAsXml strips.
        /// </summary>
        static XElement CreateChangeLogRoot()
        {
            XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
            var changeLogRoot = new XElement(
                (XNamespace)"http://www.liquibase.org/xml/ns/dbchangelog" + "databaseChangeLog",
                new XAttribute("xmlns", "http://www.liquibase.org/xml/ns/dbchangelog"),
                new XAttribute(XNamespace.Xmlns + "ext", "http://www.liquibase.org/xml/ns/dbchangelog-ext"),
                new XAttribute(XNamespace.Xmlns + "pro", "http://www.liquibase.org/xml/ns/pro"),
                new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                new XAttribute(xsi + "schemaLocation",
                    "http://www.liquibase.org/xml/ns/dbchangelog-ext http://www.liquibase.org/xml/ns/dbchangelog/dbchangelog-ext.xsd http://www.liquibase.org/xml/ns/pro http://www.liquibase.org/xml/ns/pro/liquibase-pro-3.9.xsd http://www.liquibase.org/xml/ns/dbchangelog http://www.liquibase.org/xml/ns/dbchangelog/dbchangelog-3.9.xsd"));
            return changeLogRoot;
        }
        /// <summary>
        /// Emits two mutually exclusive change sets that share one COUNT check. The update runs
        /// only when a row with this Codice exists, and the insert only when none does. The change
        /// set whose precondition fails is marked as ran and skipped.
        /// </summary>
        private XElement[] CreateReportChangeSet()
        {
            List<XElement> changeSets = new List<XElement>();

            // CHANGE SET per presenza Report
            var checkReport = new XElement("sqlCheck", new XAttribute("expectedResult", "0"))
            {
                Value = $"SELECT COUNT(1) FROM {_App.DbProvider.ValidateName("$$Reports")} WHERE {_App.DbProvider.ValidateName("Codice")} = {_App.DbProvider.ValidateValue(_Report.Codice)}"
            };
            var precondReportEsiste = new XElement("preConditions", new XAttribute("onFail", "MARK_RAN"));
            precondReportEsiste.Add(new XElement("not", checkReport));
            var precondReportNonEsiste = new XElement("preConditions", new XAttribute("onFail", "MARK_RAN"));
            // checkReport already has a parent, so LINQ to XML adds a copy of it here.
            precondReportNonEsiste.Add(checkReport);

            // The row is re-read from the database here, so the exported values are the stored
            // ones.
            var reportQuery = new MDB_Reports(_App);
            reportQuery.Load_FromDB(_Report.ID);

            var csReportExists = CreateChangeSetElement();
            var csReportNotExists = CreateChangeSetElement();

            csReportExists.Add(precondReportEsiste);
            csReportExists.Add(CreateReportUpdate(reportQuery));

            csReportNotExists.Add(precondReportNonEsiste);
            csReportNotExists.Add(CreateReportInsert(reportQuery));

            changeSets.Add(csReportExists);
            changeSets.Add(csReportNotExists);

            return changeSets.ToArray();
        }
        /// <summary>
        /// Copies every non-null column except ID. The Report column's text goes into CDATA.
        /// </summary>
        private static XElement CreateReportInsert(MDB_Reports reportData)
        {
            var insert = new XElement("insert", new XAttribute("tableName", "$$Reports"));
            foreach (var item in reportData.GetValuesDictionary())
            {
                if (!item.Key.Equals("ID", StringComparison.OrdinalIgnoreCase) && item.Value != null)
                {
                    var column = new XElement("column", new XAttribute("name", item.Key));
                    if (item.Key.Equals("Report", StringComparison.OrdinalIgnoreCase))
                    {
                        var val = new XCData(item.Value.ToString());
                        column.Add(val);
                    }
                    else
                    {
                        column.Value = item.Value.ToString();
                    }
                    insert.Add(column);
                }
            }
            return insert;
        }
        private XElement CreateReportUpdate(MDB_Reports reportData)
        {
            var update = new XElement("update", new XAttribute("tableName", "$$Reports"));
            foreach (var item in reportData.GetValuesDictionary())
            {
                // Codice and ID are left out of the updated columns, and Codice is used as the
                // where key instead.
                if (item.Value != null && !item.Key.Equals("Codice", StringComparison.OrdinalIgnoreCase) && !item.Key.Equals("ID", StringComparison.OrdinalIgnoreCase))
                {
                    var column = new XElement("column", new XAttribute("name", item.Key));
                    if (item.Key.Equals("Report", StringComparison.OrdinalIgnoreCase))
                    {
                        var val = new XCData(item.Value.ToString());
                        column.Add(val);
                    }
                    else
                    {
                        column.Value = item.Value.ToString();
                    }
                    update.Add(column);
                }
            }
            var where = new XElement("where")
            {
                Value = $"{_App.DbProvider.ValidateName("Codice")} = {_App.DbProvider.ValidateValue(reportData.Codice)}"
            };
            update.Add(where);
            return update;
        }
        private XElement[] CreateAllLinkChangeSets()
        {
            List<XElement> changeSets = new List<XElement>();
            foreach (var link in _Links)
            {
                changeSets.Add(CreateLinkChangeSet(link));
            }
            return changeSets.ToArray();
        }
        /// <summary>
        /// Inserts the $$Links row only when no row with the same LinkName and FromTable exists. A
        /// link that already exists is left as it is, not updated.
        /// </summary>
        private XElement CreateLinkChangeSet(MDBLink link)
        {
            XElement changeSet = CreateChangeSetElement();
            var linkQuery = new MDB_Links(_App);
            linkQuery.Load_FromDB(link.Name);

            var preconditions = new XElement("preConditions", new XAttribute("onFail", "MARK_RAN"));
            var sqlCheck = new XElement("sqlCheck", new XAttribute("expectedResult", "0"));
            sqlCheck.Value = string.Format("SELECT COUNT(1) FROM {0} WHERE {1} = {2} AND {3} = {4}",
                _App.DbProvider.ValidateName("$$Links"), _App.DbProvider.ValidateName("LinkName"), _App.DbProvider.ValidateValue(link.Name),
                _App.DbProvider.ValidateName("FromTable"), _App.DbProvider.ValidateValue(link.FromTable.Name));
            preconditions.Add(sqlCheck);

            var insert = new XElement("insert", new XAttribute("tableName", "$$Links"));
            // Every non-null column is copied, with no ID exclusion, unlike the report and
            // parameter inserts.
            foreach (var item in linkQuery.GetValuesDictionary())
            {
                if (item.Value != null)
                {
                    var column = new XElement("column", new XAttribute("name", item.Key));
                    column.Value = item.Value.ToString();
                    insert.Add(column);
                }
            }

            changeSet.Add(preconditions);
            changeSet.Add(insert);
            return changeSet;
        }
        private XElement[] CreateAllViewChangeSets()
        {
            List<XElement> changeSets = new List<XElement>();
            // Except on SQL Server, all views are dropped first in reverse _Views order, so link
            // targets go before the main table, and then recreated in forward order. On SQL
            // Server, createView uses replaceIfExists instead.
            if (_App.TypeProvider != EDbProvider.MSSqlServer)
            {
                foreach (var view in _Views.Reverse())
                {
                    changeSets.Add(CreateDropViewChangeSet(view));
                }
            }
            foreach (var view in _Views)
            {
                changeSets.Add(CreateViewChangeSet(view));
            }
            return changeSets.ToArray();
        }
        private XElement CreateDropViewChangeSet(MDBTable table)
        {
            XElement changeSet = CreateChangeSetElement();
            // viewExists with MARK_RAN turns the drop into a no-op where the view is missing.
            var precondition = new XElement("preConditions", new XAttribute("onFail", "MARK_RAN"));
            var cvExists = new XElement("viewExists", new XAttribute("viewName", table.Name));
            var dropView = new XElement("dropView", new XAttribute("viewName", table.Name));

            precondition.Add(cvExists);
            changeSet.Add(precondition);
            changeSet.Add(dropView);
            return changeSet;
        }
        private XElement CreateViewChangeSet(MDBTable table)
        {
            XElement changeSet = CreateChangeSetElement();
            string query;
            // The view's current SQL is read from the source database with a catalog query for
            // that provider. Any other provider throws before anything is read.
            if (_App.TypeProvider == EDbProvider.PostgreSql)
            {
                query = "SELECT pg_get_viewdef(to_regclass('" + _App.DbProvider.ValidateName(table.Name) + "'))";
            }
            else if (_App.TypeProvider == EDbProvider.MSSqlServer)
            {
                query = "SELECT OBJECT_DEFINITION(OBJECT_ID(N'" + _App.DbProvider.ValidateName(table.Name) + "'))";
            }
            else if (_App.TypeProvider == EDbProvider.SQLite)
            {
                query = "SELECT sql FROM sqlite_master WHERE type = 'view' and name = " + _App.DbProvider.ValidateValue(table.Name);
            }
            else
            {
                throw new InvalidOperationException(_Localizer["changelog_non_disponibile_per_db"]);
            }
            try
            {
                var viewDefinition = _App.DbProvider.GetDataSingle<string>(query);
                if (_App.TypeProvider == EDbProvider.MSSqlServer)
                {
                    // OBJECT_DEFINITION returns the whole CREATE VIEW statement. The lazy match
                    // removes only the header up to the first "as", so "CREATE VIEW v AS SELECT a
                    // AS b FROM t" becomes "SELECT a AS b FROM t".
                    var removeCreateRegex = new System.Text.RegularExpressions.Regex(@"^create\s+view\s+.+?\s+as\s+", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    viewDefinition = removeCreateRegex.Replace(viewDefinition.Trim(), string.Empty).Trim();
                }

                var createView = new XElement("createView", new XAttribute("viewName", table.Name));
                if (_App.TypeProvider == EDbProvider.MSSqlServer)
                {
                    createView.SetAttributeValue("replaceIfExists", "true");
                }
                var val = new XCData(viewDefinition);
                createView.Add(val);
                changeSet.Add(createView);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(_Localizer["fmt_errore_lettura_definizione_vista"], table.Name, ex.Message));
                // Rethrowing makes FormatChangeLog fail, so ExportAsXml shows its own error as
                // well and no file is written.
                throw;
            }
            return changeSet;
        }
        private XElement[] CreateAllParametersChangeSets()
        {
            List<XElement> changeSets = new List<XElement>();

            // The first change set deletes this report's parameter rows in the target. Globals are
            // matched by the IS NULL precondition in CreateParameterChangeSet, not by this
            // id_report delete.
            var delete = CreateChangeSetElement();
            var deleteQ = new XElement("delete", new XAttribute("tableName", "$$reports_parameters"));
            var where = new XElement("where")
            {
                Value = $"{_App.DbProvider.ValidateName("id_report")} = {_QueryIdReportDaCodice}"
            };
            deleteQ.Add(where);
            delete.Add(deleteQ);
            changeSets.Add(delete);

            // Selects the non-global parameters and the globals outside _StdParams. Globals the
            // user did not keep were already removed by AddParameters.
            foreach (var param in _Parameters.Where(param => !param.Global || !_StdParams.Contains(param.Name)))
            {
                changeSets.Add(CreateParameterChangeSet(param));
            }

            return changeSets.ToArray();
        }
        private XElement CreateParameterChangeSet(MDBReportParameter parameter)
        {
            XElement changeSet = CreateChangeSetElement();
            var paramQuery = new MDB_ReportParameters(_App);
            paramQuery.Load_FromDB(parameter.ID);

            var preconditions = new XElement("preConditions", new XAttribute("onFail", "MARK_RAN"));
            var sqlCheck = new XElement("sqlCheck", new XAttribute("expectedResult", "0"));
            // Globals are checked by name with id_report IS NULL, and the others by name within
            // this report's Codice.
            sqlCheck.Value = string.Format("SELECT COUNT(1) FROM {0} WHERE {1} = {2} AND {3} {4}",
                _App.DbProvider.ValidateName("$$reports_parameters"), _App.DbProvider.ValidateName("name"), _App.DbProvider.ValidateValue(parameter.Name),
                _App.DbProvider.ValidateName("id_report"), parameter.Global ? "IS NULL" : "= " + _QueryIdReportDaCodice);
            preconditions.Add(sqlCheck);

            var sqlInsert = new XElement("sql", string.Empty);
            var columns = new StringBuilder();
            var values = new StringBuilder();
            foreach (var item in paramQuery.GetValuesDictionary())
            {
                if (!item.Key.Equals("id", StringComparison.OrdinalIgnoreCase) && item.Value != null)
                {
                    if (columns.Length > 1)
                    {
                        columns.Append(", ");
                        values.Append(", ");
                    }
                    columns.Append(_App.DbProvider.ValidateName(item.Key));
                    // id_report is written as the Codice subquery instead of the source ID value,
                    // and the id column itself is left out.
                    if (item.Key.Equals("id_report", StringComparison.OrdinalIgnoreCase))
                    {
                        values.Append(_QueryIdReportDaCodice);
                    }
                    else
                    {
                        values.Append(_App.DbProvider.ValidateValue(item.Value.ToString()));
                    }
                }
            }
            // The insert is raw SQL in CDATA, so subquery values reach the database as SQL rather
            // than as quoted literals.
            var insertSql = new XCData($"INSERT INTO {_App.DbProvider.ValidateName("$$reports_parameters")} ({columns.ToString()}) VALUES ({values.ToString()})");
            sqlInsert.Add(insertSql);

            // Only globals get the precondition, so a global that already exists is skipped.
            // Non-global rows are always inserted after the preceding delete.
            if (parameter.Global)
            {
                changeSet.Add(preconditions);
            }
            changeSet.Add(sqlInsert);
            return changeSet;
        }
        private XElement[] CreateAllQueriesChangeSet()
        {
            List<XElement> changeSets = new List<XElement>();

            // Same delete-then-insert pattern as the parameters, with no preconditions at all.
            var delete = CreateChangeSetElement();
            var deleteQ = new XElement("delete", new XAttribute("tableName", "$$reports_queries"));
            var where = new XElement("where")
            {
                Value = $"{_App.DbProvider.ValidateName("id_report")} = {_QueryIdReportDaCodice}"
            };
            deleteQ.Add(where);
            delete.Add(deleteQ);
            changeSets.Add(delete);

            // Queries are inserted in _Queries order. A linked query reference only resolves if
            // that query's insert ran earlier.
            foreach (var query in _Queries)
            {
                changeSets.Add(CreateQueryChangeSet(query));
            }

            return changeSets.ToArray();
        }
        private XElement CreateQueryChangeSet(MDBReportQuery query)
        {
            XElement changeSet = CreateChangeSetElement();
            var queryQuery = new MDB_ReportQueries(_App);
            queryQuery.Load_FromDB(query.ID);

            var sqlInsert = new XElement("sql", string.Empty);
            var columns = new StringBuilder();
            var values = new StringBuilder();
            foreach (var item in queryQuery.GetValuesDictionary())
            {
                if (!item.Key.Equals("id", StringComparison.OrdinalIgnoreCase) && item.Value != null)
                {
                    if (columns.Length > 1)
                    {
                        columns.Append(", ");
                        values.Append(", ");
                    }
                    columns.Append(_App.DbProvider.ValidateName(item.Key));
                    if (item.Key.Equals("id_report", StringComparison.OrdinalIgnoreCase))
                    {
                        values.Append(_QueryIdReportDaCodice);
                    }
                    else if (item.Key.Equals("id_linked_query", StringComparison.OrdinalIgnoreCase))
                    {
                        // Resolves the link by the linked query's name within this report in the
                        // target database. For example, LinkedTo "Orders" becomes a subquery for
                        // the id of the $$reports_queries row named Orders under this report's
                        // Codice.
                        values.AppendFormat("(SELECT {0} FROM {1} WHERE {2} = {3} AND {4} = {5})",
                            _App.DbProvider.ValidateName("id"), _App.DbProvider.ValidateName("$$reports_queries"),
                            _App.DbProvider.ValidateName("id_report"), _QueryIdReportDaCodice, 
                            _App.DbProvider.ValidateName("name"), _App.DbProvider.ValidateValue(query.LinkedTo));
                    }
                    else
                    {
                        values.Append(_App.DbProvider.ValidateValue(item.Value.ToString()));
                    }
                }
            }
            var insertSql = new XCData($"INSERT INTO {_App.DbProvider.ValidateName("$$reports_queries")} ({columns.ToString()}) VALUES ({values.ToString()})");
            sqlInsert.Add(insertSql);

            changeSet.Add(sqlInsert);
            return changeSet;
        }
        private XElement CreateChangeSetElement()
        {
            // author is the current OS user name. id is the counter's value before the increment,
            // so the first change set gets id 1.
            return new XElement("changeSet", new XAttribute("author", Environment.UserName), new XAttribute("id", _ChangeSetId++));
        }
        public void ExportAsXml()
        {
            // Running the setter on the stored bare name adds the timestamp prefix and the .xml
            // extension.
            Name = _FileName;
            var filename = System.IO.Path.Combine(_Path, Name);
            try
            {
                XDocument doc = FormatChangeLog();
                // Removes the empty namespace declarations that LINQ to XML puts on the
                // unqualified children of the namespaced root.
                System.IO.File.WriteAllText(filename, doc.ToString().Replace(" xmlns=\"\"", ""));

                string message = string.Format(_Localizer["fmt_successo_salvataggio_changelog"], filename);
                // For table-based reports on SQL Server, a localized note about the views is added
                // to the success message.
                if (_App.TypeProvider == EDbProvider.MSSqlServer && !_Report.IsOnQuery)
                {
                    message += "\n" + _Localizer["controlla_viste_xml"];
                }
                MessageBox.Show(message);
            }
            catch (Exception ex)
            {
                // Any failure ends here, including view read errors that were already shown. If
                // FormatChangeLog throws, no file is written.
                MessageBox.Show(_Localizer["Errore_salvataggio_changelog"] + ex.Message);
            }
        }
    }
}
