namespace MelviNix {
    partial class SetParametersPage {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripContainer container;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.container = new System.Windows.Forms.ToolStripContainer();
            this.container.SuspendLayout();
            this.SuspendLayout();
            // 
            // container
            // 
            this.container.ContentPanel.Size = new System.Drawing.Size(900, 375);
            this.container.Location = new System.Drawing.Point(0, 0);
            this.container.Name = "container";
            this.container.Size = new System.Drawing.Size(900, 400);
            this.container.TabIndex = 0;
            this.container.Text = "container";
            // 
            // SetParametersPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.container);
            this.Name = "SetParametersPage";
            this.Size = new System.Drawing.Size(900, 400);
            this.SizeChanged += new System.EventHandler(this.SetParametersPage_SizeChanged);
            this.container.ResumeLayout(false);
            this.container.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
