using Newtonsoft.Json;

namespace TelneVia.DbProviderModels
{
    /// <summary>
    /// Base for API responses. DebugMessage carries [JsonIgnore], so Json.NET never writes it into
    /// the serialized response; the other fields are serialized.
    /// </summary>
    public class Common_Response
    {
        /// <summary>
        /// Esito della Request
        /// </summary>
        public ResponseValue Code { get; set; }
        /// <summary>
        /// Messaggio di risposta in caso di errore (se l’esito è ResponseValue.Ok il campo è nullable)
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Messaggio di avviso in caso di chiamata con esito ResponseValue.Ok 
        /// </summary>
        public string WarningMessage { get; set; }
        /// <summary>
        /// Messaggio di warning mostrato nella pagina in caso di successo
        /// </summary>
        public string LogMessage { get; set; }
        /// <summary>
        /// Messaggio di debug mostrato nella pagina in caso di successo e in caso di errore
        /// </summary>
        [JsonIgnore]
        public string DebugMessage { get; set; }

        /// <summary>
        /// dati custom
        /// </summary>
        public object CustomData { get; set; }
    }
}
