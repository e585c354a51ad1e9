using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using LicenseCheckerClientNET;
using LicenseServerStandIn;
using MelviNix;
using TelneVia;
using TelneVia.DbProviderModels.Report;
using TelneVia.DBClasses.reports.Enum;
using Xunit;

namespace BackEnd.Tests
{
    // 010 MelviNix with 009 ConsoleApp and 014 MelviNix.Test, on a SQLite file with a table and one stored report
    public class MelviNixTests : IDisposable
    {
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "melvinix_" + Guid.NewGuid().ToString("N"));
        private readonly string m_Conn;
        private readonly int m_ReportId;

        public MelviNixTests()
        {
            Directory.CreateDirectory(m_Dir);
            m_Conn = "Data Source=" + Path.Combine(m_Dir, "r.db");
            using (var app = TelneViaDb.Create(Path.Combine(m_Dir, "r.db")))
            {
                app.DbProvider.ExecuteCommand("create table persone (id integer primary key autoincrement, nome varchar(50), eta int);" +
                    "insert into persone(nome, eta) values ('Anna', 31), ('Bruno', 45);");
                XRLabel Label(string text, string member, string format, int x)
                {
                    var l = new XRLabel { Text = text ?? string.Empty, Bounds = new Rectangle(x, 0, 200, 20) };
                    if (member != null) l.DataBindings.Add("Text", null, member, format);
                    return l;
                }
                var layout = new XtraReport();
                layout.Bands.Add(new ReportHeaderBand());
                layout.Bands.Add(new DetailBand());
                layout.Bands.GetBandByType(typeof(ReportHeaderBand)).Controls.Add(Label("Elenco persone", null, null, 0));
                layout.Bands.GetBandByType(typeof(DetailBand)).Controls.Add(Label(null, "_Master.mnome", "", 0));
                layout.Bands.GetBandByType(typeof(DetailBand)).Controls.Add(Label(null, "_Master.meta", "{0} anni", 200));
                var ms = new MemoryStream();
                layout.SaveLayoutToXml(ms);
                EVTAFENTable table = app.GetTable("persone");
                var columns = new MDBCollection<MDBColumn>();
                foreach (MDBColumn c in table.GetColumns()) columns.Add(c);
                m_ReportId = MDBReport.CreateSimpleReport(app, table, columns, null, "Persone", "Elenco", System.Text.Encoding.UTF8.GetString(ms.ToArray()),
                    0, 0, null, "test", false, null, true, false, null, null).ID;
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(m_Dir, true); } catch (IOException) { }
        }

        // Each new visible window is handed (once) to the handler, from the message loop, while the action runs.
        private static void Drive(Action start, Action<Form> onForm)
        {
            var seen = new HashSet<Form>();
            var timer = new Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && seen.Add(f)).ToList())
                    f.BeginInvoke(new Action(() => onForm(f)));
            };
            timer.Start();
            try { start(); } finally { timer.Stop(); }
        }

        private static string Capture(Action action)
        {
            TextWriter old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { action(); } finally { Console.SetOut(old); }
            return sw.ToString();
        }

        private static void RunMain(string assembly, string type, params object[] args) =>
            Assembly.Load(assembly).GetType(type).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

        [Fact]
        public void ConsoleApp_runs_a_stored_report_and_writes_the_exports()
        {
            string stem = Path.Combine(m_Dir, "out");
            string printed = Capture(() => RunMain("ConsoleApp", "MelviNixConsole.VS110.Program", (object)new[] { m_ReportId.ToString(), m_Conn, stem, "csv", "pdf" }));
            Assert.Equal("0", printed.Trim());
            Assert.Equal(new[] { "Elenco persone", "Anna,31 anni", "Bruno,45 anni" }, File.ReadAllLines(stem + ".csv"));
            Assert.StartsWith("%PDF", File.ReadAllText(stem + ".pdf"));
            Assert.Contains("Invalid number of arguments", Capture(() => RunMain("ConsoleApp", "MelviNixConsole.VS110.Program", (object)new[] { "1", m_Conn })));
            Assert.Equal("-2", Capture(() => RunMain("ConsoleApp", "MelviNixConsole.VS110.Program", (object)new[] { m_ReportId.ToString(), m_Conn, stem, "doc" })).Trim());
        }

        [Fact]
        public void Launcher_ends_at_the_refused_licence_login()
        {
            string prefix = "http://127.0.0.1:8793/LicenseChecker/";
            string old = Environment.GetEnvironmentVariable("LICENSECHECKER_URL");
            Environment.SetEnvironmentVariable("LICENSECHECKER_URL", prefix);
            try
            {
                using (new RefusingLicenseServer(prefix))
                    RunMain("MelviNix.Test", "MelviNix.Test.NET.Program");
                Type launcher = Assembly.Load("MelviNix.Test").GetType("MelviNix.Test.NET.Program");
                var utils = (Utils)launcher.GetField("Utils", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                Assert.False(utils.IsLoginOk());
                Assert.Contains("403", utils.LastError);
                Assert.Empty(Application.OpenForms.Cast<Form>());
                // past a granted login 014 opens the report manager on its own Utils
                object lcUtils = null;
                Drive(() => launcher.GetMethod("StartReport").Invoke(null, new object[] { m_Conn }), f =>
                {
                    if (f is ReportsView) lcUtils = typeof(ReportsView).GetField("_lcUtils", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                    f.Close();
                });
                Assert.Same(utils, lcUtils);
            }
            finally { Environment.SetEnvironmentVariable("LICENSECHECKER_URL", old); }
        }

        [Fact]
        public void ManageReports_lists_the_reports_and_previews_one()
        {
            // classes on persone (3 columns) and uffici, joined by two links; a report on a SQL query
            using (var app = new MDBApplication(m_Conn))
            {
                app.DbProvider.ExecuteCommand("create table uffici (id integer primary key autoincrement, nome varchar(50));"
                    + "insert into \"$$CATEGORIAELEMENTO\" values ('CL', 'Anagrafe', 1); insert into \"$$Lista\" (CodificaElemento, NomeTabella, Descrizione, NomeCampoID, Tipo)"
                    + " values ('CL001', 'persone', 'Persone', 'id', 'DAT'), ('CL002', 'uffici', 'Uffici', 'id', 'DAT');"
                    + "insert into \"$$ListaCampi\" (NomeTabella, NomeCampo, TipoCampo) values ('persone', 'id', 'INT'), ('persone', 'nome', 'CHAR'), ('persone', 'eta', 'INT'), ('uffici', 'id', 'INT');"
                    + "insert into \"$$Links\" (LinkName, FromTable, ToTable, FromFields, ToFields, LinkType) values ('L1', 'persone', 'uffici', 'id', 'id', 'CLDA'), ('L2', 'persone', 'uffici', 'id', 'id', 'CLDA');");
                int id = MDBReport.CreateReportOnQuery(app, "Su query", null, null, 0, 0, "test", false, null, true, false, null, null).ID;
                app.DbProvider.ExecuteCommand("insert into \"$$reports_queries\" (id_report, name, query) values (" + id + ", '_Master', 'select nome from persone')");
            }
            var rm = new MDBReportManagement { Language = "I", ConnectionString = m_Conn };
            int count = -1;
            string preview = null, kind = null, query = null;
            var selected = new List<int>();
            string[] details = null;
            Drive(() => rm.ManageReports("", "", "", false), f =>
            {
                if (f is ReportsView view)
                {
                    Application.DoEvents();
                    count = view.Count;
                    var grd = (DataGridView)view.Controls["grdReports"];
                    kind = grd.Rows.Cast<DataGridViewRow>().Single(r => "Su query".Equals(r.Cells["Nome"].Value)).Cells["Tipologia"].Value.ToString();
                    grd.CurrentCell = grd.Rows[0].Cells[1];
                    grd.ContextMenuStrip.Items["miRun"].PerformClick();
                    grd.ContextMenuStrip.Items["miQuery"].PerformClick();
                    var miNew = (ToolStripMenuItem)((ToolStripMenuItem)((MenuStrip)view.Controls["mnuMain"]).Items["miReport"]).DropDownItems["miNew"];
                    miNew.DropDownItems["miNewAdvanced"].PerformClick();
                    miNew.DropDownItems["miNewOnQuery"].PerformClick();
                    view.Close();
                }
                else if (f is WizardSheet qz && qz.CurrentPage is MelviNix.WizardPages.SetReportQueries)
                {
                    // two details, the first removed, one more added: each keeps its own name
                    var lv = (ListView)qz.Controls.Find("lvQuerySelector", true)[0];
                    var add = (Button)qz.Controls.Find("btnAddQuery", true)[0];
                    add.PerformClick();
                    add.PerformClick();
                    lv.Items[1].Selected = true;
                    ((Button)qz.Controls.Find("btnRemoveQuery", true)[0]).PerformClick();
                    add.PerformClick();
                    details = lv.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    qz.Close();
                }
                else if (f is WizardSheet wz)
                {
                    // ">>" and "<<" on the columns of the class, then on its links
                    foreach (string button in new[] { "_btnSelectAll", "_btnDeselectAll", "_btnSelectAll", "btnNext", "_btnSelectAll", "_btnDeselectAll" })
                    {
                        ((Button)wz.Controls.Find(button, true)[0]).PerformClick();
                        selected.Add(((ListView)wz.CurrentPage.Controls["_lvSelectedColumns"]).Items.Count);
                    }
                    wz.Close();
                }
                else if (f is ReportQueryViewer) { query = f.Controls["_tbQuery"].Text; f.Close(); }
                else if (f.Controls["preview"] is TextBox tb) { preview = tb.Text; f.Close(); }
            });
            Assert.Equal(2, count);
            Assert.Contains("Bruno", preview);
            Assert.Contains("31 anni", preview);
            Assert.Equal("Su query", kind);
            Assert.Contains("from \"persone\" as m", query);
            Assert.Equal(new[] { 3, 0, 3, 0, 2, 0 }, selected);
            Assert.Equal(new[] { "_Master", "_Detail_2", "_Detail_3" }, details);
        }

        [Fact]
        public void History_runs_and_restores_a_version_and_exports_the_change_log()
        {
            using (var app = new MDBApplication(m_Conn))
            {
                MDBReport report = app.Reports.GetItemByID(m_ReportId);
                report.Update(true, "prima versione");
                report.Name = "Persone rinominato";
                report.Update(false, null);
                app.DbProvider.ExecuteCommand("update \"$$Reports_Storico\" set Filter = 'eta > 0'");   // the version had a filter

                var loc = new Localizer(new ResourceManager("MelviNix.L10n.msg", typeof(Report).Assembly));
                var utils = new Utils(new LicenseCheckerCommon.Common());
                var ctx = new Context();
                ctx.Initialize(app);
                var history = new ReportsHistoryView(app, ctx, loc, utils, -1, new Report(app, ctx, loc, utils, null), 10);
                string preview = null;
                bool closedOnEmptyName = false;
                Drive(() => history.ShowDialog(), f =>
                {
                    if (f == history)
                    {
                        Application.DoEvents();
                        var view = (DevExpress.XtraGrid.Views.Grid.GridView)typeof(ReportsHistoryView).GetField("grdinfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                        view.FocusedRowHandle = 0;
                        typeof(ReportsHistoryView).GetMethod("Run", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, null);
                        typeof(ReportsHistoryView).GetMethod("RestoreVersion", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, null);
                        f.Close();
                    }
                    else if (f.Controls["preview"] is TextBox tb) { preview = tb.Text; f.Close(); }
                    else if (f.GetType().Name.Contains("MessageBox")) f.DialogResult = DialogResult.Yes;
                    else if (f is RestoreReportVersion)
                    {
                        // saving the current report in the history: an empty name is refused and the dialog does not close; a name restores
                        f.FormClosing += (s, e) => closedOnEmptyName |= f.Controls["_tbVersionName"].Text.Length == 0;
                        ((CheckBox)f.Controls["_checkSaveToHistory"]).Checked = true;
                        ((Button)f.Controls["_btnContinue"]).PerformClick();
                        f.Controls["_tbVersionName"].Text = "prima del ripristino";
                        ((Button)f.Controls["_btnContinue"]).PerformClick();
                    }
                });
                Assert.Contains("Anna", preview);
                Assert.False(closedOnEmptyName);
                Assert.True(history.RefreshReportsView);
                DataTable rows = app.DbProvider.GetTableData("select r.Name, s.Tipo_operazione, s.VersionName from \"$$Reports\" r join \"$$Reports_Storico\" s on s.Id_Report = r.ID order by s.ID");
                Assert.Equal(new[] { "UPDATE", "UPDATE", "RESTORE" }, rows.Rows.Cast<DataRow>().Select(r => r[1].ToString()));
                Assert.Equal("prima del ripristino", rows.Rows[1][2]);
                Assert.Equal("Persone", rows.Rows[0][0]);
                Assert.Equal("eta > 0", app.DbProvider.ExecuteScalar("select Filter from \"$$Reports\" where ID = " + m_ReportId));   // restored with the version

                // change log of a report on a view
                app.DbProvider.ExecuteCommand("create view v_adulti as select id, nome from persone where eta >= 18");
                var columns = new MDBCollection<MDBColumn>();
                foreach (MDBColumn c in app.GetTable("v_adulti").GetColumns()) columns.Add(c);
                int viewReport = MDBReport.CreateSimpleReport(app, app.GetTable("v_adulti"), columns, null, "Adulti", null, null, 0, 0, null, "test", false, null, true, false, null, null).ID;
                var changeLog = Activator.CreateInstance(typeof(Report).Assembly.GetType("MelviNix.ReportChangeLog"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { app, loc, viewReport, "Adulti", m_Dir }, null);
                Drive(() => changeLog.GetType().GetMethod("ExportAsXml").Invoke(changeLog, null), f => f.Close());
                string xml = File.ReadAllText(Directory.GetFiles(m_Dir, "*_rp_Adulti.xml").Single());
                Assert.Contains("databaseChangeLog", xml);
                Assert.Contains("tableName=\"$$Reports\"", xml);
                Assert.Contains("<createView viewName=\"v_adulti\"><![CDATA[CREATE VIEW v_adulti as select id, nome from persone where eta >= 18]]>", xml);
                // the view is gone: its definition cannot be read, so no change log is written
                app.DbProvider.ExecuteCommand("drop view v_adulti");
                changeLog = Activator.CreateInstance(changeLog.GetType(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { app, loc, viewReport, "Orfano", m_Dir }, null);
                Drive(() => changeLog.GetType().GetMethod("ExportAsXml").Invoke(changeLog, null), f => f.Close());
                Assert.Empty(Directory.GetFiles(m_Dir, "*_rp_Orfano.xml"));
            }
        }

        [Fact]
        public void Api_runs_a_report_and_exports_it_to_every_format()
        {
            var rm = new MDBReportManagement { Language = "I", ConnectionString = m_Conn };
            rm.CreateReport(new GetReportApiModel { ReportId = m_ReportId });
            Assert.Equal("P01", new ReportExportApiModel { ReportId = m_ReportId, Codice = "P01" }.GetReportModel().Codice);
            foreach (string ext in new[] { "csv", "docx", "rtf", "xlsx", "pdf" })
            {
                string file = Path.Combine(m_Dir, "persone." + ext);
                Assert.Equal("persone." + ext, rm.ExportReport(new ReportExportApiModel { ReportId = m_ReportId, FilePath = file }));
                Assert.True(new FileInfo(file).Length > 0);
            }
            Assert.Contains("Bruno\\tab 45 anni", File.ReadAllText(Path.Combine(m_Dir, "persone.rtf")));
            // csv without file path: the header sections are hidden, only the data rows remain
            byte[] csv = rm.ExportReportGetBytes(new ReportExportApiModel { ReportId = m_ReportId, ExportType = ReportExportFormat.csv });
            Assert.Equal("Anna,31 anni\r\nBruno,45 anni\r\n".Replace("\r\n", Environment.NewLine), System.Text.Encoding.UTF8.GetString(csv).TrimStart('\uFEFF'));
        }
    }
}
