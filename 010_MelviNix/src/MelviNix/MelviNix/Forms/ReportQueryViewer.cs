/*
 * Shows the SQL a report is built from. The constructor fetches the master query and its per-link
 * queries once, then fills a two-column list with the master source followed by its linked tables
 * or classes. Picking a row reformats that row's query with indentation into a read-only text box.
 * SelectorItem carries the report name that keys each query. The order of calls matters: queries
 * must be fetched before the list is filled, because filling it selects the first row and hooks
 * Load, and both of those render a query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneVia;

namespace MelviNix
{
	public class ReportQueryViewer : System.Windows.Forms.Form
	{
		MDBApplication _App;
		Report _Report;
		Context _Context;
		Localizer _Localizer;
		string _MasterQuery;
		/// <summary>
		/// Keyed by report name, for example "_Detail" or "_Detail_" plus a link name; replaced
		/// wholesale by FetchQueries.
		/// </summary>
		Dictionary<string, string> _LinkQueries = new();
		List<SelectorItem> _SelectorItems = new();

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label _lblSelector;
		private System.Windows.Forms.TextBox _tbQuery;
		private System.Windows.Forms.Label _lblQuery;
		private System.Windows.Forms.Button _btnCopy;
		private System.Windows.Forms.ListView _lvSelector;
		private System.Windows.Forms.ColumnHeader chNameInDB;
		private System.Windows.Forms.ColumnHeader chNameInReport;

		public ReportQueryViewer(MDBApplication a_App, Report a_Report, Context a_Context, Localizer a_Localizer)
		{
			_App = a_App;
			_Report = a_Report;
			_Context = a_Context;
			_Localizer = a_Localizer;

			InitializeComponent();
			FetchQueries();
			LoadListViewItems();

			_lblSelector.Text = _Localizer["Seleziona"];
			_lblQuery.Text = _Localizer["Query"];
			_lblQuery.Focus();
			_btnCopy.Text = _Localizer["Copia"];

			_lvSelector.Columns[0].Text = _Localizer["Nome_nel_database"];
			_lvSelector.Columns[1].Text = _Localizer["Nome_nel_report"];

			Text = _Localizer["Visualizza_query"] + " | " + _Localizer["MelviNix"];
		}
		private void _btnCopy_Click(object sender, EventArgs e)
		{
			// Every displayed line begins with two spaces, so cutting two characters yields the
			// raw query text for the clipboard; lines of two characters or fewer are dropped.
			_tbQuery.Lines = _tbQuery.Lines.Where(line => line.Length > 2).Select(line => line.Substring(2)).ToArray();

			_tbQuery.SelectAll();
			_tbQuery.Copy();
			_tbQuery.DeselectAll();

			// Puts the two-space display prefix back after copying.
			_tbQuery.Lines = _tbQuery.Lines.Select(line => "  " + line).ToArray();
		}
		private void FetchQueries()
		{
			// On failure _MasterQuery stays null, and the selection handler then shows nothing.
			try
			{
				(_MasterQuery, _LinkQueries) = _Report.CreateReportQuery(true, -1, false);
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, "Errore nel caricamento delle query");
			}
		}
		private void LoadListViewItems()
		{
			_lvSelector.Items.Clear();
			_lvSelector.BeginUpdate();

			if (_Context._Simple)
			{
				MDBTable t = _App.GetTable(_Context._TableName, false);
				// The master row is always added first under the key "_Master", so Items[0] below
				// exists in both branches.
				SelectorItem item = new SelectorItem(true, t.Name, "_Master");
				_SelectorItems.Add(item);
				System.Windows.Forms.ListViewItem lvItem = new System.Windows.Forms.ListViewItem(item.NameInDB);
				lvItem.SubItems.Add(item.NameInReport);
				_lvSelector.Items.Add(lvItem);

				// The first link is named "_Detail" and later ones "_Detail_" plus the link name;
				// links A, B, C give "_Detail", "_Detail_B", "_Detail_C".
				bool bIsDetail = true;
				foreach (MDBLink s in t.Links)
				{
					SelectorItem relationItem = new SelectorItem(false, s.ToTable.Name, bIsDetail ? "_Detail" : "_Detail_" + s.Name);
					_SelectorItems.Add(relationItem);
					System.Windows.Forms.ListViewItem lvRelationItem = new System.Windows.Forms.ListViewItem(relationItem.NameInDB);
					lvRelationItem.SubItems.Add(relationItem.NameInReport);
					_lvSelector.Items.Add(lvRelationItem);
					if (bIsDetail) bIsDetail = false;
				}
			}
			else
			{
				MDBClass c = _App.GetClass(_Context._ClassCode);
				SelectorItem item = new SelectorItem(true, c.Description, "_Master");
				_SelectorItems.Add(item);
				System.Windows.Forms.ListViewItem lvItem = new System.Windows.Forms.ListViewItem(item.NameInDB);
				lvItem.SubItems.Add(item.NameInReport);
				_lvSelector.Items.Add(lvItem);

				bool bIsDetail = true;
				foreach (MDBLink s in c.Links)
				{
					// Links without a target class get no row and do not use up the "_Detail"
					// name.
					if (s.ToClass != null)
					{
						SelectorItem relationItem = new SelectorItem(false, s.ToClass.Description, bIsDetail ? "_Detail" : "_Detail_" + s.Name);
						_SelectorItems.Add(relationItem);
						System.Windows.Forms.ListViewItem lvRelationItem = new System.Windows.Forms.ListViewItem(relationItem.NameInDB);
						lvRelationItem.SubItems.Add(relationItem.NameInReport);
						_lvSelector.Items.Add(lvRelationItem);
						if (bIsDetail) bIsDetail = false;
					}
				}
			}
			_lvSelector.Items[0].Selected = true;
			// Renders the selected query again once the form is shown; the handler ignores its
			// event args, so null is passed.
			Load += (s, e) => _lvSelector_ItemSelectionChanged(_lvSelector, null);
			_lvSelector.EndUpdate();
		}

		private void _lvSelector_ItemSelectionChanged(object sender, System.Windows.Forms.ListViewItemSelectionChangedEventArgs e)
		{
			System.Windows.Forms.ListView.SelectedListViewItemCollection selectedItem = _lvSelector.SelectedItems;
			if (selectedItem == null || selectedItem.Count == 0) return;
			if (_MasterQuery == null) return;
			string sSelectedElementKey = selectedItem[0].SubItems[1].Text;
			
			// The row is matched to its SelectorItem by the text in the report-name column.
			SelectorItem? oSelectedElement = _SelectorItems.Where(item => (item.NameInReport == sSelectedElementKey)).First();
			if (oSelectedElement == null) return;
			
			string sSQLSentence = oSelectedElement.IsMaster ? _MasterQuery : _LinkQueries[oSelectedElement.NameInReport];

			string[] segments = sSQLSentence.Split("\n");
			string[] mainKeywords = { "select", "from ", "order by ", "left join", "inner join", "on ", "limit ", "(select " };
			string tabs = "  ";
			bool bNestedComplex = false;
			bool bNestedComplexFrom = false;

			// Lines are trimmed and re-indented: lines starting with a keyword get the current
			// prefix, and other lines get the prefix plus a tab. A nested block keeps its original
			// indentation plus prefix and tab.
			for (int i = 0; i < segments.Length; i++)
			{
				if (!bNestedComplex && segments[i].TrimStart().StartsWith("from "))
				{
					// A from line lacking either alias "as m" or "as t" opens a nested block; the
					// next line holding one of them closes it.
					if (segments[i].IndexOf("as m") == -1 || segments[i].IndexOf("as t") == -1) bNestedComplexFrom = true;
				}
				if ((bNestedComplex || bNestedComplexFrom) && segments[i].IndexOf("as m") != -1 || (bNestedComplex || bNestedComplexFrom) && segments[i].IndexOf("as t") != -1)
				{
					bNestedComplex = false;
					bNestedComplexFrom = false;
				}
				if (!bNestedComplex) segments[i] = segments[i].TrimStart("\t ".ToCharArray());
				else
				{
					segments[i] = tabs + "\t" + segments[i];
					continue;
				}
				// The nested state takes effect from the following line, since the from line
				// itself was already trimmed.
				bNestedComplex = bNestedComplexFrom;

				if (i == 0) segments[i] = tabs + segments[i];
				else
				{
					string tabsnext = tabs;

					if (!oSelectedElement.IsMaster)
					{
						if (segments[i].StartsWith("(select "))
						{
							tabs = "  \t";
							tabsnext = "  \t";
						}
						else if (segments[i].IndexOf("as mm") != -1) tabsnext = "  ";
					}

					bool bNewLineKeyword = false;
					foreach (string keyword in mainKeywords)
					{
						if (segments[i].StartsWith(keyword))
						{
							segments[i] = tabs + segments[i];
							bNewLineKeyword = true;
							break;
						}
					}
					if (bNewLineKeyword)
					{
						tabs = tabsnext;
					}
					else
					{
						segments[i] = tabs + "\t" + segments[i];
					}
				}
			}
			_tbQuery.Lines = segments;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportQueryViewer));
			_lblSelector = new System.Windows.Forms.Label();
			_tbQuery = new System.Windows.Forms.TextBox();
			_lblQuery = new System.Windows.Forms.Label();
			_btnCopy = new System.Windows.Forms.Button();
			_lvSelector = new System.Windows.Forms.ListView();
			chNameInDB = new System.Windows.Forms.ColumnHeader();
			chNameInReport = new System.Windows.Forms.ColumnHeader();
			SuspendLayout();

			_lblSelector.AutoSize = true;
			_lblSelector.Location = new System.Drawing.Point(9, 9);
			_lblSelector.Name = "_lblSelector";
			_lblSelector.Size = new System.Drawing.Size(64, 13);
			_lblSelector.TabIndex = 1;
			_lblSelector.Text = "Class/Table";

			_tbQuery.AcceptsReturn = true;
			_tbQuery.AcceptsTab = true;
			_tbQuery.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			_tbQuery.Location = new System.Drawing.Point(12, 185);
			_tbQuery.MinimumSize = new System.Drawing.Size(860, 365);
			_tbQuery.Multiline = true;
			_tbQuery.Name = "_tbQuery";
			_tbQuery.ReadOnly = true;
			_tbQuery.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			_tbQuery.Size = new System.Drawing.Size(860, 365);
			_tbQuery.TabIndex = 3;
			_tbQuery.TabStop = false;
			_tbQuery.WordWrap = false;

			_lblQuery.AutoSize = true;
			_lblQuery.Location = new System.Drawing.Point(12, 169);
			_lblQuery.Name = "_lblQuery";
			_lblQuery.Size = new System.Drawing.Size(35, 13);
			_lblQuery.TabIndex = 4;
			_lblQuery.Text = "Query";

			_btnCopy.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			_btnCopy.Location = new System.Drawing.Point(797, 159);
			_btnCopy.Name = "_btnCopy";
			_btnCopy.Size = new System.Drawing.Size(75, 23);
			_btnCopy.TabIndex = 5;
			_btnCopy.Text = "Copy";
			_btnCopy.UseVisualStyleBackColor = true;
			_btnCopy.Click += new EventHandler(_btnCopy_Click);

			_lvSelector.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			_lvSelector.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { chNameInDB, chNameInReport });
			_lvSelector.FullRowSelect = true;
			_lvSelector.GridLines = true;
			_lvSelector.HideSelection = false;
			_lvSelector.Location = new System.Drawing.Point(12, 26);
			_lvSelector.MinimumSize = new System.Drawing.Size(860, 130);
			_lvSelector.MultiSelect = false;
			_lvSelector.Name = "_lvSelector";
			_lvSelector.Size = new System.Drawing.Size(860, 130);
			_lvSelector.TabIndex = 6;
			_lvSelector.UseCompatibleStateImageBehavior = false;
			_lvSelector.View = System.Windows.Forms.View.Details;
			_lvSelector.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(_lvSelector_ItemSelectionChanged);

			chNameInDB.Text = "Name In Database";
			chNameInDB.Width = 430;

			chNameInReport.Text = "Name in Report";
			chNameInReport.Width = 415;

			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			AutoScroll = true;
			ClientSize = new System.Drawing.Size(886, 563);
			Controls.Add(_lvSelector);
			Controls.Add(_btnCopy);
			Controls.Add(_lblQuery);
			Controls.Add(_tbQuery);
			Controls.Add(_lblSelector);
			Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			MinimizeBox = false;
			MinimumSize = new System.Drawing.Size(900, 600);
			Name = "ReportQueryViewer";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "ReportQueryViewer";
			ResumeLayout(false);
			PerformLayout();
		}
	}

	/// <summary>
	/// Read-only pair of display names plus a master flag; NameInReport is the lookup key into the
	/// link-query dictionary.
	/// </summary>
	public class SelectorItem
	{
		bool m_bIsMaster;
		string m_sNameInDB = string.Empty;
		string m_sNameInReport = string.Empty;

		public SelectorItem(bool a_bMaster, string a_sNameInDB, string a_sNameInReport)
		{
			m_bIsMaster = a_bMaster;
			m_sNameInDB = a_sNameInDB;
			m_sNameInReport = a_sNameInReport;
		}

		public string NameInDB
		{
			get { return m_sNameInDB; }
		}

		public string NameInReport
		{
			get { return m_sNameInReport; }
		}

		public bool IsMaster
		{
			get { return m_bIsMaster; }
		}
	}
}
