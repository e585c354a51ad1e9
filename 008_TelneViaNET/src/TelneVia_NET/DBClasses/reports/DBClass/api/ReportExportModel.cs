using TelneVia.DBClasses.reports.Enum;
using System;
using System.Web;

namespace TelneVia.DBClasses.reports.Model
{
    /// <summary>
    /// Carries one report export request. Id is nullable, so a request may carry no identifier.
    /// </summary>
    public class ReportExportApiModel
    {
        public int? Id { get; set; }
        public int ReportId { get; set; }               // Numero identificativo del report
        public string ReportName { get; set; }          // Nome del report
        public string ReportDescription { get; set; }   // Descrizione del report
        /// <summary>
        /// When DateRequest is not set, it is DateTime.MinValue.
        /// </summary>
        public DateTime DateRequest { get; set; }       // Data di richiesta della produzione
        public string Filter { get; set; }              // Filtro in testo libero
        public string FilterDetail { get; set; }        // Dettaglio dei filtri in formato JSON (tramite chiavi/valori)
        public string ApiUrl { get; set; }              // URL dell'API contatto in fase di decodifica   
        public string ApiAuth { get; set; }             // Codice autenticazione per accesso alle informazioni sull'API
        /// <summary>
        /// When ExportType is not set, it is CSV, the enum member with value 0.
        /// </summary>
        public ReportExportFormat ExportType { get; set; }       // Formato per l'esportazione
        public string FilePath { get; set; }            // Percorso assoluto o relativo del file esportato
        

    }
}
