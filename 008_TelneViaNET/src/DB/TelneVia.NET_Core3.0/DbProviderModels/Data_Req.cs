/*
 * Extends DataParams with the options a full data request can carry: structured filters, grouping,
 * summaries, lookup decoding, geometry search and output conversions. The constructor gives most
 * lists an empty instance and turns the conversion flags on, so every request built this way
 * starts from the same defaults.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    public class Data_Req : DataParams
    {
        /// <summary>
        /// Replaces the lookups list already made by the DataParams constructor with a fresh empty
        /// one. filters, sortInfo and groupSummary are left null, so code that reads them must
        /// check for null.
        /// </summary>
        public Data_Req()
        {
            skip = 0;
            take = 0;
            // Geometry-to-text and date-to-local conversion start enabled and getLastUpdate starts
            // disabled; decodeLookups, selectionMode and loadEVTAFENLookups keep the bool default
            // of false.
            convertGeomToText = true;
            convertDateToLocal = true;
            getLastUpdate = false;
            selectFields = new List<string>();
            columnCaptions = new Dictionary<string, string>();
            filterParams = new List<object>();
            customFilters = new List<int>();
            links = new List<string>();
            group = new List<Data_Req_Group>();
            filterKeys = new List<string>();
            lookups = new List<LookupTable>();
            totalSummary = new List<Data_Req_Summary>();
        }
        
        public List<RpcFilter> filters { get; set; }
        public List<Data_Req_Group> group { get; set; }

        public bool getLastUpdate { get; set; }
        public bool decodeLookups { get; set; }
        public bool convertGeomToText { get; set; }
        public bool convertDateToLocal { get; set; }
        public List<string> links { get; set; }
        public List<int> customFilters { get; set; }
        public bool selectionMode { get; set; }
        public List<string> filterKeys { get; set; }
        public bool loadEVTAFENLookups { get; set; }
        public Data_Req_EVTAFENFilter evtafenFilter { get; set; }
        public List<Data_Req_Summary> totalSummary { get; set; }
        public List<Data_Req_Summary> groupSummary { get; set; }
        public string geometrySearch { get; set; }
        public string geometrySearchType { get; set; }
        public int? externalFilterId { get; set; }
        public string componente { get; set; }
    }

    /// <summary>
    /// One grouping level: the column, whether the group is expanded and whether it is sorted
    /// descending.
    /// </summary>
    public class Data_Req_Group
    {
        public string column { get; set; }
        public bool isExpanded { get; set; }
        public bool desc { get; set; }
    }

    /// <summary>
    /// Identifies a filter by id and carries an array of parameter values for it.
    /// </summary>
    public class Data_Req_EVTAFENFilter
    {
        public int id { get; set; }
        public object[] parameters { get; set; }
    }
    /// <summary>
    /// One summary entry: the selector of a field and its summaryType string.
    /// </summary>
    public class Data_Req_Summary
    {
        /// <summary>
        /// Selector
        /// </summary>
        public string selector { get; set; }
        public string summaryType { get; set; }
    }

}
