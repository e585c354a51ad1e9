/*
 * Models filter data as a list of applications, each with named sections that carry a string id
 * and a count, plus a list of product ids. A freshly constructed instance of either list-holding
 * class has empty, non-null lists, so a new instance can be iterated before anything fills it.
 */
using System.Collections.Generic;

namespace LicenseCheckerCommon;

public class FilterDataResApiModel
{
    public List<FilterDataListItemApiModel> applications_sections { get; set; }
    public List<int> products_id { get; set; }

    public FilterDataResApiModel()
    {
        applications_sections = [];
        products_id = [];
    }
}

public class FilterDataListItemApiModel
{
    public string application { get; set; }
    public List<FilterDataSectionItemApiModel> sections { get; set; }

    public FilterDataListItemApiModel()
    {
        sections = [];
    }
}

public class FilterDataSectionItemApiModel
{
    public string name { get; set; }
    public string id { get; set; }
    public string application { get; set; }
    public int count { get; set; }
}
