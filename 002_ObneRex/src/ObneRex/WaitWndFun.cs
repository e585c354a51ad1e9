using System.Drawing;
using System.Windows.Forms;

namespace ObneRex
{
    /// <summary>
    /// Finestra di attesa non modale mostrata durante le operazioni lunghe
    /// </summary>
    public class WaitWndFun
    {
        private Form m_Form;

        public void Show(IWin32Window owner, string text)
        {
            m_Form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                StartPosition = FormStartPosition.CenterParent,
                ControlBox = false,
                ShowInTaskbar = false,
                Size = new Size(320, 90)
            };
            m_Form.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            m_Form.Show(owner);
            m_Form.Refresh();
        }

        public void Close()
        {
            m_Form?.Close();
            m_Form = null;
        }
    }
}
