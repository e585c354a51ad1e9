/*
 * Inputs for writing the result of a query to a file in a given format. They cover the application
 * and class, the query and its sort, the target path, the srid and tableSrid settings, lookup
 * handling, date and time formats, the fields to export, column captions, column groups and header
 * options.
 */
using System;
using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    public class QueryToFile_Par
    {
        public string format { get; set; }
        public EVTAFENApplication mdbApplication { get; set; }
        public string query { get; set; }
        public string sortExpression { get; set; }
        public EVTAFENClass mdbClass { get; set; }
        public int? totalCount { get; set; }
        public string filePath { get; set; }
        public Action<int, int> progressHandler { get; set; }
        public string srid { get; set; }
        public string tableSrid { get; set; }
        public bool addLatLonColumnsFromGeometry { get; set; }
        public TelneVia.Export.EnumGestioneLookup gestioneLookup { get; set; }
        public string DateFormat { get; set; }
        public string TimeFormat { get; set; }
        public string[] FieldsToExport { get; set; }
        public List<EVTAFENColumn> columnsUTC { get; set; }
        /// <summary>
        /// convertDateToLocal starts true, as in Data_Req, while skipHeaderRow and
        /// addLatLonColumnsFromGeometry start false.
        /// </summary>
        public bool convertDateToLocal { get; set; } = true;
        public bool? exportColumnGroups { get; set; }
        public bool skipHeaderRow { get; set; }
        public Dictionary<string, string> ColumnCaptions { get; set; }
    }
}
