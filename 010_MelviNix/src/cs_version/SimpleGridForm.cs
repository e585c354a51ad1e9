/*
 * A read-only grid dialog. The caller sets DataSource, adds visible columns with AddColumn and may
 * pick one column to stretch with SetAutoFillColumn. The help button is shown only when HelpText
 * is non-null, and it shows that text in a message box.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;

namespace MelviNix
{
    public partial class SimpleGridForm : Form
    {
        private string m_helpText;

        public SimpleGridForm()
        {
            InitializeComponent();
            defaultValuesGrid.MainView = defaultValuesGridView;
        }

        public object DataSource
        {
            get => defaultValuesGrid.DataSource;
            set => defaultValuesGrid.DataSource = value;
        }

        public string HelpText
        {
            get => m_helpText;
            set
            {
                m_helpText = value;
                if (value != null)
                    btnHelp.Visible = true;
                else
                    btnHelp.Visible = false;
            }
        }

        /// <summary>
        /// The column is added visible and bound to fieldName. It is returned so the caller can
        /// adjust it further.
        /// </summary>
        public GridColumn AddColumn(string fieldName, string caption)
        {
            GridColumn col = defaultValuesGridView.Columns.AddVisible(fieldName);
            col.Caption = caption;
            return col;
        }

        public void SetAutoFillColumn(string fieldName)
        {
            // The column must already exist by field name, for example from AddColumn.
            defaultValuesGridView.AutoFillColumn = defaultValuesGridView.Columns[fieldName];
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            MessageBox.Show(m_helpText, "?");
        }
    }
}
