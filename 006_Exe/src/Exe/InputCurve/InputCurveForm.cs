/*
 * Runs a dialog for editing a curve held in a DataTable. The DataGridView shows the table through
 * a DataView, and InputCurveControl draws the same table beside it. Callers add typed columns,
 * fill rows, set edit permissions and a required highlight count, and then show the dialog. Every
 * table change sets the dirty flag and repaints the graph. A Hashtable keyed by DataRow, shared
 * with the graph, records highlighted points; the user toggles them from grid row headers or by
 * clicking near plotted points. Closing with OK checks the highlight count and can ask for
 * confirmation, and the window bounds are kept in user settings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace InputCurve
{
	/// <summary>
	/// Implements IInputCurveForm; DialogResult, Icon and ShowDialog are also exposed through
	/// explicit interface members that forward to the Form base.
	/// </summary>
	public class InputCurveForm : System.Windows.Forms.Form, IInputCurveForm
	{
		
		private System.Data.DataSet dataSet;
		private System.Data.DataView dataView;
		private System.Data.DataTable dataTable;
		private System.Windows.Forms.DataGridView dataGridView;
		private System.Windows.Forms.Splitter splitter;
		private InputCurve.InputCurveControl inputCurveControl;
		private System.Windows.Forms.Panel panel0;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private StatusStrip statusStrip;
	
		/// <summary> 
		/// Variabile di progettazione necessaria.
		/// </summary>
		private System.ComponentModel.Container components;
		/// <summary>
		/// Maps a DataRow object to a bool highlight flag and is the same instance the graph holds.
		/// It stays null until RequiredHighlights is set nonzero or SetHighlight runs, and while it
		/// is null, clicks toggle nothing.
		/// </summary>
		private Hashtable highlights;
		/// <summary>
		/// Set by every table, row or highlight change and never cleared inside the form, so only a
		/// caller resets it.
		/// </summary>
		private bool m_dataChanged;
		private bool m_confirmClosing;
		/// <summary>
		/// Number of highlighted points that closing with OK demands; 0 turns the check off.
		/// </summary>
		private int m_requiredHighlights = 0;
	
		public InputCurveForm()
		{
			//
			// Necessario per il supporto di Progettazione In Windows Form
			//
			InitializeComponent();
			// Sharing the form's BindingContext makes BindingContext[dataView] in the Load handler
			// the same currency manager the grid edits through.
			dataGridView.BindingContext = this.BindingContext;

			// Re-enabled after InitializeComponent turned it off, so columns added later may be
			// generated by the grid, and setupColumn then reuses them by name.
			dataGridView.AutoGenerateColumns = true;

			// Column, row and delete events all set the dirty flag and invalidate the graph so it
			// redraws from the table.
			dataTable.ColumnChanged += new DataColumnChangeEventHandler(dataTable_ColumnChanged);
			dataTable.RowChanged += new DataRowChangeEventHandler(dataTable_RowChanged);
			dataTable.RowDeleted += new DataRowChangeEventHandler(dataTable_RowDeleted);
			// Adding or removing columns relabels the graph axes from the first two column names.
			dataTable.Columns.CollectionChanged += new CollectionChangeEventHandler(ColumnsCollectionChanged);
		}
	
		/// <summary> 
		/// Pulire le risorse in uso.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Codice generato da Progettazione componenti
		/// <summary> 
		/// Metodo necessario per il supporto di Progettazione. Non modificare
		/// il contenuto del metodo con l'editor di codice.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputCurveForm));
			this.dataSet = new System.Data.DataSet();
			this.dataTable = new System.Data.DataTable();
			this.dataView = new System.Data.DataView();
			this.dataGridView = new System.Windows.Forms.DataGridView();
			this.splitter = new System.Windows.Forms.Splitter();
			this.panel0 = new System.Windows.Forms.Panel();
			this.inputCurveControl = new InputCurveControl();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			((System.ComponentModel.ISupportInitialize)(this.dataSet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.panel0.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataSet
			// 
			this.dataSet.DataSetName = "only to hold the DataTable";
			this.dataSet.Locale = new System.Globalization.CultureInfo("en-US");
			this.dataSet.Tables.AddRange(new System.Data.DataTable[] {
            this.dataTable});
			// 
			// dataTable
			// 
			this.dataTable.TableName = "Table1";
			// 
			// dataView
			// 
			this.dataView.Table = this.dataTable;
			// 
			// dataGridView
			// 
			this.dataGridView.AutoGenerateColumns = false;
			this.dataGridView.DataSource = this.dataView;
			this.dataGridView.Dock = System.Windows.Forms.DockStyle.Left;
			this.dataGridView.Location = new System.Drawing.Point(0, 0);
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.Size = new System.Drawing.Size(240, 556);
			this.dataGridView.TabIndex = 1;
			this.dataGridView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dataGrid_MouseDoubleClick);
			// 
			// splitter
			// 
			this.splitter.Location = new System.Drawing.Point(240, 0);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(4, 556);
			this.splitter.TabIndex = 2;
			this.splitter.TabStop = false;
			// 
			// panel0
			// 
			this.panel0.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.panel0.Controls.Add(this.inputCurveControl);
			this.panel0.Controls.Add(this.splitter);
			this.panel0.Controls.Add(this.dataGridView);
			this.panel0.Location = new System.Drawing.Point(8, 8);
			this.panel0.Name = "panel0";
			this.panel0.Size = new System.Drawing.Size(1037, 556);
			this.panel0.TabIndex = 0;
			// 
			// inputCurveControl
			// 
			this.inputCurveControl.Cursor = System.Windows.Forms.Cursors.Cross;
			this.inputCurveControl.DataTable = this.dataTable;
			this.inputCurveControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.inputCurveControl.Location = new System.Drawing.Point(244, 0);
			this.inputCurveControl.Name = "inputCurveControl";
			this.inputCurveControl.Size = new System.Drawing.Size(793, 556);
			this.inputCurveControl.TabIndex = 3;
			this.inputCurveControl.xPrecision = -1;
			this.inputCurveControl.yPrecision = -1;
			this.inputCurveControl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.inputCurveControl_MouseClick);
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button1.Location = new System.Drawing.Point(877, 572);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 24);
			this.button1.TabIndex = 5;
			this.button1.Text = "&OK";
			// 
			// button2
			// 
			this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button2.Location = new System.Drawing.Point(965, 572);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(80, 24);
			this.button2.TabIndex = 6;
			this.button2.Text = "&Annulla";
			// 
			// statusStrip
			// 
			this.statusStrip.Location = new System.Drawing.Point(0, 596);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(1053, 22);
			this.statusStrip.TabIndex = 7;
			// 
			// InputCurveForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1053, 618);
			this.Controls.Add(this.panel0);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.statusStrip);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(400, 200);
			this.Name = "InputCurveForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InputCurveForm_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.InputCurveForm_FormClosed);
			this.Load += new System.EventHandler(this.InputCurveForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataSet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.panel0.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	
		/// <summary>
		/// Forwards to the DataView, whose permission the bound grid follows.
		/// </summary>
		public bool AllowDelete
		{
			get
			{
				return dataView.AllowDelete;
			}
			set
			{
				dataView.AllowDelete = value;
			}
		}

		/// <summary>
		/// Besides gating cell edits, a false value also blocks highlight toggling in highlightRow.
		/// </summary>
		public bool AllowEdit
		{
			get
			{
				return dataView.AllowEdit;
			}
			set
			{
				dataView.AllowEdit = value;
			}
		}

		public bool AllowNew
		{
			get
			{
				return dataView.AllowNew;
			}
			set
			{
				dataView.AllowNew = value;
			}
		}

		/// <summary>
		/// AddData raises RowChanged too, so after the table is filled this reads true until a
		/// caller clears it.
		/// </summary>
		public bool DataChanged
		{
			get
			{
				return m_dataChanged;
			}
			set
			{
				m_dataChanged = value;
			}
		}

		/// <summary>
		/// When true, FormClosing asks the user before closing with changed data.
		/// </summary>
		public bool ConfirmClosing
		{
			get
			{
				return m_confirmClosing;
			}
			set
			{
				m_confirmClosing = value;
			}
		}

		/// <summary>
		/// A nonzero value creates the highlight map once and hands it to the graph. Setting 0
		/// later leaves any existing map in place.
		/// </summary>
		[DefaultValue(0)]
		public int RequiredHighlights
		{
			get { return m_requiredHighlights; }
			set 
			{
				m_requiredHighlights = value;
				if ((m_requiredHighlights != 0) && (highlights == null))
				{
					highlights = new Hashtable();
					inputCurveControl.Highlights = highlights;
				}
			}
		}

		[DefaultValue(10)]
		public int TickNumber
		{
			get
			{
				return inputCurveControl.TickNumber;
			}
			set
			{
				inputCurveControl.TickNumber = value;
			}
		}

		/// <summary>
		/// Clears only the required count; the highlight map and its flags stay, so clicks still
		/// toggle points.
		/// </summary>
		public void ResetRequiredHighlights()
		{
			m_requiredHighlights = 0;
		}

		public DataGridView DataGridView
		{
			get
			{
				return dataGridView;
			}
		}

		/// <summary>
		/// The column is stored as double with the default number format.
		/// </summary>
		public void AddColumn(string name)
		{
			DataColumn col = dataTable.Columns.Add(name, typeof(double));
			setupColumn(col, ColType.number);
		}

		/// <summary>
		/// Only double, DateTime and TimeSpan are accepted; for any other type the column is
		/// already in the table when NotSupportedException is thrown.
		/// </summary>
		public void AddColumn(string name, Type type)
		{
			DataColumn col = dataTable.Columns.Add(name, type);
			if (type == typeof(double))
			{
				setupColumn(col, ColType.number);
			}
			else
			{
				if (type == typeof(DateTime))
				{
					setupColumn(col, ColType.date);
				}
				else
				{
					if (type == typeof(TimeSpan))
					{
						setupColumn(col, ColType.time);
					}
					else
					{
						throw new NotSupportedException();
					}
				}
			}

		}
		/// <summary>
		/// The three DateTime kinds share storage and differ only in grid format: datetime uses
		/// "G", datetimeshowonlytime uses "t" and date uses the default.
		/// </summary>
		public void AddColumn(string name, ColType colType)
		{
			DataColumn col = null;
			switch (colType)
			{
				case ColType.number:
					col = dataTable.Columns.Add(name, typeof(double));
					break;
				case ColType.date:
				case ColType.datetime:
				case ColType.datetimeshowonlytime:
					col = dataTable.Columns.Add(name, typeof(DateTime));
					break;
				case ColType.time:
					col = dataTable.Columns.Add(name, typeof(TimeSpan));
					break;
			}
			setupColumn(col, colType);
		}

		/// <summary>
		/// The precision sets both the grid format and, for the first or second column, the graph's
		/// x or y precision. For example, precision 2 on column 0 shows 3.14159 as 3.14 and sets
		/// xPrecision to 2.
		/// </summary>
		public void AddColumnNumeric(string name, int precision)
		{
			DataColumn col = dataTable.Columns.Add(name, typeof(double));
			setupColumn(col, ColType.number, precision);
			switch (dataTable.Columns.IndexOf(name))
			{
				case 0:
					inputCurveControl.xPrecision = precision;
					break;
				case 1:
					inputCurveControl.yPrecision = precision;
					break;
			}
		}

		/// <summary>
		/// Stores the ColType in the column's ExtendedProperties, where GetData reads it back, and
		/// then configures the matching grid column.
		/// </summary>
		private void setupColumn(DataColumn column, ColType colType, int precision = -1)
		{
			column.ExtendedProperties.Add("ColType", colType);

			// The lookup is by name because the auto-generating grid may already have created the
			// column from the DataView.
			DataGridViewTextBoxColumn col = (DataGridViewTextBoxColumn)dataGridView.Columns[column.ColumnName];
			if (col == null) // Mono non genera la colonna per la DataView: la si crea qui
			{
				dataGridView.Columns.Add(col = new DataGridViewTextBoxColumn());
			}
			col.DataPropertyName = column.ColumnName;
			col.Name = column.ColumnName;
			col.HeaderText = column.ColumnName;
			col.SortMode = DataGridViewColumnSortMode.NotSortable;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			switch (colType)
			{
				case ColType.datetime:
					col.DefaultCellStyle.Format = "G";
					break;
				case ColType.datetimeshowonlytime:
					col.DefaultCellStyle.Format = "t";
					break;
				default:
					// A negative precision leaves the format empty, giving default formatting;
					// precision 3 gives "F3", so 2.5 is shown as 2.500.
					col.DefaultCellStyle.Format = (precision < 0) ? "" : String.Format("F{0}", precision);
					break;
			}

		}

		/// <summary>
		/// Returns the table's live row collection, so changes through it raise the same dirty and
		/// repaint events.
		/// </summary>
		public DataRowCollection Data
		{
			get
			{
				return dataTable.Rows;
			}
		}

		/// <summary>
		/// Needs at least two columns, with x stored as given in column 0 and y in column 1.
		/// </summary>
		public void AddData(object x, double y)
		{
			DataRow row = dataTable.NewRow();
			row[0] = x;
			row[1] = y;
			dataTable.Rows.Add(row);
		}

		/// <summary>
		/// x is read as seconds. For a DateTime column, 90.5 becomes local 1970-01-01 00:01:30.5;
		/// for a TimeSpan column it becomes 00:01:30.5; otherwise it is stored as is.
		/// </summary>
		public void AddData(double x, double y)
		{
			DataRow row = dataTable.NewRow();
			
			if (dataTable.Columns[0].DataType == typeof(DateTime))
			{
				row[0] = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(x);
			}
			else
			{
				if (dataTable.Columns[0].DataType == typeof(TimeSpan))
				{
					row[0] = TimeSpan.FromSeconds(x);
				}
				else
				{
					row[0] = x;
				}
			}
			row[1] = y;
			dataTable.Rows.Add(row);
		}

		/// <summary>
		/// Fills columns from 0 in order, one value each; any columns after the values get no
		/// value.
		/// </summary>
		public void AddData(params double[] data)
		{
			DataRow row = dataTable.NewRow();
			for (int i = 0; i < data.Length; i++)
			{
				row[i] = data[i];
			}
			dataTable.Rows.Add(row);
		}

		public DataRow GetRow(int index)
		{
			return dataTable.Rows[index];
		}

		/// <summary>
		/// Converts a cell back to seconds using the ColType saved by setupColumn. DateTime cells
		/// return whole seconds since local 1970-01-01, floored, so a value stored from 90.5 reads
		/// back as 90. TimeSpan cells keep their fraction.
		/// </summary>
		public double GetData(int index, int column)
		{
			ColType colType = (ColType)dataTable.Columns[column].ExtendedProperties["ColType"];
			
			switch (colType)
			{
				default:
					throw new NotSupportedException();
				case ColType.number:
					return (double)dataTable.Rows[index][column];
				case ColType.date:
				case ColType.datetime:
				case ColType.datetimeshowonlytime:
					DateTime ep = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
					TimeSpan span = ((DateTime)dataTable.Rows[index][column]) - ep;
					return Math.Floor(span.TotalSeconds);
				case ColType.time:
					return ((TimeSpan)dataTable.Rows[index][column]).TotalSeconds;
			}



		}

		public int GetDataCount()
		{
			return dataTable.Rows.Count;
		}

		public InputCurveControl Graph
		{
			get
			{
				return inputCurveControl;
			}
		}

		public void dataTable_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			m_dataChanged = true;
			inputCurveControl.Invalidate();
		}

		public void dataTable_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
		{
			m_dataChanged = true;
			inputCurveControl.Invalidate();
		}

		/// <summary>
		/// Dropping the deleted row's entry keeps it out of the highlight map.
		/// </summary>
		public void dataTable_RowDeleted(object sender, System.Data.DataRowChangeEventArgs e)
		{
			if (highlights != null)
			{
				highlights.Remove(e.Row);
			}
			m_dataChanged = true;
			inputCurveControl.Invalidate();
		}

		/// <summary>
		/// Column 0 names the X axis and column 1 the Y axis; a missing column gives an empty
		/// label.
		/// </summary>
		private void ColumnsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			DataColumnCollection cols = (DataColumnCollection)sender;

			inputCurveControl.XLabel = (cols.Count > 0) ? cols[0].ColumnName : "";
			inputCurveControl.YLabel = (cols.Count > 1) ? cols[1].ColumnName : "";
		}
		
		/// <summary>
		/// Restores the saved bounds, then passes the form to ScreenOperations.FitFormToScreen.
		/// </summary>
		private void InputCurveForm_Load(object sender, System.EventArgs e)
		{
			Point location = InputCurve.Properties.Settings.Default.Location;
			// The default setting is "0, 0", so until bounds are saved the designer position is
			// kept; a saved point with either coordinate 0 is also ignored.
			if ((location.X != 0) && (location.Y != 0))
			{
				Location = location;
			}
			Size size = InputCurve.Properties.Settings.Default.Size;
			if ((size.Width > 0) && (size.Height > 0))
			{
				Size = size;
			}
			ScreenOperations.FitFormToScreen(this);
			dataGridView.CurrentCell = null; // Mono: lascia e scarta la riga nuova che la griglia ha aperto
			// Cancels the pending edit on the currency manager the grid shares, so the table does
			// not keep that new row.
			BindingContext[dataView].CancelCurrentEdit();
		}

		private void InputCurveForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Committing the open cell first writes its value into the table, which sets
			// DataChanged, before the checks below.
			if (dataGridView.IsCurrentCellInEditMode)
			{
				dataGridView.EndEdit();
			}

			string msg;
			// The count is checked only when closing with OK. For example, with RequiredHighlights
			// 2 and one row flagged true, the error is shown and the close is cancelled.
			if ((RequiredHighlights != 0) && (DialogResult == DialogResult.OK))
			{
				int hn = 0;
				int count = dataTable.Rows.Count;
				for (int i = 0; i < count; i++)
				{
					if (GetHighlight(i))
					{
						hn++;
					}
				}
				if (hn != RequiredHighlights)
				{
					if (RequiredHighlights == 1)
					{
						msg = "Evidenziare un punto.";
					}
					else
					{
						msg = String.Format("Evidenziare {0} punti.", RequiredHighlights);
					}
					MessageBox.Show(msg, "Errore", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					e.Cancel = true;
					return;
				}
			}

			// Asks to keep changes on OK or to discard them otherwise; any answer but Yes keeps
			// the form open.
			if (ConfirmClosing && DataChanged)
			{
				if (DialogResult == DialogResult.OK)
				{
					msg = "I dati sono stati modificati. Confermi le modifiche?";
				}
				else
				{
					msg = "I dati sono stati modificati. Vuoi annullare?";
				}
				if (MessageBox.Show(msg, "Conferma", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				{
					e.Cancel = true;
					return;
				}
			}
		}

		/// <summary>
		/// Saves bounds only after closing has gone through, so a cancelled close changes no
		/// settings.
		/// </summary>
		private void InputCurveForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			InputCurve.Properties.Settings.Default.Location = Location;
			InputCurve.Properties.Settings.Default.Size = Size;
			InputCurve.Properties.Settings.Default.Save();
		}

		/// <summary>
		/// Returns false when there is no map or the row has no entry.
		/// </summary>
		public bool GetHighlight(int index)
		{
			if (highlights != null)
			{
				DataRow row = dataTable.Rows[index];
				if (highlights.Contains(row))
				{
					return (bool)highlights[row];
				}
			}
			return false;
		}


		/// <summary>
		/// Creates the map if needed and passes it to the graph on every call, so the graph also
		/// gets a map created here. This counts as a data change.
		/// </summary>
		public void SetHighlight(int index, bool flag)
		{
			DataRow row = dataTable.Rows[index];
			if (highlights == null)
			{
				highlights = new Hashtable();
			}
			highlights[row] = flag;
			m_dataChanged = true;
			inputCurveControl.Highlights = highlights;
		}

		/// <summary>
		/// Drops the whole map and the required count, and tells the graph to clear its highlights.
		/// </summary>
		public void ResetHighlights()
		{
			highlights = null;
			m_requiredHighlights = 0;
			inputCurveControl.ResetHighlights();
		}

		/// <summary>
		/// Toggles the row's flag: a row with no entry becomes true, and an existing entry flips.
		/// It does nothing when there is no map or editing is off.
		/// </summary>
		private void highlightRow(int index)
		{
			if ((highlights != null) && (dataView.AllowEdit))
			{
				DataRow row = dataTable.Rows[index];
				if (highlights.Contains(row))
				{
					highlights[row] = !(bool)highlights[row];
				}
				else
				{
					highlights.Add(row, true);
				}
				m_dataChanged = true;
				inputCurveControl.Invalidate();
			}
		}

		private void dataGrid_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			DataGridView.HitTestInfo hitTest = dataGridView.HitTest(e.X, e.Y);
			// Only row-header double-clicks count. The grid row index is used as the table index,
			// and indexes at or beyond the table's row count are ignored.
			if ((hitTest.Type == DataGridViewHitTestType.RowHeader) && (hitTest.RowIndex >= 0) && (hitTest.RowIndex < dataTable.Rows.Count))
			{
				highlightRow(hitTest.RowIndex);
			}
		}

		private void inputCurveControl_MouseClick(object sender, MouseEventArgs e)
		{
			// The graph returns the index of the point within 5 pixels of the click, or a negative
			// value when none is that close.
			int index = inputCurveControl.HitTest(e.Location, 5);
			if (index >= 0)
			{
				highlightRow(index);
				dataGridView.ClearSelection();
				dataGridView.Rows[index].Selected = true;
			}
		}

		/// <summary>
		/// Escape with no modifiers first discards an open cell edit. Otherwise it closes with
		/// Cancel, which still goes through FormClosing and may ask for confirmation. Returning
		/// true stops further handling of the key.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if ((ModifierKeys == Keys.None) && (keyData == Keys.Escape))
			{
				if (dataGridView.IsCurrentCellInEditMode)
				{
					dataGridView.CancelEdit();
					dataGridView.EndEdit();
					dataGridView.ClearSelection();
				}
				else
				{
					DialogResult = DialogResult.Cancel;
					Close();
				}
				return true;
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}

		//IInputCurveForm Members

		DialogResult IInputCurveForm.DialogResult
		{
			set
			{
				base.DialogResult = value;
			}
			get
			{
				return base.DialogResult;
			}
		}

		/// <summary>
		/// Forwards to Form.Icon so interface callers can set the dialog's icon.
		/// </summary>
		Icon IInputCurveForm.Icon
		{
			set
			{
				base.Icon = value;
			}
			get
			{
				return base.Icon;
			}
		}

		/// <summary>
		/// Modal display through the interface; the result is the button's DialogResult or Cancel
		/// from Escape.
		/// </summary>
		DialogResult IInputCurveForm.ShowDialog()
		{
			return base.ShowDialog();
		}

		DialogResult IInputCurveForm.ShowDialog(IWin32Window Owner)
		{
			return base.ShowDialog(Owner);
		}

	}
}
