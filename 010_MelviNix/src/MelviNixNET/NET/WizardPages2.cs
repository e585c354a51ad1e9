#define _USE_WIZARD_PAGES_
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TelneVia;

namespace MelviNix
{
#if _USE_WIZARD_PAGES_
	[System.Runtime.InteropServices.ComVisible(false)]
	public class SelectClassPage : WizardPage
	{
		internal struct ClassItem
		{
			public string _Value;
			public string _Code;

			public override string ToString()
			{
				return _Value;
			}
		}

		#region Constructor
		public SelectClassPage()
		{
			InitializeComponent();
		}
		#endregion

		#region Init
		private void InitLangMessages()
		{
			_labelClasses.Text = m_Localizer["Classi_disponibili"];
			_labelColumns.Text = m_Localizer["Campi_disponibili_1"];
			_labelSelectedColumns.Text = m_Localizer["Campi_selezionati_1"];
			lblServices.Text = m_Localizer["Servizi"];
		}

		public override void Init()
		{
			InitLangMessages();
			InitClassList();
		}

		public override bool ValidateData(ref string sErrMsg)
		{
			if (_lvSelectedColumns.Items.Count == 0)
			{
				sErrMsg = m_Localizer["Selezionare_almeno_una_colonna"];
				return false;
			}

			return true;
		}

		private void InitClassList()
		{
			_lvSelectedColumns.Items.Clear();
			_lvColumns.Items.Clear();
			List<ClassItem> classItem = new List<ClassItem>();
			ClassItem ci = new ClassItem();
			ClassItem? defCi = null;
			string defClsName = "";

			LoadComboClasses(ref defClsName, "*");

			//init colonne
			InitColumns(defClsName);
			ci._Value = null;
			ci._Code = null;
			//init combo servizi:    
			string serviceName = m_Context._srvCode;

			ci._Value = null;
			ci._Code = null;
			defCi = null;
			classItem = new List<ClassItem>();
			ci._Value = m_Localizer["Tutti_i_servizi"];
			ci._Code = "*";
			classItem.Add(ci);
			List<MDBService> services = m_App.Services.OrderBy(cls => cls.Description).ToList();
			foreach (MDBService item in services)
			{
				ci._Value = string.Format("{1}   {0}", item.Code, item.Description);
				ci._Code = item.Code;

				classItem.Add(ci);
				if (serviceName == ci._Code)
				{
					defCi = ci;
				}
			}
			cmbServices.DataSource = classItem;
			if (defCi != null)
			{
				cmbServices.SelectedItem = defCi;
			}
			else
			{
				if (cmbServices.Items.Count > 0)
				{
					serviceName = ((ClassItem)cmbServices.Items[cmbServices.SelectedIndex])._Code;
				}
			}
		}

		private void LoadComboClasses(ref string classCode, string serviceFilter = "*")
		{
			try
			{
				classCode = m_Context._ClassCode;

				ClassItem ci;
				string clsName;
				ClassItem? defCi = null;
				List<ClassItem> classItem = new List<ClassItem>();

				m_App.Sorting = TelneVia.EObjectSort.Asc;

				List<MDBClass> classes = m_App.GetAllClasses().OrderBy(cls => cls.Description).ToList();
				foreach (MDBClass item in classes)
				{
					clsName = item.Service.Code;
					if (serviceFilter != "*")
					{
						if (clsName != serviceFilter)
						{
							continue;
						}
					}

					ci._Value = string.Format("{1}   {0}", item.Code, item.Description);
					ci._Code = item.Code;

					classItem.Add(ci);
					if (classCode == ci._Code)
					{
						defCi = ci;
					}
				}

				//assegnazione lista
				_cbClasses.DataSource = classItem;
				if (defCi != null)
				{
					_cbClasses.SelectedItem = defCi;
				}
				else
				{
					if (_cbClasses.Items.Count > 0)
					{
						classCode = ((ClassItem)_cbClasses.Items[_cbClasses.SelectedIndex])._Code;
					}
					else
					{
						classCode = "";
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}


		private void InitColumns(string a_clsCode)
		{
			ListViewItem lvItem;
			MDBClass cls = m_App.GetClass(a_clsCode);
			var cols = cls.GetColumns();

			foreach (MDBColumn col in cols)
			{
				// avoids displaying link column
				if (col.DataType == EColumnDataType.edtLink)
				{
					continue;
				}

				lvItem = new ListViewItem(new string[] { col.Label, col.Name });
				bool IsSelected = false;
				foreach (MDBRMColumn rmCol in m_Context._ClassColumns)
				{
					if (col.Name == rmCol._Name)
					{
						IsSelected = true;
						break;
					}
				}

				if (IsSelected)
				{
					_lvSelectedColumns.Items.Add(lvItem);
				}
				else
				{
					_lvColumns.Items.Add(lvItem);
				}
			}
		}

		public override void OnOK()
		{
			string cls = ((ClassItem)_cbClasses.Items[_cbClasses.SelectedIndex])._Code;
			MDBClass theClass = m_App.GetClass(cls);

			m_Context._ClassCode = cls;
			m_Context._ProjectName = theClass.Description;

			m_Context._ClassColumns.Clear();

			m_Context._Standard = false;
			m_Context._Codice = string.Empty;

			foreach (ListViewItem item in _lvSelectedColumns.Items)
			{
				MDBRMColumn rmCol = new MDBRMColumn();

				rmCol._ColumnName = item.SubItems[1].Text;
				rmCol._Name = item.SubItems[1].Text;
				rmCol._DSName = string.Format("m{0}", rmCol._Name);
				rmCol._Label = item.SubItems[0].Text;
				rmCol._IsUsed = true;
				rmCol._DataType = theClass.GetColumns()[rmCol._Name].DataType;

				m_Context._ClassColumns.Add(rmCol);
			}
		}
		#endregion

		#region EventHandlers
		private void cmbServices_SelectionChangeCommitted(object sender, EventArgs e)
		{
			string classname = "";
			string serviceName;
			if (cmbServices.SelectedIndex == 0)
			{
				serviceName = "*";
			}
			else
			{
				serviceName = ((ClassItem)cmbServices.Items[cmbServices.SelectedIndex])._Code;
			}

			_lvColumns.Items.Clear();
			_lvSelectedColumns.Items.Clear();
			m_Context._LinkName = "";
			m_Context._LinkColumns.Clear();
			m_Context._ClassColumns.Clear();

			LoadComboClasses(ref classname, serviceName);
			if ((classname == "") || (classname == null))
			{
				MessageBox.Show(m_Localizer["Nessuna_classe_associata_al_servizio_selezionato"]);
				serviceName = "*";
				cmbServices.SelectedIndex = -1;
				cmbServices.SelectedIndex = 0;
				LoadComboClasses(ref classname, serviceName);
			}
			InitColumns(classname);
		}

		private void _cbClasses_SelectionChangeCommitted(object sender, EventArgs e)
		{
			_lvColumns.Items.Clear();
			_lvSelectedColumns.Items.Clear();
			m_Context._LinkName = "";
			m_Context._LinkColumns.Clear();
			m_Context._ClassColumns.Clear();
			// empty combo
			if (_cbClasses.Items.Count == 0)
			{
				return;
			}
			string cls = ((ClassItem)_cbClasses.Items[_cbClasses.SelectedIndex])._Code;

			InitColumns(cls);
		}

		private void _lvColumns_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			foreach (ListViewItem item in this._lvColumns.SelectedItems)
			{
				_lvColumns.Items.Remove(item);
				_lvSelectedColumns.Items.Add(item);
			}
		}

		private void _btnSelectAll_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in new System.Collections.ArrayList(this._lvColumns.Items))
			{
				_lvColumns.Items.Remove(item);
				_lvSelectedColumns.Items.Add(item);
			}
		}

		private void _btnSelectCurrent_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in _lvColumns.SelectedItems)
			{
				_lvColumns.Items.Remove(item);
				_lvSelectedColumns.Items.Add(item);
			}

		}

		private void _btnDeselectAll_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in new System.Collections.ArrayList(_lvSelectedColumns.Items))
			{
				_lvSelectedColumns.Items.Remove(item);
				_lvColumns.Items.Add(item);
			}
		}

		private void _btnDeselectCurrent_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in _lvSelectedColumns.SelectedItems)
			{
				_lvSelectedColumns.Items.Remove(item);
				_lvColumns.Items.Add(item);
			}

		}

		private void _lvSelectedColumns_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			foreach (ListViewItem item in this._lvSelectedColumns.SelectedItems)
			{
				_lvSelectedColumns.Items.Remove(item);
				_lvColumns.Items.Add(item);
			}
		}
		#endregion

		private void SelectClassPage_SizeChanged(object sender, EventArgs e)
		{
			int cBtnX = this.Width / 2 - 14;
			int nWidth = (this.Width - 52) / 2;
			Point destroycast = _btnDeselectAll.Location;
			this._btnDeselectAll.Location = new Point(cBtnX, destroycast.Y);
			this._btnSelectAll.Location = new Point(cBtnX, this._btnSelectAll.Location.Y);
			this._btnDeselectCurrent.Location = new Point(cBtnX, this._btnDeselectCurrent.Location.Y);
			this._btnSelectCurrent.Location = new Point(cBtnX, this._btnSelectCurrent.Location.Y);

			this._lvColumns.Width = nWidth;
			this._lvColumns.Columns[0].Width = nWidth / 2 - 10;
			this._lvColumns.Columns[1].Width = nWidth / 2 - 12;

			this._lvSelectedColumns.Width = nWidth;
			this._lvSelectedColumns.Columns[0].Width = nWidth / 2 - 10;
			this._lvSelectedColumns.Columns[1].Width = nWidth / 2 - 12;
		}

		#region Designer Code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmbServices = new System.Windows.Forms.ComboBox();
			this.lblServices = new System.Windows.Forms.Label();
			this._btnDeselectCurrent = new System.Windows.Forms.Button();
			this._btnDeselectAll = new System.Windows.Forms.Button();
			this._btnSelectCurrent = new System.Windows.Forms.Button();
			this._btnSelectAll = new System.Windows.Forms.Button();
			this._lvColumns = new System.Windows.Forms.ListView();
			this._hdrLabel = new System.Windows.Forms.ColumnHeader();
			this._hdrName = new System.Windows.Forms.ColumnHeader();
			this._lvSelectedColumns = new System.Windows.Forms.ListView();
			this._hdrLabelSel = new System.Windows.Forms.ColumnHeader();
			this._hdrNameSel = new System.Windows.Forms.ColumnHeader();
			this._labelSelectedColumns = new System.Windows.Forms.Label();
			this._labelColumns = new System.Windows.Forms.Label();
			this._cbClasses = new System.Windows.Forms.ComboBox();
			this._labelClasses = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cmbServices
			// 
			this.cmbServices.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.cmbServices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbServices.FormattingEnabled = true;
			this.cmbServices.Location = new System.Drawing.Point(240, 7);
			this.cmbServices.Name = "cmbServices";
			this.cmbServices.Size = new System.Drawing.Size(177, 21);
			this.cmbServices.TabIndex = 12;
			this.cmbServices.SelectionChangeCommitted += new System.EventHandler(this.cmbServices_SelectionChangeCommitted);
			// 
			// lblServices
			// 
			this.lblServices.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.lblServices.AutoSize = true;
			this.lblServices.Location = new System.Drawing.Point(180, 12);
			this.lblServices.Name = "lblServices";
			this.lblServices.Size = new System.Drawing.Size(51, 13);
			this.lblServices.TabIndex = 11;
			this.lblServices.Text = "Services:";
			// 
			// _btnDeselectCurrent
			// 
			this._btnDeselectCurrent.Location = new System.Drawing.Point(197, 295);
			this._btnDeselectCurrent.Name = "_btnDeselectCurrent";
			this._btnDeselectCurrent.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this._btnDeselectCurrent.Size = new System.Drawing.Size(31, 23);
			this._btnDeselectCurrent.TabIndex = 10;
			this._btnDeselectCurrent.Text = "<";
			this._btnDeselectCurrent.UseVisualStyleBackColor = true;
			this._btnDeselectCurrent.Click += new System.EventHandler(this._btnDeselectCurrent_Click);
			// 
			// _btnDeselectAll
			// 
			this._btnDeselectAll.Location = new System.Drawing.Point(197, 266);
			this._btnDeselectAll.Name = "_btnDeselectAll";
			this._btnDeselectAll.Size = new System.Drawing.Size(31, 23);
			this._btnDeselectAll.TabIndex = 9;
			this._btnDeselectAll.Text = "<<";
			this._btnDeselectAll.UseVisualStyleBackColor = true;
			this._btnDeselectAll.Click += new System.EventHandler(this._btnDeselectAll_Click);
			// 
			// _btnSelectCurrent
			// 
			this._btnSelectCurrent.Location = new System.Drawing.Point(197, 198);
			this._btnSelectCurrent.Name = "_btnSelectCurrent";
			this._btnSelectCurrent.Size = new System.Drawing.Size(31, 23);
			this._btnSelectCurrent.TabIndex = 8;
			this._btnSelectCurrent.Text = ">";
			this._btnSelectCurrent.UseVisualStyleBackColor = true;
			this._btnSelectCurrent.Click += new System.EventHandler(this._btnSelectCurrent_Click);
			// 
			// _btnSelectAll
			// 
			this._btnSelectAll.Location = new System.Drawing.Point(197, 169);
			this._btnSelectAll.Name = "_btnSelectAll";
			this._btnSelectAll.Size = new System.Drawing.Size(31, 23);
			this._btnSelectAll.TabIndex = 7;
			this._btnSelectAll.Text = ">>";
			this._btnSelectAll.UseVisualStyleBackColor = true;
			this._btnSelectAll.Click += new System.EventHandler(this._btnSelectAll_Click);
			// 
			// _lvColumns
			// 
			this._lvColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._hdrLabel,
            this._hdrName});
			this._lvColumns.FullRowSelect = true;
			this._lvColumns.HideSelection = false;
			this._lvColumns.Location = new System.Drawing.Point(6, 95);
			this._lvColumns.Name = "_lvColumns";
			this._lvColumns.Size = new System.Drawing.Size(186, 329);
			this._lvColumns.TabIndex = 6;
			this._lvColumns.UseCompatibleStateImageBehavior = false;
			this._lvColumns.View = System.Windows.Forms.View.Details;
			this._lvColumns.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._lvColumns_MouseDoubleClick);
			// 
			// _hdrLabel
			// 
			this._hdrLabel.Text = "";
			this._hdrLabel.Width = 100;
			// 
			// _hdrName
			// 
			this._hdrName.Text = "";
			this._hdrName.Width = 80;
			// 
			// _lvSelectedColumns
			// 
			this._lvSelectedColumns.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this._lvSelectedColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._hdrLabelSel,
            this._hdrNameSel});
			this._lvSelectedColumns.FullRowSelect = true;
			this._lvSelectedColumns.HideSelection = false;
			this._lvSelectedColumns.LabelEdit = true;
			this._lvSelectedColumns.Location = new System.Drawing.Point(234, 95);
			this._lvSelectedColumns.Name = "_lvSelectedColumns";
			this._lvSelectedColumns.Size = new System.Drawing.Size(186, 329);
			this._lvSelectedColumns.TabIndex = 5;
			this._lvSelectedColumns.UseCompatibleStateImageBehavior = false;
			this._lvSelectedColumns.View = System.Windows.Forms.View.Details;
			this._lvSelectedColumns.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._lvSelectedColumns_MouseDoubleClick);
			// 
			// _hdrLabelSel
			// 
			this._hdrLabelSel.Text = "";
			this._hdrLabelSel.Width = 100;
			// 
			// _hdrNameSel
			// 
			this._hdrNameSel.Text = "";
			this._hdrNameSel.Width = 80;
			// 
			// _labelSelectedColumns
			// 
			this._labelSelectedColumns.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this._labelSelectedColumns.AutoSize = true;
			this._labelSelectedColumns.Location = new System.Drawing.Point(234, 67);
			this._labelSelectedColumns.Name = "_labelSelectedColumns";
			this._labelSelectedColumns.Size = new System.Drawing.Size(94, 13);
			this._labelSelectedColumns.TabIndex = 3;
			this._labelSelectedColumns.Text = "Selected columns:";
			// 
			// _labelColumns
			// 
			this._labelColumns.AutoSize = true;
			this._labelColumns.Location = new System.Drawing.Point(3, 67);
			this._labelColumns.Name = "_labelColumns";
			this._labelColumns.Size = new System.Drawing.Size(95, 13);
			this._labelColumns.TabIndex = 2;
			this._labelColumns.Text = "Available columns:";
			// 
			// _cbClasses
			// 
			this._cbClasses.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this._cbClasses.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._cbClasses.FormattingEnabled = true;
			this._cbClasses.Location = new System.Drawing.Point(6, 34);
			this._cbClasses.Name = "_cbClasses";
			this._cbClasses.Size = new System.Drawing.Size(411, 21);
			this._cbClasses.TabIndex = 1;
			this._cbClasses.SelectionChangeCommitted += new System.EventHandler(this._cbClasses_SelectionChangeCommitted);
			// 
			// _labelClasses
			// 
			this._labelClasses.AutoSize = true;
			this._labelClasses.Location = new System.Drawing.Point(3, 12);
			this._labelClasses.Name = "_labelClasses";
			this._labelClasses.Size = new System.Drawing.Size(91, 13);
			this._labelClasses.TabIndex = 0;
			this._labelClasses.Text = "Available classes:";
			// 
			// SelectClassPage
			// 
			this.Controls.Add(this.cmbServices);
			this.Controls.Add(this.lblServices);
			this.Controls.Add(this._btnDeselectCurrent);
			this.Controls.Add(this._btnDeselectAll);
			this.Controls.Add(this._btnSelectCurrent);
			this.Controls.Add(this._btnSelectAll);
			this.Controls.Add(this._lvColumns);
			this.Controls.Add(this._lvSelectedColumns);
			this.Controls.Add(this._labelSelectedColumns);
			this.Controls.Add(this._labelColumns);
			this.Controls.Add(this._cbClasses);
			this.Controls.Add(this._labelClasses);
			this.Name = "SelectClassPage";
			this.Size = new System.Drawing.Size(427, 430);
			this.SizeChanged += new System.EventHandler(this.SelectClassPage_SizeChanged);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private IContainer components;
		private Label _labelClasses;
		private ComboBox _cbClasses;
		private Label _labelColumns;
		private Label _labelSelectedColumns;
		private ListView _lvSelectedColumns;
		private ListView _lvColumns;
		private Button _btnSelectAll;
		private Button _btnSelectCurrent;
		private Button _btnDeselectAll;
		private Button _btnDeselectCurrent;
		private ColumnHeader _hdrLabelSel;
		private ColumnHeader _hdrLabel;
		private ColumnHeader _hdrName;
		private ColumnHeader _hdrNameSel;
		private Label lblServices;
		private ComboBox cmbServices;
	}
#endif
}
