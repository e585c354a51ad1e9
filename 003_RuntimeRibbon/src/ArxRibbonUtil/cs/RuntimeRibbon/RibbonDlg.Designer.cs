using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace RuntimeRibbon
{
    partial class RibbonDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RibbonDlg));
            this.MenuList = new System.Windows.Forms.ListBox();
            this.btnCreateRibbon = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.HomeLink = new System.Windows.Forms.LinkLabel();
            this.MaxNumber = new System.Windows.Forms.TextBox();
            this.rMaxBtnPerRow = new System.Windows.Forms.RadioButton();
            this.rMaxRow = new System.Windows.Forms.RadioButton();
            this.btnDeleteRibbon = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // MenuList
            // 
            this.MenuList.FormattingEnabled = true;
            this.MenuList.Location = new System.Drawing.Point(12, 151);
            this.MenuList.Name = "MenuList";
            this.MenuList.ScrollAlwaysVisible = true;
            this.MenuList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.MenuList.Size = new System.Drawing.Size(230, 160);
            this.MenuList.Sorted = true;
            this.MenuList.TabIndex = 0;
            // 
            // btnCreateRibbon
            // 
            this.btnCreateRibbon.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnCreateRibbon.Location = new System.Drawing.Point(12, 367);
            this.btnCreateRibbon.Name = "btnCreateRibbon";
            this.btnCreateRibbon.Size = new System.Drawing.Size(107, 23);
            this.btnCreateRibbon.TabIndex = 1;
            this.btnCreateRibbon.Text = "Crea Ribbon";
            this.btnCreateRibbon.UseVisualStyleBackColor = true;
            this.btnCreateRibbon.Click += new System.EventHandler(this.CrateRibbon_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(12, 396);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(107, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Annulla";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(15, 7);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(227, 138);
            this.textBox1.TabIndex = 3;
            this.textBox1.Text = resources.GetString("textBox1.Text");
            // 
            // HomeLink
            // 
            this.HomeLink.AutoSize = true;
            this.HomeLink.Location = new System.Drawing.Point(160, 401);
            this.HomeLink.Name = "HomeLink";
            this.HomeLink.Size = new System.Drawing.Size(55, 13);
            this.HomeLink.TabIndex = 4;
            this.HomeLink.TabStop = true;
            this.HomeLink.Text = "www.tecnova.example";
            this.HomeLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HomeLink_LinkClicked);
            // 
            // MaxNumber
            // 
            this.MaxNumber.Location = new System.Drawing.Point(192, 328);
            this.MaxNumber.Name = "MaxNumber";
            this.MaxNumber.Size = new System.Drawing.Size(50, 20);
            this.MaxNumber.TabIndex = 6;
            // 
            // rMaxBtnPerRow
            // 
            this.rMaxBtnPerRow.AutoSize = true;
            this.rMaxBtnPerRow.Location = new System.Drawing.Point(12, 323);
            this.rMaxBtnPerRow.Name = "rMaxBtnPerRow";
            this.rMaxBtnPerRow.Size = new System.Drawing.Size(144, 17);
            this.rMaxBtnPerRow.TabIndex = 7;
            this.rMaxBtnPerRow.TabStop = true;
            this.rMaxBtnPerRow.Text = "Max num. bottoni per riga";
            this.rMaxBtnPerRow.UseVisualStyleBackColor = true;
            // 
            // rMaxRow
            // 
            this.rMaxRow.AutoSize = true;
            this.rMaxRow.Location = new System.Drawing.Point(12, 340);
            this.rMaxRow.Name = "rMaxRow";
            this.rMaxRow.Size = new System.Drawing.Size(120, 17);
            this.rMaxRow.TabIndex = 8;
            this.rMaxRow.TabStop = true;
            this.rMaxRow.Text = "Max numero di righe";
            this.rMaxRow.UseVisualStyleBackColor = true;
            // 
            // btnDeleteRibbon
            // 
            this.btnDeleteRibbon.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnDeleteRibbon.Location = new System.Drawing.Point(135, 367);
            this.btnDeleteRibbon.Name = "btnDeleteRibbon";
            this.btnDeleteRibbon.Size = new System.Drawing.Size(107, 23);
            this.btnDeleteRibbon.TabIndex = 9;
            this.btnDeleteRibbon.Text = "Rimuovi Ribbon";
            this.btnDeleteRibbon.UseVisualStyleBackColor = true;
            this.btnDeleteRibbon.Click += new System.EventHandler(this.DeleteRibbon_Click);
            // 
            // RibbonDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(255, 429);
            this.Controls.Add(this.btnDeleteRibbon);
            this.Controls.Add(this.rMaxRow);
            this.Controls.Add(this.rMaxBtnPerRow);
            this.Controls.Add(this.MaxNumber);
            this.Controls.Add(this.HomeLink);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnCreateRibbon);
            this.Controls.Add(this.MenuList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "RibbonDlg";
            this.Text = "Tecnova - Toolbar -> Ribbon";
            this.Load += new System.EventHandler(this.RibbonDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ListBox MenuList;
        private Button btnCreateRibbon;
        private Button btnCancel;
        private TextBox textBox1;
        private LinkLabel HomeLink;
        private TextBox MaxNumber;
        private RadioButton rMaxBtnPerRow;
        private RadioButton rMaxRow;
        private Button btnDeleteRibbon;
    }
}
