namespace MelviNix
{
    partial class FilterReportPage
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
            _lblFilter = new System.Windows.Forms.Label();
            _txtFilter = new System.Windows.Forms.TextBox();
            SuspendLayout();
            // 
            // _lblFilter
            // 
            _lblFilter.AutoSize = true;
            _lblFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            _lblFilter.Location = new System.Drawing.Point(10, 4);
            _lblFilter.Name = "_lblFilter";
            _lblFilter.Size = new System.Drawing.Size(97, 20);
            _lblFilter.TabIndex = 0;
            _lblFilter.Text = "Insert a filter";
            // 
            // _txtFilter
            // 
            _txtFilter.Location = new System.Drawing.Point(10, 30);
            _txtFilter.Multiline = true;
            _txtFilter.Name = "_txtFilter";
            _txtFilter.Size = new System.Drawing.Size(430, 260);
            _txtFilter.TabIndex = 1;
            // 
            // FilterReportPage
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(_txtFilter);
            Controls.Add(_lblFilter);
            Name = "FilterReportPage";
            Size = new System.Drawing.Size(450, 300);
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.Label _lblFilter;
        private System.Windows.Forms.TextBox _txtFilter;
    }
}
