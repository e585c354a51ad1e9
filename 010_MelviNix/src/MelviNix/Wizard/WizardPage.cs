using System.Windows.Forms;
using TelneVia;

namespace MelviNix
{
    /// <summary>
    /// Pagina di un WizardSheet: il foglio assegna applicazione, contesto e localizzatore prima di Init.
    /// Flusso: Init all'attivazione, IsRequired per saltare la pagina, ValidateData e OnOK all'uscita (Avanti / Fine).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class WizardPage : UserControl
    {
        protected internal MDBApplication m_App;
        protected internal Context m_Context;
        protected internal Localizer m_Localizer;
        public bool m_layOutOk;

        public WizardPage()
        {
        }

        public virtual void Init()
        {
        }

        public virtual bool ValidateData(ref string sErrMsg)
        {
            return true;
        }

        public virtual void OnOK()
        {
        }

        public virtual bool IsRequired()
        {
            return true;
        }
    }

    public enum WizardButtons
    {
        Next,
        Finish,
        Save
    }
}
