namespace MelviNix.WizardPages
{
    partial class SetReportQueries
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lvQuerySelector = new System.Windows.Forms.ListView();
            this.chDataSourceName = new System.Windows.Forms.ColumnHeader();
            this.chLinkedQuery = new System.Windows.Forms.ColumnHeader();
            this.chFromField = new System.Windows.Forms.ColumnHeader();
            this.chToField = new System.Windows.Forms.ColumnHeader();
            this.txtDataSourceName = new System.Windows.Forms.TextBox();
            this.lblDataSourceName = new System.Windows.Forms.Label();
            this.lblLinkedTo = new System.Windows.Forms.Label();
            this.cbLinkedTo = new System.Windows.Forms.ComboBox();
            this.lblToField = new System.Windows.Forms.Label();
            this.lblFromField = new System.Windows.Forms.Label();
            this.lblQuery = new System.Windows.Forms.Label();
            this.txtQuery = new System.Windows.Forms.TextBox();
            this.txtFromField = new System.Windows.Forms.TextBox();
            this.txtToField = new System.Windows.Forms.TextBox();
            this.btnAddQuery = new System.Windows.Forms.Button();
            this.btnCheckQuery = new System.Windows.Forms.Button();
            this.btnSaveQuery = new System.Windows.Forms.Button();
            this.btnRemoveQuery = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvQuerySelector
            // 
            this.lvQuerySelector.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvQuerySelector.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chDataSourceName,
            this.chLinkedQuery,
            this.chFromField,
            this.chToField});
            this.lvQuerySelector.FullRowSelect = true;
            this.lvQuerySelector.GridLines = true;
            this.lvQuerySelector.HideSelection = false;
            this.lvQuerySelector.Location = new System.Drawing.Point(3, 3);
            this.lvQuerySelector.MultiSelect = false;
            this.lvQuerySelector.Name = "lvQuerySelector";
            this.lvQuerySelector.Size = new System.Drawing.Size(818, 158);
            this.lvQuerySelector.TabIndex = 0;
            this.lvQuerySelector.UseCompatibleStateImageBehavior = false;
            this.lvQuerySelector.View = System.Windows.Forms.View.Details;
            this.lvQuerySelector.SelectedIndexChanged += new System.EventHandler(this.lvQuerySelector_SelectedIndexChanged);
            // 
            // chDataSourceName
            // 
            this.chDataSourceName.Text = "Data source name";
            this.chDataSourceName.Width = 150;
            // 
            // chLinkedQuery
            // 
            this.chLinkedQuery.Text = "Linked query";
            this.chLinkedQuery.Width = 150;
            // 
            // chFromField
            // 
            this.chFromField.Text = "From field";
            this.chFromField.Width = 150;
            // 
            // chToField
            // 
            this.chToField.Text = "To field";
            this.chToField.Width = 150;
            // 
            // txtDataSourceName
            // 
            this.txtDataSourceName.Location = new System.Drawing.Point(3, 218);
            this.txtDataSourceName.Name = "txtDataSourceName";
            this.txtDataSourceName.Size = new System.Drawing.Size(200, 20);
            this.txtDataSourceName.TabIndex = 5;
            // 
            // lblDataSourceName
            // 
            this.lblDataSourceName.AutoSize = true;
            this.lblDataSourceName.Location = new System.Drawing.Point(0, 202);
            this.lblDataSourceName.Name = "lblDataSourceName";
            this.lblDataSourceName.Size = new System.Drawing.Size(94, 13);
            this.lblDataSourceName.TabIndex = 5;
            this.lblDataSourceName.Text = "Data source name";
            // 
            // lblLinkedTo
            // 
            this.lblLinkedTo.AutoSize = true;
            this.lblLinkedTo.Location = new System.Drawing.Point(207, 202);
            this.lblLinkedTo.Name = "lblLinkedTo";
            this.lblLinkedTo.Size = new System.Drawing.Size(68, 13);
            this.lblLinkedTo.TabIndex = 6;
            this.lblLinkedTo.Text = "Linked query";
            // 
            // cbLinkedTo
            // 
            this.cbLinkedTo.FormattingEnabled = true;
            this.cbLinkedTo.Location = new System.Drawing.Point(210, 218);
            this.cbLinkedTo.Name = "cbLinkedTo";
            this.cbLinkedTo.Size = new System.Drawing.Size(200, 21);
            this.cbLinkedTo.TabIndex = 6;
            this.cbLinkedTo.SelectedIndexChanged += new System.EventHandler(this.cbLinkedTo_SelectedIndexChanged);
            // 
            // lblToField
            // 
            this.lblToField.AutoSize = true;
            this.lblToField.Location = new System.Drawing.Point(618, 202);
            this.lblToField.Name = "lblToField";
            this.lblToField.Size = new System.Drawing.Size(42, 13);
            this.lblToField.TabIndex = 8;
            this.lblToField.Text = "To field";
            // 
            // lblFromField
            // 
            this.lblFromField.AutoSize = true;
            this.lblFromField.Location = new System.Drawing.Point(413, 202);
            this.lblFromField.Name = "lblFromField";
            this.lblFromField.Size = new System.Drawing.Size(52, 13);
            this.lblFromField.TabIndex = 7;
            this.lblFromField.Text = "From field";
            // 
            // lblQuery
            // 
            this.lblQuery.AutoSize = true;
            this.lblQuery.Location = new System.Drawing.Point(3, 241);
            this.lblQuery.Name = "lblQuery";
            this.lblQuery.Size = new System.Drawing.Size(35, 13);
            this.lblQuery.TabIndex = 0;
            this.lblQuery.Text = "Query";
            // 
            // txtQuery
            // 
            this.txtQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtQuery.Location = new System.Drawing.Point(3, 257);
            this.txtQuery.Multiline = true;
            this.txtQuery.Name = "txtQuery";
            this.txtQuery.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtQuery.Size = new System.Drawing.Size(818, 325);
            this.txtQuery.TabIndex = 9;
            // 
            // txtFromField
            // 
            this.txtFromField.Location = new System.Drawing.Point(416, 218);
            this.txtFromField.Name = "txtFromField";
            this.txtFromField.Size = new System.Drawing.Size(200, 20);
            this.txtFromField.TabIndex = 7;
            // 
            // txtToField
            // 
            this.txtToField.Location = new System.Drawing.Point(621, 218);
            this.txtToField.Name = "txtToField";
            this.txtToField.Size = new System.Drawing.Size(200, 20);
            this.txtToField.TabIndex = 8;
            // 
            // btnAddQuery
            // 
            this.btnAddQuery.Location = new System.Drawing.Point(3, 172);
            this.btnAddQuery.Name = "btnAddQuery";
            this.btnAddQuery.Size = new System.Drawing.Size(100, 23);
            this.btnAddQuery.TabIndex = 1;
            this.btnAddQuery.Text = "Add query";
            this.btnAddQuery.UseVisualStyleBackColor = true;
            this.btnAddQuery.Click += new System.EventHandler(this.btnAddQuery_Click);
            // 
            // btnCheckQuery
            // 
            this.btnCheckQuery.Location = new System.Drawing.Point(215, 172);
            this.btnCheckQuery.Name = "btnCheckQuery";
            this.btnCheckQuery.Size = new System.Drawing.Size(100, 23);
            this.btnCheckQuery.TabIndex = 3;
            this.btnCheckQuery.Text = "Check query";
            this.btnCheckQuery.UseVisualStyleBackColor = true;
            this.btnCheckQuery.Click += new System.EventHandler(this.btnCheckQuery_Click);
            // 
            // btnSaveQuery
            // 
            this.btnSaveQuery.Location = new System.Drawing.Point(321, 172);
            this.btnSaveQuery.Name = "btnSaveQuery";
            this.btnSaveQuery.Size = new System.Drawing.Size(100, 23);
            this.btnSaveQuery.TabIndex = 4;
            this.btnSaveQuery.Text = "Save query";
            this.btnSaveQuery.UseVisualStyleBackColor = true;
            this.btnSaveQuery.Click += new System.EventHandler(this.btnSaveQuery_Click);
            // 
            // btnRemoveQuery
            // 
            this.btnRemoveQuery.Location = new System.Drawing.Point(109, 172);
            this.btnRemoveQuery.Name = "btnRemoveQuery";
            this.btnRemoveQuery.Size = new System.Drawing.Size(100, 23);
            this.btnRemoveQuery.TabIndex = 2;
            this.btnRemoveQuery.Text = "Remove query";
            this.btnRemoveQuery.UseVisualStyleBackColor = true;
            this.btnRemoveQuery.Click += new System.EventHandler(this.btnRemoveQuery_Click);
            // 
            // SetReportQueries
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnRemoveQuery);
            this.Controls.Add(this.btnSaveQuery);
            this.Controls.Add(this.btnCheckQuery);
            this.Controls.Add(this.btnAddQuery);
            this.Controls.Add(this.txtToField);
            this.Controls.Add(this.txtFromField);
            this.Controls.Add(this.txtQuery);
            this.Controls.Add(this.lblQuery);
            this.Controls.Add(this.lblFromField);
            this.Controls.Add(this.lblToField);
            this.Controls.Add(this.cbLinkedTo);
            this.Controls.Add(this.lblLinkedTo);
            this.Controls.Add(this.lblDataSourceName);
            this.Controls.Add(this.txtDataSourceName);
            this.Controls.Add(this.lvQuerySelector);
            this.Name = "SetReportQueries";
            this.Size = new System.Drawing.Size(824, 584);
            this.SizeChanged += new System.EventHandler(this.SetReportQueries_SizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ListView lvQuerySelector;
        private System.Windows.Forms.ColumnHeader chDataSourceName;
        private System.Windows.Forms.ColumnHeader chLinkedQuery;
        private System.Windows.Forms.ColumnHeader chToField;
        private System.Windows.Forms.ColumnHeader chFromField;
        private System.Windows.Forms.TextBox txtDataSourceName;
        private System.Windows.Forms.Label lblDataSourceName;
        private System.Windows.Forms.Label lblLinkedTo;
        private System.Windows.Forms.ComboBox cbLinkedTo;
        private System.Windows.Forms.Label lblToField;
        private System.Windows.Forms.Label lblFromField;
        private System.Windows.Forms.Label lblQuery;
        private System.Windows.Forms.TextBox txtQuery;
        private System.Windows.Forms.TextBox txtFromField;
        private System.Windows.Forms.TextBox txtToField;
        private System.Windows.Forms.Button btnAddQuery;
        private System.Windows.Forms.Button btnCheckQuery;
        private System.Windows.Forms.Button btnSaveQuery;
        private System.Windows.Forms.Button btnRemoveQuery;
    }
}
