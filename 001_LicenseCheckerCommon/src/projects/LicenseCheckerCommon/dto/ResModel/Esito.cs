/*
 * Pairs an EsitoLC outcome value with a free-text message string.
 */
namespace LicenseCheckerCommon
{
    public class Esito
    {
        //----------------------------Proprietà------------------------------------------
        public EsitoLC esitoLC { get; set; }
        public string messaggio { get; set; }
    }
}
