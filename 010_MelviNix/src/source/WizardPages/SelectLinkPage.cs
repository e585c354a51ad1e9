/*
 * A wizard page that lets the user move the links of the current table (simple mode) or class
 * between an "available" list and a "selected" list, keeping the selection in m_Context._dcLink.
 * Init sets the localized labels and fills both lists, placing links already keyed in _dcLink on
 * the selected side. Each move handler shifts ListViewItems and adds or removes the matching
 * dictionary key, found through m_App.Links by the link name in the item's second column.
 * IsRequired returns false when there is nothing to link, and resizing recenters the arrow buttons
 * and splits the width between the two lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelneVia;
using System.Runtime.InteropServices;

namespace MelviNix
{
	[ComVisible(false)]
	public class SelectLinkPage : WizardPage
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Button _btnDeselectCurrent;
		private System.Windows.Forms.Button _btnDeselectAll;
		private System.Windows.Forms.Button _btnSelectCurrent;
		private System.Windows.Forms.Button _btnSelectAll;
		private System.Windows.Forms.ListView _lvColumns;
		private System.Windows.Forms.ListView _lvSelectedColumns;
		private System.Windows.Forms.Label _labelSelectedColumns;
		private System.Windows.Forms.Label _labelColumns;
		private System.Windows.Forms.ComboBox _cbLinks;
		private System.Windows.Forms.Label _labelLinks;
		private System.Windows.Forms.ColumnHeader hdrLabel;
		private System.Windows.Forms.ColumnHeader hdrName;
		private System.Windows.Forms.ColumnHeader hdrLabelSel;
		private System.Windows.Forms.ColumnHeader hdrNameSel;
		private System.Windows.Forms.Label lbl_MasterName;
		private Button btnCampiLink;

		public SelectLinkPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Labels are set before the lists are filled; in simple mode the column-detail button is
		/// both hidden and disabled.
		/// </summary>
		public override void Init()
		{
			InitLangMessages();
            InitLinksList();

			if(m_Context._Simple)
			{
				btnCampiLink.Visible = false;
				btnCampiLink.Enabled = false;
			}
		}

        /// <summary>
        /// In simple mode any link on the table makes the page required; in class mode only a link
        /// whose ToClass is set does, so a class whose links all lack a target class returns false.
        /// </summary>
        public override bool IsRequired()
		{
			MDBLinks linkCollection;
			if(m_Context._Simple)
				linkCollection = m_App.GetTable(m_Context._TableName, false).Links;
			else
                linkCollection = m_App.GetClass(m_Context._ClassCode).Links;

			if(linkCollection.Count == 0)
			{
				// Clearing the link name keeps no earlier value in the context when the page
				// returns false for having no links.
				m_Context._LinkName = "";
				return false;
			}

			if(!m_Context._Simple)
			{
				foreach(MDBLink link in linkCollection)
				{
					if(link.ToClass != null)
						return true;
				}

				return false;
			}
			else
				return true;
		}

		private void InitLangMessages()
		{
			_labelLinks.Text			 = m_Localizer["Link_disponibili"];
            _labelColumns.Text			 = m_Localizer["Tabelle_disponibili"];
            _labelSelectedColumns.Text	 = m_Localizer["Tabelle_selezionate"];
		}

		private void InitLinksList()
		{
            // Both lists are cleared first, so calling Init again rebuilds them instead of adding
            // duplicates.
            _lvSelectedColumns.Items.Clear();
            _lvColumns.Items.Clear();

			if(m_Context._Simple)
				lbl_MasterName.Text = m_Context._TableName;
			else
				lbl_MasterName.Text = m_App.GetClass(m_Context._ClassCode).Table.Name;

			MDBLinks linkCollection;
			if(m_Context._Simple) 
				linkCollection = m_App.GetTable(m_Context._TableName, false).Links;
			else
				linkCollection = m_App.GetClass(m_Context._ClassCode).Links;

			foreach(MDBLink l in linkCollection)
			{
				if(m_Context._Simple)
				{
					// The first column shows the target table name; the second holds the link
					// name, which every move handler uses as the key into m_App.Links.
					ListViewItem it = new ListViewItem(new string[] {l.ToTable.Name, l.Name});

					List<MDBRMColumn> value = new List<MDBRMColumn>();

					// TryGetValue serves only as a membership test: links already in _dcLink stay
					// out of the available list because the loop below adds them to the selected
					// list.
					if(!m_Context._dcLink.TryGetValue(l,out value))
						_lvColumns.Items.Add(it);
				}
				else
				{
					// Class-mode links are listed only when both ends have a class, and they show
					// the target class code instead of a table name.
					if(l.FromClass != null && l.ToClass != null)
					{
                        ListViewItem it = new ListViewItem(new string[] { l.ToClass.Code, l.Name });

						List<MDBRMColumn> value = new List<MDBRMColumn>();

						if(!m_Context._dcLink.TryGetValue(l,out value))
							_lvColumns.Items.Add(it);
					}
				}
			}

			// The selected list is built from the dictionary keys, not from the link collection,
			// so it shows every link already stored in the context.
			foreach(KeyValuePair<MDBLink,List<MDBRMColumn>> k in m_Context._dcLink)
			{
                ListViewItem it = new ListViewItem(new string[] { m_Context._Simple ? k.Key.ToTable.Name : k.Key.ToClass.Code, k.Key.Name });
				_lvSelectedColumns.Items.Add(it);
			}
		}

		#region Event handlers
		private void _lvColumns_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			foreach (ListViewItem selectedItem in _lvColumns.SelectedItems)
			{
				_lvColumns.Items.Remove(selectedItem);
				_lvSelectedColumns.Items.Add(selectedItem);
                // A link is stored with a null column list; the columns for it can be chosen later
                // through the detail dialog.
                m_Context._dcLink.Add(m_App.Links[selectedItem.SubItems[1].Text], null);
			}
		}

		private void _lvSelectedColumns_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			foreach (ListViewItem selectedItem in _lvSelectedColumns.SelectedItems)
			{
				_lvSelectedColumns.Items.Remove(selectedItem);
				_lvColumns.Items.Add(selectedItem);
                m_Context._dcLink.Remove(m_App.Links[selectedItem.SubItems[1].Text]);
			}
		}

		private void _btnSelectAll_Click(object sender, System.EventArgs e)
		{
			// Items is copied into an ArrayList first, so removing items does not alter the
			// collection being enumerated.
			foreach (ListViewItem selectedItem in new System.Collections.ArrayList(_lvColumns.Items))
			{
				_lvColumns.Items.Remove(selectedItem);
				_lvSelectedColumns.Items.Add(selectedItem);
                m_Context._dcLink.Add(m_App.Links[selectedItem.SubItems[1].Text], null);
            }
		}

		private void _btnSelectCurrent_Click(object sender, System.EventArgs e)
		{
			foreach (ListViewItem selectedItem in _lvColumns.SelectedItems)
			{
				_lvColumns.Items.Remove(selectedItem);
				_lvSelectedColumns.Items.Add(selectedItem);
                m_Context._dcLink.Add(m_App.Links[selectedItem.SubItems[1].Text], null);
            }
		}

		private void _btnDeselectAll_Click(object sender, System.EventArgs e)
		{
			foreach (ListViewItem selectedItem in new System.Collections.ArrayList(_lvSelectedColumns.Items))
			{
				_lvSelectedColumns.Items.Remove(selectedItem);
				_lvColumns.Items.Add(selectedItem);
                m_Context._dcLink.Remove(m_App.Links[selectedItem.SubItems[1].Text]);
            }
		}

		private void _btnDeselectCurrent_Click(object sender, System.EventArgs e)
		{
			foreach (ListViewItem selectedItem in _lvSelectedColumns.SelectedItems)
			{
				_lvSelectedColumns.Items.Remove(selectedItem);
				_lvColumns.Items.Add(selectedItem);
                m_Context._dcLink.Remove(m_App.Links[selectedItem.SubItems[1].Text]);
            }
		}

		private void btnCampiLink_Click(object sender, EventArgs e)
		{
            // Exactly one selected link is needed, because the dialog works on a single link.
            if (_lvSelectedColumns.SelectedItems.Count == 0 || _lvSelectedColumns.SelectedItems.Count > 1)
			{
				MessageBox.Show("Selezionare un elemento dalla lista.", "Selezione", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// The item text is its first column, which in class mode (the only mode where this
			// button is shown) holds the target class code.
			string nomeTabellaMaster = _lvSelectedColumns.SelectedItems[0].Text;
            string nomeLink		     = _lvSelectedColumns.SelectedItems[0].SubItems[1].Text;

			DetailParameter frm = new DetailParameter(m_App, m_Context, m_Localizer, nomeTabellaMaster, nomeLink);
			frm.ShowDialog(this);
		}

		private void SelectLinkPage_SizeChanged(object sender, EventArgs e)
		{
			// 31 is the arrow buttons' width, so 31 / 2 is 15 in integer division. At a page width
			// of 427, the buttons go to x = 213 - 15 = 198, and each list gets (427 - 52) / 2 =
			// 187.
			int xLocationButton = (this.Width / 2) - (31 / 2);
			int width = (this.Width - 52) / 2;

			_btnDeselectAll.Location = new Point(xLocationButton, _btnDeselectAll.Location.Y);
			_btnSelectAll.Location = new Point(xLocationButton, _btnSelectAll.Location.Y);
			_btnDeselectCurrent.Location = new Point(xLocationButton, _btnDeselectCurrent.Location.Y);
			_btnSelectCurrent.Location = new Point(xLocationButton, _btnSelectCurrent.Location.Y);

			_lvColumns.Width = width;
            // With width 187, the first column is 93 and the second is 187 - 93 - 20 = 74; the
            // selected list subtracts 25 instead, giving 69.
            _lvColumns.Columns[0].Width = width / 2;
            _lvColumns.Columns[1].Width = width - _lvColumns.Columns[0].Width - 20;
			
            _lvSelectedColumns.Width = width;
            _lvSelectedColumns.Columns[0].Width = width / 2;
            _lvSelectedColumns.Columns[1].Width = width - _lvSelectedColumns.Columns[0].Width - 25;
			btnCampiLink.Width = width;

            // The label is moved to the selected list's X position so it stays above that list.
            _labelSelectedColumns.Location = new Point(_lvSelectedColumns.Location.X, _labelSelectedColumns.Location.Y);
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Contained components are released only on an explicit dispose, not when called from
			// a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Sets the layout for a 427 x 460 page; SelectLinkPage_SizeChanged later overrides the
		/// button positions and list widths.
		/// </summary>
		private void InitializeComponent()
		{
			this._btnDeselectCurrent = new System.Windows.Forms.Button();
			this._btnDeselectAll = new System.Windows.Forms.Button();
			this._btnSelectCurrent = new System.Windows.Forms.Button();
			this._btnSelectAll = new System.Windows.Forms.Button();
			this._lvColumns = new System.Windows.Forms.ListView();
			this.hdrLabel = new System.Windows.Forms.ColumnHeader();
			this.hdrName = new System.Windows.Forms.ColumnHeader();
			this._lvSelectedColumns = new System.Windows.Forms.ListView();
			this.hdrLabelSel = new System.Windows.Forms.ColumnHeader();
			this.hdrNameSel = new System.Windows.Forms.ColumnHeader();
			this._labelSelectedColumns = new System.Windows.Forms.Label();
			this._labelColumns = new System.Windows.Forms.Label();
			this._cbLinks = new System.Windows.Forms.ComboBox();
			this._labelLinks = new System.Windows.Forms.Label();
			this.lbl_MasterName = new System.Windows.Forms.Label();
			this.btnCampiLink = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _btnDeselectCurrent
			// 
			this._btnDeselectCurrent.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this._btnDeselectCurrent.Location = new System.Drawing.Point(197, 295);
			this._btnDeselectCurrent.Name = "_btnDeselectCurrent";
			this._btnDeselectCurrent.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this._btnDeselectCurrent.Size = new System.Drawing.Size(31, 23);
			this._btnDeselectCurrent.TabIndex = 20;
			this._btnDeselectCurrent.Text = "<";
			this._btnDeselectCurrent.UseVisualStyleBackColor = true;
			this._btnDeselectCurrent.Click += new System.EventHandler(this._btnDeselectCurrent_Click);
			// 
			// _btnDeselectAll
			// 
			this._btnDeselectAll.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this._btnDeselectAll.Location = new System.Drawing.Point(197, 266);
			this._btnDeselectAll.Name = "_btnDeselectAll";
			this._btnDeselectAll.Size = new System.Drawing.Size(31, 23);
			this._btnDeselectAll.TabIndex = 19;
			this._btnDeselectAll.Text = "<<";
			this._btnDeselectAll.UseVisualStyleBackColor = true;
			this._btnDeselectAll.Click += new System.EventHandler(this._btnDeselectAll_Click);
			// 
			// _btnSelectCurrent
			// 
			this._btnSelectCurrent.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this._btnSelectCurrent.Location = new System.Drawing.Point(197, 198);
			this._btnSelectCurrent.Name = "_btnSelectCurrent";
			this._btnSelectCurrent.Size = new System.Drawing.Size(31, 23);
			this._btnSelectCurrent.TabIndex = 18;
			this._btnSelectCurrent.Text = ">";
			this._btnSelectCurrent.UseVisualStyleBackColor = true;
			this._btnSelectCurrent.Click += new System.EventHandler(this._btnSelectCurrent_Click);
			// 
			// _btnSelectAll
			// 
			this._btnSelectAll.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this._btnSelectAll.Location = new System.Drawing.Point(197, 169);
			this._btnSelectAll.Name = "_btnSelectAll";
			this._btnSelectAll.Size = new System.Drawing.Size(31, 23);
			this._btnSelectAll.TabIndex = 17;
			this._btnSelectAll.Text = ">>";
			this._btnSelectAll.UseVisualStyleBackColor = true;
			this._btnSelectAll.Click += new System.EventHandler(this._btnSelectAll_Click);
			// 
			// _lvColumns
			// 
			this._lvColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			        this.hdrLabel,
			        this.hdrName});
			this._lvColumns.FullRowSelect = true;
			this._lvColumns.HideSelection = false;
			this._lvColumns.Location = new System.Drawing.Point(6, 95);
			this._lvColumns.Name = "_lvColumns";
			this._lvColumns.Size = new System.Drawing.Size(186, 329);
			this._lvColumns.TabIndex = 16;
			this._lvColumns.UseCompatibleStateImageBehavior = false;
			this._lvColumns.View = System.Windows.Forms.View.Details;
			this._lvColumns.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._lvColumns_MouseDoubleClick);
			// 
			// hdrLabel
			// 
			this.hdrLabel.Text = "";
			this.hdrLabel.Width = 100;
			// 
			// hdrName
			// 
			this.hdrName.Text = "";
			this.hdrName.Width = 80;
			// 
			// _lvSelectedColumns
			// 
			this._lvSelectedColumns.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this._lvSelectedColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			        this.hdrLabelSel,
			        this.hdrNameSel});
			this._lvSelectedColumns.FullRowSelect = true;
			this._lvSelectedColumns.HideSelection = false;
			this._lvSelectedColumns.Location = new System.Drawing.Point(234, 95);
			this._lvSelectedColumns.Name = "_lvSelectedColumns";
			this._lvSelectedColumns.Size = new System.Drawing.Size(186, 329);
			this._lvSelectedColumns.TabIndex = 15;
			this._lvSelectedColumns.UseCompatibleStateImageBehavior = false;
			this._lvSelectedColumns.View = System.Windows.Forms.View.Details;
			this._lvSelectedColumns.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._lvSelectedColumns_MouseDoubleClick);
			// 
			// hdrLabelSel
			// 
			this.hdrLabelSel.Text = "";
			this.hdrLabelSel.Width = 50;
			// 
			// hdrNameSel
			// 
			this.hdrNameSel.Text = "";
			this.hdrNameSel.Width = 80;
			// 
			// _labelSelectedColumns
			// 
			this._labelSelectedColumns.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this._labelSelectedColumns.AutoSize = true;
			this._labelSelectedColumns.Location = new System.Drawing.Point(234, 67);
			this._labelSelectedColumns.Name = "_labelSelectedColumns";
			this._labelSelectedColumns.Size = new System.Drawing.Size(83, 13);
			this._labelSelectedColumns.TabIndex = 14;
			this._labelSelectedColumns.Text = "Selected tables:";
			// 
			// _labelColumns
			// 
			this._labelColumns.AutoSize = true;
			this._labelColumns.Location = new System.Drawing.Point(3, 67);
			this._labelColumns.Name = "_labelColumns";
			this._labelColumns.Size = new System.Drawing.Size(84, 13);
			this._labelColumns.TabIndex = 13;
			this._labelColumns.Text = "Available tables:";
			// 
			// _cbLinks
			// 
			this._cbLinks.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._cbLinks.FormattingEnabled = true;
			this._cbLinks.Location = new System.Drawing.Point(233, 6);
			this._cbLinks.Name = "_cbLinks";
			this._cbLinks.Size = new System.Drawing.Size(186, 21);
			this._cbLinks.TabIndex = 12;
			this._cbLinks.Visible = false;
			// 
			// _labelLinks
			// 
			this._labelLinks.AutoSize = true;
			this._labelLinks.Location = new System.Drawing.Point(3, 6);
			this._labelLinks.Name = "_labelLinks";
			this._labelLinks.Size = new System.Drawing.Size(77, 13);
			this._labelLinks.TabIndex = 11;
			this._labelLinks.Text = "Available links:";
			// 
			// lbl_MasterName
			// 
			this.lbl_MasterName.AutoSize = true;
			this.lbl_MasterName.Location = new System.Drawing.Point(3, 28);
			this.lbl_MasterName.Name = "lbl_MasterName";
			this.lbl_MasterName.Size = new System.Drawing.Size(75, 13);
			this.lbl_MasterName.TabIndex = 23;
			this.lbl_MasterName.Text = "Selected table";
			// 
			// btnCampiLink
			// 
			this.btnCampiLink.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnCampiLink.Location = new System.Drawing.Point(234, 430);
			this.btnCampiLink.Name = "btnCampiLink";
			this.btnCampiLink.Size = new System.Drawing.Size(186, 23);
			this.btnCampiLink.TabIndex = 24;
			this.btnCampiLink.Text = "Seleziona Colonne Link";
			this.btnCampiLink.UseVisualStyleBackColor = true;
			this.btnCampiLink.Click += new System.EventHandler(this.btnCampiLink_Click);
			// 
			// SelectLinkPage
			// 
			this.Controls.Add(this.btnCampiLink);
			this.Controls.Add(this.lbl_MasterName);
			this.Controls.Add(this._btnDeselectCurrent);
			this.Controls.Add(this._btnDeselectAll);
			this.Controls.Add(this._btnSelectCurrent);
			this.Controls.Add(this._btnSelectAll);
			this.Controls.Add(this._lvColumns);
			this.Controls.Add(this._lvSelectedColumns);
			this.Controls.Add(this._labelSelectedColumns);
			this.Controls.Add(this._labelColumns);
			this.Controls.Add(this._cbLinks);
			this.Controls.Add(this._labelLinks);
			this.Name = "SelectLinkPage";
			this.Size = new System.Drawing.Size(427, 460);
			this.SizeChanged += new System.EventHandler(this.SelectLinkPage_SizeChanged);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
