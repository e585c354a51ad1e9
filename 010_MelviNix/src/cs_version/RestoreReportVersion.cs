/*
 * A modal dialog that asks whether to save the current report to history before a version restore,
 * and for a version note. Continue closes with OK only if history is off, or the note has 1 to 255
 * characters. Callers read SaveHistory and VersionName afterwards.
 */
using System;
using System.Windows.Forms;

namespace MelviNix
{
    public partial class RestoreReportVersion : Form
    {
        private Localizer _Localizer;

        public RestoreReportVersion(Localizer a_Localizer)
        {
            _Localizer = a_Localizer;
            InitializeComponent();
            InitLocalization();
        }

        private void InitLocalization()
        {
            _checkSaveToHistory.Text = _Localizer["Salva_il_report_attuale_nello_storico"];
            _lblVersionName.Text = _Localizer["Note_di_versione"];
            _btnContinue.Text = _Localizer["Continua"];
            _btnCancel.Text = _Localizer["Annulla"];
            this.Text = _Localizer["Ripristina_Versione"];
        }

        public string VersionName => _tbVersionName.Text;

        public bool SaveHistory => _checkSaveToHistory.Checked;

        private void _checkSaveToHistory_CheckedChanged(object sender, EventArgs e)
        {
            // The note box is disabled in the designer and only becomes editable while the box is
            // checked.
            _tbVersionName.Enabled = _checkSaveToHistory.Checked;
        }

        private void _btnContinue_Click(object sender, EventArgs e)
        {
            if (_checkSaveToHistory.Checked)
            {
                if (string.IsNullOrEmpty(_tbVersionName.Text) || _tbVersionName.Text.Length > 255)
                {
                    MessageBox.Show(_Localizer["nome_versione_non_vuoto_max_255_caratteri"]);
                    return;
                }
            }
            // Continue has DialogResult.None, so the dialog stays open after a failed check.
            // Setting OK here closes it.
            DialogResult = DialogResult.OK;
        }
    }
}
