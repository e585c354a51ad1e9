/*
 * Shows a wizard page where a report's parameters are edited in a DevExpress grid bound to a
 * DataTable from the context's _ReportParameters. The constructor sets the modes. Edit mode ties
 * the page to an existing report id and shows Save. Value mode leaves only the value column
 * editable and blocks adding and deleting rows. A report id of 0 makes the page global. Init must
 * run once the page is hosted in a WizardSheet: it builds the grid, the menu strip and the row
 * menu items, then binds the table. ValidateData checks the cells against their declared types
 * before OnOK writes the table back, and rows flagged global stay locked unless the page itself is
 * global.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Extensions;
using TelneVia;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Cursor = System.Windows.Forms.Cursor;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.Utils.Menu;

using System.Xml.Linq;

namespace MelviNix {
    public partial class SetParametersPage : WizardPage {
        /// <summary>
        /// Non-modal window listing computed value tokens; null while closed, and reset by its own
        /// FormClosed handler, by OnOK and by WizardSheet_Closed.
        /// </summary>
        private SimpleGridForm m_frmDefaultValues;
        private GridControl m_Grid;
        private GridView m_GridView;
        private MenuStrip m_Menu;
        /// <summary>
        /// Row menu item sets: m_MenuItems holds duplicate and delete, m_MenuItemsForGlobal only
        /// duplicate, used for global rows shown on a non-global page.
        /// </summary>
        private DXMenuItem[] m_MenuItems, m_MenuItemsForGlobal;
        public bool m_bEditMode;
        private bool m_bValueMode;
        /// <summary>
        /// Set by RowChanged on the bound table and by row deletion; outside value mode a set flag
        /// makes ValidateData ask for confirmation before saving.
        /// </summary>
        private bool m_bDataChanged;
        private int m_ReportId;
        /// <summary>
        /// Lets InitMenu run its body once, so a second call adds no second menu strip.
        /// </summary>
        private bool m_bMenuInitialized;
        /// <summary>
        /// True only when the report id is 0; on such a page global rows can be edited and deleted,
        /// and the global column is hidden outside value mode.
        /// </summary>
        private bool m_bGlobal;

        /// <summary>
        /// reportId defaults to -1, so leaving it out gives a non-global page, while passing 0
        /// gives a global one.
        /// </summary>
        public SetParametersPage(bool a_bEditMode, int reportId = -1, bool a_bValueMode = false) {
            InitializeComponent();
            m_bEditMode = a_bEditMode;
            m_bValueMode = a_bValueMode;
            m_ReportId = reportId;
            m_bGlobal = reportId == 0;
        }

        /// <summary>
        /// Columns and editors are created before DataSource is set so they bind to the table's
        /// fields; ParentForm is cast to WizardSheet, so the page must already sit in one.
        /// </summary>
        public override void Init() {
            InitGrid();
            InitMenu();
            InitContextMenu();

            DataTable dt = m_Context._ReportParameters.GetDataTable();
            // Sorting on global descending lists global rows ahead of report-specific ones.
            dt.DefaultView.Sort = $"global DESC";
            // This default applies to rows built with NewRow, such as duplicates from
            // ItemCopy_Click; rows entered through the grid's new-item row are set to false by the
            // InitNewRow handler in InitGrid.
            dt.Columns["global"].DefaultValue = m_bGlobal;

            // Only edit mode stamps the report id on new rows and tracks changes here;
            // miReset_Click hooks RowChanged in every mode.
            if (m_bEditMode) {
                dt.Columns["id_report"].DefaultValue = m_ReportId;
                dt.RowChanged += DtParameters_RowChanged;
                (ParentForm as WizardSheet).SetWizardButtons(WizardButtons.Save);
            } else
                (ParentForm as WizardSheet).SetWizardButtons(WizardButtons.Finish);

            m_Grid.DataSource = dt;
            m_GridView.BestFitColumns();

            (ParentForm as WizardSheet).FormClosed += WizardSheet_Closed;
        }

        /// <summary>
        /// Any row change event on the bound table marks the page as modified.
        /// </summary>
        private void DtParameters_RowChanged(object sender, DataRowChangeEventArgs e) {
            m_bDataChanged = true;
        }

        /// <summary>
        /// Hands the bound table, value mode and global flag back to _ReportParameters, then closes
        /// the computed values window if it is open.
        /// </summary>
        public override void OnOK() {
            m_Context._ReportParameters.FromEditSessionDataTable(m_Grid.DataSource as DataTable, m_bValueMode, m_bGlobal);

            if (m_frmDefaultValues != null) {
                m_frmDefaultValues.Close();
                m_frmDefaultValues = null;
            }
        }

        /// <summary>
        /// Subscribed in Init to the sheet's FormClosed so the non-modal window does not stay open
        /// after the wizard closes.
        /// </summary>
        public void WizardSheet_Closed(object sender, EventArgs e) {
            if (m_frmDefaultValues != null) {
                m_frmDefaultValues.Close();
                m_frmDefaultValues = null;
            }
        }

        /// <summary>
        /// Stops at the first row whose non-empty default value or value fails TestParse for its
        /// datatype, with sErrMsg naming the column caption and the parameter. Outside value mode,
        /// after changes, a No answer to the save question returns false with sErrMsg null.
        /// </summary>
        public override bool ValidateData(ref string sErrMsg) {
            foreach (DataRow r in (m_Grid.DataSource as DataTable).Rows) {
                if (!string.IsNullOrEmpty(r["defaultvalue"].ToString()) && !TestParse(r["defaultvalue"], r["datatype"])) {
                    sErrMsg = string.Format(m_Localizer["fmt_Formato_non_valido_nella_cella_del_parametro"], m_Localizer["Valore_predefinito"], r["name"]);
                    return false;
                }
                if (!string.IsNullOrEmpty(r["value"].ToString()) && !TestParse(r["value"], r["datatype"])) {
                    sErrMsg = string.Format(m_Localizer["fmt_Formato_non_valido_nella_cella_del_parametro"], m_Localizer["Valore"], r["name"]);
                    return false;
                }
            }
            if (!m_bValueMode && m_bDataChanged && MessageBox.Show(m_Localizer["q_salvare_modifiche_parametri"], m_Localizer["Salva_parametri"], MessageBoxButtons.YesNo) != DialogResult.Yes) {
                sErrMsg = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only Long, Double and DateTime are checked; other types such as String always pass. For
        /// example, Long with "12.5" makes Convert.ToInt64 throw and gives false, while DateTime
        /// with "&lt;now&gt;" returns true without parsing.
        /// </summary>
        private static bool TestParse(object a_Value, object a_Type) {
            EReportParameterType eReportParameterType = (EReportParameterType)a_Type;
            // Values in these lists are accepted for their type without conversion; only the
            // DateTime list has an entry.
            var skipTest = new List<string>() { "<now>" };

            var skipTestInt = new List<string>();
            var skipTestDouble = new List<string>();

            try {
                switch (eReportParameterType) {
                    case EReportParameterType.Long:
                        if (skipTestInt.Contains(a_Value.ToString())) return true;
                        Convert.ToInt64(a_Value);
                        break;

                    case EReportParameterType.Double:
                        if (skipTestDouble.Contains(a_Value.ToString())) return true;
                        Convert.ToDouble(a_Value);
                        break;

                    case EReportParameterType.DateTime:
                        if (skipTest.Contains(a_Value.ToString())) return true;
                        Convert.ToDateTime(a_Value);
                        break;
                }
            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Column field names must match those of the table that GetDataTable returns, since the
        /// view is built before binding.
        /// </summary>
        private void InitGrid() {
            container.Size = ClientSize;

            m_Grid = new GridControl {
                Dock = System.Windows.Forms.DockStyle.Fill
            };
            m_GridView = new GridView();
            m_GridView.OptionsView.ShowAutoFilterRow = false;
            m_GridView.OptionsBehavior.Editable = true;
            m_GridView.OptionsView.EnableAppearanceEvenRow = true;
            m_GridView.OptionsView.ShowIndicator = false;
            // Value mode turns off adding and deleting and hides the new-item row. Other modes put
            // the new-item row at the top.
            m_GridView.OptionsBehavior.AllowAddRows = (m_bValueMode ? DevExpress.Utils.DefaultBoolean.False : DevExpress.Utils.DefaultBoolean.True);
            m_GridView.OptionsBehavior.AllowDeleteRows = (m_bValueMode ? DevExpress.Utils.DefaultBoolean.False : DevExpress.Utils.DefaultBoolean.True);
            m_GridView.OptionsView.NewItemRowPosition = (m_bValueMode ? NewItemRowPosition.None : NewItemRowPosition.Top);
            m_GridView.OptionsView.ShowColumnHeaders = true;
            m_GridView.OptionsView.RowAutoHeight = true;
            m_GridView.PopupMenuShowing += Grdinfo_PopupMenuShowing;
            // Rows entered through the grid's new-item row are always created as non-global.
            m_GridView.InitNewRow += (object s, InitNewRowEventArgs e) => m_GridView.SetRowCellValue(e.RowHandle, "global", false);

            // Only a non-global page in normal editing blocks editors on global rows.
            if (!m_bGlobal && !m_bValueMode)
                m_GridView.ShowingEditor += DisableGlobalRowsInNormalEditor;

            #region Bottoni info

            // Unbound column, absent from the table, whose button opens the row menu; fixed at 30
            // pixels and hidden in value mode.
            m_GridView.Columns.AddVisible("ActionButton", " ");

            RepositoryItemButtonEdit riButton = new RepositoryItemButtonEdit();
            riButton.Buttons.Clear();
            riButton.Buttons.Add(new EditorButton(ButtonPredefines.Close));
            riButton.ButtonClick += ActionButton_ButtonClick;
            // Text editing is disabled so the cell reacts only to its button.
            riButton.TextEditStyle = TextEditStyles.DisableTextEditor;
            m_Grid.RepositoryItems.Add(riButton);

            m_GridView.Columns["ActionButton"].ColumnEdit = riButton;
            m_GridView.Columns["ActionButton"].OptionsColumn.AllowEdit = true;
            m_GridView.Columns["ActionButton"].OptionsFilter.AllowFilter = false;
            m_GridView.Columns["ActionButton"].MinWidth = 30;
            m_GridView.Columns["ActionButton"].MaxWidth = 30;
            m_GridView.Columns["ActionButton"].Visible = !m_bValueMode;

            #endregion Bottoni info

            m_GridView.Columns.AddVisible("id", "ID");
            m_GridView.Columns["id"].Visible = false;
            m_GridView.Columns.AddVisible("id_report", m_Localizer["ID_Report"]);
            m_GridView.Columns["id_report"].Visible = false;
            m_GridView.Columns.AddVisible("global", m_Localizer["Globale"]);
            // Shown unless the page is global and outside value mode.
            m_GridView.Columns["global"].Visible = !m_bGlobal || m_bValueMode;
            m_GridView.Columns["global"].MinWidth = 50;
            m_GridView.Columns["global"].MaxWidth = 50;
            // Together with the read-only check editor below, this keeps the global flag from
            // being changed in the grid.
            m_GridView.Columns["global"].OptionsColumn.AllowFocus = false;
            m_GridView.Columns.AddVisible("name", m_Localizer["Nome"]);
            m_GridView.Columns["name"].MinWidth = 70;
            m_GridView.Columns.AddVisible("description", m_Localizer["Descrizione"]);
            m_GridView.Columns.AddVisible("datatype", m_Localizer["Tipo_di_dato"]);
            m_GridView.Columns["datatype"].MinWidth = 70;
            m_GridView.Columns.AddVisible("defaultvalue", m_Localizer["Valore_predefinito"]);
            m_GridView.Columns.AddVisible("value", m_Localizer["Valore"]);
            // The value column appears only in value mode.
            m_GridView.Columns["value"].Visible = m_bValueMode;
            m_GridView.Columns["value"].MinWidth = 150;

            RepositoryItemTextEdit nameTextEdit = new RepositoryItemTextEdit();
            nameTextEdit.MaxLength = 255;
            // Name edits go through RiName_Validating, which rejects empty or repeated names.
            nameTextEdit.Validating += RiName_Validating;
            m_GridView.Columns["name"].ColumnEdit = nameTextEdit;
            m_Grid.RepositoryItems.Add(nameTextEdit);

            RepositoryItemTextEdit descriptionTextEdit = new RepositoryItemTextEdit();
            descriptionTextEdit.MaxLength = 255;
            m_GridView.Columns["description"].ColumnEdit = descriptionTextEdit;
            m_Grid.RepositoryItems.Add(descriptionTextEdit);

            // One memo editor serves both the default value and value columns.
            RepositoryItemMemoEdit defaultValueMemoEdit = new RepositoryItemMemoEdit();
            m_GridView.Columns["defaultvalue"].ColumnEdit = defaultValueMemoEdit;
            m_GridView.Columns["value"].ColumnEdit = defaultValueMemoEdit;
            m_Grid.RepositoryItems.Add(defaultValueMemoEdit);

            RepositoryItemCheckEdit globalCheckEdit = new RepositoryItemCheckEdit();
            globalCheckEdit.HotTrackWhenReadOnly = false;
            globalCheckEdit.ReadOnly = true;
            m_GridView.Columns["global"].ColumnEdit = globalCheckEdit;
            m_Grid.RepositoryItems.Add(globalCheckEdit);

            // Lookup source pairing each EReportParameterType, stored as int in "enum", with a
            // localized caption; the datatype cell holds the enum value and displays the caption.
            DataTable dt = new DataTable();
            dt.Columns.Add("enum", typeof(int));
            dt.Columns.Add("datatype", typeof(string));
            dt.Rows.Add(EReportParameterType.Long, m_Localizer["Intero"]);
            dt.Rows.Add(EReportParameterType.Double, m_Localizer["Decimale"]);
            dt.Rows.Add(EReportParameterType.String, m_Localizer["Testo"]);
            dt.Rows.Add(EReportParameterType.DateTime, m_Localizer["Data_e_ora"]);

            RepositoryItemLookUpEdit typesLookUpEdit = new RepositoryItemLookUpEdit();
            typesLookUpEdit.Columns.Add(new LookUpColumnInfo("datatype"));
            typesLookUpEdit.DataSource = dt;
            typesLookUpEdit.ShowHeader = false;
            typesLookUpEdit.UseDropDownRowsAsMaxCount = true;
            typesLookUpEdit.BestFitMode = BestFitMode.BestFitResizePopup;
            typesLookUpEdit.ShowPopupButtons = DevExpress.Utils.DefaultBoolean.False;
            typesLookUpEdit.PopupSizeable = false;
            typesLookUpEdit.PopupFormMinSize = new Size(10, 10);
            // An unset type shows as blank rather than default null text.
            typesLookUpEdit.NullText = "";
            typesLookUpEdit.ValueMember = "enum";
            typesLookUpEdit.DisplayMember = "datatype";
            m_Grid.RepositoryItems.Add(typesLookUpEdit);
            m_GridView.Columns["datatype"].ColumnEdit = typesLookUpEdit;

            // In value mode every column except value becomes read-only, including the type and
            // name.
            if (m_bValueMode)
                m_GridView.Columns.ForEach(x => { if (x.FieldName != "value") x.OptionsColumn.AllowEdit = false; });

            m_GridView.ViewCaption = m_Localizer["Parametri"];
            // The caption is shown only when the page is neither in edit mode nor in value mode.
            m_GridView.OptionsView.ShowViewCaption = (!m_bEditMode && !m_bValueMode);

            m_Grid.MainView = m_GridView;
            container.ContentPanel.Controls.Add(m_Grid);
        }

        /// <summary>
        /// The Edit menu with clear all and reset is added only outside value mode; the Help menu
        /// with info and computed values is always added.
        /// </summary>
        private void InitMenu() {
            if (m_bMenuInitialized) return;

            m_Menu = new MenuStrip();
            container.TopToolStripPanel.Controls.Add(m_Menu);

            ToolStripMenuItem miEdit = new ToolStripMenuItem { Text = m_Localizer["Modifica"] };

            ToolStripMenuItem miClear = new ToolStripMenuItem { Text = m_Localizer["Elimina_tutti"] };
            miClear.Click += miClear_Click;

            ToolStripMenuItem miReset = new ToolStripMenuItem { Text = m_Localizer["Ripristina"] };
            miReset.Click += miReset_Click;

            miEdit.DropDownItems.Add(miClear);
            miEdit.DropDownItems.Add(miReset);

            ToolStripMenuItem miHelp = new ToolStripMenuItem { Text = m_Localizer["Aiuto"] };

            ToolStripMenuItem miInfo = new ToolStripMenuItem { Text = m_Localizer["Info"] };
            miInfo.Click += miInfo_Click;

            ToolStripMenuItem miDefaultValues = new ToolStripMenuItem { Text = m_Localizer["Valori_calcolati"] };
            miDefaultValues.Click += miDefaultValues_Click;

            miHelp.DropDownItems.Add(miInfo);
            miHelp.DropDownItems.Add(miDefaultValues);

            if (!m_bValueMode)
                m_Menu.Items.Add(miEdit);
            m_Menu.Items.Add(miHelp);

            m_bMenuInitialized = true;
        }

        /// <summary>
        /// Both items are built once and shared; the delete item is left out of the global set.
        /// </summary>
        private void InitContextMenu() {
            Image btnDeleteBmp = (Image)Properties.Resources.business_report_delete;
            Image btnCopyBmp = (Image)Properties.Resources.business_report_add;

            DXMenuItem miCopy = new DXMenuItem(m_Localizer["Duplica_parametro"], ItemCopy_Click, btnCopyBmp);
            DXMenuItem miDelete = new DXMenuItem(m_Localizer["Elimina_parametro"], ItemDelete_Click, btnDeleteBmp);

            m_MenuItems = new DXMenuItem[] { miCopy, miDelete };
            m_MenuItemsForGlobal = new DXMenuItem[] { miCopy };
        }

        /// <summary>
        /// After OK, a global page empties the whole table; otherwise only rows with global False
        /// are removed and global rows stay. Select returns an array, so removal does not iterate
        /// the live row collection.
        /// </summary>
        public void miClear_Click(object sender, EventArgs args) {
            if (DialogResult.OK == MessageBox.Show(m_Localizer["q_eliminare_parametri_report_attuale"], m_Localizer["Eliminazione_parametri"], MessageBoxButtons.OKCancel)) {
                if (m_bGlobal)
                    (m_Grid.DataSource as DataTable).Clear();
                else
                    (m_Grid.DataSource as DataTable).Select("global = False").ForEach(row => (m_Grid.DataSource as DataTable).Rows.Remove(row));
            }
        }

        /// <summary>
        /// Discards edits by binding a freshly fetched table with the same defaults and sort as
        /// Init, then clears m_bDataChanged.
        /// </summary>
        public void miReset_Click(object sender, EventArgs args) {
            DataTable dt = m_Context._ReportParameters.GetDataTable();
            if (m_bEditMode)
                dt.Columns["id_report"].DefaultValue = m_ReportId;
            dt.Columns["global"].DefaultValue = m_bGlobal;
            dt.DefaultView.Sort = $"global DESC";
            dt.RowChanged += DtParameters_RowChanged;
            m_Grid.DataSource = dt;
            m_bDataChanged = false;
        }

        public void miInfo_Click(object sender, EventArgs args) {
            MessageBox.Show(m_Localizer["imposta_parametri_report"], m_Localizer["Info"], MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Keeps a single instance: if the window is open it only gets focus. Otherwise it is built
        /// listing "&lt;now&gt;" as a date value and "&lt;user&gt;" as a text value; TestParse
        /// accepts "&lt;now&gt;" for DateTime, and String values are never tested.
        /// </summary>
        public void miDefaultValues_Click(object sender, EventArgs args) {
            if (m_frmDefaultValues != null) {
                m_frmDefaultValues.Focus();
                return;
            }

            m_frmDefaultValues = new SimpleGridForm {
                Text = m_Localizer["Valori_calcolati"],
                HelpText = string.Format(m_Localizer["fmt_valori_elencati_saranno_sostituiti"], m_Localizer["Valore_predefinito"], m_Localizer["Valore"])
            };

            // Clearing the field when the user closes the window lets the next click build a new
            // one.
            m_frmDefaultValues.FormClosed += (object s, FormClosedEventArgs e) => m_frmDefaultValues = null;

            m_frmDefaultValues.AddColumn("value", m_Localizer["Valore"]);
            m_frmDefaultValues.AddColumn("datatype", m_Localizer["Tipo_di_dato"]);
            m_frmDefaultValues.AddColumn("description", m_Localizer["Descrizione"]);

            m_frmDefaultValues.SetAutoFillColumn("description");

            DataTable dt = new DataTable();
            dt.Columns.Add("value", typeof(string));
            dt.Columns.Add("datatype", typeof(string));
            dt.Columns.Add("description", typeof(string));

            DataRow dateRow = dt.NewRow();
            dateRow["value"] = "<now>";
            dateRow["datatype"] = m_Localizer["Data_e_ora"];
            dateRow["description"] = m_Localizer["Data_ora_esecuzione_report"];
            dt.Rows.Add(dateRow);

            DataRow userRow = dt.NewRow();
            userRow["value"] = "<user>";
            userRow["datatype"] = m_Localizer["Testo"];
            userRow["description"] = m_Localizer["Nome_utente_esecuzione_report"];
            dt.Rows.Add(userRow);

            m_frmDefaultValues.DataSource = dt;

            m_frmDefaultValues.defaultValuesGridView.BestFitColumns();

            m_frmDefaultValues.Show();
        }

        /// <summary>
        /// Acts only on a data row (handle 0 or more) that is not global, unless the page is
        /// global. After confirmation it marks the page changed and deletes every selected row,
        /// which may be more than the focused one.
        /// </summary>
        public void ItemDelete_Click(object sender, EventArgs args) {
            int rowIndex = m_GridView.FocusedRowHandle;

            if (rowIndex >= 0) {
                if (!((bool)m_GridView.GetRowCellValue(rowIndex, "global")) || m_bGlobal) {
                    if (MessageBox.Show(m_Localizer["q_eliminare_parametro_selezionato"], m_Localizer["Eliminazione_parametri"], MessageBoxButtons.OKCancel)
                        == DialogResult.OK) {
                        m_bDataChanged = true;
                        m_GridView.DeleteSelectedRows();
                    }
                }
            }
        }

        /// <summary>
        /// Duplicates the focused row within the bound table, giving the copy this page's report
        /// id, the column defaults for id and global, and a new name.
        /// </summary>
        public void ItemCopy_Click(object sender, EventArgs args) {
            int rowIndex = m_GridView.FocusedRowHandle;

            if (rowIndex >= 0) {
                var dt = m_Grid.DataSource as DataTable;

                var name = m_GridView.GetRowCellValue(rowIndex, "name").ToString();
                var idReport = m_GridView.GetRowCellValue(rowIndex, "id_report").ToString();

                // Single quotes in the name are doubled so the filter expression stays valid for a
                // name such as it's; the first match is the source row.
                var originRow = dt.Select($"name = '{name.Replace("'", "''")}' AND id_report = '{idReport}'").First();

                DataRow dr = dt.NewRow();
                dr.BeginEdit();
                dr.ItemArray = originRow.ItemArray.Clone() as object[];
                dr["id_report"] = m_ReportId;
                // The id is reset to the column default rather than copied from the source row.
                dr["id"] = dt.Columns["id"].DefaultValue;
                dr["global"] = dt.Columns["global"].DefaultValue;
                var namePrefix = name;
                // Tries suffixes _1, _2 and so on until no row of the same report has that name;
                // with "Start" and "Start_1" present the copy becomes "Start_2".
                int i = 1;
                do { name = $"{namePrefix}_{i++}"; } while (dt.Select(
                    $"name = '{name.Replace("'", "''")}' AND " +
                    $"id_report = '{dr["id_report"]}'").Length != 0);
                dr["name"] = name;
                dr.EndEdit();

                dt.Rows.Add(dr);
            }
        }

        private void RiName_Validating(object sender, CancelEventArgs e) {
            // il nome del parametro non può essere vuoto né ripetuto
            string name = ((Control)sender).Text.Trim();
            // The row being edited is excluded, so keeping a row's own name passes; any other row
            // with the same trimmed name, ignoring case, cancels the edit.
            DataRow current = m_GridView.GetDataRow(m_GridView.FocusedRowHandle);
            e.Cancel = name.Length == 0 || (m_Grid.DataSource as DataTable).Rows.Cast<DataRow>()
                .Any(r => r != current && string.Equals(r["name"].ToString(), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// On a global row every editor is cancelled except the ActionButton column, so the row
        /// menu button still works.
        /// </summary>
        public void DisableGlobalRowsInNormalEditor(object sender, CancelEventArgs args) {
            GridView view = sender as GridView;
            if (view.FocusedRowHandle < 0) return;
            var isGlobal = (bool)view.GetRowCellValue(view.FocusedRowHandle, "global");
            var isButtonColumn = view.FocusedColumn.FieldName == "ActionButton";
            args.Cancel = isGlobal && !isButtonColumn;
        }

        /// <summary>
        /// Items are added only in normal mode and only for data rows; the clicked row is focused
        /// first so ItemCopy_Click and ItemDelete_Click act on it.
        /// </summary>
        private void Grdinfo_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e) {
            if (m_bValueMode) return;
            if (e.HitInfo.InRow) {
                if (e.Menu == null) return;

                var gridView = (GridView)sender;

                if (gridView.IsFilterRow(e.HitInfo.RowHandle) || e.HitInfo.RowHandle < 0)
                    return;

                gridView.FocusedRowHandle = e.HitInfo.RowHandle;

                // A global row on a non-global page offers only duplicate.
                foreach (var menuItem in ((bool)gridView.GetRowCellValue(e.HitInfo.RowHandle, "global")) && !m_bGlobal ? m_MenuItemsForGlobal : m_MenuItems)
                    e.Menu.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Builds a column menu, drops its built-in items and fills it with the same row items as
        /// the right-click menu, choosing them from the first selected row.
        /// </summary>
        private void ActionButton_ButtonClick(object sender, ButtonPressedEventArgs e) {
            GridViewColumnMenu columnMenu = new GridViewColumnMenu(m_GridView);
            columnMenu.Init(m_GridView.FocusedColumn);
            columnMenu.Items.Clear();
            var selectedRows = m_GridView.GetSelectedRows();

            var rowIndex = selectedRows[0];

            if (rowIndex < 0) return;

            foreach (var menuItem in ((bool)m_GridView.GetRowCellValue(rowIndex, "global")) && !m_bGlobal ? m_MenuItemsForGlobal : m_MenuItems)
                columnMenu.Items.Add(menuItem);

            // The menu opens at the Location of the editor control that raised the click.
            columnMenu.Show(((Control)sender).Location);
        }

        /// <summary>
        /// Keeps the tool strip container the same size as the page; the Designer code hooks this
        /// handler.
        /// </summary>
        private void SetParametersPage_SizeChanged(object sender, EventArgs e) {
            container.Height = Height;
            container.Width = Width;
        }

    }
}
