using System.Drawing;
using System.Windows.Forms;

namespace MelviNix.Test.NET
{
  /// <summary>
  /// Scelta del database a cui collegarsi (elenco dell'extra data DATABASES del License Checker).
  /// </summary>
  public class EDSelDB : Form
  {
    public ComboBox DB_ComboBox;

    public EDSelDB()
    {
      Text = "MelviNix - Database";
      ClientSize = new Size(360, 90);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      MaximizeBox = false;
      MinimizeBox = false;

      DB_ComboBox = new ComboBox { Name = "DB_ComboBox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Width = 336 };
      Button btnOk = new Button { Name = "btnOk", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 52) };
      Button btnCancel = new Button { Name = "btnCancel", Text = "Annulla", DialogResult = DialogResult.Cancel, Location = new Point(273, 52) };
      Controls.AddRange(new Control[] { DB_ComboBox, btnOk, btnCancel });
      AcceptButton = btnOk;
      CancelButton = btnCancel;
    }
  }
}
