/*
 * Extends the report request model with export settings, and can turn itself back into a plain
 * report request that carries only the listed report fields.
 */
using TelneVia.DBClasses.reports.Enum;

namespace TelneVia.DbProviderModels.Report
{
    public class ReportExportApiModel : GetReportApiModel
    {
        public string FilePath { get; set; }

        /// <summary>
        /// Pdf is used unless a caller sets another format.
        /// </summary>
        public ReportExportFormat ExportType { get; set; } = ReportExportFormat.Pdf;

        public int? AppDestinationNotify { get; set; }

        /// <summary>
        /// Builds a new base-class instance by assigning the listed properties one by one, so
        /// FilePath, ExportType and AppDestinationNotify are left out; reference-typed values are
        /// shared with this object rather than deep-copied.
        /// </summary>
        public GetReportApiModel GetReportModel()
        {
            return new GetReportApiModel()
            {
                Id = this.Id,
                ReportId = this.ReportId,
                Codice = this.Codice,
                ReportName = this.ReportName,
                ReportDescription = this.ReportDescription,
                DateRequest = this.DateRequest,
                Filter = this.Filter,
                FilterDetail = this.FilterDetail,
                MultipleFilterDetail = this.MultipleFilterDetail,
                ApiUrl = this.ApiUrl,
                ApiAuth = this.ApiAuth,
                mdbFilter = this.mdbFilter,
                section_filter = this.section_filter,
                NomeTabella = this.NomeTabella,
                filterParams = this.filterParams,
                filterDetailParams = this.filterDetailParams,
                globalParams = this.globalParams,
                reportParams = this.reportParams,
                reportQueries = this.reportQueries,
                HiddenSections = this.HiddenSections,
                dataSet = this.dataSet,
                Standard = this.Standard
            };
        }
    }
}
