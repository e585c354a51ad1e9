/*
 * Shows the saved versions of reports in a grid grouped by report, and lets the user view, edit,
 * restore, copy to a new report or delete the selected version. The constructor stores the shared
 * objects, localizes the menu, builds the context menus and then the grid. Shown loads the rows
 * through LoadHistory, which rebuilds a DataTable from _App.ReportVersions on every call. The row
 * menu and the ellipsis button both pick a menu list from the version's Standard and OnQuery
 * flags, and every action finds its version through GetSelectedReport. Restore and save-as-new set
 * a flag the caller can read through RefreshReportsView, and the form's position and size are kept
 * in the user settings between openings.
 */
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraSplashScreen;
using TelneVia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelviNix.Properties;

namespace MelviNix
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class ReportsHistoryView : Form
    {
        private const Boolean ALLOW_CASCADE_COPY_HISTORY = false;
        
        /// <summary>
        /// Static, so each new instance overwrites the application and context seen by any other
        /// instance of this form that is still open.
        /// </summary>
        private static EVTAFENApplication _App;
        private static Context _Context;
        private LicenseCheckerClientNET.Utils _lcUtils;

        private Localizer _Localizer;
        /// <summary>
        /// Report to show: -1 lists the versions of every report; any other value keeps only the
        /// versions whose ReportID matches, and LoadHistory then expands all groups.
        /// </summary>
        private int _ReportID;

        /// <summary>
        /// Row limit handed to the limited run and editor actions and shown in their captions; a
        /// negative value is shown as structure only by MenuLimitMessage.
        /// </summary>
        private readonly int iLimit = 0;
        private Report _Report;

        /// <summary>
        /// Makes the report read errors appear once per form instance, even though LoadHistory runs
        /// again after every refresh, restore, copy and delete.
        /// </summary>
        private Boolean bErrorAlreadyShown = false;

        /// <summary>
        /// Set to true only after a version has been restored or copied to a new report, so the
        /// caller knows the report list has changed.
        /// </summary>
        private Boolean bRefreshReportsView = false;

        private GridControl grd;
        private GridView grdinfo;
        /// <summary>
        /// Menu items for each kind of version; the same DXMenuItem objects are shared between
        /// several lists and are added again each time a menu opens.
        /// </summary>
        private Dictionary<ActionMenuType, List<DXMenuItem>> menuItems;
        /// <summary>
        /// Holds the two limited items (run and editor) so their captions can be rebuilt from
        /// iLimit.
        /// </summary>
        private DXMenuItem[] variableRowMenuItems;

        /// <summary>
        /// numero di versioni visualizzate
        /// </summary>
        public int Count
        {
            get
            {
                // Rows currently in the view as the grid counts them, so it follows the
                // auto-filter and the grouping rather than the size of the DataTable.
                return grdinfo.RowCount;
            }
        }

        /// <summary>
        /// Constructor class
        /// </summary>
        /// <param name="a_App"></param>
        /// <param name="a_Context"></param>
        /// <param name="a_Localizer"></param>
        /// <param name="a_lcUtils"></param>
        /// <param name="a_ID"></param>
        /// <param name="a_Report"></param>
        /// <param name="a_iLimit"></param>
        public ReportsHistoryView(EVTAFENApplication a_App, Context a_Context, Localizer a_Localizer, LicenseCheckerClientNET.Utils a_lcUtils, int a_ID, Report a_Report, int a_iLimit)
        {
            // Every field is set before InitializeComponent and the builders below, because
            // CreateContextMenuRow reads _Localizer, _Context, _lcUtils and iLimit; _Report is set
            // later because only the actions use it.
            _App = a_App;
            _Context = a_Context;
            _Localizer = a_Localizer;
            _lcUtils = a_lcUtils;
            _ReportID = a_ID;
            iLimit = a_iLimit;

            InitializeComponent();

            InitMenu();

            CreateGridView();
            
            Text = _Localizer["Storico"] + " | " + _Localizer["MelviNix"];
            _Report = a_Report;

            ResumeLayout(false);
        }

        private void ReportsHistoryView_Load(object sender, EventArgs e)
        {
            // A saved location is used only if both coordinates are non-zero; for example (0, 150)
            // is ignored and the default location stays.
            var point = Settings.Default.ReportsHistoryViewLocation;

            if (point.X != 0 && point.Y != 0)
            {
                Location = point;
            }

            // A size is used only when both sides are positive, so an empty setting on first use
            // leaves the designer size of 900 by 600.
            var size = Settings.Default.ReportsHistoryViewSize;

            if (size.Width > 0 && size.Height > 0)
            {
                Size = size;
            }
            
            // Called after the saved location and size have both been applied, so it works on the
            // final bounds.
            ScreenOperations.FitFormToScreen(this);
        }

        private void ReportsHistoryView_Shown(object sender, EventArgs e)
        {
            // Rows are loaded here rather than in the constructor, so the form is already visible
            // behind the wait form; LoadHistory catches its own exceptions, so the wait form is
            // closed in every case.
            SplashScreenManager.ShowDefaultWaitForm(_Localizer["Attendere"], _Localizer["caricamento_in_corso"]);
            LoadHistory(true);
            SplashScreenManager.CloseDefaultWaitForm();
        }

        void Grdinfo_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            var view = sender as GridView;
            if (view.IsFilterRow(e.RowHandle))
            {
                if (e.Column.FieldName.Equals("ImageReport"))
                {
                    e.CellValue = string.Empty;
                    e.Handled = true;
                }
            }
        }

        void Grdinfo_DoubleClick(object sender, EventArgs e)
        {
            // Hit-tests the current mouse position because the DoubleClick event carries no
            // coordinates.
            var view = (GridView)sender;
            var pt = view.GridControl.PointToClient(Control.MousePosition);
            var info = view.CalcHitInfo(pt);
            // Double clicks on the auto-filter row or on a group header do nothing.
            if (view.IsFilterRow(info.RowHandle) || view.IsGroupRow(info.RowHandle))
            {
                return;
            }
            
            // Negative handles, such as headers or empty space, are also ignored, so only data
            // rows go on to run.
            if (info.RowHandle < 0)
            {
                return;
            }
            
            // Double click runs with the row limit, the same as the limited view item of the menu.
            RunL0();
        }

        void Grdinfo_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Only clicks inside a row get the action items; column and empty-area menus stay as
            // the grid builds them.
            if (e.HitInfo.InRow)
            {
                if (e.Menu == null) return;
                var view = (GridView)sender;
                if (view.IsFilterRow(e.HitInfo.RowHandle)) return;
                // Focuses the clicked row before the version is read, so the items act on that row
                // and not on the one focused earlier.
                view.FocusedRowHandle = e.HitInfo.RowHandle;
                var v = _App.ReportVersions.GetItemByID(GetSelectedReport(view));
                var type = ActionMenuType.None;
                // A version counts as Standard if it is marked so itself or if its current report
                // is; when the report no longer exists the ?? makes that half false.
                if (v.Standard || (_App.Reports.GetItemByID(v.ReportID)?.Standard ?? false))
                {
                    type |= ActionMenuType.Standard;
                }
                if (v.IsOnQuery)
                {
                    type |= ActionMenuType.OnQuery;
                }
                // With neither flag set the kind becomes Regular; Standard, OnQuery and their
                // combination are looked up directly in menuItems, which has keys for all four
                // kinds.
                if (type == ActionMenuType.None)
                {
                    type = ActionMenuType.Regular;
                }
                // Items are added only when the grid's menu is a DXSubMenuItem; otherwise the cast
                // gives null and nothing is added.
                menuItems[type].ForEach(item => (e.Menu as DXSubMenuItem)?.Items.Add(item));
            }
        }

        void ActionButton_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Builds a column menu for the grid, empties its default items and fills it with the
            // same list the row menu would give, so this kind test must stay in step with
            // Grdinfo_PopupMenuShowing.
            var subItem = new GridViewColumnMenu(grdinfo);
            subItem.Init(grdinfo.FocusedColumn);
            subItem.Items.Clear();
            
            var v = _App.ReportVersions.GetItemByID(GetSelectedReport(grdinfo));
            var type = ActionMenuType.None;
            if (v.Standard || (_App.Reports.GetItemByID(v.ReportID)?.Standard ?? false))
            {
                type |= ActionMenuType.Standard;
            }
            if (v.IsOnQuery)
            {
                type |= ActionMenuType.OnQuery;
            }
            if (type == ActionMenuType.None)
            {
                type = ActionMenuType.Regular;
            }
            menuItems[type].ForEach(item => subItem.Items.Add(item));
            // The menu opens at the Location of the ButtonEdit that raised the click.
            subItem.Show((((DevExpress.XtraEditors.ButtonEdit)sender).Location));
        }

        
        void ItemRun_Click(object sender, EventArgs e)
        {
            Run();
        }

        void ItemRunL0_Click(object sender, EventArgs e)
        {
            RunL0();
        }

        void ItemOpenEditor_Click(object sender, EventArgs e)
        {
            OpenEditor();
        }

        void ItemOpenEditorL0_Click(object sender, EventArgs e)
        {
            OpenEditorL0();
        }

        void ItemRestoreVersion_Click(object sender, EventArgs e)
        {
            RestoreVersion();
        }

        void ItemSaveAsNewReport_Click(object sender, EventArgs e)
        {
            // Null version and false tell SaveVersionAsNewReport to read the version from the grid
            // selection.
            SaveVersionAsNewReport(null, false);
        }

        void ItemDelete_Click(object sender, EventArgs e)
        {
            Delete();
        }
        
        private void miRefreshHistory_Click(object sender, EventArgs e)
        {
            LoadHistory(true);
        }
        
        private void CreateGridView()
        {
            // The context menus are built first; they do not depend on the grid, which is created
            // right after.
            grd = new GridControl { Dock = DockStyle.Fill };
            CreateContextMenuRow();


            grdinfo = new GridView();
            grdinfo.OptionsView.ShowAutoFilterRow = true;
            grdinfo.OptionsView.WaitAnimationOptions = DevExpress.XtraEditors.WaitAnimationOptions.Indicator;
            grdinfo.OptionsView.ShowIndicator = false;
            grdinfo.OptionsBehavior.Editable = true;
            // Only the columns added below are shown; each one binds to the DataTable column with
            // the same FieldName set in LoadHistory.
            grdinfo.OptionsBehavior.AutoPopulateColumns = false;
            grdinfo.OptionsView.EnableAppearanceEvenRow = true;

            // The ellipsis column is the only editable one, which is what lets its button take
            // clicks; DisableTextEditor keeps the cell from accepting typed text.
            grdinfo.Columns.AddVisible("ActionButton", " ");
            var repositoryItemButtonEdit = new RepositoryItemButtonEdit();
            repositoryItemButtonEdit.Buttons.Clear();
            repositoryItemButtonEdit.Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis));
            repositoryItemButtonEdit.ButtonClick += ActionButton_ButtonClick;
            repositoryItemButtonEdit.TextEditStyle = TextEditStyles.DisableTextEditor;
            grd.RepositoryItems.Add(repositoryItemButtonEdit);
            grdinfo.Columns["ActionButton"].ColumnEdit = repositoryItemButtonEdit;
            grdinfo.Columns["ActionButton"].OptionsColumn.AllowEdit = true;
            grdinfo.Columns["ActionButton"].OptionsFilter.AllowFilter = false;
            grdinfo.Columns["ActionButton"].Width = 15;

            grdinfo.Columns.AddVisible("ID", "ID");
            grdinfo.Columns["ID"].MinWidth = 30;
            grdinfo.Columns["ID"].Width = 30;

            grdinfo.Columns.AddVisible("ReportID", _Localizer["ID_Report"]);
            grdinfo.Columns["ReportID"].MinWidth = 60;
            grdinfo.Columns["ReportID"].Width = 60;

            grdinfo.Columns.AddVisible("Report", _Localizer["Report"]);

            grdinfo.Columns.AddVisible("VersionName", _Localizer["Note_di_versione"]);

            grdinfo.Columns.AddVisible("Nome", _Localizer["Nome"]);

            grdinfo.Columns.AddVisible("Descrizione", _Localizer["Descrizione"]);

            grdinfo.Columns.AddVisible("Note", _Localizer["Note"]);

            grdinfo.Columns.AddVisible("Type", _Localizer["Tipologia"]);
            grdinfo.Columns["Type"].MinWidth = 55;
            grdinfo.Columns["Type"].Width = 55;

            grdinfo.Columns.AddVisible("Servizio", _Localizer["Servizio"]);
            // Added and then hidden; its filter condition is still set below.
            grdinfo.Columns["Servizio"].Visible = false;

            grdinfo.Columns.AddVisible("ClassCode", _Localizer["Codice_classe"]);
            grdinfo.Columns["ClassCode"].MinWidth = 75;
            grdinfo.Columns["ClassCode"].Width = 75;

            grdinfo.Columns.AddVisible("Classe", _Localizer["Nome_classe"]);

            grdinfo.Columns.AddVisible("TableName", _Localizer["Nome_tabella"]);

            grdinfo.Columns.AddVisible("DataOra", _Localizer["Data_e_ora"]);
            grdinfo.Columns["DataOra"].MinWidth = 115;
            grdinfo.Columns["DataOra"].Width = 115;
            grdinfo.Columns["DataOra"].DisplayFormat.FormatType = FormatType.DateTime;

            grdinfo.Columns.AddVisible("Operazione", _Localizer["Operazione"]);

            grdinfo.Columns.AddVisible("UtentePC", _Localizer["Utente"]);

            grdinfo.Columns.AddVisible("Enabled", _Localizer["Attivo"]);
            grdinfo.Columns["Enabled"].MinWidth = 40;
            grdinfo.Columns["Enabled"].Width = 40;

            grdinfo.Columns.AddVisible("Standard", _Localizer["Standard"]);
            grdinfo.Columns["Standard"].MinWidth = 80;
            grdinfo.Columns["Standard"].Width = 80;

            grdinfo.Columns.AddVisible("Codice", _Localizer["Codice"]);

            // Every other column is made read-only, so only the action button reacts to the mouse.
            grdinfo.Columns.ForEach(x => {
                if (x.FieldName != "ActionButton")
                {
                    x.OptionsColumn.AllowEdit = false;
                }
            });
            
            // These columns filter by substring, so typing "abc" in the filter row keeps every
            // value that contains it anywhere.
            grdinfo.Columns["VersionName"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            grdinfo.Columns["Nome"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            grdinfo.Columns["Type"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            grdinfo.Columns["Servizio"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            grdinfo.Columns["ClassCode"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            grdinfo.Columns["Classe"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            grdinfo.Columns["TableName"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            grdinfo.Columns["Descrizione"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            grdinfo.Columns["Report"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            grdinfo.Columns["UtentePC"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;

            // Grouping uses the Report field, which holds the ReportID, so versions of the same
            // report share a group even if the report was renamed.
            grdinfo.Columns["Report"].Group();

            // The lookup turns the ReportID stored in the Report column into the name text; its
            // DataSource is filled by LoadHistory.
            var repositoryItemLookUpEdit = new RepositoryItemLookUpEdit();

            repositoryItemLookUpEdit.DisplayMember = "Name";
            repositoryItemLookUpEdit.ValueMember = "ReportID";
            grdinfo.Columns["Report"].ColumnEdit = repositoryItemLookUpEdit;
            grd.RepositoryItems.Add(repositoryItemLookUpEdit);

            // Uses only the value text for the group header, so it shows the lookup name without
            // the column caption in front.
            grdinfo.CustomDrawGroupRow += (sender, e) => {
                if (e.Info is GridGroupRowInfo info)
                {
                    info.GroupText = info.GroupValueText;
                }
            };
            grdinfo.CustomDrawCell += Grdinfo_CustomDrawCell;
            grdinfo.PopupMenuShowing += Grdinfo_PopupMenuShowing;
            grdinfo.DoubleClick += Grdinfo_DoubleClick;

            grd.MainView = grdinfo;

            container.ContentPanel.Controls.Add(grd);
        }
        
        private void CreateContextMenuRow()
        {
            //Create the array and fill it with the submenu items

            // Visualizza - SUB
            var itemView_b = new DXMenuItem(_Localizer["Visualizza_2"], ItemRun_Click, Resources.business_report);
            // The limited items get a Tag so UpdateLimitContextMenu can find them again in
            // variableRowMenuItems.
            var itemView_bL0 = new DXMenuItem(MenuLimitMessage("Visualizza_2",iLimit), ItemRunL0_Click, Resources.business_reportL0);
            itemView_bL0.Tag = "RunL0";
            var itemView = new DXSubMenuItem(_Localizer["Visualizza_2"])
            {
                Image = Resources.business_report,
                Items = { itemView_b, itemView_bL0 }
            };

            // Apri Editor - SUB
            var itemOpenEditor_b = new DXMenuItem(_Localizer["Apri_Editor"], ItemOpenEditor_Click, Resources.business_report_edit);
            var itemOpenEditor_bL0 = new DXMenuItem(MenuLimitMessage("Apri_Editor",iLimit), ItemOpenEditorL0_Click, Resources.business_report_editL0);
            itemOpenEditor_bL0.Tag = "OpenEditorL0";
            var itemOpenEditor = new DXSubMenuItem(_Localizer["Editor"])
            {
                Image = Resources.business_report_edit,
                Items = { itemOpenEditor_b, itemOpenEditor_bL0 }
            };

            // Ripristina Versione / Salva v. come Nuovo Report - SUB
            var itemRestoreVersion = new DXMenuItem(_Localizer["Ripristina_Versione"], ItemRestoreVersion_Click, Resources.business_report_history);
            var itemSaveAsNewReport = new DXMenuItem(_Localizer["Salva_come_Nuovo_Report"], ItemSaveAsNewReport_Click, Resources.business_report_history);
            var itemMenuNewReport = new DXSubMenuItem(_Localizer["Versione"])
            {
                Image = Resources.business_report_history,
                Items = { itemRestoreVersion, itemSaveAsNewReport }
            };

            // Elimina
            var itemDelete = new DXMenuItem(_Localizer["Elimina"], ItemDelete_Click, Resources.business_report_delete);

            // Only these two captions depend on iLimit.
            variableRowMenuItems = new DXMenuItem[]{ itemView_bL0, itemOpenEditor_bL0 };
            
            menuItems = new Dictionary<ActionMenuType, List<DXMenuItem>>();
            // In read-only mode every kind gets only viewing items, and on-query versions lose the
            // limited variant.
            if (_Context._IsReadOnly)
            {
                var lstMenuRegular = new List<DXMenuItem>{ itemView_b, itemView_bL0 };
                var lstMenuRegularOnQuery = new List<DXMenuItem>{ itemView_b };
                menuItems.Add(ActionMenuType.Regular, lstMenuRegular);
                menuItems.Add(ActionMenuType.Standard, lstMenuRegular);
                menuItems.Add(ActionMenuType.OnQuery, lstMenuRegularOnQuery);
                menuItems.Add(ActionMenuType.StandardOnQuery, lstMenuRegularOnQuery);
            }
            else
            {
                // Admin lists give the view and editor submenus, the version submenu and delete;
                // the on-query admin list uses the plain view and editor items instead of their
                // submenus.
                var lstMenuRegularAdmin = new List<DXMenuItem>{ itemView, itemOpenEditor, itemMenuNewReport, itemDelete };
                var lstMenuRegularOnQueryAdmin = new List<DXMenuItem> { itemView_b, itemOpenEditor_b, itemMenuNewReport, itemDelete };
                var lstMenuRegularUser = new List<DXMenuItem> { itemView_b, itemView_bL0 };
                var lstMenuRegularOnQueryUser = new List<DXMenuItem> { itemView_b };
                // A user counts as admin only when the licence login succeeded and the Admin
                // module is enabled.
                var lstMenuRegular = _lcUtils.IsLoginOk() && _lcUtils.IsModuleEnabled("Admin") ? lstMenuRegularAdmin : lstMenuRegularUser;
                var lstMenuRegularOnQuery = _lcUtils.IsLoginOk() && _lcUtils.IsModuleEnabled("Admin") ? lstMenuRegularOnQueryAdmin : lstMenuRegularOnQueryUser;
                // Regular and OnQuery get the admin lists directly; only Standard and
                // StandardOnQuery depend on the admin check above.
                menuItems.Add(ActionMenuType.Regular, lstMenuRegularAdmin);
                menuItems.Add(ActionMenuType.Standard, lstMenuRegular);
                menuItems.Add(ActionMenuType.OnQuery, lstMenuRegularOnQueryAdmin);
                menuItems.Add(ActionMenuType.StandardOnQuery, lstMenuRegularOnQuery);
            }

            UpdateLimitContextMenu();
        }

        private string MenuLimitMessage(string idMessage, int iLimit)
        {
            if (iLimit >= 0)
            {
                // With iLimit 100 the caption is the message, a dash, the localized row text and
                // 100; zero also takes this branch and shows 0.
                return string.Format("{0} - {1} {2}", _Localizer[idMessage], _Localizer["num_righe"], iLimit.ToString());
            }
            else
            {
                // Any negative limit, such as -1, shows the message and the localized
                // structure-only text instead of a number.
                return string.Format("{0} - {1}", _Localizer[idMessage], _Localizer["Solo_struttura"]);
            }
        }

        private void InitMenu()
        {
            miView.Text = _Localizer["Visualizza_1"];
            miRefreshHistory.Text = _Localizer["Ricarica_Storico"];
        }

        private void UpdateLimitContextMenu()
        {
            // Finds the item by its Tag, treating a missing Tag as an empty string;
            // SingleOrDefault throws if two items carry the same Tag.
            var runL0DxMenuItem = variableRowMenuItems.SingleOrDefault(x => ((x.Tag ?? "") as string) == "RunL0");
            if(runL0DxMenuItem != null)
            {
                runL0DxMenuItem.Caption = MenuLimitMessage("Visualizza_2", iLimit);
            }
            // The same variable is reused for the editor item.
            runL0DxMenuItem = variableRowMenuItems.SingleOrDefault(x => ((x.Tag ?? "") as string) == "OpenEditorL0");
            if (runL0DxMenuItem != null)
            {
                runL0DxMenuItem.Caption = MenuLimitMessage("Apri_Editor", iLimit);
            }
        }

        protected void LoadHistory(bool bSelectFocusedRow)
        {
            // Clears the version collection first, then reads _App.ReportVersions again both for
            // the lookup entries and for the rows.
            _App.ReportVersions.Clear();
            var lGroupExpand = new List<int>();
            var indexFocusRow = -1;

            // Column names match the grid FieldNames, and ID must stay the first column because
            // GetSelectedReport reads item 0 of the DataRow.
            var dtReports = new DataTable();
            dtReports.Columns.Add("ID", typeof(int));
            dtReports.Columns.Add("ReportID", typeof(int));
            dtReports.Columns.Add("Report");
            // Never filled in the loop below; it exists only so the grid column has a field to
            // bind to.
            dtReports.Columns.Add("ActionButton", typeof(RepositoryItemButtonEdit));
            dtReports.Columns.Add("VersionName");
            dtReports.Columns.Add("Nome");
            dtReports.Columns.Add("Type");
            dtReports.Columns.Add("Servizio");
            dtReports.Columns.Add("ClassCode");
            dtReports.Columns.Add("Classe");
            dtReports.Columns.Add("TableName");
            dtReports.Columns.Add("Descrizione");
            dtReports.Columns.Add("Note");
            dtReports.Columns.Add("DataOra", typeof(DateTime));
            dtReports.Columns.Add("Operazione");
            dtReports.Columns.Add("UtentePC");
            dtReports.Columns.Add("Enabled", typeof(Boolean));
            dtReports.Columns.Add("Standard", typeof(Boolean));
            dtReports.Columns.Add("Codice");
            DataRow dtRow;

            try
            {
                var reportVersions = _App.ReportVersions;
                var groupLookupDataSource = new DataTable();
                groupLookupDataSource.Columns.Add("ReportID");
                groupLookupDataSource.Columns.Add("Name");
                // ReportID is the primary key, so adding a second row with the same ID throws,
                // which the catch below turns into a message.
                groupLookupDataSource.PrimaryKey = groupLookupDataSource.PrimaryKey
                    .Append(groupLookupDataSource.Columns["ReportID"]).ToArray();
                foreach (EVTAFENReport rep in _App.Reports)
                {
                    var rowLookupDataSource = groupLookupDataSource.NewRow();
                    rowLookupDataSource["ReportID"] = rep.ID;
                    // One lookup entry per existing report; report 7 named Sales shows as " Sales
                    // (ID: 7)" with a leading space.
                    rowLookupDataSource["Name"] = string.Format(" {0} (ID: {1})", rep.Name, rep.ID);
                    groupLookupDataSource.Rows.Add(rowLookupDataSource);
                }
                // Adds entries for versions whose report is gone (a DELETE record or a missing
                // class or table) and which have no entry yet. The Where is evaluated lazily while
                // rows are added, so if two such versions share ReportID 42 the second one already
                // finds the row added for the first and is skipped.
                foreach(EVTAFENReportVersion reportVersion in _App.ReportVersions.Where(rv => (rv.Operazione == "DELETE" || rv.MissingClassOrTable) && 
                    !groupLookupDataSource.AsEnumerable().Any(rep => Convert.ToInt32(rep["ReportID"]) == rv.ReportID)))
                {
                    var rowLookupDataSource = groupLookupDataSource.NewRow();
                    rowLookupDataSource["ReportID"] = reportVersion.ReportID;
                    // These entries carry the localized deleted mark before the name, for example
                    // "(Eliminato) Sales (ID: 42)" with the text from the localizer.
                    rowLookupDataSource["Name"] = string.Format("({0}) {1} (ID: {2})", _Localizer["Eliminato"], reportVersion.Name, reportVersion.ReportID);
                    groupLookupDataSource.Rows.Add(rowLookupDataSource);
                }
                (grdinfo.Columns["Report"].ColumnEdit as RepositoryItemLookUpEdit).DataSource = groupLookupDataSource;

                foreach (var r in reportVersions)
                {
                    // -1 keeps every version; any other value keeps only that report's versions.
                    if (_ReportID == -1 || _ReportID == r.ReportID)
                    {
                        dtRow = dtReports.NewRow();
                        dtRow["ID"] = r.ID;
                        dtRow["ReportID"] = r.ReportID;
                        // The Report column also holds the ReportID; the lookup shows it as the
                        // name and the grouping uses it.
                        dtRow["Report"] = r.ReportID;
                        dtRow["VersionName"] = r.VersionName;
                        dtRow["Nome"] = r.Name;
                        // A simple version on a query is shown as on-query, any other simple one
                        // as simple, and every non-simple one as advanced.
                        dtRow["Type"] = r.Simple ? (r.IsOnQuery ? _Localizer["Su_query"] : _Localizer["Semplice"]) : _Localizer["Avanzato"];
                        if (r.Simple)
                        {
                            // Simple versions have only a table, and a missing table shows the
                            // localized placeholder.
                            dtRow["TableName"] = r.Table?.Name ?? _Localizer["Tabella_mancante"];
                        }
                        else
                        {
                            // Advanced versions take service, class and table from their class; a
                            // missing class gives placeholders for both class and table.
                            dtRow["Servizio"] = r.Service;
                            dtRow["ClassCode"] = r.ClassCode;
                            dtRow["Classe"] = r.Class?.Description ?? _Localizer["Classe_mancante"];
                            dtRow["TableName"] = r.Class?.TableName ?? _Localizer["Tabella_mancante"];
                        }
                        dtRow["Descrizione"] = r.Description;
                        dtRow["Note"] = r.Note;
                        dtRow["DataOra"] = r.DataOra;
                        dtRow["Operazione"] = r.Operazione;
                        dtRow["UtentePC"] = r.UtentePC;
                        dtRow["Enabled"] = r.Enabled;
                        dtRow["Standard"] = r.Standard;
                        dtRow["Codice"] = r.Codice;

                        dtReports.Rows.Add(dtRow);
                    }
                }

                // Captures the focused handle and the expanded group handles before the new
                // DataSource resets the view.
                CaricaVisualizzazioneGriglia(ref indexFocusRow, ref lGroupExpand);
                
                grd.DataSource = dtReports;

                // Expands again the handles recorded before binding; these are positions, not
                // report IDs, so after rows are added or removed they can match other rows.
                foreach (int riga in lGroupExpand)
                {
                    grdinfo.ExpandGroupRow(riga);
                }
                // Focus is restored by handle as well, so the row at the same position is focused,
                // whichever version that now is.
                if (bSelectFocusedRow) grdinfo.FocusedRowHandle = indexFocusRow;

                // Read errors from the reports collection are shown at most once per form
                // instance.
                if (!bErrorAlreadyShown && _App.Reports.GetErrors().Length > 0)
                {
                    MessageBox.Show(_App.Reports.GetErrors(),
                        _Localizer["errore_lettura_report"],
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    bErrorAlreadyShown = true;
                }

                // In single-report mode every group is expanded after binding.
                if (_ReportID != -1) grdinfo.ExpandAllGroups();
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message);
            }
        }
        
        private void CaricaVisualizzazioneGriglia(ref int indexFocusRow, ref List<int> lGroupExpand)
        {         
            // Called before the new DataSource is set, so it reads the state of the grid as it was
            // shown until now.
            indexFocusRow = grdinfo.FocusedRowHandle;

            //salvo le posizioni di espansione delle righe di gruppo
            for (var i = 1; i <= grdinfo.RowCount; i++)
            {
                // Keeps each handle from 1 to RowCount that gives a group value and is expanded.
                if (((GridView)grd.MainView).GetGroupRowValue(i) != null &&
                    ((GridView)grd.MainView).GetRowExpanded(i))
                {
                    lGroupExpand.Add(i);
                }
            }
        }
        
        private void Run()
        {
            var iID = GetSelectedReport(grdinfo);
            // -1 means no row is selected, so nothing happens and no wait form is shown.
            if (iID == -1) return;
            var bSplashOpened = false;

            try
            {
                var reportVersion = EVTAFENReportVersions.GetReportVersion(_App, iID);
                // Versions whose class or table is missing can only be deleted, so the run stops
                // before the wait form opens.
                if (reportVersion.MissingClassOrTable)
                {
                    MessageBox.Show(_Localizer["classe_o_tabella_non_presente_nel_database_solo_eliminazione"]);
                    return;
                }

                SplashScreenManager.ShowDefaultWaitForm(_Localizer["Attendere"], _Localizer["caricamento_in_corso"]);
                // Set only after the wait form opens, so the close below runs only when it is
                // really open, also after an exception.
                bSplashOpened = true;
                // Passes -1 as the limit, where RunL0 passes iLimit.
                _Report.RunReportVersion(reportVersion, -1);
            }
            catch (EVTAFENException caught)
            {
                // For this exception type the message shown is the one from EVTAFENInnerException.
                MessageBox.Show(caught.EVTAFENInnerException.Message, _Localizer["Errore"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message, _Localizer["Errore"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (bSplashOpened)
            {
                SplashScreenManager.CloseDefaultWaitForm();
            }
        }

        private void RunL0()
        {
            var iID = GetSelectedReport(grdinfo);
            if (iID == -1) return;
            var bSplashOpened = false;

            try
            {
                EVTAFENReportVersion reportVersion = EVTAFENReportVersions.GetReportVersion(_App, iID);
                if (reportVersion.MissingClassOrTable)
                {
                    MessageBox.Show(_Localizer["classe_o_tabella_non_presente_nel_database_solo_eliminazione"]);
                    return;
                }

                SplashScreenManager.ShowDefaultWaitForm(_Localizer["Attendere"], _Localizer["caricamento_in_corso"]);
                bSplashOpened = true;
                // Same steps as Run, but the stored row limit is passed on.
                _Report.RunReportVersion(reportVersion, iLimit);
            }
            catch (EVTAFENException caught)
            {
                MessageBox.Show(caught.EVTAFENInnerException.Message, _Localizer["Errore"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message, _Localizer["Errore"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (bSplashOpened)
            {
                SplashScreenManager.CloseDefaultWaitForm();
            }
        }

        private void OpenEditor()
        {
            var iID = GetSelectedReport(grdinfo);
            if (iID == -1) return;
            var bSplashOpened = false;

            try
            {
                var reportVersion = EVTAFENReportVersions.GetReportVersion(_App, iID);
                if (reportVersion.MissingClassOrTable)
                {
                    MessageBox.Show(_Localizer["classe_o_tabella_non_presente_nel_database_solo_eliminazione"]);
                    return;
                }

                SplashScreenManager.ShowDefaultWaitForm(_Localizer["Attendere"], _Localizer["caricamento_in_corso"]);
                bSplashOpened = true;
                // Opens the editor for the version with -1 as the limit, where OpenEditorL0 passes
                // iLimit.
                _Report.OpenEditorForReportVersion(reportVersion, -1);
            }
            catch (EVTAFENException caught)
            {
                MessageBox.Show(caught.EVTAFENInnerException.Message, _Localizer["Errore"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message, _Localizer["Errore"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (bSplashOpened)
            {
                SplashScreenManager.CloseDefaultWaitForm();
            }
        }

        private void OpenEditorL0()
        {
            var iID = GetSelectedReport(grdinfo);
            if (iID == -1) return;
            var bSplashOpened = false;

            try
            {
                EVTAFENReportVersion reportVersion = EVTAFENReportVersions.GetReportVersion(_App, iID);
                if (reportVersion.MissingClassOrTable)
                {
                    MessageBox.Show(_Localizer["classe_o_tabella_non_presente_nel_database_solo_eliminazione"]);
                    return;
                }

                SplashScreenManager.ShowDefaultWaitForm(_Localizer["Attendere"], _Localizer["caricamento_in_corso"]);
                bSplashOpened = true;
                // Same steps as OpenEditor, but the stored row limit is passed on.
                _Report.OpenEditorForReportVersion(reportVersion, iLimit);
            }
            catch (EVTAFENException caught)
            {
                MessageBox.Show(caught.EVTAFENInnerException.Message, _Localizer["Errore"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message, _Localizer["Errore"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (bSplashOpened)
            {
                SplashScreenManager.CloseDefaultWaitForm();
            }
        }

        /// <summary>
        /// Ripristinare la versione selezionata
        /// </summary>
        private void RestoreVersion()
        {
            // The question is asked before the selection is read, so with no row selected a Yes
            // still ends without doing anything.
            if (MessageBox.Show(_Localizer["q_ripristinare_versione_selezionata"],
                _Localizer["Ripristina_Versione"],
                MessageBoxButtons.YesNo) == DialogResult.No)
                return;

            var bSplashOpened = false;
            try
            {
                var iID = GetSelectedReport(grdinfo);
                if (iID == -1) return;

                EVTAFENReportVersion a_reportVersion = EVTAFENReportVersions.GetReportVersion(_App, iID);
                if (a_reportVersion.MissingClassOrTable)
                {
                    MessageBox.Show(_Localizer["classe_o_tabella_non_presente_nel_database_solo_eliminazione"]);
                    return;
                }

                EVTAFENReport report = _App.Reports.GetItemByID(a_reportVersion.ReportID);

                // A version with an empty Report string has no layout to restore, so the restore
                // stops here.
                if (string.IsNullOrEmpty(a_reportVersion.Report))
                {
                    MessageBox.Show(_Localizer["errore_manca_parte_grafica"]);
                    return;
                }
                
                // When the report no longer exists the version is copied into a new report, with
                // the restore flag set so history, parameters and queries follow it.
                if (report == null)
                {
                    SaveVersionAsNewReport(a_reportVersion, true);
                }
                else
                {
                    SplashScreenManager.ShowDefaultWaitForm(_Localizer["Attendere"], _Localizer["ripristino_in_corso"]);
                    bSplashOpened = true;
                    RestoreReportVersion oRestoreReportVersion = new RestoreReportVersion(_Localizer);
                    // The wait form is already open behind this dialog; on Cancel it is closed
                    // here, because the return skips the close at the end.
                    if (oRestoreReportVersion.ShowDialog(this) == DialogResult.Cancel)
                    {
                        SplashScreenManager.CloseDefaultWaitForm();
                        return;
                    }
                    bool bSaveHistory = oRestoreReportVersion.SaveHistory;
                    string sVersionName = oRestoreReportVersion.VersionName;

                    // The user recorded is "ACAD" when the context says the call comes from ACAD,
                    // otherwise the licence user name.
                    report.RestoreVersion(a_reportVersion, bSaveHistory, sVersionName, _Context._FromAcad ? "ACAD" : _lcUtils.Common.UserName);
                    // The report is fetched again by ID after the restore, and the history entry
                    // is written on that object.
                    report = _App.Reports.GetItemByID(a_reportVersion.ReportID);
                    // The RESTORE entry uses the VersionName of the restored version, not the name
                    // typed in the dialog.
                    report.SaveToHistory(a_reportVersion.VersionName, _Context._FromAcad ? "ACAD" : _lcUtils.Common.UserName, "RESTORE");
                    LoadHistory(true);
                    bRefreshReportsView = true;
                }
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message);
            }
            if (bSplashOpened)
            {
                SplashScreenManager.CloseDefaultWaitForm();
            }
        }

        /// <summary>
        /// Salvare la versione selezionata come nuovo report
        /// </summary>
        private void SaveVersionAsNewReport(EVTAFENReportVersion a_reportVersion = null, bool a_bFromRestore = false)
        {
            // _ClassCode is overwritten below for the wizard, so it is saved here and put back
            // after the try/catch block; the other context fields keep the copied values.
            var sClassCode = _Context._ClassCode;
            var bSplashOpened = false;

            // Coming from RestoreVersion, the user is first told that the report was missing and a
            // new one is created.
            if (a_bFromRestore)
            {
                MessageBox.Show(_Localizer["report_non_esiste_creato_nuovo"], _Localizer["Report_mancante"], MessageBoxButtons.OK);
            }

            try
            {
                // Only the menu path reads the selection and checks for a missing class or table;
                // the restore path has already checked the version it passes in.
                if (!a_bFromRestore)
                {
                    var iID = GetSelectedReport(grdinfo);
                    if (iID == -1) return;
                    
                    a_reportVersion = EVTAFENReportVersions.GetReportVersion(_App, iID);
                    if (a_reportVersion.MissingClassOrTable)
                    {
                        MessageBox.Show(_Localizer["classe_o_tabella_non_presente_nel_database_solo_eliminazione"]);
                        return;
                    }
                }
                // Without a layout in the version there is nothing to copy, so no report is
                // created.
                if (string.IsNullOrEmpty(a_reportVersion.Report))
                {
                    MessageBox.Show(_Localizer["errore_manca_parte_grafica"]);
                    return;
                }

                // Fills the context from the version so the properties wizard, which gets
                // _Context, starts from these values; they are read back after it closes.
                _Context._ProjectName = a_reportVersion.Name;
                _Context._Simple = a_reportVersion.Simple;
                // Simple versions have a table and no class code, advanced ones the other way
                // round.
                _Context._ClassCode = a_reportVersion.Simple ? "" : a_reportVersion.ClassCode;
                _Context._TableName = a_reportVersion.Simple ? a_reportVersion.TableName : "";
                _Context._Description = a_reportVersion.Description;
                _Context._Note = a_reportVersion.Note;
                _Context._Enabled = a_reportVersion.Enabled;
                _Context._IsOnQuery = a_reportVersion.IsOnQuery;
                _Context._Standard = a_reportVersion.Standard;
                _Context._Codice = a_reportVersion.Codice;

                var pages = new WizardPage[]
                {
                    new ReportPropertiesPage(_lcUtils, false, false, true)
                };
                var wizard = new WizardSheet(_App, _Context, _Localizer) 
                {
                    Pages = { pages[0] },
                    Text = _Localizer["Nuovo"]
                };
                // Anything but OK leaves without creating a report.
                if (wizard.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                SplashScreenManager.ShowDefaultWaitForm(_Localizer["Attendere"], _Localizer["creazione_report_in_corso"]);
                bSplashOpened = true;

                var sProjectName = _Context._ProjectName;
                // Single quotes are doubled, so a description it's becomes it''s; the note is
                // passed on unchanged.
                var sDescription = _Context._Description.Replace("'", "''");
                var sNote = _Context._Note;
                var bEmptyReport = false;
                    // Remembers whether there were no reports before the new one is created; this
                    // is used together with the count check after creation.
                    if (_App.Reports.Count == 0)
                {
                    bEmptyReport = true;
                }

                EVTAFENReport rNew;
                // On-query versions are created from layout and settings only; the other two kinds
                // also pass the version's columns and links, with the table for simple ones and
                // the class for advanced ones.
                if (a_reportVersion.IsOnQuery)
                {
                    rNew = EVTAFENReport.CreateReportOnQuery(_App, sProjectName, sDescription,
                        a_reportVersion.Report, a_reportVersion.Layout, 0,
                        _Context._FromAcad ? "ACAD" : _lcUtils.Common.UserName, false, "", a_reportVersion.Enabled, a_reportVersion.Standard,
                        a_reportVersion.Codice, sNote);
                }
                else
                {
                    MDBCollection<MDBColumn> EVTAFENColumn = a_reportVersion.Columns;
                    Dictionary<EVTAFENLink, List<EVTAFENColumn>> dictionaryLink = a_reportVersion.dcLink;
                    if (a_reportVersion.Simple)
                    {
                        rNew = EVTAFENReport.CreateSimpleReport(_App, a_reportVersion.Table, EVTAFENColumn, dictionaryLink, sProjectName, sDescription,
                            a_reportVersion.Report, a_reportVersion.Layout, 0, string.Empty,
                            _Context._FromAcad ? "ACAD" : _lcUtils.Common.UserName, false, "", a_reportVersion.Enabled, a_reportVersion.Standard,
                            a_reportVersion.Codice, sNote);
                    }
                    else
                    {
                        rNew = EVTAFENReport.CreateReport(_App, a_reportVersion.Class, EVTAFENColumn, dictionaryLink, sProjectName, sDescription,
                            a_reportVersion.Report, a_reportVersion.Layout, 0, string.Empty,
                            _Context._FromAcad ? "ACAD" : _lcUtils.Common.UserName, false, "", a_reportVersion.Enabled, a_reportVersion.Standard,
                            a_reportVersion.Codice, sNote);
                    }
                }
                
                // When there were no reports before and there are two afterwards, Delete(1) is
                // called on the collection.
                if (bEmptyReport && _App.Reports.Count == 2)
                {
                    _App.Reports.Delete(1);
                }
                
                // For a restore, history, parameters and queries move from the old ReportID to the
                // new one with false as the last argument, and a RESTORE entry is written on the
                // new report.
                if (a_bFromRestore)
                {
                    EVTAFENReportVersions.MoveHistoryToReport(_App, a_reportVersion.ReportID, rNew.ID);
                    EVTAFENReportParameters.MoveParameters(_App, a_reportVersion.ReportID, rNew.ID, false);
                    if (a_reportVersion.IsOnQuery)
                    {
                        EVTAFENReportQueries.MoveQueries(_App, a_reportVersion.ReportID, rNew.ID, false);
                    }
                    rNew.SaveToHistory(a_reportVersion.VersionName, _Context._FromAcad ? "ACAD" : _lcUtils.Common.UserName, "RESTORE");
                }
                else
                {
                    // For a plain copy only parameters and, for on-query versions, queries are
                    // handed over, with true as the last argument and no history entry.
                    EVTAFENReportParameters.MoveParameters(_App, a_reportVersion.ReportID, rNew.ID, true);
                    if (a_reportVersion.IsOnQuery)
                    {
                        EVTAFENReportQueries.MoveQueries(_App, a_reportVersion.ReportID, rNew.ID, true);
                    }
                }

                // Clears the cached reports so the new report is part of what LoadHistory and its
                // lookup read next.
                _App.Reports.Clear();
                LoadHistory(true);
                bRefreshReportsView = true;
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message);
            }
            if (bSplashOpened)
            {
                SplashScreenManager.CloseDefaultWaitForm();
            }
            _Context._ClassCode = sClassCode;
        }   
        
        /// <summary>
        /// Eliminare la versione selezionata
        /// </summary>
        private void Delete()
        {
            // The question is asked before the selection is read, as in RestoreVersion.
            if (MessageBox.Show(_Localizer["q_eliminare_versione_selezionata"],
                _Localizer["Elimina"],
                MessageBoxButtons.YesNo) == DialogResult.No)
                return;

            var bSplashOpened = false;

            try
            {
                var iID = GetSelectedReport(grdinfo);
                if (iID == -1) return;
                SplashScreenManager.ShowDefaultWaitForm(_Localizer["Attendere"], _Localizer["eliminazione_in_corso"]);
                bSplashOpened = true;
                // Deletes the version fetched by the selected ID, then reloads the grid so the
                // deleted row disappears.
                EVTAFENReportVersions.GetReportVersion(_App, iID).Delete();
                LoadHistory(true);
            }
            catch (Exception caught)
            {
                MessageBox.Show(caught.Message);
            }
            if (bSplashOpened)
            {
                SplashScreenManager.CloseDefaultWaitForm();
            }
        }
        
        #region GETTER E SETTER
        /// <summary>
        /// Static helper returning the ID of the first selected row, or -1 when no row is selected.
        /// </summary>
        private static int GetSelectedReport(GridView grvView)
        {
            int iIDReport = -1;
            if (grvView.SelectedRowsCount == 0)
                return iIDReport;

            // Reads item 0 of the DataRow, which is the ID column as created first in LoadHistory.
            if (grvView.SelectedRowsCount > 0)
                iIDReport = Convert.ToInt32(grvView.GetDataRow(grvView.GetSelectedRows()[0])[0]);

            return iIDReport;
        }
        
        #endregion GETTER E SETTER

        #region FINESTRA

        /// <summary>
        /// Rivisualizzare report
        /// </summary>
        public Boolean RefreshReportsView
        {
            // Read by the caller after the form closes to decide whether the report list must be
            // reloaded.
            get { return bRefreshReportsView; }
        }

        /// <summary>
        /// The values written here are the ones ReportsHistoryView_Load reads back, with its checks
        /// for zero coordinates and empty sizes.
        /// </summary>
        private void ReportsHistoryView_FormClosed(object sender, FormClosedEventArgs e)
        {
            //save the top left location of the form on close
            Settings.Default.ReportsHistoryViewLocation = Location;
            //save the form size on the user last exit
            Settings.Default.ReportsHistoryViewSize = Size;
            //save the changes into the settings
            Settings.Default.Save();
        }
        #endregion
    }        
}
