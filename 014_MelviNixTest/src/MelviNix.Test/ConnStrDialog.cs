/*
 * Collects a database connection string typed by the user and, when OK is clicked, starts report
 * management with it.
 */
using System;
using System.Windows.Forms;

namespace MelviNix.Test.NET
{
  public partial class ConnStrDialog : Form
  {
    public ConnStrDialog()
    {
      InitializeComponent();
      ConnstrTEXT.SelectAll();
    }

    private void OKBUTTON_Click(object sender, EventArgs e)
    {
      Program.StartReport(ConnstrTEXT.Text);
    }
  }
}
