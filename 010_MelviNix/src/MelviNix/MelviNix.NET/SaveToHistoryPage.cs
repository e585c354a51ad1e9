/*
 * Asks for a version note when a report is saved to history or, in delete mode, shows a deletion
 * prompt above the same text box. IsRequired makes the page appear only when the context's
 * _SaveHistory flag is set, which ReportPropertiesPage.OnOK takes from its checkbox. ValidateData
 * checks the text length, and OnOK stores the text as _VersionName.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace MelviNix
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SaveToHistoryPage : WizardPage
    {
        private bool m_bIsEditing;
        public bool m_bIsDeleting; // Does user want to delete, or create new version

        private IContainer components;
        private TextBox _tbVersionName;
        private Label _lblVersionName;
        private Label _lblPrompt;

        public SaveToHistoryPage(bool a_bIsEditing, bool a_bIsDeleting = false)
        {
            InitializeComponent();
            m_bIsEditing = a_bIsEditing;
            m_bIsDeleting = a_bIsDeleting;
        }
        private void InitLangMessages()
        {
            // The delete prompt is formatted with 1 as its argument.
            if (m_bIsDeleting)
                _lblPrompt.Text = string.Format(m_Localizer["q_procedere_con_eliminazione_report"], 1);
            else
                _lblPrompt.Text = m_Localizer["Inserire_il_nome_della_versione_da_salvare_nello_storico"];
            _lblVersionName.Text = m_Localizer["Note_di_versione"];
        }
        public override void Init()
        {
            InitLangMessages();
        }
        public override bool ValidateData(ref String sErrMsg)
        {
            int iVersionNameLength = _tbVersionName.Text.Length;
            // An empty note is allowed only in delete mode, while more than 255 characters is
            // rejected in both modes; e.g. 256 characters fails even when deleting.
            if ((!m_bIsDeleting && iVersionNameLength == 0) || iVersionNameLength > 255)
            {
                sErrMsg = m_Localizer["nome_versione_non_vuoto_max_255_caratteri"];
                return false;
            }
            return true;
        }
        public override void OnOK()
        {
            m_Context._VersionName = _tbVersionName.Text;
        }
        public override bool IsRequired()
        {
            return m_Context._SaveHistory;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            _tbVersionName = new TextBox();
            _lblVersionName = new Label();
            _lblPrompt = new Label();
            SuspendLayout();
            // 
            // _tbVersionName
            // 
            _tbVersionName.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _tbVersionName.Location = new System.Drawing.Point(108, 39);
            _tbVersionName.Multiline = true;
            _tbVersionName.Name = "_tbVersionName";
            _tbVersionName.Size = new System.Drawing.Size(255, 71);
            _tbVersionName.TabIndex = 6;
            // 
            // _lblVersionName
            // 
            _lblVersionName.AutoSize = true;
            _lblVersionName.Location = new System.Drawing.Point(12, 43);
            _lblVersionName.Name = "_lblVersionName";
            _lblVersionName.Size = new System.Drawing.Size(38, 13);
            _lblVersionName.TabIndex = 5;
            _lblVersionName.Text = "Name:";
            // 
            // _lblPrompt
            // 
            _lblPrompt.AutoSize = true;
            _lblPrompt.Location = new System.Drawing.Point(12, 11);
            _lblPrompt.Name = "_lblPrompt";
            _lblPrompt.Size = new System.Drawing.Size(204, 13);
            _lblPrompt.TabIndex = 7;
            _lblPrompt.Text = "Assign a name to this version of the report";
            // 
            // SaveToHistoryPage
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_lblPrompt);
            Controls.Add(_tbVersionName);
            Controls.Add(_lblVersionName);
            Name = "SaveToHistoryPage";
            Size = new System.Drawing.Size(381, 130);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
