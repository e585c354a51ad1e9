using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Utils.Menu;

namespace MelviNix
{
    partial class ReportsHistoryView
    {
        /// <summary> 
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        /// <summary> 
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportsHistoryView));
            this.container = new System.Windows.Forms.ToolStripContainer();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.miView = new System.Windows.Forms.ToolStripMenuItem();
            this.miRefreshHistory = new System.Windows.Forms.ToolStripMenuItem();
            this.container.TopToolStripPanel.SuspendLayout();
            this.container.SuspendLayout();
            this.mainMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // container.ContentPanel
            // 
            this.container.ContentPanel.Size = new System.Drawing.Size(900, 576);
            this.container.Dock = System.Windows.Forms.DockStyle.Fill;
            this.container.Location = new System.Drawing.Point(0, 0);
            this.container.Name = "container";
            this.container.Size = new System.Drawing.Size(900, 600);
            this.container.TabIndex = 0;
            this.container.Text = "container";
            // 
            // container.TopToolStripPanel
            // 
            this.container.TopToolStripPanel.Controls.Add(this.mainMenu);
            // 
            // mainMenu
            // 
            this.mainMenu.Dock = System.Windows.Forms.DockStyle.None;
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miView});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(900, 24);
            this.mainMenu.TabIndex = 2;
            this.mainMenu.Text = "Menu";
            // 
            // miView
            // 
            this.miView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.miView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miRefreshHistory});
            this.miView.Name = "miView";
            this.miView.Size = new System.Drawing.Size(44, 20);
            this.miView.Text = "View";
            // 
            // miRefreshHistory
            // 
            this.miRefreshHistory.Name = "miRefreshHistory";
            this.miRefreshHistory.Size = new System.Drawing.Size(154, 22);
            this.miRefreshHistory.Text = "Refresh History";
            this.miRefreshHistory.Click += new System.EventHandler(this.miRefreshHistory_Click);
            // 
            // ReportsHistoryView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.container);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(900, 600);
            this.Name = "ReportsHistoryView";
            this.ShowInTaskbar = false;
            this.Text = "Storico | MelviNix";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ReportsHistoryView_FormClosed);
            this.Load += new System.EventHandler(this.ReportsHistoryView_Load);
            this.Shown += new System.EventHandler(this.ReportsHistoryView_Shown);
            this.container.TopToolStripPanel.ResumeLayout(false);
            this.container.TopToolStripPanel.PerformLayout();
            this.container.ResumeLayout(false);
            this.container.PerformLayout();
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripContainer container;
        private System.Windows.Forms.MenuStrip mainMenu;
        private System.Windows.Forms.ToolStripMenuItem miView;
        private System.Windows.Forms.ToolStripMenuItem miRefreshHistory;
    }
}
