/*
 * Declares two value-change condition kinds: Qualsiasi as 0, Specifico as 1.
 */
namespace TelneVia.MailAutomatiche
{
    public enum EVTAFEN_ma_Condizione_Cambio_Valore
    {
        Qualsiasi = 0,
        Specifico = 1
    }
}
