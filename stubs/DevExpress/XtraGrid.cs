// Stands in for DevExpress.XtraGrid (DevExpress.XtraGrid.vXX.dll): GridControl is a DataGridView; the (banded) grid
// view builds the DataGridView's columns from its own columns when data is bound, and raises its events from the
// DataGridView's (CellBeginEdit -> ShowingEditor, EditingControlShowing -> ShownEditor, CellFormatting -> RowCellStyle).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        private BaseView m_mainView;

        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            DataError += (s, e) => { };   // a value missing from a lookup list stays shown as it is
        }

        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();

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
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
    }

    public class GridColumn
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public RepositoryItem ColumnEdit { get; set; }
        protected internal virtual string ToolTip => null;

        internal DataGridViewColumn CreateGridColumn(Type type)
        {
            DataGridViewColumn col;
            if (ColumnEdit is RepositoryItemLookUpEdit lookUp)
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
            col.DataPropertyName = col.Name = FieldName;
            col.HeaderText = Caption;
            col.ToolTipText = ToolTip;
            if (Width > 0) col.Width = Width;
            col.ReadOnly = !OptionsColumn.AllowEdit || (ColumnEdit?.ReadOnly ?? false);
            return col;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView
    {
        protected GridControl Grid { get; private set; }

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
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
    }

    public class GridView : BaseView
    {
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event RowCellStyleEventHandler RowCellStyle;

        // the view's columns in display order
        protected virtual IEnumerable<GridColumn> ViewColumns => Enumerable.Empty<GridColumn>();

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
            return new GridHitInfo { InRowCell = hit.Type == DataGridViewHitTestType.Cell, RowHandle = hit.RowIndex };
        }

        private GridColumn ColumnOf(int index) =>
            (index < 0 || index >= Grid.ColumnCount) ? null : ViewColumns.FirstOrDefault(c => c.FieldName == Grid.Columns[index].DataPropertyName);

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
        }

        protected internal override void Build()
        {
            Grid.Columns.Clear();
            Grid.RowHeadersVisible = OptionsView.ShowIndicator;
            Grid.MultiSelect = OptionsSelection.MultiSelect;
            if (OptionsView.EnableAppearanceEvenRow) Grid.AlternatingRowsDefaultCellStyle.BackColor = Color.AliceBlue;
            DataTable table = Grid.DataSource as DataTable;
            foreach (GridColumn c in ViewColumns)
            {
                Grid.Columns.Add(c.CreateGridColumn(table?.Columns[c.FieldName]?.DataType));
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public bool InRowCell { get; set; }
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
