using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelneVia;

namespace MelviNix
{
    /// <summary>
    /// Campi del link (dettaglio) da stampare nel report: colonne della tabella collegata, spuntate quelle già scelte.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DetailParameter : Form
    {
        private readonly Context m_Context;
        private readonly MDBLink m_Link;
        private readonly CheckedListBox m_lbColumns = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, Name = "lbColumns" };
        private readonly List<MDBRMColumn> m_Columns = new List<MDBRMColumn>();

        public DetailParameter(MDBApplication a_App, Context a_Context, Localizer a_Localizer, string a_sMasterTable, string a_sLinkName)
        {
            m_Context = a_Context;
            m_Link = a_App.Links[a_sLinkName];
            Text = a_sMasterTable + " - " + a_sLinkName;
            Size = new Size(420, 480);
            StartPosition = FormStartPosition.CenterParent;

            m_Context._dcLink.TryGetValue(m_Link, out List<MDBRMColumn> l_Selected);
            MDBColumns l_Columns = m_Context._Simple || m_Link.ToClass == null ? m_Link.ToTable.GetColumns() : m_Link.ToClass.GetColumns();
            foreach (MDBColumn l_col in l_Columns)
            {
                MDBRMColumn l_rmCol = l_Selected?.FirstOrDefault(c => c._ColumnName == l_col.Name) ?? new MDBRMColumn
                {
                    _Name = l_col.Name,
                    _ColumnName = l_col.Name,
                    _Label = string.IsNullOrEmpty(l_col.Description) ? l_col.Name : l_col.Description,
                    _CustomLabel = string.IsNullOrEmpty(l_col.Description) ? l_col.Name : l_col.Description,
                    _DSName = "t" + l_col.Name,
                    _DataType = l_col.DataType,
                    _Length = l_col.Length
                };
                m_Columns.Add(l_rmCol);
                m_lbColumns.Items.Add(l_rmCol._Label, l_Selected == null || (l_Selected.Contains(l_rmCol) && l_rmCol._IsUsed));
            }

            var l_btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Name = "btnOk" };
            l_btnOk.Click += (s, e) => Apply();
            Controls.Add(m_lbColumns);
            Controls.Add(l_btnOk);
            AcceptButton = l_btnOk;
        }

        private void Apply()
        {
            for (int i = 0; i < m_Columns.Count; i++)
                m_Columns[i]._IsUsed = m_lbColumns.GetItemChecked(i);
            m_Context._dcLink[m_Link] = m_Columns;
        }
    }
}
