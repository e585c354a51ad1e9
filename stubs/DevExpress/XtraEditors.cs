// Stands in for DevExpress.XtraEditors (DevExpress.XtraEditors.vXX.dll): the repository items a grid column edits with
// (lookup -> DataGridView combo-box column, button edit -> button column, check edit -> check-box column, text and memo
// edit -> text column with its maximum length and Validating event), the editor container the grid derives from, and the
// popup / button editor types the callers test for or cast to.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public enum WaitAnimationOptions { Default, Panel, Indicator }

    public class PopupBaseEdit : ComboBox
    {
        public bool IsPopupOpen => DroppedDown;
    }

    /// <summary>The editor whose button was pressed (placed over the grid cell, in screen coordinates).</summary>
    public class ButtonEdit : Control { }
}

namespace DevExpress.XtraEditors.Container
{
    public class EditorContainer : DataGridView { }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ShowDropDown { Never, SingleClick, DoubleClick }

    public enum ButtonPredefines { Glyph, Ellipsis, Close, Delete, OK, Plus, Minus }

    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public enum BestFitMode { None, BestFit, BestFitResizePopup }

    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; } = ButtonPredefines.Ellipsis;
        public bool Visible { get; set; } = true;
    }

    public class ButtonPressedEventArgs : EventArgs { }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName) { }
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
        public List<LookUpColumnInfo> Columns { get; } = new List<LookUpColumnInfo>();
        public bool ShowHeader { get; set; } = true;
        public bool UseDropDownRowsAsMaxCount { get; set; }
        public BestFitMode BestFitMode { get; set; }
        public DefaultBoolean ShowPopupButtons { get; set; }
        public bool PopupSizeable { get; set; } = true;
        public Size PopupFormMinSize { get; set; }
    }

    public class RepositoryItemButtonEdit : RepositoryItem
    {
        public List<EditorButton> Buttons { get; } = new List<EditorButton> { new EditorButton() };
        public TextEditStyles TextEditStyle { get; set; }
        public event ButtonPressedEventHandler ButtonClick;
        internal void RaiseButtonClick(object editor, ButtonPressedEventArgs e) => ButtonClick?.Invoke(editor, e);
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public int MaxLength { get; set; }
        public event CancelEventHandler Validating;
        internal void RaiseValidating(object editor, CancelEventArgs e) => Validating?.Invoke(editor, e);
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit { }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public bool HotTrackWhenReadOnly { get; set; } = true;
    }
}
