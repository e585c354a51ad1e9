using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelneVia;

namespace MelviNix
{
    /// <summary>
    /// Finestra a pagine (wizard). Avanti: ValidateData e OnOK della pagina corrente, poi la prossima pagina richiesta;
    /// Fine/Salva: ValidateData e OnOK della pagina corrente e chiusura con OK; Indietro: pagina precedente mostrata.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class WizardSheet : Form
    {
        private readonly MDBApplication m_App;
        private readonly Context m_Context;
        private readonly Localizer m_Localizer;
        private readonly Panel m_PagePanel = new Panel { Dock = DockStyle.Fill, Name = "pagePanel" };
        private readonly Button m_btnBack = new Button { Name = "btnBack", Width = 90 };
        private readonly Button m_btnNext = new Button { Name = "btnNext", Width = 90 };
        private readonly Button m_btnFinish = new Button { Name = "btnFinish", Width = 90 };
        private readonly Button m_btnCancel = new Button { Name = "btnCancel", Width = 90, DialogResult = DialogResult.Cancel };
        private readonly Stack<int> m_History = new Stack<int>();
        private int m_Current = -1;

        public WizardSheet(MDBApplication a_App, Context a_Context, Localizer a_Localizer)
        {
            m_App = a_App;
            m_Context = a_Context;
            m_Localizer = a_Localizer;

            Size = new Size(960, 560);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            m_btnBack.Text = "< " + m_Localizer["Indietro"];
            m_btnNext.Text = m_Localizer["Avanti"] + " >";
            m_btnFinish.Text = m_Localizer["Fine"];
            m_btnCancel.Text = m_Localizer["Annulla"];
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Name = "buttons" };
            buttons.Controls.AddRange(new Control[] { m_btnCancel, m_btnFinish, m_btnNext, m_btnBack });
            Controls.Add(m_PagePanel);
            Controls.Add(buttons);
            CancelButton = m_btnCancel;

            m_btnBack.Click += (s, e) => { if (m_History.Count > 0) ShowPage(m_History.Pop(), false); };
            m_btnNext.Click += (s, e) => Next();
            m_btnFinish.Click += (s, e) => Finish();
        }

        public List<WizardPage> Pages { get; } = new List<WizardPage>();

        public WizardPage CurrentPage => m_Current >= 0 ? Pages[m_Current] : null;

        /// <summary>Mostra il pulsante Avanti oppure Fine (Salva) per la pagina corrente.</summary>
        public void SetWizardButtons(WizardButtons a_Buttons)
        {
            m_btnNext.Visible = a_Buttons == WizardButtons.Next;
            m_btnFinish.Visible = a_Buttons != WizardButtons.Next;
            m_btnFinish.Text = a_Buttons == WizardButtons.Save ? m_Localizer["Salva"] : m_Localizer["Fine"];
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            int first = NextRequired(-1);
            if (first < 0)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            ShowPage(first, true);
        }

        private int NextRequired(int a_From)
        {
            for (int i = a_From + 1; i < Pages.Count; i++)
            {
                Bind(Pages[i]);
                if (Pages[i].IsRequired())
                    return i;
            }
            return -1;
        }

        private void Bind(WizardPage a_Page)
        {
            a_Page.m_App = m_App;
            a_Page.m_Context = m_Context;
            a_Page.m_Localizer = m_Localizer;
        }

        private void ShowPage(int a_Index, bool a_bInit)
        {
            m_PagePanel.Controls.Clear();
            m_Current = a_Index;
            WizardPage page = Pages[a_Index];
            page.Dock = DockStyle.Fill;
            m_PagePanel.Controls.Add(page);
            m_btnBack.Enabled = m_History.Count > 0;
            SetWizardButtons(a_Index < Pages.Count - 1 ? WizardButtons.Next : WizardButtons.Finish);
            if (a_bInit)
                page.Init();
        }

        private bool LeavePage()
        {
            string sErrMsg = string.Empty;
            if (!CurrentPage.ValidateData(ref sErrMsg))
            {
                if (!string.IsNullOrEmpty(sErrMsg))
                    MessageBox.Show(this, sErrMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            CurrentPage.OnOK();
            return true;
        }

        private void Next()
        {
            if (!LeavePage())
                return;
            int next = NextRequired(m_Current);
            if (next < 0)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            m_History.Push(m_Current);
            ShowPage(next, true);
        }

        private void Finish()
        {
            if (LeavePage())
                DialogResult = DialogResult.OK;
        }
    }
}
