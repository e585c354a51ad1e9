/*
 * Holds query options for a data request: a filter string with its parameter values, skip and take
 * counts for paging, a sort, a schema and the fields to select.
 */
using System;
using System.Collections.Generic;

namespace LicenseCheckerCommon
{
    public class LC_DataParams
    {
        public string filter { get; set; }
        public List<Object> filterParams { get; set; }
        public int skip { get; set; }
        public int take { get; set; }
        public string sort { get; set; }
        public string schema { get; set; }
        public List<string> selectFields { get; set; }
    }
}
