/*
 * A wizard page for a free-text filter on the report m_IdReport. The text is loaded from
 * m_Context._CurrentSessionFilters, keyed by that ID. OnOK saves it both as the current filter and
 * back into that dictionary, so reopening the page for the same report shows it again.
 */
using System.Windows.Forms;

namespace MelviNix
{
    public partial class FilterReportPage : WizardPage
    {
        private int m_IdReport;

        public FilterReportPage(int a_IdReport)
        {
            InitializeComponent();

            m_IdReport = a_IdReport;
        }

        public override void Init()
        {
            InitLangMessages();

            if (m_Context._CurrentSessionFilters.TryGetValue(m_IdReport, out var filter))
                _txtFilter.Text = filter;
        }

        public void InitLangMessages()
        {
            _lblFilter.Text = m_Localizer["Filtro"];
        }

        public override void OnOK()
        {
            m_Context._Filter = _txtFilter.Text;
            m_Context._CurrentSessionFilters[m_IdReport] = _txtFilter.Text;
        }

        public override bool ValidateData(ref string sErrMsg)
        {
            return true;
        }
    }
}
