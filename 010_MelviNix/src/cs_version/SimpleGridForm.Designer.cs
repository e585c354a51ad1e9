namespace MelviNix
{
    partial class SimpleGridForm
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
            btnOk = new System.Windows.Forms.Button();
            btnHelp = new System.Windows.Forms.Button();
            defaultValuesGrid = new DevExpress.XtraGrid.GridControl();
            defaultValuesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)defaultValuesGrid).BeginInit();
            ((System.ComponentModel.ISupportInitialize)defaultValuesGridView).BeginInit();
            SuspendLayout();
            // 
            // defaultValuesGridView
            // 
            defaultValuesGridView.OptionsBehavior.Editable = false;
            defaultValuesGridView.OptionsView.EnableAppearanceEvenRow = true;
            defaultValuesGridView.OptionsView.RowAutoHeight = true;
            defaultValuesGridView.OptionsView.ShowIndicator = false;
            // 
            // btnOk
            // 
            btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOk.Location = new System.Drawing.Point(299, 528);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 0;
            btnOk.Text = "OK";
            btnOk.Click += new System.EventHandler(btnOk_Click);
            // 
            // btnHelp
            // 
            btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnHelp.Location = new System.Drawing.Point(12, 528);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new System.Drawing.Size(75, 23);
            btnHelp.TabIndex = 1;
            btnHelp.Text = "?";
            btnHelp.Visible = false;
            btnHelp.Click += new System.EventHandler(btnHelp_Click);
            // 
            // defaultValuesGrid
            // 
            defaultValuesGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            defaultValuesGrid.Location = new System.Drawing.Point(2, 2);
            defaultValuesGrid.MainView = defaultValuesGridView;
            defaultValuesGrid.Name = "defaultValuesGrid";
            defaultValuesGrid.Size = new System.Drawing.Size(382, 512);
            defaultValuesGrid.TabIndex = 2;
            defaultValuesGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { defaultValuesGridView });
            // 
            // defaultValuesGridView
            // 
            defaultValuesGridView.GridControl = defaultValuesGrid;
            defaultValuesGridView.Name = "defaultValuesGridView";
            // 
            // SimpleGridForm
            // 
            AcceptButton = btnOk;
            ClientSize = new System.Drawing.Size(386, 563);
            Controls.Add(btnOk);
            Controls.Add(btnHelp);
            Controls.Add(defaultValuesGrid);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(300, 400);
            Name = "SimpleGridForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Grid";
            ((System.ComponentModel.ISupportInitialize)defaultValuesGrid).EndInit();
            ((System.ComponentModel.ISupportInitialize)defaultValuesGridView).EndInit();
            ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnHelp;
        public DevExpress.XtraGrid.GridControl defaultValuesGrid;
        public DevExpress.XtraGrid.Views.Grid.GridView defaultValuesGridView;
    }
}
