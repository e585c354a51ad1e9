/*
 * Describes one report: its ids, code, name and description, request date, filter and filter
 * detail strings, API url and auth, an MDB filter, table name, four parameter dictionaries, named
 * queries, hidden section ids, a DataSet and a Standard flag. None of these has an initializer, so
 * every dictionary, HiddenSections and dataSet start null, and readers must check for null before
 * use.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace TelneVia.DbProviderModels.Report
{
    public class GetReportApiModel
    {
        public int? Id { get; set; }
        public int ReportId { get; set; }
        public string Codice { get; set; }
        public string ReportName { get; set; }
        public string ReportDescription { get; set; }
        public DateTime DateRequest { get; set; }
        public string Filter { get; set; }
        public string FilterDetail { get; set; }
        public Dictionary<string, string> MultipleFilterDetail { get; set; }
        public string ApiUrl { get; set; }
        public string ApiAuth { get; set; }
        public Data_Req_MDBFilter mdbFilter { get; set; }
        public string section_filter { get; set; }
        public string NomeTabella { get; set; }
        public Dictionary<string, object> filterParams { get; set; }
        public Dictionary<string, object> filterDetailParams { get; set; }
        public Dictionary<string, object> globalParams { get; set; }
        public Dictionary<string, object> reportParams { get; set; }
        public Dictionary<string, string> reportQueries { get; set; }
        public List<int> HiddenSections { get; set; }
        public DataSet dataSet { get; set; }
        public bool Standard { get; set; }
    }
}
