/*
 * A wizard page that picks a report layout and, for the non-zero layout, a list of document
 * filters, each a category, a type and an image size mode. Init copies m_Context._Layout and
 * m_Context._Subreport into the combo box and grid. OnOK writes them back and sets m_layOutOk
 * false when the grid is empty or a row is incomplete. Layout index 0 disables the grid and its
 * buttons and stores no filter rows. The resize handler splits the page width between the two
 * group boxes and the grid columns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelneVia;

namespace MelviNix
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class AddDocPage : WizardPage
    {
        public AddDocPage()
        {
            InitializeComponent();
        }

        public override void Init()
        {
            InitLangMessages();
            InitLayouts();
            InitImagesList();
        }

        /// <summary>
        /// Checks only m_Context._dcLink, not the grid: every link key must map to a non-empty
        /// collection. Any exception is turned into its message and a false result.
        /// </summary>
        public override bool ValidateData(ref string sErrMsg)
        {
            try
            {
                foreach (var kvp in m_Context._dcLink)
                {
                    if (kvp.Value == null || kvp.Value.Count == 0)
                    {
                        sErrMsg = string.Format(m_Localizer["fmt_selezionare_almeno_una_colonna_per_il_link"],
                            kvp.Key.Name);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Message;
                return false;
            }

            return true;
        }

        public override void OnOK()
        {
            var documentCatalog = m_App.DocumentCatalog;

            m_layOutOk = true;

            m_Context._Layout = _cbLayout.SelectedIndex;
            // The list is cleared before the layout check, so layout 0 always saves an empty
            // filter list.
            m_Context._Subreport.Clear();
            if (_cbLayout.SelectedIndex == 0)
                return;

            // With the document layout chosen, at least one filter row is required.
            if (_dgvImages.Rows.Count == 0)
            {
                m_layOutOk = false;
                return;
            }

            // Returns at the first incomplete row. Rows read before it stay in
            // m_Context._Subreport, and m_layOutOk becomes false.
            foreach (DataGridViewRow row in _dgvImages.Rows)
            {
                MDBRMSubreportItem item = new MDBRMSubreportItem();
                // Category and type are found by the display name in the cell, because the combo
                // columns hold names, not IDs.
                EVTAFENDocumentCategory category = documentCatalog.Categories[(string)row.Cells[0].Value];
                if (category == null)
                {
                    m_layOutOk = false;
                    return;
                }

                EVTAFENDocumentType type = documentCatalog.Types[(string)row.Cells[1].Value];
                if (type == null)
                {
                    m_layOutOk = false;
                    return;
                }

                if (row.Cells[2].Value == null)
                {
                    m_layOutOk = false;
                    return;
                }

                item._CategoryId = category.ID;
                item._TypeId = type.ID;
                item._SizeType = ((DataGridViewComboBoxCell)row.Cells[2]).Items.IndexOf(row.Cells[2].Value);

                m_Context._Subreport.Add(item);
            }
        }

        private void InitLangMessages()
        {
            _lbLayout.Text = m_Localizer["Layout"];
            _btnInsert.Text = m_Localizer["Aggiungi"];
            _btnRemove.Text = m_Localizer["Rimuovi"];

            _colCategory.HeaderText = m_Localizer["Categoria"];
            _colType.HeaderText = m_Localizer["Tipo"];
            _colSizeMode.HeaderText = m_Localizer["Formato"];
        }

        private void InitLayouts()
        {
            _cbLayout.Items.Clear();
            _cbLayout.Items.Add(m_Localizer["Tabella"]);
            _cbLayout.Items.Add(m_Localizer["Documento"]);

            // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
            // enabled state is applied explicitly here.
            _cbLayout.SelectedIndex = m_Context._Layout;
            EnableSubreports(m_Context._Layout);
        }

        private void EnableSubreports(int layout)
        {
            bool enable = true;
            if (layout == 0)
                enable = false;

            _btnInsert.Enabled = enable;
            _btnRemove.Enabled = enable;
            _dgvImages.Enabled = enable;
        }

        /// <summary>
        /// The combo column items are filled before rows are added, so loaded values match an
        /// existing entry.
        /// </summary>
        private void InitImagesList()
        {
            _dgvImages.Rows.Clear();

            _colSizeMode.Items.Clear();
            _colCategory.Items.Clear();
            _colType.Items.Clear();

            _colSizeMode.Items.Add(m_Localizer["Zoom"]);
            _colSizeMode.Items.Add(m_Localizer["Ritaglia"]);
            _colSizeMode.Items.Add(m_Localizer["Stira"]);

            var documentCatalog = m_App.DocumentCatalog;
            for (int i = 0; i < documentCatalog.Categories.Count; i++)
                _colCategory.Items.Add(documentCatalog.Categories[i].Name);

            for (int i = 0; i < documentCatalog.Types.Count; i++)
                _colType.Items.Add(documentCatalog.Types[i].Name);

            // A category or type ID missing from the catalog gives an empty cell, which OnOK then
            // rejects.
            foreach (MDBRMSubreportItem subreportItem in m_Context._Subreport)
            {
                string category = null;
                string type = null;

                if (documentCatalog.Categories.GetItemById(subreportItem._CategoryId) != null)
                    category = documentCatalog.Categories.GetItemById(subreportItem._CategoryId).Name;

                if (documentCatalog.Types.GetItemById(subreportItem._TypeId) != null)
                    type = documentCatalog.Types.GetItemById(subreportItem._TypeId).Name;

                // _SizeType is used as an index into the three size-mode entries, the reverse of
                // the mapping in OnOK.
                string sizeMode = _colSizeMode.Items[subreportItem._SizeType].ToString();

                _dgvImages.Rows.Add(new object[] { category, type, sizeMode });
            }
        }

        private void _btnInsert_Click(object sender, EventArgs e)
        {
            // The new row has empty cells. OnOK rejects it until all three columns are set.
            _dgvImages.Rows.Add();
        }

        private void _btnRemove_Click(object sender, EventArgs e)
        {
            if (_dgvImages.CurrentRow != null)
                _dgvImages.Rows.Remove(_dgvImages.CurrentRow);
        }

        private void _cbLayout_SelectionChangeCommitted(object sender, EventArgs e)
        {
            EnableSubreports(_cbLayout.SelectedIndex);
        }

        private void AddDocPage_SizeChanged(object sender, EventArgs e)
        {
            // Three eighths of the width, after a 15-pixel margin, go to the layout box and the
            // rest to the grid box. At the design width of 420: (405 / 8) * 3 = 150, then 405 -
            // 150 = 255, and the grid box sits at x = 420 - 3 - 255 = 162.
            int listwitdh = (Width - 15) / 8 * 3;
            int dgvwitdh = Width - 15 - listwitdh;

            _groupBox1.Width = listwitdh;
            _cbLayout.Width = listwitdh - 12;

            _gbImages.Width = dgvwitdh;
            _gbImages.Location = new System.Drawing.Point(Width - 3 - dgvwitdh, _gbImages.Location.Y);

            _dgvImages.Width = dgvwitdh - 12;

            // Integer division truncates. A 243-pixel grid gives columns of 90, 90 and 60, which
            // total 240.
            int col1w = _dgvImages.Width / 8 * 3;
            _dgvImages.Columns[0].Width = col1w;

            _dgvImages.Columns[1].Width = col1w;

            int col3w = _dgvImages.Width / 8 * 2;
            _dgvImages.Columns[2].Width = col3w;
        }
    }
}
