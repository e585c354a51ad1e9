using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TOPak.Net.dll
{
    // Dialog LandXML: mostra l'elenco delle province e quello dei codici letti dai file trovati nel percorso di supporto
    public class LandXMLDlg : Form
    {
        public string m_Province;
        public string m_Codici;

        private readonly Label m_lblProvince = new Label { Dock = DockStyle.Fill };
        private readonly Label m_lblCodici = new Label { Dock = DockStyle.Fill };
        private readonly ListBox m_lstProvince = new ListBox { Name = "lstProvince", Dock = DockStyle.Fill };
        private readonly ListBox m_lstCodici = new ListBox { Name = "lstCodici", Dock = DockStyle.Fill };

        public LandXMLDlg()
        {
            Text = "LandXML";
            ClientSize = new System.Drawing.Size(640, 420);
            Button btnChiudi = new Button { Text = "Chiudi", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };
            TableLayoutPanel l_Tabella = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 3 };
            l_Tabella.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            l_Tabella.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            l_Tabella.RowStyles.Add(new RowStyle(SizeType.Absolute, 24));
            l_Tabella.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            l_Tabella.RowStyles.Add(new RowStyle(SizeType.Absolute, 34));
            l_Tabella.Controls.Add(m_lblProvince, 0, 0);
            l_Tabella.Controls.Add(m_lblCodici, 1, 0);
            l_Tabella.Controls.Add(m_lstProvince, 0, 1);
            l_Tabella.Controls.Add(m_lstCodici, 1, 1);
            l_Tabella.Controls.Add(btnChiudi, 1, 2);
            Controls.Add(l_Tabella);
            AcceptButton = CancelButton = btnChiudi;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Carica(m_lblProvince, m_lstProvince, "Province", m_Province);
            Carica(m_lblCodici, m_lstCodici, "Codici", m_Codici);
        }

        // Carica nella lista le righe non vuote del file; l'etichetta dice quale file e' stato letto
        private static void Carica(Label a_Etichetta, ListBox a_Lista, string a_Titolo, string a_File)
        {
            a_Lista.Items.Clear();
            if (string.IsNullOrEmpty(a_File) || !File.Exists(a_File))
            {
                a_Etichetta.Text = a_Titolo + ": file non trovato";
                return;
            }
            a_Etichetta.Text = a_Titolo + ": " + a_File;
            a_Lista.Items.AddRange(File.ReadAllLines(a_File, Encoding.Default).Where(l => l.Trim().Length > 0).ToArray<object>());
        }
    }
}
