namespace MelviNix
{
    partial class AddDocPage
    {
        private System.ComponentModel.IContainer components = null;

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
            _groupBox1 = new System.Windows.Forms.GroupBox();
            _cbLayout = new System.Windows.Forms.ComboBox();
            _lbLayout = new System.Windows.Forms.Label();
            _gbImages = new System.Windows.Forms.GroupBox();
            _btnInsert = new System.Windows.Forms.Button();
            _btnRemove = new System.Windows.Forms.Button();
            _dgvImages = new System.Windows.Forms.DataGridView();
            _colCategory = new System.Windows.Forms.DataGridViewComboBoxColumn();
            _colType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            _colSizeMode = new System.Windows.Forms.DataGridViewComboBoxColumn();
            _groupBox1.SuspendLayout();
            _gbImages.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)_dgvImages).BeginInit();
            SuspendLayout();
            // 
            // _groupBox1
            // 
            _groupBox1.Controls.Add(_cbLayout);
            _groupBox1.Controls.Add(_lbLayout);
            _groupBox1.Location = new System.Drawing.Point(3, 3);
            _groupBox1.Name = "_groupBox1";
            _groupBox1.Size = new System.Drawing.Size(153, 424);
            _groupBox1.TabIndex = 0;
            _groupBox1.TabStop = false;
            // 
            // _cbLayout
            // 
            _cbLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _cbLayout.FormattingEnabled = true;
            _cbLayout.Location = new System.Drawing.Point(6, 259);
            _cbLayout.Name = "_cbLayout";
            _cbLayout.Size = new System.Drawing.Size(141, 21);
            _cbLayout.TabIndex = 1;
            _cbLayout.SelectionChangeCommitted += new System.EventHandler(_cbLayout_SelectionChangeCommitted);
            // 
            // _lbLayout
            // 
            _lbLayout.AutoSize = true;
            _lbLayout.Location = new System.Drawing.Point(6, 243);
            _lbLayout.Name = "_lbLayout";
            _lbLayout.Size = new System.Drawing.Size(39, 13);
            _lbLayout.TabIndex = 0;
            _lbLayout.Text = "Layout";
            // 
            // _gbImages
            // 
            _gbImages.Anchor = System.Windows.Forms.AnchorStyles.Top;
            _gbImages.Controls.Add(_btnInsert);
            _gbImages.Controls.Add(_btnRemove);
            _gbImages.Controls.Add(_dgvImages);
            _gbImages.Location = new System.Drawing.Point(162, 3);
            _gbImages.Name = "_gbImages";
            _gbImages.Size = new System.Drawing.Size(255, 424);
            _gbImages.TabIndex = 1;
            _gbImages.TabStop = false;
            _gbImages.Text = "Filtri tipologie dei documenti";
            // 
            // _btnInsert
            // 
            _btnInsert.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            _btnInsert.Location = new System.Drawing.Point(93, 383);
            _btnInsert.Name = "_btnInsert";
            _btnInsert.Size = new System.Drawing.Size(75, 23);
            _btnInsert.TabIndex = 2;
            _btnInsert.Text = "Insert";
            _btnInsert.UseVisualStyleBackColor = true;
            _btnInsert.Click += new System.EventHandler(_btnInsert_Click);
            // 
            // _btnRemove
            // 
            _btnRemove.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            _btnRemove.Location = new System.Drawing.Point(174, 383);
            _btnRemove.Name = "_btnRemove";
            _btnRemove.Size = new System.Drawing.Size(75, 23);
            _btnRemove.TabIndex = 1;
            _btnRemove.Text = "Remove";
            _btnRemove.UseVisualStyleBackColor = true;
            _btnRemove.Click += new System.EventHandler(_btnRemove_Click);
            // 
            // _dgvImages
            // 
            _dgvImages.AllowUserToAddRows = false;
            _dgvImages.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _dgvImages.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { _colCategory, _colType, _colSizeMode });
            _dgvImages.Location = new System.Drawing.Point(6, 19);
            _dgvImages.MultiSelect = false;
            _dgvImages.Name = "_dgvImages";
            _dgvImages.RowHeadersVisible = false;
            _dgvImages.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            _dgvImages.Size = new System.Drawing.Size(243, 345);
            _dgvImages.TabIndex = 0;
            // 
            // _colCategory
            // 
            _colCategory.HeaderText = "Category";
            _colCategory.Name = "_colCategory";
            _colCategory.Width = 90;
            // 
            // _colType
            // 
            _colType.HeaderText = "Type";
            _colType.Name = "_colType";
            _colType.Width = 90;
            // 
            // _colSizeMode
            // 
            _colSizeMode.HeaderText = "Size mode";
            _colSizeMode.Name = "_colSizeMode";
            _colSizeMode.Width = 60;
            // 
            // AddDocPage
            // 
            Controls.Add(_gbImages);
            Controls.Add(_groupBox1);
            Name = "AddDocPage";
            Size = new System.Drawing.Size(420, 430);
            SizeChanged += new System.EventHandler(AddDocPage_SizeChanged);
            _groupBox1.ResumeLayout(false);
            _groupBox1.PerformLayout();
            _gbImages.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)_dgvImages).EndInit();
            ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox _groupBox1;
        private System.Windows.Forms.GroupBox _gbImages;
        private System.Windows.Forms.DataGridView _dgvImages;
        private System.Windows.Forms.ComboBox _cbLayout;
        private System.Windows.Forms.Label _lbLayout;
        private System.Windows.Forms.DataGridViewComboBoxColumn _colCategory;
        private System.Windows.Forms.DataGridViewComboBoxColumn _colType;
        private System.Windows.Forms.DataGridViewComboBoxColumn _colSizeMode;
        private System.Windows.Forms.Button _btnInsert;
        private System.Windows.Forms.Button _btnRemove;
    }
}
