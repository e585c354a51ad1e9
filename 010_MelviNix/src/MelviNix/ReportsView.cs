using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LicenseCheckerClientNET;
using MelviNix.WizardPages;
using TelneVia;

namespace MelviNix
{
    /// <summary>
    /// Gestione report: elenco dei report di $$Reports (della classe corrente, se indicata) e azioni:
    /// nuovo (semplice, avanzato, su query), modifica, elimina, visualizza (anche con filtro), query, storico, changelog.
    /// In sola lettura solo la visualizzazione.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReportsView : Form
    {
        private readonly MDBApplication _App;
        private readonly Context _Context;
        private readonly Localizer _Localizer;
        private readonly Utils _lcUtils;

        private readonly DataGridView grd = new DataGridView
        {
            Dock = DockStyle.Fill, Name = "grdReports", ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };
        private readonly MenuStrip mnuMain = new MenuStrip { Name = "mnuMain" };
        private readonly ContextMenuStrip mnuRow = new ContextMenuStrip { Name = "mnuRow" };
        private bool bErrorAlreadyShown;

        /// <summary>
        /// numero di report visualizzati
        /// </summary>
        public int Count
        {
            get { return grd.Rows.Count; }
        }

        public ReportsView(MDBApplication a_App, Context a_Context, Localizer a_Localizer, Utils a_lcUtils)
        {
            _App = a_App;
            _Context = a_Context;
            _Localizer = a_Localizer;
            _lcUtils = a_lcUtils;

            Text = _Localizer["Report"] + " | " + _Localizer["MelviNix"];
            Size = new Size(1000, 600);
            StartPosition = FormStartPosition.CenterScreen;

            InitMenu();
            grd.ContextMenuStrip = mnuRow;
            grd.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) Run(); };
            grd.CellMouseDown += (s, e) => { if (e.RowIndex >= 0 && e.Button == MouseButtons.Right) grd.CurrentCell = grd.Rows[e.RowIndex].Cells[1]; };
            Controls.Add(grd);
            Controls.Add(mnuMain);
            MainMenuStrip = mnuMain;
            Shown += (s, e) => LoadReports(true);
        }

        private ToolStripMenuItem Item(string a_sText, EventHandler a_Click, string a_sName)
        {
            var item = new ToolStripMenuItem(a_sText) { Name = a_sName };
            item.Click += a_Click;
            return item;
        }

        private void InitMenu()
        {
            var miReport = new ToolStripMenuItem(_Localizer["Report"]) { Name = "miReport" };
            if (!_Context._IsReadOnly)
            {
                var miNew = new ToolStripMenuItem(_Localizer["Nuovo"]) { Name = "miNew" };
                miNew.DropDownItems.Add(Item(_Localizer["Semplice"], (s, e) => CreateReport(true), "miNewSimple"));
                miNew.DropDownItems.Add(Item(_Localizer["Avanzato"], (s, e) => CreateReport(false), "miNewAdvanced"));
                miNew.DropDownItems.Add(Item(_Localizer["Su_query"], (s, e) => CreateReportFromQuery(), "miNewOnQuery"));
                miReport.DropDownItems.Add(miNew);
            }
            miReport.DropDownItems.Add(Item(_Localizer["Ricarica"], (s, e) => LoadReports(true), "miRefresh"));
            mnuMain.Items.Add(miReport);

            mnuRow.Items.Add(Item(_Localizer["Visualizza_2"], (s, e) => Run(), "miRun"));
            mnuRow.Items.Add(Item(_Localizer["Visualizza_con_filtro"], (s, e) => RunWithFilter(), "miRunFilter"));
            if (_Context._IsReadOnly)
                return;
            mnuRow.Items.Add(Item(_Localizer["Modifica"], (s, e) => Edit(), "miEdit"));
            mnuRow.Items.Add(Item(_Localizer["Elimina"], (s, e) => Delete(), "miDelete"));
            mnuRow.Items.Add(Item(_Localizer["Visualizza_query"], (s, e) => ViewQuery(), "miQuery"));
            mnuRow.Items.Add(Item(_Localizer["Storico"], (s, e) => ShowHistory(false), "miHistory"));
            mnuRow.Items.Add(Item(_Localizer["Esporta_changelog"], (s, e) => ExportChangeLog(), "miChangeLog"));
            miReport.DropDownItems.Add(Item(_Localizer["Storico"], (s, e) => ShowHistory(true), "miAllHistory"));
        }

        /// <summary>
        /// Carica l'elenco dei report (solo quelli della classe corrente, se indicata nel contesto).
        /// </summary>
        public void LoadReports(bool bSelectFocusedRow)
        {
            int iFocusedId = GetSelectedReport();
            var dtReports = new DataTable();
            dtReports.Columns.Add("ID", typeof(int));
            dtReports.Columns.Add("Nome");
            dtReports.Columns.Add("Descrizione");
            dtReports.Columns.Add("Tipologia");
            dtReports.Columns.Add("ClasseTabella");
            dtReports.Columns.Add("Attivo", typeof(bool));
            dtReports.Columns.Add("Standard", typeof(bool));
            dtReports.Columns.Add("Codice");
            dtReports.Columns.Add("Note");

            try
            {
                foreach (MDBReport rep in _App.Reports)
                {
                    if (!string.IsNullOrEmpty(_Context._ClassCode) && (rep.Simple || rep.IsOnQuery || !string.Equals(rep.Class?.Code, _Context._ClassCode, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    if (_Context._IsReadOnly && !rep.Enabled)
                        continue;
                    dtReports.Rows.Add(rep.ID, rep.Name, rep.Description,
                        rep.IsOnQuery ? _Localizer["Su_query"] : (rep.Simple ? _Localizer["Semplice"] : _Localizer["Avanzato"]),
                        rep.IsOnQuery ? string.Empty : (rep.Simple ? rep.Table?.Name : rep.Class?.Description),
                        rep.Enabled, rep.Standard, rep.Codice, rep.Note);
                }
                grd.DataSource = dtReports;
                grd.Columns["ID"].HeaderText = "ID";
                grd.Columns["Nome"].HeaderText = _Localizer["Nome"];
                grd.Columns["Descrizione"].HeaderText = _Localizer["Descrizione"];
                grd.Columns["Tipologia"].HeaderText = _Localizer["Tipologia"];
                grd.Columns["ClasseTabella"].HeaderText = _Localizer["Nome_classe"] + " / " + _Localizer["Nome_tabella"];
                grd.Columns["Attivo"].HeaderText = _Localizer["Attivo"];
                grd.Columns["Standard"].HeaderText = _Localizer["Standard"];
                grd.Columns["Codice"].HeaderText = _Localizer["Codice"];
                grd.Columns["Note"].HeaderText = _Localizer["Note"];

                if (bSelectFocusedRow)
                {
                    foreach (DataGridViewRow row in grd.Rows)
                        if ((int)row.Cells["ID"].Value == iFocusedId)
                            grd.CurrentCell = row.Cells["Nome"];
                }

                if (!bErrorAlreadyShown && _App.Reports.GetErrors().Length > 0)
                {
                    MessageBox.Show(_App.Reports.GetErrors(), _Localizer["errore_lettura_report"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    bErrorAlreadyShown = true;
                }
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message);
            }
        }

        private int GetSelectedReport()
        {
            if (grd.CurrentRow == null || grd.CurrentRow.Index < 0)
                return -1;
            return Convert.ToInt32(grd.CurrentRow.Cells["ID"].Value);
        }

        private string UserName => _Context._FromAcad ? "ACAD" : _lcUtils.Common.UserName;

        private Report NewReport(bool a_bSimple = false)
        {
            return new Report(_App, _Context, _Localizer, _lcUtils, new List<string>(), a_bSimple);
        }

        /// <summary>
        /// Esegue un'azione che reinizializza il contesto, ripristinando poi le impostazioni della gestione e l'elenco.
        /// </summary>
        private void Perform(Action a_Action)
        {
            string sClassCode = _Context._ClassCode;
            bool bReadOnly = _Context._IsReadOnly;
            bool bFromAcad = _Context._FromAcad;
            bool bSaveHistory = _Context._SaveHistory;
            try
            {
                a_Action();
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message, _Localizer["Errore"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            _Context._ClassCode = sClassCode;
            _Context._IsReadOnly = bReadOnly;
            _Context._FromAcad = bFromAcad;
            _Context._SaveHistory = bSaveHistory;
            _App.Reports.Clear();
            LoadReports(true);
        }

        private void CreateReport(bool a_bSimple)
        {
            Perform(() => NewReport(a_bSimple).Create(_Context._FromAcad, a_bSimple));
        }

        private void CreateReportFromQuery()
        {
            Perform(() => NewReport(true).CreateFromQuery(_Context._FromAcad));
        }

        private void Edit()
        {
            int iID = GetSelectedReport();
            if (iID == -1) return;
            Perform(() => NewReport().Edit(iID));
        }

        private void Run()
        {
            int iID = GetSelectedReport();
            if (iID == -1) return;
            try
            {
                NewReport().RunReport(iID, true);
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message, _Localizer["Errore"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Visualizza il report con il filtro (where sulla tabella principale) chiesto all'utente.
        /// </summary>
        private void RunWithFilter()
        {
            int iID = GetSelectedReport();
            if (iID == -1) return;
            var wz = new WizardSheet(_App, _Context, _Localizer) { Text = _Localizer["Filtro"] };
            wz.Pages.Add(new FilterReportPage(iID));
            if (wz.ShowDialog(this) != DialogResult.OK)
                return;
            Run();
        }

        private void Delete()
        {
            int iID = GetSelectedReport();
            if (iID == -1) return;
            MDBReport report = _App.Reports.GetItemByID(iID);
            if (report.Standard && !(_lcUtils.IsLoginOk() && _lcUtils.IsModuleEnabled("Admin")))
            {
                MessageBox.Show(_Localizer["Modifica_report_standard_licenza_non_admin"]);
                return;
            }

            Perform(() =>
            {
                if (_Context._SaveHistory)
                {
                    // conferma e nome della versione salvata nello storico
                    var wz = new WizardSheet(_App, _Context, _Localizer) { Text = _Localizer["Elimina"] };
                    wz.Pages.Add(new SaveToHistoryPage(true, true));
                    if (wz.ShowDialog(this) != DialogResult.OK)
                        return;
                    report.SaveToHistory(_Context._VersionName, UserName, "DELETE");
                }
                else if (MessageBox.Show(string.Format(_Localizer["q_procedere_con_eliminazione_report"], 1), _Localizer["Elimina"], MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }

                if (!_Context._IgnoreParameters)
                    new MDBReportParameters(_App, iID).Delete();
                if (report.IsOnQuery)
                    foreach (MDBReportQuery query in new MDBReportQueries(_App, iID))
                        query.Delete();
                var where = new MDBMap();
                where.Add("ID", iID);
                _App.DbProvider.Delete("$$Reports", where);
            });
        }

        private void ViewQuery()
        {
            int iID = GetSelectedReport();
            if (iID == -1) return;
            Perform(() =>
            {
                if (_App.Reports.GetItemByID(iID).IsOnQuery)
                {
                    MessageBox.Show(new MDBReportQueries(_App, iID)._Master.Query, _Localizer["Visualizza_query"]);
                    return;
                }
                Report report = NewReport();
                report.ID = iID;
                report.ReadReportRecord();
                new ReportQueryViewer(_App, report, _Context, _Localizer).ShowDialog(this);
            });
        }

        private void ShowHistory(bool a_bAllReports)
        {
            int iID = a_bAllReports ? -1 : GetSelectedReport();
            if (!a_bAllReports && iID == -1) return;
            var history = new ReportsHistoryView(_App, _Context, _Localizer, _lcUtils, iID, NewReport(), 10);
            history.ShowDialog(this);
            if (history.RefreshReportsView)
            {
                _App.Reports.Clear();
                LoadReports(true);
            }
        }

        private void ExportChangeLog()
        {
            int iID = GetSelectedReport();
            if (iID == -1) return;
            using (var dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    var changeLog = new ReportChangeLog(_App, _Localizer, iID, _App.Reports.GetItemByID(iID).Name, dlg.SelectedPath);
                    if (!changeLog.ExportCancelled)
                        changeLog.ExportAsXml();
                }
                catch (Exception caught)
                {
                    MessageBox.Show(caught.Message, _Localizer["Errore"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
