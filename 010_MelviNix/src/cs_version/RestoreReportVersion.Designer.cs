namespace MelviNix
{
    partial class RestoreReportVersion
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
            _tbVersionName = new System.Windows.Forms.TextBox();
            _lblVersionName = new System.Windows.Forms.Label();
            _checkSaveToHistory = new System.Windows.Forms.CheckBox();
            _btnCancel = new System.Windows.Forms.Button();
            _btnContinue = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // _tbVersionName
            // 
            _tbVersionName.Enabled = false;
            _tbVersionName.Location = new System.Drawing.Point(97, 40);
            _tbVersionName.Name = "_tbVersionName";
            _tbVersionName.Size = new System.Drawing.Size(215, 20);
            _tbVersionName.TabIndex = 0;
            // 
            // _lblVersionName
            // 
            _lblVersionName.AutoSize = true;
            _lblVersionName.Location = new System.Drawing.Point(12, 44);
            _lblVersionName.Name = "_lblVersionName";
            _lblVersionName.Size = new System.Drawing.Size(71, 13);
            _lblVersionName.TabIndex = 1;
            _lblVersionName.Text = "Version name";
            // 
            // _checkSaveToHistory
            // 
            _checkSaveToHistory.AutoSize = true;
            _checkSaveToHistory.Location = new System.Drawing.Point(12, 12);
            _checkSaveToHistory.Name = "_checkSaveToHistory";
            _checkSaveToHistory.Size = new System.Drawing.Size(161, 17);
            _checkSaveToHistory.TabIndex = 2;
            _checkSaveToHistory.Text = "Save current report in history";
            _checkSaveToHistory.UseVisualStyleBackColor = true;
            _checkSaveToHistory.CheckedChanged += new System.EventHandler(_checkSaveToHistory_CheckedChanged);
            // 
            // _btnCancel
            // 
            _btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            _btnCancel.Location = new System.Drawing.Point(237, 86);
            _btnCancel.Name = "_btnCancel";
            _btnCancel.Size = new System.Drawing.Size(75, 23);
            _btnCancel.TabIndex = 4;
            _btnCancel.Text = "Cancel";
            _btnCancel.UseVisualStyleBackColor = true;
            // 
            // _btnContinue
            // 
            _btnContinue.DialogResult = System.Windows.Forms.DialogResult.None;
            _btnContinue.Location = new System.Drawing.Point(156, 86);
            _btnContinue.Name = "_btnContinue";
            _btnContinue.Size = new System.Drawing.Size(75, 23);
            _btnContinue.TabIndex = 3;
            _btnContinue.Text = "Continue";
            _btnContinue.UseVisualStyleBackColor = true;
            _btnContinue.Click += new System.EventHandler(_btnContinue_Click);
            // 
            // RestoreReportVersion
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(324, 121);
            Controls.Add(_btnCancel);
            Controls.Add(_btnContinue);
            Controls.Add(_checkSaveToHistory);
            Controls.Add(_lblVersionName);
            Controls.Add(_tbVersionName);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RestoreReportVersion";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "RestoreReportVersion";
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.TextBox _tbVersionName;
        private System.Windows.Forms.Label _lblVersionName;
        private System.Windows.Forms.CheckBox _checkSaveToHistory;
        private System.Windows.Forms.Button _btnCancel;
        private System.Windows.Forms.Button _btnContinue;
    }
}
