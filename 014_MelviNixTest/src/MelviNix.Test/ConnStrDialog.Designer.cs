namespace MelviNix.Test.NET
{
  partial class ConnStrDialog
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
      this.label1 = new System.Windows.Forms.Label();
      this.ConnstrTEXT = new System.Windows.Forms.TextBox();
      this.OKBUTTON = new System.Windows.Forms.Button();
      this.SuspendLayout();
      //
      // label1
      //
      this.label1.Location = new System.Drawing.Point(2, 6);
      this.label1.Name = "label1";
      this.label1.Text = "Connection string:";
      this.label1.Size = new System.Drawing.Size(140, 20);
      //
      // ConnstrTEXT
      //
      this.ConnstrTEXT.Location = new System.Drawing.Point(143, 6);
      this.ConnstrTEXT.Name = "ConnstrTEXT";
      this.ConnstrTEXT.Size = new System.Drawing.Size(232, 20);
      this.ConnstrTEXT.TabIndex = 1;
      //
      // OKBUTTON
      //
      this.OKBUTTON.Location = new System.Drawing.Point(300, 33);
      this.OKBUTTON.Name = "OKBUTTON";
      this.OKBUTTON.Size = new System.Drawing.Size(75, 25);
      this.OKBUTTON.TabIndex = 1;
      this.OKBUTTON.Text = "OK";
      this.OKBUTTON.UseVisualStyleBackColor = false;
      this.OKBUTTON.Click += new System.EventHandler(this.OKBUTTON_Click);
      //
      // ConnStrDialog
      //
      this.AcceptButton = this.OKBUTTON;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(385, 70);
      this.Controls.Add(this.OKBUTTON);
      this.Controls.Add(this.ConnstrTEXT);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ConnStrDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Set database connection";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox ConnstrTEXT;
    private System.Windows.Forms.Button OKBUTTON;
  }
}
