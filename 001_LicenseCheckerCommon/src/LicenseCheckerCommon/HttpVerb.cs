namespace LicenseCheckerCommon
{
    /// <summary>
    /// Metodo HTTP della richiesta: il nome diventa il metodo (RestClient.MakeRequest)
    /// </summary>
    public enum HttpVerb
    {
        GET,
        POST,
        PUT,
        DELETE
    }

    /// <summary>
    /// Esito di una operazione del License Checker
    /// </summary>
    public enum EsitoLC
    {
        OK,
        Errore
    }
}
