using System;
using System.Drawing;
using System.IO;
using DevExpress.XtraReports.UI;
using MelviNix;
using TelneVia;
using TelneVia.DbProviderModels.Report;
using TelneVia.DBClasses.reports.Enum;

// 010: MelviNix report API on a SQLite file made from 008_TelneViaNET/sql/TelneVia.sqlite.sql plus a table "persone"
// and one simple report on it (layout built with the DevExpress stand-in).
// Examples.exe 010 <file.db> <output folder>
static class Example010
{
    public static void Run(string[] args)
    {
        string db = args.Length > 0 ? args[0] : "melvinix.db";
        string dir = args.Length > 1 ? args[1] : ".";
        int id = File.Exists(db) ? 1 : Setup(db);

        var rm = new MDBReportManagement { Language = "I", ConnectionString = "Data Source=" + db };
        rm.CreateReport(new GetReportApiModel { ReportId = id });
        rm.ExportReportText(Path.Combine(dir, "persone.txt"));
        Console.Write(File.ReadAllText(Path.Combine(dir, "persone.txt")));
        foreach (string ext in new[] { "csv", "docx", "rtf", "xlsx", "pdf" })
        {
            string file = rm.ExportReport(new ReportExportApiModel { ReportId = id, FilePath = Path.Combine(dir, "persone." + ext) });
            Console.WriteLine("exported " + file + " (" + new FileInfo(Path.Combine(dir, file)).Length + " bytes)");
        }
        byte[] csv = rm.ExportReportGetBytes(new ReportExportApiModel { ReportId = id, ExportType = ReportExportFormat.csv });
        Console.Write(System.Text.Encoding.UTF8.GetString(csv));
    }

    static int Setup(string db)
    {
        var app = new MDBApplication("Data Source=" + db);
        app.DbProvider.ExecuteCommand(File.ReadAllText(Path.Combine("008_TelneViaNET", "sql", "TelneVia.sqlite.sql")));
        app.DbProvider.ExecuteCommand("create table persone (id integer primary key autoincrement, nome varchar(50), eta int);" +
            "insert into persone(nome, eta) values ('Anna', 31), ('Bruno', 45), ('Carla', 27);");

        var layout = new XtraReport { Name = "Persone" };
        var header = new ReportHeaderBand { Height = 40 };
        header.Controls.Add(new XRLabel { Text = "Elenco persone", Bounds = new Rectangle(0, 0, 600, 30) });
        var detail = new DetailBand { Height = 25 };
        var nome = new XRLabel { Bounds = new Rectangle(0, 0, 200, 20) };
        nome.DataBindings.Add("Text", null, "_Master.mnome");
        var eta = new XRLabel { Bounds = new Rectangle(200, 0, 100, 20) };
        eta.DataBindings.Add("Text", null, "_Master.meta", "{0} anni");
        detail.Controls.Add(nome);
        detail.Controls.Add(eta);
        layout.Bands.Add(header);
        layout.Bands.Add(detail);
        var ms = new MemoryStream();
        layout.SaveLayoutToXml(ms);

        EVTAFENTable table = app.GetTable("persone");
        var columns = new MDBCollection<MDBColumn>();
        foreach (MDBColumn c in table.GetColumns()) columns.Add(c);
        MDBReport report = MDBReport.CreateSimpleReport(app, table, columns, null, "Persone", "Elenco delle persone",
            System.Text.Encoding.UTF8.GetString(ms.ToArray()), 0, 0, null, "example", false, null, true, false, null, null);
        Console.WriteLine("database created with report " + report.ID);
        app.Close();
        return report.ID;
    }
}
