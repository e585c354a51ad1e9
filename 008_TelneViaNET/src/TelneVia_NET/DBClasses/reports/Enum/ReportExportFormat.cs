/*
 * Lists the four formats a report export can be produced in.
 */
using TelneVia.DBClasses.reports.Model;
using System;
using System.Web.UI.WebControls;

namespace TelneVia.DBClasses.reports.Enum
{
    public enum ReportExportFormat
    {
        CSV,
        JSON,
        XML,
        EXCEL
    }  
}
