// Stands in for DevExpress.XtraGrid (DevExpress.XtraGrid.vXX.dll): GridControl is a DataGridView; the (banded) grid
// view builds the DataGridView's columns from its own columns when data is bound, and raises its events from the
// DataGridView's (CellBeginEdit -> ShowingEditor, EditingControlShowing -> ShownEditor, CellFormatting -> RowCellStyle
// and CustomDrawCell, right click -> PopupMenuShowing with a menu shown as a ContextMenuStrip, DefaultValuesNeeded ->
// InitNewRow, button cell click -> RepositoryItemButtonEdit.ButtonClick, CellValidating -> RepositoryItemTextEdit.Validating).
// Grouping sorts the rows by the grouped column; a DataGridView has no group rows, no filter row.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public class GridControl : DevExpress.XtraEditors.Container.EditorContainer
    {
        private BaseView m_mainView;

        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            DataError += (s, e) => { };   // a value missing from a lookup list stays shown as it is
        }

        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public BaseView MainView
        {
            get => m_mainView;
            set { m_mainView = value; value.Attach(this); }
        }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            m_mainView?.Build();
            base.OnDataSourceChanged(e);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public enum AutoFilterCondition { Default, Like, Equals, Contains, BeginsWith }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
        public AutoFilterCondition AutoFilterCondition { get; set; }
    }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);

        public GridColumn AddVisible(string fieldName) => AddVisible(fieldName, fieldName);

        public GridColumn AddVisible(string fieldName, string caption)
        {
            var col = new GridColumn { FieldName = fieldName, Caption = caption };
            Add(col);
            return col;
        }
    }

    public class GridColumn
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; }
        public int MinWidth { get; set; }
        public int MaxWidth { get; set; }
        public bool Visible { get; set; } = true;
        public bool Grouped { get; private set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public RepositoryItem ColumnEdit { get; set; }
        protected internal virtual string ToolTip => null;

        /// <summary>Groups by this column: the rows are sorted by it (a DataGridView has no group rows).</summary>
        public void Group() => Grouped = true;

        internal DataGridViewColumn CreateGridColumn(Type type)
        {
            DataGridViewColumn col;
            if (ColumnEdit is RepositoryItemButtonEdit buttonEdit)
            {
                ButtonPredefines kind = buttonEdit.Buttons.Count > 0 ? buttonEdit.Buttons[0].Kind : ButtonPredefines.Ellipsis;
                col = new DataGridViewButtonColumn { Text = kind == ButtonPredefines.Close ? "x" : "...", UseColumnTextForButtonValue = true };
            }
            else if (ColumnEdit is RepositoryItemLookUpEdit lookUp)
            {
                col = new DataGridViewComboBoxColumn
                {
                    DataSource = lookUp.DataSource, DisplayMember = lookUp.DisplayMember, ValueMember = lookUp.ValueMember,
                    DisplayStyle = lookUp.Buttons[0].Visible ? DataGridViewComboBoxDisplayStyle.DropDownButton : DataGridViewComboBoxDisplayStyle.Nothing
                };
            }
            else
            {
                col = (type == typeof(bool)) ? new DataGridViewCheckBoxColumn() : (DataGridViewColumn)new DataGridViewTextBoxColumn();
            }
            col.Name = FieldName;
            if (!(col is DataGridViewButtonColumn))
                col.DataPropertyName = FieldName;
            col.HeaderText = Caption;
            col.ToolTipText = ToolTip;
            if (Width > 0) col.Width = Math.Max(Width, MinWidth);
            if (MinWidth > 2) col.MinimumWidth = MinWidth;
            if (ColumnEdit is RepositoryItemTextEdit textEdit && textEdit.MaxLength > 0 && col is DataGridViewTextBoxColumn textCol)
                textCol.MaxInputLength = textEdit.MaxLength;
            if (DisplayFormat.FormatType == FormatType.DateTime)
                col.DefaultCellStyle.Format = "g";
            col.ReadOnly = !OptionsColumn.AllowEdit || (ColumnEdit?.ReadOnly ?? false);
            return col;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, object cellValue)
        {
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public class RowObjectCustomDrawEventArgs : EventArgs
    {
        public object Info { get; set; }
    }

    public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

    public abstract class BaseView : ISupportInitialize
    {
        protected GridControl Grid { get; private set; }

        public string Name { get; set; }

        public GridControl GridControl
        {
            get => Grid;
            set { if (value != null && value.MainView != this) value.MainView = this; }
        }

        public void BeginInit() { }
        public void EndInit() { }

        internal void Attach(GridControl grid)
        {
            Grid = grid;
            OnAttach();
            Build();
        }

        protected virtual void OnAttach() { }

        protected internal virtual void Build() { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column)
        {
            RowHandle = rowHandle;
            Column = column;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class GridOptionsView
    {
        public bool ShowAutoFilterRow { get; set; }
        public DevExpress.XtraEditors.WaitAnimationOptions WaitAnimationOptions { get; set; }
        public bool EnableAppearanceEvenRow { get; set; }
        public bool ShowIndicator { get; set; } = true;
        public NewItemRowPosition NewItemRowPosition { get; set; }
        public bool ShowColumnHeaders { get; set; } = true;
        public bool RowAutoHeight { get; set; }
        public bool ShowViewCaption { get; set; }
    }

    public enum NewItemRowPosition { None, Top, Bottom }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool AutoPopulateColumns { get; set; } = true;
        public DefaultBoolean AllowAddRows { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowDeleteRows { get; set; } = DefaultBoolean.Default;
    }

    public class InitNewRowEventArgs : EventArgs
    {
        public InitNewRowEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
    }

    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(GridHitInfo hitInfo, GridViewMenu menu)
        {
            HitInfo = hitInfo;
            Menu = menu;
        }

        public GridHitInfo HitInfo { get; }
        public GridViewMenu Menu { get; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
    }

    public class GridView : BaseView
    {
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public string ViewCaption { get; set; }
        public GridColumn AutoFillColumn { get; set; }
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;   // no group rows in a DataGridView: never raised
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event EventHandler DoubleClick;
        public event InitNewRowEventHandler InitNewRow;

        // the view's columns in display order
        protected virtual IEnumerable<GridColumn> ViewColumns => Columns.Where(c => c.Visible);

        public int RowCount => Grid.RowCount - (Grid.AllowUserToAddRows ? 1 : 0);
        public int SelectedRowsCount => GetSelectedRows().Length;

        public int FocusedRowHandle
        {
            get => (Grid.CurrentCell == null) ? -1 : Grid.CurrentCell.RowIndex;
            set
            {
                if (value < 0 || value >= Grid.RowCount) return;
                DataGridViewCell cell = Grid.Rows[value].Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
                if (cell != null) Grid.CurrentCell = cell;
            }
        }

        public bool IsFilterRow(int rowHandle) => false;
        public bool IsGroupRow(int rowHandle) => false;
        public object GetGroupRowValue(int rowHandle) => null;
        public bool GetRowExpanded(int rowHandle) => false;
        public void ExpandGroupRow(int rowHandle) { }
        public void ExpandAllGroups() { }
        public void BestFitColumns() => Grid.AutoResizeColumns();

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            if (rowHandle >= 0 && rowHandle < Grid.RowCount && Grid.Rows[rowHandle].DataBoundItem is DataRowView view)
                view[fieldName] = value;
        }

        public void DeleteSelectedRows()
        {
            foreach (DataRow row in GetSelectedRows().Select(GetDataRow).Where(r => r != null).ToList())
                row.Table.Rows.Remove(row);
        }

        public Control ActiveEditor => Grid.EditingControl;

        public int TopRowIndex
        {
            get => Math.Max(0, Grid.FirstDisplayedScrollingRowIndex);
            set { if (Grid.RowCount > 0) Grid.FirstDisplayedScrollingRowIndex = Math.Max(0, Math.Min(value, Grid.RowCount - 1)); }
        }

        public GridColumn FocusedColumn => (Grid.CurrentCell == null) ? null : ColumnOf(Grid.CurrentCell.ColumnIndex);

        public object GetFocusedRowCellValue(string fieldName) => (Grid.CurrentCell == null) ? null : GetRowCellValue(Grid.CurrentCell.RowIndex, fieldName);

        public object GetRowCellValue(int rowHandle, string fieldName) => GetDataRow(rowHandle)?[fieldName];

        public DataRow GetDataRow(int rowHandle) =>
            (rowHandle >= 0 && rowHandle < Grid.RowCount) ? (Grid.Rows[rowHandle].DataBoundItem as DataRowView)?.Row : null;

        // single selection: the focused row
        public int[] GetSelectedRows() => (Grid.CurrentCell == null) ? new int[0] : new[] { Grid.CurrentCell.RowIndex };

        public GridHitInfo CalcHitInfo(Point pt)
        {
            DataGridView.HitTestInfo hit = Grid.HitTest(pt.X, pt.Y);
            return new GridHitInfo { InRowCell = hit.Type == DataGridViewHitTestType.Cell, InRow = hit.RowIndex >= 0, RowHandle = hit.RowIndex };
        }

        private GridColumn ColumnOf(int index) =>
            (index < 0 || index >= Grid.ColumnCount) ? null : ViewColumns.FirstOrDefault(c => c.FieldName == Grid.Columns[index].Name);

        protected override void OnAttach()
        {
            Grid.CellBeginEdit += (s, e) => ShowingEditor?.Invoke(this, e);
            Grid.EditingControlShowing += (s, e) => ShownEditor?.Invoke(this, EventArgs.Empty);
            Grid.CellDoubleClick += (s, e) => ColumnOf(e.ColumnIndex)?.ColumnEdit?.RaiseDoubleClick(Grid, e);
            Grid.CellFormatting += (s, e) =>
            {
                GridColumn column = ColumnOf(e.ColumnIndex);
                if (RowCellStyle == null || column == null) return;
                var args = new RowCellStyleEventArgs(e.RowIndex, column);
                args.Appearance.BackColor = e.CellStyle.BackColor;
                args.Appearance.ForeColor = e.CellStyle.ForeColor;
                RowCellStyle(this, args);
                e.CellStyle.BackColor = args.Appearance.BackColor;
                e.CellStyle.ForeColor = args.Appearance.ForeColor;
            };
            Grid.CellFormatting += (s, e) =>
            {
                GridColumn column = ColumnOf(e.ColumnIndex);
                if (CustomDrawCell == null || column == null) return;
                var args = new RowCellCustomDrawEventArgs(e.RowIndex, column, e.Value);
                CustomDrawCell(this, args);
                if (args.Handled) e.Value = args.CellValue;
            };
            Grid.DoubleClick += (s, e) => DoubleClick?.Invoke(this, e);
            Grid.DefaultValuesNeeded += (s, e) => InitNewRow?.Invoke(this, new InitNewRowEventArgs(e.Row.Index));
            Grid.CellMouseClick += (s, e) =>
            {
                if (e.Button != MouseButtons.Right || PopupMenuShowing == null || e.RowIndex < 0) return;
                var args = new PopupMenuShowingEventArgs(new GridHitInfo { InRow = true, InRowCell = e.ColumnIndex >= 0, RowHandle = e.RowIndex }, new GridViewMenu(this));
                PopupMenuShowing(this, args);
                if (args.Menu.Items.Count > 0) args.Menu.Show(Grid, Grid.PointToClient(Control.MousePosition));
            };
            Grid.CellContentClick += (s, e) =>
            {
                if (e.RowIndex < 0 || !(ColumnOf(e.ColumnIndex)?.ColumnEdit is RepositoryItemButtonEdit buttonEdit)) return;
                FocusedRowHandle = e.RowIndex;
                Rectangle cell = Grid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                var editor = new ButtonEdit { Location = Grid.PointToScreen(cell.Location), Size = cell.Size };
                buttonEdit.RaiseButtonClick(editor, new ButtonPressedEventArgs());
            };
            Grid.CellValidating += (s, e) =>
            {
                if (!Grid.IsCurrentCellInEditMode || !(ColumnOf(e.ColumnIndex)?.ColumnEdit is RepositoryItemTextEdit textEdit)) return;
                var args = new CancelEventArgs();
                textEdit.RaiseValidating(Grid.EditingControl, args);
                e.Cancel = args.Cancel;
            };
        }

        protected internal override void Build()
        {
            Grid.Columns.Clear();
            Grid.RowHeadersVisible = OptionsView.ShowIndicator;
            Grid.MultiSelect = OptionsSelection.MultiSelect;
            Grid.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
            Grid.ReadOnly = !OptionsBehavior.Editable;
            Grid.AllowUserToAddRows = OptionsBehavior.Editable && OptionsBehavior.AllowAddRows == DefaultBoolean.True;
            Grid.AllowUserToDeleteRows = OptionsBehavior.Editable && OptionsBehavior.AllowDeleteRows != DefaultBoolean.False;
            if (OptionsView.EnableAppearanceEvenRow) Grid.AlternatingRowsDefaultCellStyle.BackColor = Color.AliceBlue;
            DataTable table = Grid.DataSource as DataTable;
            if (table != null && Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns && !ViewColumns.Any())
                foreach (DataColumn dc in table.Columns) Columns.AddVisible(dc.ColumnName);
            foreach (GridColumn c in ViewColumns)
            {
                DataGridViewColumn col = c.CreateGridColumn(table?.Columns[c.FieldName]?.DataType);
                if (c == AutoFillColumn) col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                Grid.Columns.Add(col);
            }
            GridColumn grouped = Columns.FirstOrDefault(c => c.Grouped);
            if (table != null && grouped != null && table.Columns.Contains(grouped.FieldName))
                table.DefaultView.Sort = grouped.FieldName;
        }
    }
}

namespace DevExpress.XtraGrid.Menu
{
    /// <summary>The grid's context menu: the items are shown as a ContextMenuStrip.</summary>
    public class GridViewMenu : DXPopupMenu
    {
        public GridViewMenu(DevExpress.XtraGrid.Views.Grid.GridView view) : base(string.Empty) { }
    }

    public class GridViewColumnMenu : GridViewMenu
    {
        public GridViewColumnMenu(DevExpress.XtraGrid.Views.Grid.GridView view) : base(view) { }
        public void Init(GridColumn column) { }
        public void Show(Point screenPoint) => Show(null, screenPoint);
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridGroupRowInfo
    {
        public string GroupText { get; set; }
        public string GroupValueText { get; set; }
    }

    public class GridHitInfo
    {
        public bool InRowCell { get; set; }
        public bool InRow { get; set; }
        public int RowHandle { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridColumn : GridColumn
    {
        public GridBand OwnerBand { get; internal set; }
        protected internal override string ToolTip => OwnerBand?.Caption;
    }

    public class BandedGridColumnCollection : List<BandedGridColumn>
    {
        public BandedGridColumn AddVisible(string fieldName, string caption)
        {
            var col = new BandedGridColumn { FieldName = fieldName, Caption = caption };
            Add(col);
            return col;
        }
    }

    public class GridBandColumnCollection : List<BandedGridColumn>
    {
        private readonly GridBand m_band;
        internal GridBandColumnCollection(GridBand band) { m_band = band; }

        public new void Add(BandedGridColumn column)
        {
            column.OwnerBand = m_band;
            base.Add(column);
        }
    }

    public class GridBand
    {
        public GridBand() { Columns = new GridBandColumnCollection(this); }
        public string Caption { get; set; }
        public GridBandColumnCollection Columns { get; }
    }

    public class GridBandCollection : List<GridBand>
    {
        public GridBand AddBand(string caption)
        {
            var band = new GridBand { Caption = caption };
            Add(band);
            return band;
        }
    }

    // Banded view: the columns show band after band
    public class BandedGridView : DevExpress.XtraGrid.Views.Grid.GridView
    {
        public GridBandCollection Bands { get; } = new GridBandCollection();
        public BandedGridColumnCollection Columns { get; } = new BandedGridColumnCollection();
        protected override IEnumerable<GridColumn> ViewColumns => Bands.SelectMany(b => b.Columns);
    }
}
