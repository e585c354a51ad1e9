// Stands in for DevExpress.XtraReports (DevExpress.XtraReports.vXX.dll and DevExpress.Printing.vXX.dll): a report model
// of bands, controls and data bindings. The report lays out its own bound data (ReportRenderer): the detail band once per
// row of the report's data member, each detail report band once per child row of its relation. FromStream and
// SaveLayoutToXml read and write the model as plain XML (bands under <Bands>, controls under <Controls>, each with the
// Ref, Name, ControlType and Visible attributes the callers read). The exports (ReportExporter) write the rendered lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevExpress.Drawing.Printing;
using DevExpress.XtraPrinting;

namespace DevExpress.Drawing.Printing
{
    public enum DXPaperKind { Letter = 1, A4 = 9 }
}

namespace DevExpress.XtraReports
{
    public static class DeserializationSettings
    {
        // the stand-in reads only its own layout XML: nothing to trust or refuse
        public static void InvokeTrusted(Action action) => action();
    }
}

namespace DevExpress.XtraReports.Security
{
    public enum ExecutionMode { Deny, Unrestricted }

    public class ScriptPermissionManager
    {
        public ScriptPermissionManager(ExecutionMode mode) { }
        public static ScriptPermissionManager GlobalInstance { get; set; }
    }
}

namespace DevExpress.XtraReports.Configuration
{
    public enum PromptBoolean { Prompt, True, False }

    public class UserDesignerOptions
    {
        public PromptBoolean ConvertBindingsToExpressions { get; set; }
    }

    public class Settings
    {
        public static Settings Default { get; } = new Settings();
        public UserDesignerOptions UserDesignerOptions { get; } = new UserDesignerOptions();
    }
}

namespace DevExpress.XtraReports.UI.Native
{
    /// <summary>Rendered report: lines of cells, the page footer lines apart (printed at the bottom of every page).</summary>
    public class RenderedReport
    {
        public List<RenderedLine> Lines { get; } = new List<RenderedLine>();
        public List<RenderedLine> PageFooter { get; } = new List<RenderedLine>();
        public string Title { get; set; }
    }

    public class RenderedLine
    {
        public RenderedLine(string band, bool bold) { Band = band; Bold = bold; }
        public string Band { get; }
        public bool Bold { get; }
        public List<RenderedCell> Cells { get; } = new List<RenderedCell>();
        public string[] Texts(int page, int pages) => Cells.Select(c => c.GetText(page, pages)).ToArray();
    }

    public class RenderedCell
    {
        public string Text;
        public PageInfo PageInfo = PageInfo.None;

        public string GetText(int page, int pages)
        {
            switch (PageInfo)
            {
                case PageInfo.NumberOfTotal: return string.Format("{0} / {1}", page, pages);
                case PageInfo.Number: return page.ToString();
                default: return Text ?? string.Empty;
            }
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    using DevExpress.XtraReports.UI.Native;

    public enum ReportUnit { HundredthsOfAnInch, TenthsOfAMillimeter }

    public class XRBinding
    {
        public XRBinding(string propertyName, object dataSource, string dataMember, string formatString)
        {
            PropertyName = propertyName;
            DataSource = dataSource;
            DataMember = dataMember;
            FormatString = formatString;
        }

        public string PropertyName { get; }
        public object DataSource { get; }
        public string DataMember { get; }
        public string FormatString { get; }
    }

    public class XRBindingCollection : IEnumerable<XRBinding>
    {
        private readonly List<XRBinding> m_items = new List<XRBinding>();
        public int Count => m_items.Count;
        public XRBinding this[int index] => m_items[index];
        public XRBinding this[string propertyName] => m_items.FirstOrDefault(b => b.PropertyName == propertyName);
        public void Add(string propertyName, object dataSource, string dataMember) => Add(propertyName, dataSource, dataMember, string.Empty);
        public void Add(string propertyName, object dataSource, string dataMember, string formatString) =>
            m_items.Add(new XRBinding(propertyName, dataSource, dataMember, formatString));
        public IEnumerator<XRBinding> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class XRControlCollection : IEnumerable<XRControl>
    {
        private readonly List<XRControl> m_items = new List<XRControl>();
        public int Count => m_items.Count;
        public void Add(XRControl control) => m_items.Add(control);
        public IEnumerator<XRControl> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class XRControl
    {
        public string Name { get; set; } = string.Empty;
        public virtual string Text { get; set; } = string.Empty;
        public Font Font { get; set; }
        public Rectangle Bounds { get; set; }
        public TextAlignment TextAlignment { get; set; } = TextAlignment.TopLeft;
        public BorderSide Borders { get; set; }
        public Color BorderColor { get; set; } = Color.Black;
        public bool CanGrow { get; set; } = true;
        public bool CanShrink { get; set; }
        public bool Visible { get; set; } = true;
        public XRControlCollection Controls { get; } = new XRControlCollection();
        public XRBindingCollection DataBindings { get; } = new XRBindingCollection();
        public string ControlType => GetType().Name;
    }

    public class XRLabel : XRControl { }

    public class XRLine : XRControl { }

    public class XRPictureBox : XRControl
    {
        public string ImageUrl { get; set; }
    }

    public class XRPageInfo : XRControl
    {
        public PageInfo PageInfo { get; set; } = PageInfo.NumberOfTotal;
    }

    public class Band : XRControl
    {
        public int Height { get; set; }
    }

    public class DetailBand : Band { }
    public class ReportHeaderBand : Band { }
    public class ReportFooterBand : Band { }
    public class PageHeaderBand : Band { }
    public class PageFooterBand : Band { }
    public class TopMarginBand : Band { }
    public class BottomMarginBand : Band { }

    /// <summary>The bands of a report (or detail report band): the band controls of its owner.</summary>
    public class BandCollection : IEnumerable<Band>
    {
        private readonly XtraReportBase m_owner;
        internal BandCollection(XtraReportBase owner) { m_owner = owner; }
        public void Add(Band band) => m_owner.Controls.Add(band);
        public Band GetBandByType(Type bandType) => this.FirstOrDefault(b => b.GetType() == bandType);
        public IEnumerator<Band> GetEnumerator() => m_owner.Controls.OfType<Band>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ReportPrintOptions
    {
        public bool PrintOnEmptyDataSource { get; set; } = true;
    }

    public class XtraReportBase : Band
    {
        public XtraReportBase() { Bands = new BandCollection(this); }
        public BandCollection Bands { get; }
        public object DataSource { get; set; }
        public string DataMember { get; set; } = string.Empty;
        public ReportPrintOptions ReportPrintOptions { get; } = new ReportPrintOptions();
    }

    public class DetailReportBand : XtraReportBase { }

    public class XtraReport : XtraReportBase, IDisposable
    {
        public XtraReport()
        {
            Font = new Font("Times New Roman", 9.75F);
        }

        public object DataAdapter { get; set; }
        public DXPaperKind PaperKind { get; set; } = DXPaperKind.Letter;
        public ReportUnit ReportUnit { get; set; } = ReportUnit.HundredthsOfAnInch;
        public Margins Margins { get; set; } = new Margins(100, 100, 100, 100);

        /// <summary>Page width in the report's unit.</summary>
        public int PageWidth
        {
            get
            {
                double mm = PaperKind == DXPaperKind.A4 ? 210 : 215.9;
                return ReportUnit == ReportUnit.TenthsOfAMillimeter ? (int)Math.Round(mm * 10) : (int)Math.Round(mm / 25.4 * 100);
            }
        }

        public void Dispose() { }

        #region layout (plain XML)
        public void SaveLayoutToXml(Stream stream)
        {
            int nextRef = 0;
            XElement root = ReportLayoutXml.Write(this, "XtraReportsLayoutSerializer", ref nextRef);
            root.SetAttributeValue("PaperKind", PaperKind);
            root.SetAttributeValue("ReportUnit", ReportUnit);
            root.SetAttributeValue("Margins", string.Join(",", Margins.Left, Margins.Right, Margins.Top, Margins.Bottom));
            using (var writer = System.Xml.XmlWriter.Create(stream, new System.Xml.XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false), Indent = true, CloseOutput = false }))
                new XDocument(root).Save(writer);
        }

        public static XtraReport FromStream(Stream stream, bool loadState)
        {
            if (stream.CanSeek)
                stream.Position = 0;
            XElement root = XDocument.Load(stream).Root;
            if (root == null || root.Element("Bands") == null)
                throw new NotSupportedException("Layout del report non riconosciuto");
            var report = new XtraReport();
            ReportLayoutXml.Read(report, root);
            report.PaperKind = (DXPaperKind)Enum.Parse(typeof(DXPaperKind), (string)root.Attribute("PaperKind") ?? "Letter");
            report.ReportUnit = (ReportUnit)Enum.Parse(typeof(ReportUnit), (string)root.Attribute("ReportUnit") ?? "HundredthsOfAnInch");
            int[] m = ((string)root.Attribute("Margins") ?? "100,100,100,100").Split(',').Select(int.Parse).ToArray();
            report.Margins = new Margins(m[0], m[1], m[2], m[3]);
            return report;
        }
        #endregion

        #region exports
        public void ExportToCsv(string path) => Export(path, ReportExporter.WriteCsv);
        public void ExportToCsv(Stream stream) => ReportExporter.WriteCsv(Render(), stream);
        public void ExportToText(string path) => Export(path, ReportExporter.WriteText);
        public void ExportToHtml(string path) => Export(path, ReportExporter.WriteHtml);
        public void ExportToMht(string path) => Export(path, ReportExporter.WriteMht);
        public void ExportToImage(string path) => Export(path, ReportExporter.WriteImage);
        public void ExportToXls(string path) => Export(path, ReportExporter.WriteXls);
        public void ExportToXlsx(string path) => Export(path, ReportExporter.WriteXlsx);
        public void ExportToXlsx(Stream stream) => ReportExporter.WriteXlsx(Render(), stream);
        public void ExportToDocx(Stream stream) => ReportExporter.WriteDocx(Render(), stream);
        public void ExportToRtf(string path) => Export(path, ReportExporter.WriteRtf);
        public void ExportToRtf(Stream stream) => ReportExporter.WriteRtf(Render(), stream);
        public void ExportToPdf(string path, PdfExportOptions options) => Export(path, ReportExporter.WritePdf);
        public void ExportToPdf(Stream stream, PdfExportOptions options) => ReportExporter.WritePdf(Render(), stream);

        private void Export(string path, Action<RenderedReport, Stream> writer)
        {
            using (FileStream fs = File.Create(path))
                writer(Render(), fs);
        }

        /// <summary>Lays out the report's bound data.</summary>
        public RenderedReport Render() => new ReportRenderer(this).Render();
        #endregion
    }

    /// <summary>Lays the bands out over the data: lines of cells (controls on the same top make one line, left to right).</summary>
    internal class ReportRenderer
    {
        private readonly XtraReport m_report;
        private readonly RenderedReport m_result = new RenderedReport();

        public ReportRenderer(XtraReport report) { m_report = report; }

        public RenderedReport Render()
        {
            m_result.Title = m_report.Name;
            var rows = new List<DataRow>();
            RenderBase(m_report, rows, TopRows(m_report));
            return m_result;
        }

        // rows of the report's own data member
        private static IEnumerable<DataRow> TopRows(XtraReportBase report)
        {
            DataTable table = DevExpress.Data.DataMemberResolver.Table(report.DataSource, report.DataMember);
            return table == null ? new DataRow[] { null } : table.Rows.Cast<DataRow>();
        }

        private void RenderBase(XtraReportBase owner, List<DataRow> context, IEnumerable<DataRow> rows)
        {
            List<Band> bands = owner.Bands.Where(b => b.Visible).ToList();
            bool isReport = owner is XtraReport;
            foreach (Band b in bands.Where(b => b is TopMarginBand || b is ReportHeaderBand || b is PageHeaderBand))
                RenderBand(b, context);
            DetailBand detail = bands.OfType<DetailBand>().FirstOrDefault();
            foreach (DataRow row in rows)
            {
                if (row != null) context.Add(row);
                if (detail != null)
                    RenderBand(detail, context);
                foreach (DetailReportBand sub in bands.OfType<DetailReportBand>())
                {
                    List<DataRow> children = DevExpress.Data.DataMemberResolver.ChildRows(sub.DataSource ?? m_report.DataSource, sub.DataMember, context);
                    if (children.Count > 0 || sub.ReportPrintOptions.PrintOnEmptyDataSource)
                        RenderBase(sub, context, children);
                }
                if (row != null) context.RemoveAt(context.Count - 1);
            }
            foreach (Band b in bands.Where(b => b is ReportFooterBand || (!isReport && b is PageFooterBand)))
                RenderBand(b, context);
            if (isReport)
                foreach (Band b in bands.Where(b => b is PageFooterBand || b is BottomMarginBand))
                    RenderBand(b, context, m_result.PageFooter);
        }

        private void RenderBand(Band band, List<DataRow> context, List<RenderedLine> target = null)
        {
            var controls = new List<XRControl>();
            Collect(band.Controls, controls);
            foreach (var group in controls.GroupBy(c => c.Bounds.Y).OrderBy(g => g.Key))
            {
                var line = new RenderedLine(band.ControlType, group.Any(c => c.Font != null && c.Font.Bold));
                foreach (XRControl c in group.OrderBy(c => c.Bounds.X))
                {
                    var cell = new RenderedCell();
                    if (c is XRPageInfo pi && pi.PageInfo != PageInfo.DateTime)
                        cell.PageInfo = pi.PageInfo;
                    else if (c is XRPageInfo)
                        cell.Text = DateTime.Now.ToString(CultureInfo.CurrentCulture);
                    else
                        cell.Text = TextOf(c, context);
                    line.Cells.Add(cell);
                }
                (target ?? m_result.Lines).Add(line);
            }
        }

        private static void Collect(XRControlCollection controls, List<XRControl> result)
        {
            foreach (XRControl c in controls.Where(c => c.Visible))
            {
                if (c is XRLine)
                    continue;
                if (c.Controls.Count > 0)
                    Collect(c.Controls, result);
                else
                    result.Add(c);
            }
        }

        private string TextOf(XRControl control, List<DataRow> context)
        {
            XRBinding binding = control.DataBindings["Text"] ?? control.DataBindings["ImageUrl"];
            if (binding == null)
                return control.Text;
            object value = DevExpress.Data.DataMemberResolver.Value(binding.DataSource ?? m_report.DataSource, binding.DataMember, context);
            if (value == null || value == DBNull.Value)
                return string.Empty;
            return string.IsNullOrEmpty(binding.FormatString) ? Convert.ToString(value, CultureInfo.CurrentCulture) : string.Format(CultureInfo.CurrentCulture, binding.FormatString, value);
        }
    }

    /// <summary>The plain XML layout of a report.</summary>
    internal static class ReportLayoutXml
    {
        private static readonly Dictionary<string, Type> s_types = typeof(XRControl).Assembly.GetTypes()
            .Where(t => typeof(XRControl).IsAssignableFrom(t)).ToDictionary(t => t.Name);

        public static XElement Write(XRControl c, string elementName, ref int nextRef)
        {
            var e = new XElement(elementName,
                new XAttribute("Ref", nextRef++),
                new XAttribute("ControlType", c.ControlType),
                new XAttribute("Name", string.IsNullOrEmpty(c.Name) ? c.ControlType + nextRef : c.Name),
                new XAttribute("Visible", c.Visible));
            if (!string.IsNullOrEmpty(c.Text)) e.SetAttributeValue("Text", c.Text);
            if (c.Font != null) e.SetAttributeValue("Font", new FontConverter().ConvertToInvariantString(c.Font));
            if (!c.Bounds.IsEmpty) e.SetAttributeValue("Bounds", string.Join(",", c.Bounds.X, c.Bounds.Y, c.Bounds.Width, c.Bounds.Height));
            e.SetAttributeValue("TextAlignment", c.TextAlignment);
            e.SetAttributeValue("Borders", c.Borders);
            e.SetAttributeValue("BorderColor", ColorTranslator.ToHtml(c.BorderColor));
            e.SetAttributeValue("CanGrow", c.CanGrow);
            e.SetAttributeValue("CanShrink", c.CanShrink);
            if (c is Band band) e.SetAttributeValue("Height", band.Height);
            if (c is XRPageInfo pi) e.SetAttributeValue("PageInfo", pi.PageInfo);
            if (c is XtraReportBase rb)
            {
                e.SetAttributeValue("DataMember", rb.DataMember);
                e.SetAttributeValue("PrintOnEmptyDataSource", rb.ReportPrintOptions.PrintOnEmptyDataSource);
            }
            if (c.DataBindings.Count > 0)
            {
                var bindings = new XElement("DataBindings");
                int i = 1;
                foreach (XRBinding b in c.DataBindings)
                    bindings.Add(new XElement("Item" + i++, new XAttribute("PropertyName", b.PropertyName),
                        new XAttribute("DataMember", b.DataMember ?? string.Empty), new XAttribute("FormatString", b.FormatString ?? string.Empty)));
                e.Add(bindings);
            }
            if (c.Controls.Count > 0)
            {
                var children = new XElement(c is XtraReportBase ? "Bands" : "Controls");
                int i = 1;
                foreach (XRControl child in c.Controls)
                    children.Add(Write(child, "Item" + i++, ref nextRef));
                e.Add(children);
            }
            return e;
        }

        public static void Read(XRControl c, XElement e)
        {
            c.Name = (string)e.Attribute("Name") ?? string.Empty;
            c.Visible = (bool?)e.Attribute("Visible") ?? true;
            c.Text = (string)e.Attribute("Text") ?? string.Empty;
            if (e.Attribute("Font") != null) c.Font = (Font)new FontConverter().ConvertFromInvariantString((string)e.Attribute("Font"));
            if (e.Attribute("Bounds") != null)
            {
                int[] r = ((string)e.Attribute("Bounds")).Split(',').Select(int.Parse).ToArray();
                c.Bounds = new Rectangle(r[0], r[1], r[2], r[3]);
            }
            if (e.Attribute("TextAlignment") != null) c.TextAlignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), (string)e.Attribute("TextAlignment"));
            if (e.Attribute("Borders") != null) c.Borders = (BorderSide)Enum.Parse(typeof(BorderSide), (string)e.Attribute("Borders"));
            if (e.Attribute("BorderColor") != null) c.BorderColor = ColorTranslator.FromHtml((string)e.Attribute("BorderColor"));
            c.CanGrow = (bool?)e.Attribute("CanGrow") ?? true;
            c.CanShrink = (bool?)e.Attribute("CanShrink") ?? false;
            if (c is Band band) band.Height = (int?)e.Attribute("Height") ?? 0;
            if (c is XRPageInfo pi && e.Attribute("PageInfo") != null) pi.PageInfo = (PageInfo)Enum.Parse(typeof(PageInfo), (string)e.Attribute("PageInfo"));
            if (c is XtraReportBase rb)
            {
                rb.DataMember = (string)e.Attribute("DataMember") ?? string.Empty;
                rb.ReportPrintOptions.PrintOnEmptyDataSource = (bool?)e.Attribute("PrintOnEmptyDataSource") ?? true;
            }
            foreach (XElement b in e.Element("DataBindings")?.Elements() ?? Enumerable.Empty<XElement>())
                c.DataBindings.Add((string)b.Attribute("PropertyName"), null, (string)b.Attribute("DataMember"), (string)b.Attribute("FormatString"));
            foreach (XElement child in (e.Element("Bands") ?? e.Element("Controls"))?.Elements() ?? Enumerable.Empty<XElement>())
            {
                if (!s_types.TryGetValue((string)child.Attribute("ControlType") ?? string.Empty, out Type type))
                    throw new NotSupportedException("Tipo di controllo non riconosciuto: " + (string)child.Attribute("ControlType"));
                var control = (XRControl)Activator.CreateInstance(type);
                Read(control, child);
                c.Controls.Add(control);
            }
        }
    }

    /// <summary>Preview of a report: a plain window with the rendered lines.</summary>
    public class ReportPrintTool : IDisposable
    {
        public ReportPrintTool(XtraReport report, bool createDocument)
        {
            Report = report;
        }

        public XtraReport Report { get; }
        public PrintingSystem PrintingSystem { get; } = new PrintingSystem();

        public void ShowPreviewDialog(DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel)
        {
            using (var form = new ReportPreviewForm(Report))
                form.ShowDialog();
        }

        public void Dispose() { }
    }
}
