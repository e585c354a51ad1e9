// Stands in for DevExpress.XtraEditors (DevExpress.XtraEditors.vXX.dll): the lookup repository item a grid column
// edits with (shown as a DataGridView combo-box column) and the popup editor type the callers test for.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public enum WaitAnimationOptions { Default, Panel, Indicator }

    public class PopupBaseEdit : ComboBox
    {
        public bool IsPopupOpen => DroppedDown;
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ShowDropDown { Never, SingleClick, DoubleClick }

    public class EditorButton
    {
        public bool Visible { get; set; } = true;
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem
    {
        public bool ReadOnly { get; set; }
        public bool AllowMouseWheel { get; set; } = true;
        public event EventHandler DoubleClick;
        internal void RaiseDoubleClick(object editor, EventArgs e) => DoubleClick?.Invoke(editor, e);
    }

    public class RepositoryItemLookUpEdit : RepositoryItem
    {
        public string NullText { get; set; }
        public object DataSource { get; set; }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public ShowDropDown ShowDropDown { get; set; }
        public List<EditorButton> Buttons { get; } = new List<EditorButton> { new EditorButton() };
    }
}
