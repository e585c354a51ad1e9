using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TelneVia
{
	/// <summary>
	/// Crea la cartella di lavoro xlsx di base (un foglio vuoto e gli stili minimi) che l'esportazione poi riempie.
	/// </summary>
	public class ExcelDocument
	{
		public void CreatePackage(string a_sFilePath)
		{
			using (SpreadsheetDocument l_Document = SpreadsheetDocument.Create(a_sFilePath, SpreadsheetDocumentType.Workbook))
			{
				WorkbookPart l_WorkbookPart = l_Document.AddWorkbookPart();
				l_WorkbookPart.Workbook = new Workbook();
				WorksheetPart l_SheetPart = l_WorkbookPart.AddNewPart<WorksheetPart>();
				l_SheetPart.Worksheet = new Worksheet(new SheetData());
				l_WorkbookPart.Workbook.AppendChild(new Sheets(new Sheet { Id = l_WorkbookPart.GetIdOfPart(l_SheetPart), SheetId = 1U, Name = "Foglio1" }));

				// stili di default richiesti da Excel: un font, i due riempimenti riservati, un bordo e un formato cella
				WorkbookStylesPart l_StylesPart = l_WorkbookPart.AddNewPart<WorkbookStylesPart>();
				l_StylesPart.Stylesheet = new Stylesheet(
					new Fonts(new Font(new FontSize { Val = 11D }, new FontName { Val = "Calibri" })) { Count = 1U },
					new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }),
						new Fill(new PatternFill { PatternType = PatternValues.Gray125 })) { Count = 2U },
					new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder())) { Count = 1U },
					new CellFormats(new CellFormat { NumberFormatId = 0U, FontId = 0U, FillId = 0U, BorderId = 0U }) { Count = 1U });
				l_WorkbookPart.Workbook.Save();
			}
		}
	}
}
