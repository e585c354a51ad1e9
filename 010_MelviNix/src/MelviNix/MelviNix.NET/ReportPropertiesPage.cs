/*
 * Edits a report's name, description, notes, enabled flag and standard flag with its code as one
 * wizard page. Init fills the controls from m_Context, ValidateData checks them against fixed
 * rules and the reports in m_App.Reports, and OnOK copies them back into m_Context. Admin status
 * is computed once in the constructor. It decides whether the standard flag and code can be
 * edited, and whether a report that is already standard may be saved. The save-to-history checkbox
 * switches the wizard between Next and Finish and is stored as _SaveHistory.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LicenseCheckerClientNET;
using TelneVia;

namespace MelviNix
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReportPropertiesPage : WizardPage
    {
        private bool m_bIsEditing;
        private bool m_bAllowSaveToHistory;
        private bool m_bRestoreVersion;
        private bool m_bIsAdmin;

        private IContainer components;
        private Label _labelProjectName;
        private TextBox _tbName;
        private Label _labelDescription;
        private TextBox _tbDescription;
        private CheckBox _cbSaveToHistory;
        private CheckBox _cbEnabled;
        private CheckBox _cbStandard;
        private TextBox _tbCodice;
        private Label _labelCodice;
        private TextBox _tbNote;
        private Label _labelNote;

        public ReportPropertiesPage(Utils a_LCUtils, bool a_bIsEditing = false, bool a_bAllowSaveToHistory = true, bool a_bRestoreVersion = false)
        {
            InitializeComponent();
            m_bIsEditing = a_bIsEditing;
            m_bAllowSaveToHistory = a_bAllowSaveToHistory;
            m_bRestoreVersion = a_bRestoreVersion;
            // Admin needs both a successful login and the "Admin" module; the result is fixed for
            // the page's lifetime and read by Init and ValidateData.
            m_bIsAdmin = a_LCUtils.IsLoginOk() && a_LCUtils.IsModuleEnabled("Admin");
            // se non sono admin non posso impostare il report come standard
            if (!m_bIsAdmin)
            {
                _cbStandard.Checked = false;
                _tbCodice.Text = "";
            }
        }
        private void InitLangMessages()
        {
            _labelProjectName.Text = m_Localizer["Nome"];
            _labelDescription.Text = m_Localizer["Descrizione"];
            _cbSaveToHistory.Text = m_Localizer["Salva_nello_Storico"];
            _cbEnabled.Text = m_Localizer["Attivo"];
            _cbStandard.Text = m_Localizer["Standard"];
            _labelCodice.Text = m_Localizer["Codice"];
            _labelNote.Text = m_Localizer["Note"];
        }
        public override void Init()
        {
            InitLangMessages();
            _tbName.Text = m_Context._ProjectName;
            // An empty stored name falls back to the table name for simple reports, otherwise to
            // the description of the class found by _ClassCode.
            if (_tbName.Text.Length == 0)
            {
                if (m_Context._Simple)
                    _tbName.Text = m_Context._TableName;
                else
                    _tbName.Text = m_App.GetClass(m_Context._ClassCode).Description;
            }
            // A new report, neither edited nor restored, gets its project name as default
            // description; editing or restoring shows the stored description.
            _tbDescription.Text = !m_bIsEditing && !m_bRestoreVersion ? m_Context._ProjectName : m_Context._Description;
            _tbNote.Text = m_Context._Note;
            _cbSaveToHistory.Visible = m_bAllowSaveToHistory;
            _cbSaveToHistory.Enabled = m_bAllowSaveToHistory;
            _cbSaveToHistory.Checked = false;
            _cbEnabled.Checked = m_Context._Enabled;

            _cbStandard.Checked = m_Context._Standard;
            _tbCodice.Text = m_Context._Codice;

            _cbStandard.Enabled = m_bIsAdmin;
            // Must follow the assignment of _cbStandard.Checked, whose CheckedChanged handler
            // enables the code box by the checkbox alone; this line disables it again for
            // non-admins.
            _tbCodice.Enabled = m_bIsAdmin && _cbStandard.Checked;
        }

        public override bool ValidateData(ref String sErrMsg)
        { 
            // Trimming writes back into the box, so OnOK stores the trimmed code; e.g. " AB_1 "
            // becomes "AB_1" and passes, while "AB-1" fails the pattern.
            _tbCodice.Text = _tbCodice.Text.Trim();

            if (_cbStandard.Checked)
            { // se è standard il codice deve essere un alfanumerico
                if (string.IsNullOrEmpty(_tbCodice.Text))
                {
                    sErrMsg = m_Localizer["Codice_non_vuoto_report_standard"];
                    return false;
                }
                if (!Regex.IsMatch(_tbCodice.Text, "^[a-zA-Z0-9_]+$"))
                {
                    sErrMsg = m_Localizer["Codice_solo_lettere_underscore_numeri"];
                    return false;
                }
            }
            // Tests the flag loaded into the context, not the checkbox, so a non-admin cannot save
            // a report that was already standard.
            if (!m_bIsAdmin && m_Context._Standard)
            {
                sErrMsg = m_Localizer["Modifica_report_standard_licenza_non_admin"];
                return false;
            }
            if (_tbName.Text.Length == 0)
            {
                sErrMsg = m_Localizer["campo_Nome_non_vuoto"];
                return false;
            }
            // Names must be unique ignoring case among m_App.Reports; the scan is skipped only
            // when editing with the name unchanged, so an edited report that keeps its name is not
            // matched against its own entry.
            if (!m_bIsEditing || m_bIsEditing && _tbName.Text != m_Context._ProjectName)
            {
                foreach (MDBReport report in m_App.Reports)
                {
                    if (string.Equals(report.Name, _tbName.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        sErrMsg = m_Localizer["report_esiste_cambiare_nome"];
                        return false;
                    }
                }
            }

            // Codes are checked only for standard reports, skipping blank codes and comparing
            // ignoring case; a match is accepted only when editing and the matching report carries
            // the context's current _ProjectName.
            foreach (MDBReport report in m_App.Reports)
            {
                if (_cbStandard.Checked && !string.IsNullOrWhiteSpace(report.Codice)
                    && report.Codice.Equals(_tbCodice.Text, StringComparison.OrdinalIgnoreCase))
                {
                    if (report.Name != m_Context._ProjectName || !m_bIsEditing)
                    {
                        sErrMsg = m_Localizer["Codice_report_esiste"];
                        return false;
                    }
                }
            }
            return true;
        }
        public override void OnOK()
        {
            m_Context._ProjectName = _tbName.Text;
            m_Context._Description = _tbDescription.Text;
            m_Context._Note = _tbNote.Text;
            m_Context._SaveHistory = _cbSaveToHistory.Checked;
            m_Context._Enabled = _cbEnabled.Checked;
            m_Context._Standard = _cbStandard.Checked;
            // A non-standard report always stores an empty code, whatever is left in the box.
            m_Context._Codice = _cbStandard.Checked ? (_tbCodice.Text) : string.Empty;
        }

        private void _cbSaveToHistory_CheckedChanged(object sender, EventArgs e)
        {
            ToggleNextFinishButton();
        }
        /// <summary>
        /// Requires the page to be hosted in a WizardSheet, since ParentForm is cast to it; a
        /// checked box offers Next, an unchecked one Finish.
        /// </summary>
        private void ToggleNextFinishButton()
        {
            ((WizardSheet)ParentForm).SetWizardButtons(_cbSaveToHistory.Checked ? WizardButtons.Next : WizardButtons.Finish);
        }

        private void _cbStandard_CheckedChanged(object sender, EventArgs e)
        {
            _tbCodice.Enabled = _cbStandard.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts set here are placeholders that InitLangMessages replaces when Init runs; _tbCodice
        /// accepts at most 150 characters.
        /// </summary>
        private void InitializeComponent()
        {
            _labelProjectName = new Label();
            _tbName = new TextBox();
            _labelDescription = new Label();
            _tbDescription = new TextBox();
            _cbSaveToHistory = new CheckBox();
            _cbEnabled = new CheckBox();
            _cbStandard = new CheckBox();
            _tbCodice = new TextBox();
            _labelCodice = new Label();
            _tbNote = new TextBox();
            _labelNote = new Label();
            SuspendLayout();
            // 
            // _labelProjectName
            // 
            _labelProjectName.AutoSize = true;
            _labelProjectName.Location = new System.Drawing.Point(12, 24);
            _labelProjectName.Name = "_labelProjectName";
            _labelProjectName.Size = new System.Drawing.Size(38, 13);
            _labelProjectName.TabIndex = 1;
            _labelProjectName.Text = "Name:";
            // 
            // _tbName
            // 
            _tbName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _tbName.Location = new System.Drawing.Point(108, 21);
            _tbName.Name = "_tbName";
            _tbName.Size = new System.Drawing.Size(255, 20);
            _tbName.TabIndex = 2;
            // 
            // _labelDescription
            // 
            _labelDescription.AutoSize = true;
            _labelDescription.Location = new System.Drawing.Point(12, 48);
            _labelDescription.Name = "_labelDescription";
            _labelDescription.Size = new System.Drawing.Size(63, 13);
            _labelDescription.TabIndex = 3;
            _labelDescription.Text = "Description:";
            // 
            // _tbDescription
            // 
            _tbDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _tbDescription.Location = new System.Drawing.Point(108, 45);
            _tbDescription.Multiline = true;
            _tbDescription.Name = "_tbDescription";
            _tbDescription.Size = new System.Drawing.Size(255, 49);
            _tbDescription.TabIndex = 4;
            // 
            // _cbSaveToHistory
            // 
            _cbSaveToHistory.AutoSize = true;
            _cbSaveToHistory.Location = new System.Drawing.Point(15, 226);
            _cbSaveToHistory.Name = "_cbSaveToHistory";
            _cbSaveToHistory.Size = new System.Drawing.Size(96, 17);
            _cbSaveToHistory.TabIndex = 5;
            _cbSaveToHistory.Text = "Save to history";
            _cbSaveToHistory.UseVisualStyleBackColor = true;
            _cbSaveToHistory.CheckedChanged += new EventHandler(_cbSaveToHistory_CheckedChanged);
            // 
            // _cbEnabled
            // 
            _cbEnabled.AutoSize = true;
            _cbEnabled.Location = new System.Drawing.Point(15, 249);
            _cbEnabled.Name = "_cbEnabled";
            _cbEnabled.Size = new System.Drawing.Size(65, 17);
            _cbEnabled.TabIndex = 6;
            _cbEnabled.Text = "Enabled";
            _cbEnabled.UseVisualStyleBackColor = true;
            // 
            // _cbStandard
            // 
            _cbStandard.AutoSize = true;
            _cbStandard.Location = new System.Drawing.Point(15, 272);
            _cbStandard.Name = "_cbStandard";
            _cbStandard.Size = new System.Drawing.Size(69, 17);
            _cbStandard.TabIndex = 7;
            _cbStandard.Text = "Standard";
            _cbStandard.UseVisualStyleBackColor = true;
            _cbStandard.CheckedChanged += new EventHandler(_cbStandard_CheckedChanged);
            // 
            // _tbCodice
            // 
            _tbCodice.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _tbCodice.Location = new System.Drawing.Point(108, 186);
            _tbCodice.MaxLength = 150;
            _tbCodice.Name = "_tbCodice";
            _tbCodice.Size = new System.Drawing.Size(255, 20);
            _tbCodice.TabIndex = 9;
            // 
            // _labelCodice
            // 
            _labelCodice.AutoSize = true;
            _labelCodice.Location = new System.Drawing.Point(12, 189);
            _labelCodice.Name = "_labelCodice";
            _labelCodice.Size = new System.Drawing.Size(35, 13);
            _labelCodice.TabIndex = 8;
            _labelCodice.Text = "Code:";
            // 
            // _tbNote
            // 
            _tbNote.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _tbNote.Location = new System.Drawing.Point(108, 99);
            _tbNote.Multiline = true;
            _tbNote.Name = "_tbNote";
            _tbNote.Size = new System.Drawing.Size(255, 81);
            _tbNote.TabIndex = 11;
            // 
            // _labelNote
            // 
            _labelNote.AutoSize = true;
            _labelNote.Location = new System.Drawing.Point(15, 102);
            _labelNote.Name = "_labelNote";
            _labelNote.Size = new System.Drawing.Size(38, 13);
            _labelNote.TabIndex = 10;
            _labelNote.Text = "Notes:";
            // 
            // ReportPropertiesPage
            // 
            Controls.Add(_tbNote);
            Controls.Add(_labelNote);
            Controls.Add(_tbCodice);
            Controls.Add(_labelCodice);
            Controls.Add(_cbStandard);
            Controls.Add(_cbEnabled);
            Controls.Add(_cbSaveToHistory);
            Controls.Add(_tbDescription);
            Controls.Add(_labelDescription);
            Controls.Add(_tbName);
            Controls.Add(_labelProjectName);
            Name = "ReportPropertiesPage";
            Size = new System.Drawing.Size(381, 298);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
