/*
 * Models a page of release notes: a list of items, each describing one note with its ticket
 * fields, section and releases text. Per-section counts reuse FilterDataSectionItemApiModel.
 */
using System.Collections.Generic;

namespace LicenseCheckerCommon
{
    public class ReleaseDataApiModel
    {
        public List<ReleaseDataItemApiModel> data { get; set; }
        public List<FilterDataSectionItemApiModel> section_count { get; set; }

        /// <summary>
        /// Only section_count starts as an empty list; data stays null until it is assigned.
        /// </summary>
        public ReleaseDataApiModel()
        {
            section_count = [];
        }
    }

    public class ReleaseDataItemApiModel
    {
        public string title { get; set; }
        public string application { get; set; }
        public string description { get; set; }
        public int id_ticket { get; set; }
        public string section { get; set; }
        public string releases { get; set; }
        public string id_nota { get; set; }
        public string internal_description { get; set; }
        public string ticket_description { get; set; }
        public string ticket_type { get; set; }
        public string ticket_project { get; set; }
        public string ticket_category { get; set; }
        public string ticket_tracker { get; set; }
        /// <summary>
        /// Nullable, so an absent flag can differ from false.
        /// </summary>
        public bool? is_private { get; set; }
    }
}
