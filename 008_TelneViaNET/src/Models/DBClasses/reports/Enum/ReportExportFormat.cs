/*
 * Report export formats; the lowercase names alias Csv, Docx, Rtf and Xlsx, and Pdf has no
 * lowercase twin.
 */
namespace TelneVia.DBClasses.reports.Enum
{
	public enum ReportExportFormat
	{
		Csv = 0,
		Docx = 1,
		Pdf = 2,
		Rtf = 3,
		Xlsx = 4,
		csv = Csv,
		docx = Docx,
		rtf = Rtf,
		xlsx = Xlsx,
	}
}
