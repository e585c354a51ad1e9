// Stands in for the DevExpress.XtraPrinting export engines: writes a rendered report (its bound data, line by line) as
// csv / text / html / mht / png / xls (SpreadsheetML 2003) / xlsx and docx (DocumentFormat.OpenXml) / rtf / pdf (a small
// own writer of text lines in Helvetica, one page per 60 lines, the page footer at the bottom of each page).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DevExpress.XtraReports.UI.Native;
using S = DocumentFormat.OpenXml.Spreadsheet;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace DevExpress.XtraReports.UI
{
    internal static class ReportExporter
    {
        internal static IEnumerable<string[]> AllLines(RenderedReport r) =>
            r.Lines.Concat(r.PageFooter).Select(l => l.Texts(1, 1));

        private static StreamWriter Writer(Stream s) => new StreamWriter(s, new UTF8Encoding(true), 4096, true);

        public static void WriteCsv(RenderedReport r, Stream s)
        {
            using (StreamWriter w = Writer(s))
                foreach (string[] line in AllLines(r))
                    w.WriteLine(string.Join(",", line.Select(t => t.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + t.Replace("\"", "\"\"") + "\"" : t)));
        }

        public static void WriteText(RenderedReport r, Stream s)
        {
            using (StreamWriter w = Writer(s))
                foreach (string[] line in AllLines(r))
                    w.WriteLine(string.Join("\t", line));
        }

        private static string Html(RenderedReport r)
        {
            var sb = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>")
                .Append(WebUtility.HtmlEncode(r.Title ?? string.Empty)).Append("</title></head><body><table>\n");
            foreach (RenderedLine l in r.Lines.Concat(r.PageFooter))
            {
                sb.Append("<tr>");
                foreach (string t in l.Texts(1, 1))
                    sb.Append(l.Bold ? "<th>" : "<td>").Append(WebUtility.HtmlEncode(t)).Append(l.Bold ? "</th>" : "</td>");
                sb.Append("</tr>\n");
            }
            return sb.Append("</table></body></html>\n").ToString();
        }

        public static void WriteHtml(RenderedReport r, Stream s)
        {
            using (StreamWriter w = Writer(s))
                w.Write(Html(r));
        }

        public static void WriteMht(RenderedReport r, Stream s)
        {
            using (var w = new StreamWriter(s, new UTF8Encoding(false), 4096, true))
            {
                w.Write("MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"----=_NextPart_000\"; type=\"text/html\"\r\n\r\n");
                w.Write("------=_NextPart_000\r\nContent-Type: text/html; charset=\"utf-8\"\r\nContent-Transfer-Encoding: base64\r\nContent-Location: report.html\r\n\r\n");
                w.Write(Convert.ToBase64String(Encoding.UTF8.GetBytes(Html(r)), Base64FormattingOptions.InsertLineBreaks));
                w.Write("\r\n\r\n------=_NextPart_000--\r\n");
            }
        }

        public static void WriteImage(RenderedReport r, Stream s)
        {
            List<string> lines = AllLines(r).Select(l => string.Join("    ", l)).ToList();
            using (var font = new Font(FontFamily.GenericMonospace, 10))
            using (var bmp = new Bitmap(1000, Math.Max(1, lines.Count) * 18 + 20))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                for (int i = 0; i < lines.Count; i++)
                    g.DrawString(lines[i], font, Brushes.Black, 10, 10 + i * 18);
                bmp.Save(s, ImageFormat.Png);
            }
        }

        public static void WriteXls(RenderedReport r, Stream s)
        {
            using (StreamWriter w = Writer(s))
            {
                w.WriteLine("<?xml version=\"1.0\"?>\n<?mso-application progid=\"Excel.Sheet\"?>");
                w.WriteLine("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">");
                w.WriteLine("<Worksheet ss:Name=\"Report\"><Table>");
                foreach (string[] line in AllLines(r))
                    w.WriteLine("<Row>" + string.Concat(line.Select(t => "<Cell><Data ss:Type=\"String\">" + WebUtility.HtmlEncode(t) + "</Data></Cell>")) + "</Row>");
                w.WriteLine("</Table></Worksheet></Workbook>");
            }
        }

        public static void WriteXlsx(RenderedReport r, Stream s)
        {
            var ms = new MemoryStream();
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart wb = doc.AddWorkbookPart();
                wb.Workbook = new S.Workbook();
                WorksheetPart ws = wb.AddNewPart<WorksheetPart>();
                var data = new S.SheetData();
                foreach (string[] line in AllLines(r))
                    data.Append(new S.Row(line.Select(t => new S.Cell { DataType = S.CellValues.InlineString, InlineString = new S.InlineString(new S.Text(t)) })));
                ws.Worksheet = new S.Worksheet(data);
                wb.Workbook.AppendChild(new S.Sheets(new S.Sheet { Id = wb.GetIdOfPart(ws), SheetId = 1, Name = "Report" }));
            }
            ms.WriteTo(s);
        }

        public static void WriteDocx(RenderedReport r, Stream s)
        {
            var ms = new MemoryStream();
            using (WordprocessingDocument doc = WordprocessingDocument.Create(ms, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = doc.AddMainDocumentPart();
                var body = new W.Body();
                foreach (RenderedLine l in r.Lines.Concat(r.PageFooter))
                {
                    var run = new W.Run(new W.Text(string.Join("\t", l.Texts(1, 1))) { Space = SpaceProcessingModeValues.Preserve });
                    if (l.Bold)
                        run.PrependChild(new W.RunProperties(new W.Bold()));
                    body.Append(new W.Paragraph(run));
                }
                main.Document = new W.Document(body);
            }
            ms.WriteTo(s);
        }

        private static string RtfText(string t)
        {
            var sb = new StringBuilder();
            foreach (char c in t)
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c > 127) sb.Append("\\u").Append((short)c).Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }

        public static void WriteRtf(RenderedReport r, Stream s)
        {
            using (var w = new StreamWriter(s, Encoding.ASCII, 4096, true))
            {
                w.WriteLine(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\fs20");
                foreach (RenderedLine l in r.Lines.Concat(r.PageFooter))
                    w.WriteLine((l.Bold ? @"{\b " : "{") + string.Join(@"\tab ", l.Texts(1, 1).Select(RtfText)) + @"}\par");
                w.WriteLine("}");
            }
        }

        public static void WritePdf(RenderedReport r, Stream s)
        {
            const int linesPerPage = 60;
            int bodyLines = linesPerPage - r.PageFooter.Count - 1;
            int pages = Math.Max(1, (r.Lines.Count + bodyLines - 1) / bodyLines);
            var pageContents = new List<string>();
            for (int p = 0; p < pages; p++)
            {
                var sb = new StringBuilder("BT\n/F1 9 Tf\n11 TL\n40 800 Td\n");
                foreach (RenderedLine l in r.Lines.Skip(p * bodyLines).Take(bodyLines))
                    sb.Append('(').Append(PdfText(string.Join("   ", l.Texts(p + 1, pages)))).Append(") Tj T*\n");
                sb.Append("ET\nBT\n/F1 9 Tf\n11 TL\n40 ").Append(40 + 11 * r.PageFooter.Count).Append(" Td\n");
                foreach (RenderedLine l in r.PageFooter)
                    sb.Append('(').Append(PdfText(string.Join("   ", l.Texts(p + 1, pages)))).Append(") Tj T*\n");
                pageContents.Add(sb.Append("ET\n").ToString());
            }

            // objects: 1 catalog, 2 pages, 3 font, then page / content pairs
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(0, pages).Select(i => (4 + 2 * i) + " 0 R")) + "] /Count " + pages + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            Encoding latin1 = Encoding.GetEncoding(1252);
            for (int i = 0; i < pages; i++)
            {
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objects.Add("<< /Length " + latin1.GetByteCount(pageContents[i]) + " >>\nstream\n" + pageContents[i] + "endstream");
            }
            var output = new MemoryStream();
            var offsets = new List<long>();
            void Write(string text) { byte[] b = latin1.GetBytes(text); output.Write(b, 0, b.Length); }
            Write("%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(output.Position);
                Write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = output.Position;
            Write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long o in offsets)
                Write(o.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
            Write("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            output.WriteTo(s);
        }

        private static string PdfText(string t)
        {
            var sb = new StringBuilder();
            foreach (char c in t)
            {
                if (c == '\\' || c == '(' || c == ')') sb.Append('\\').Append(c);
                else if (c < 32) sb.Append(' ');
                else if (c > 255 && "€".IndexOf(c) < 0) sb.Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
