/*
 * Carries the criteria for a filtered data request: lists of applications, sections, types,
 * products and application–section pairs, plus a license id, release name and range, date bounds,
 * visibility, ticket and note ids, and last/next release flags.
 */
using System;
using System.Collections.Generic;

namespace LicenseCheckerCommon
{
    public class FilterDataReqApiModel
    {
        public FilterDataReqApiModel()
        {
            // All five lists start empty rather than null, so a new instance can be added to or
            // iterated without a null check.
            this.applications = new List<string>();
            this.sections = new List<string>();
            this.type = new List<string>();
            this.products_id = new List<int>();
            this.applications_sections = new List<FilterDataListItemApiModel>();
        }
        public List<string> applications { get; set; }
        public List<string> sections { get; set; }
        public List<string> type { get; set; }
        public int license_id { get; set; }
        public string release_name { get; set; }
        public int? release_from { get; set; }
        public int? release_to { get; set; }
        public List<int> products_id { get; set; }
        /// <summary>
        /// The date bounds appear twice, as strings here and as nullable DateTime values below;
        /// nothing in this class keeps each pair in step.
        /// </summary>
        public string data_from_s { get; set; }
        public string data_to_s { get; set; }
        public DateTime? data_from { get; set; }
        public DateTime? data_to { get; set; }
        public int? visibility { get; set; }
        public string id_ticket { get; set; }
        public string id_nota { get; set; }
        /// <summary>
        /// These flags are nullable but start as false, so an unset flag reads false rather than
        /// null.
        /// </summary>
        public bool? last_release { get; set; } = false;
        public bool? next_release { get; set; } = false;
        public List<FilterDataListItemApiModel> applications_sections { get; set; }
    }
}
