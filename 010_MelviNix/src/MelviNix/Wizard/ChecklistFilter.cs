using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace MelviNix
{
    /// <summary>Opzioni della finestra di scelta: tutti spuntati all'apertura, almeno una scelta, colonna mostrata, messaggio e titolo.</summary>
    public class ChecklistFilterOptions
    {
        public ChecklistFilterOptions(bool a_bAllChecked, bool a_bSelectionRequired, int a_iDisplayColumn, string a_sMessage, string a_sTitle)
        {
            AllChecked = a_bAllChecked;
            SelectionRequired = a_bSelectionRequired;
            DisplayColumn = a_iDisplayColumn;
            Message = a_sMessage;
            Title = a_sTitle;
        }

        public bool AllChecked { get; }
        public bool SelectionRequired { get; }
        public int DisplayColumn { get; }
        public string Message { get; }
        public string Title { get; }
    }

    /// <summary>Scelta delle righe di una tabella: FilteredItems contiene le righe spuntate.</summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ChecklistFilter : Form
    {
        private readonly DataTable m_Items;
        private readonly ChecklistFilterOptions m_Options;
        private readonly Localizer m_Localizer;
        private readonly CheckedListBox m_lbItems = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, Name = "lbItems" };

        public ChecklistFilter(DataTable a_Items, ChecklistFilterOptions a_Options, Localizer a_Localizer)
        {
            m_Items = a_Items;
            m_Options = a_Options;
            m_Localizer = a_Localizer;
            Text = a_Options.Title;
            Size = new Size(420, 420);
            StartPosition = FormStartPosition.CenterParent;
            foreach (DataRow l_Row in a_Items.Rows)
                m_lbItems.Items.Add(l_Row[a_Options.DisplayColumn], a_Options.AllChecked);

            var l_btnOk = new Button { Text = "OK", Name = "btnOk" };
            var l_btnCancel = new Button { Text = a_Localizer["Annulla"], DialogResult = DialogResult.Cancel, Name = "btnCancel" };
            l_btnOk.Click += (s, e) => Confirm();
            var l_Buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            l_Buttons.Controls.AddRange(new Control[] { l_btnCancel, l_btnOk });
            Controls.Add(m_lbItems);
            Controls.Add(new Label { Text = a_Options.Message, Dock = DockStyle.Top, Height = 30 });
            Controls.Add(l_Buttons);
            AcceptButton = l_btnOk;
            CancelButton = l_btnCancel;
        }

        public DataTable FilteredItems { get; private set; }

        private void Confirm()
        {
            if (m_Options.SelectionRequired && m_lbItems.CheckedIndices.Count == 0)
            {
                MessageBox.Show(this, m_Options.Message, Text);
                return;
            }
            FilteredItems = m_Items.Clone();
            foreach (int l_Index in m_lbItems.CheckedIndices)
                FilteredItems.ImportRow(m_Items.Rows[l_Index]);
            DialogResult = DialogResult.OK;
        }
    }
}
