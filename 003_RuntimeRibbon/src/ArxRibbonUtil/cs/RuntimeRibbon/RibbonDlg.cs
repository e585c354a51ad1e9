/*
 * Shows a fixed list of module names for multi-selection, then records the user's choice in public
 * fields that the caller reads after the dialog closes. Either button fills menuSelected from the
 * current selection, and m_createRibbon tells the caller which one ran. Only the create path sets
 * m_MaxNumber and m_bNbr.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RuntimeRibbon
{
    public partial class RibbonDlg : Form
    {
        string[] menuList = 
        {
            "ARCPak",
            "Beam",
            "Catasto",
            "CPAK",
            "CpBlock",
            "FEPak",
            "GestImmagini",
            "MapBrowser",
            "MapCom",
            "MapDBaseView",
            "MapUtil",
            "SHPImport",
            "Stratigrafia",
            "TOPak"
        };

        public List<string> menuSelected;
        public int m_MaxNumber;
        public bool m_bNbr;
        public bool m_createRibbon;

        public RibbonDlg()
        {
            InitializeComponent();
        }

        private void RibbonDlg_Load(object sender, EventArgs e)
        {
            this.MenuList.DataSource = menuList;
            // Makes the first 19 characters clickable and stores the target string as LinkData for
            // HomeLink_LinkClicked.
            HomeLink.Links.Add(0, 19, "www.tecnova.example");
            rMaxRow.Checked = true;
            rMaxBtnPerRow.Checked = false;
            MaxNumber.Text = "2";
        }

        private void CrateRibbon_Click(object sender, EventArgs e)
        {
            // The list is replaced before validation, so a rejected number leaves it empty and the
            // other fields unchanged.
            menuSelected = new List<string>();
            int maxNumber;
            if (!int.TryParse(MaxNumber.Text, out maxNumber) || maxNumber < 1 || maxNumber > 5)
            {
                MessageBox.Show("Il numero di righe deve essere compreso tra 1 e 5!");
                return;
            }
            m_MaxNumber = maxNumber;
            // True means the limit counts buttons per row; false means it counts rows.
            m_bNbr = rMaxBtnPerRow.Checked;
            foreach (string item in MenuList.SelectedItems)
            {
                menuSelected.Add(item);
            }
            m_createRibbon = true;
        }

        private void DeleteRibbon_Click(object sender, EventArgs e)
        {
            menuSelected = new List<string>();
            foreach (string item in MenuList.SelectedItems)
            {
                menuSelected.Add(item);
            }
            m_createRibbon = false;
        }

        private void HomeLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Shell execute hands the string to the system's default handler.
            Process.Start(new ProcessStartInfo(e.Link.LinkData as string) { UseShellExecute = true });
        }
    }
}
