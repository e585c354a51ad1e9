/*
 * Declares three recipient kinds for automatic mails, numbered 1 to 3.
 */
namespace TelneVia.MailAutomatiche
{
    public enum EVTAFEN_ma_Tipi_Destinatari
    {
        Fisso = 1,
        Dinamico = 2,
        Manuale = 3,
    }
}
