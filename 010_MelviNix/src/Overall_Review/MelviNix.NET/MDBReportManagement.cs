/*
 * Gives callers one entry point for managing, running and exporting reports over a single
 * MDBApplication connection. The connection comes from a constructor or from the ConnectionString
 * setter. Every run first resets the shared Context, then builds a Report that is kept in _Report,
 * and the ExportReport* file methods export that last report. They therefore need a prior
 * CreateReport or GetReport. ExportReport and ExportReportGetBytes instead load the report by id
 * through a separate instance, choose the output format, and return the bytes. Language sets the
 * thread cultures and the Localizer culture used for messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using LicenseCheckerClientNET;
using TelneVia;
using TelneVia.DbProviderModels.Report;
using TelneVia.DBClasses.reports.Enum;

namespace MelviNix;

public class MDBReportManagement : SOLVIRIOReportManagement
{
  private readonly ResourceManager _rm = new ResourceManager("MelviNix.L10n.msg", typeof(MDBReportManagement).Assembly);
  private string _sDrawingDirectory;
  private string _sPathNameIniFile;
  private string _sLanguage;
  private Utils _lcUtils;
  private MDBApplication _App;
  private Context _Context;
  private Report _Report;
  private Localizer _Localizer;

  public MDBReportManagement()
  {
    _Context = new Context();
    _Localizer = new Localizer(_rm);
    _lcUtils = new Utils(new LicenseCheckerCommon.Common());
  }

  /// <summary>
  /// The only constructor that supplies a connection; the other two leave _App null until
  /// ConnectionString is set.
  /// </summary>
  public MDBReportManagement(MDBApplication a_Application)
  {
    _Context = new Context();
    _Localizer = new Localizer(_rm);
    _lcUtils = new Utils(new LicenseCheckerCommon.Common());
    _App = a_Application;
  }

  public MDBReportManagement(Utils p_Utils)
  {
    _Context = new Context();
    _Localizer = new Localizer(_rm);
    _lcUtils = p_Utils;
  }

  /// <summary>
  /// After Close, _Context, _Report and _Localizer are null, so any later run or export on this
  /// instance hits a null reference.
  /// </summary>
  public void Close()
  {
    _App?.Close();
    _App = null;
    _Context = null;
    _Report = null;
    _Localizer = null;
  }

  public string ConnectionString
  {
    get => _App.ConnectionString;
    // A failed connection is not rethrown: the message is shown and _App stays null. A later
    // ManageReports then reports the localized connection error.
    set
    {
      try
      {
        _App = new MDBApplication(value);
      }
      catch (MDBException ex_err)
      {
        MessageBox.Show(ex_err.Message);
        _App = null;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
        _App = null;
      }
    }
  }

  public string DrawingDirectory
  {
    get => _sDrawingDirectory;
    set => _sDrawingDirectory = value;
  }

  public string PathNameIniFile
  {
    get => _sPathNameIniFile;
    set => _sPathNameIniFile = value;
  }

  public string Language
  {
    get => _sLanguage;
    // Accepts either a culture name or a one-letter code, stores the one-letter code and applies
    // the matching culture. For example, "en-GB" stores "E" and uses "en", while "E" stores "E"
    // and also uses "en". A longer unknown value leaves _sLanguage unchanged. An unknown single
    // letter is stored as given. Both cases fall back to "it". A null value throws at
    // value.Length.
    set
    {
      var name = "it";
      if (value.Length > 1)
      {
        switch (value)
        {
          case "it":
          case "it-IT":
            _sLanguage = "I";
            name = "it";
            break;
          case "en":
          case "en-US":
          case "en-GB":
            _sLanguage = "E";
            name = "en";
            break;
          case "de":
          case "de-DE":
            _sLanguage = "D";
            name = "de";
            break;
          case "pt":
          case "pt-PT":
            _sLanguage = "P";
            name = "pt";
            break;
          case "es":
          case "es-ES":
            _sLanguage = "S";
            name = "es";
            break;
        }
      }
      else
      {
        _sLanguage = value;
        switch (value)
        {
          case "I":
            name = "it";
            break;
          case "E":
            name = "en";
            break;
          case "D":
            name = "de";
            break;
          case "P":
            name = "pt";
            break;
          case "S":
            name = "es";
            break;
        }
      }
      var cultureInfo = new System.Globalization.CultureInfo(name);
      // Sets both the UI culture and the formatting culture of the calling thread, not just this
      // instance's messages.
      Thread.CurrentThread.CurrentUICulture = cultureInfo;
      Thread.CurrentThread.CurrentCulture = cultureInfo;
      _Localizer.CultureInfo = cultureInfo;
    }
  }

  [Obsolete("Metodo deprecato, ora usiamo le risorse")]
  public bool LoadMessagesFile(string a_MessagesFile, out string a_ErrMsg)
  {
    a_ErrMsg = "no-op";
    return true;
  }

  public void ManageReports(string a_sClassCode, string a_sProjectName, string a_sFilter, bool a_bReadOnly)
  {
    ManageReportsAcadFlag(a_sClassCode, a_sProjectName, a_sFilter, a_bReadOnly, false);
  }

  /// <summary>
  /// Opens the report-management dialog for a class. Any exception, including a missing connection,
  /// is shown in a message box and not rethrown.
  /// </summary>
  public void ManageReportsAcadFlag(string a_sClassCode, string a_sProjectName, string a_sFilter,
    bool a_bReadOnly, bool a_FromAcad)
  {
    try
    {
      if (_App == null) throw new Exception(_Localizer["errore_creazione_connessione_database"]);
      _Context.Initialize(_App);
      _Context._ClassCode = a_sClassCode;
      _Context._Filter = a_sFilter;
      _Context._IsReadOnly = a_bReadOnly;
      _Context._FromAcad = a_FromAcad;
      // History saving is enabled only with a valid license login, when not called from Acad, and
      // when the license extra data SALVASTORICO equals "1"; otherwise it stays false from
      // Initialize.
      if (_lcUtils.IsLoginOk())
        _Context._SaveHistory = !a_FromAcad && _lcUtils.GetExtraData("SALVASTORICO") == "1";
      var reportsView = new ReportsView(_App, _Context, _Localizer, _lcUtils);
      if (a_FromAcad)
      {
        reportsView.ShowInTaskbar = false;
        reportsView.MinimizeBox = false;
        // From Acad in read-only mode, the reports are loaded before the dialog so that the count
        // check below sees them.
        if (_Context._IsReadOnly)
          reportsView.LoadReports(false);
      }
      else
      {
        reportsView.ShowInTaskbar = true;
        reportsView.MinimizeBox = true;
      }

      // A read-only session with no reports shows the class description in a message and closes
      // the view without showing it.
      if (_Context._IsReadOnly && reportsView.Count == 0)
      {
        MessageBox.Show(string.Format(_Localizer["fmt_Nessun_report_trovato_per_la_classe_corrente_"],
          _App.GetClass(_Context._ClassCode).Description));
        reportsView.Close();
      }
      else
      {
        reportsView.ShowDialog();
      }
    }
    catch (Exception ex)
    {
      MessageBox.Show(ex.Message, "Gestione Report");
    }
  }

  public void CreateReport(int a_iReportId, string a_sFilter, List<string> orderby)
  {
    CreateReport(a_iReportId, a_sFilter, orderby, null, null);
  }

  /// <summary>
  /// Each run resets the Context, so filters and sort state from a previous run do not carry over;
  /// the new Report replaces _Report.
  /// </summary>
  public void CreateReport(int a_iReportId, string a_sFilter, List<string> orderby,
    Dictionary<string, object> global_parameters, Dictionary<string, object> report_parameters)
  {
    _Context.Initialize(_App);
    _Context._Filter = a_sFilter;
    _Report = new Report(_App, _Context, _Localizer, _lcUtils, orderby);
    _Report.RunReport(a_iReportId, false, -1, global_parameters, report_parameters);
  }

  /// <summary>
  /// This overload sets no filter on the Context and passes a null order list.
  /// </summary>
  public void CreateReport(GetReportApiModel reportModel)
  {
    _Context.Initialize(_App);
    _Report = new Report(_App, _Context, _Localizer, _lcUtils, null);
    _Report.RunReport(reportModel);
  }

  public void CreateReport(int a_iReportId, string a_sFilter, string a_slinkFilter)
  {
    CreateReport(a_iReportId, a_sFilter, a_slinkFilter, null, null);
  }

  /// <summary>
  /// The link filter is stored separately from the main filter, and the order list is always empty
  /// here.
  /// </summary>
  public void CreateReport(int a_iReportId, string a_sFilter, string a_slinkFilter,
    Dictionary<string, object> global_parameters, Dictionary<string, object> report_parameters)
  {
    _Context.Initialize(_App);
    _Context._Filter = a_sFilter;
    _Context._LinkFilter = a_slinkFilter;
    _Report = new Report(_App, _Context, _Localizer, _lcUtils, new List<string>());
    _Report.RunReport(a_iReportId, false, -1, global_parameters, report_parameters);
  }

  /// <summary>
  /// Each ExportReport* file method works on the report built by the last CreateReport or GetReport
  /// call; before one, _Report is null.
  /// </summary>
  public void ExportReportCsv(string a_sFileName)
  {
    _Report.XtraReport.ExportToCsv(a_sFileName);
  }

  public void ExportReportHtml(string a_sFileName)
  {
    _Report.XtraReport.ExportToHtml(a_sFileName);
  }

  public void ExportReportImage(string a_sFileName)
  {
    _Report.XtraReport.ExportToImage(a_sFileName);
  }

  public void ExportReportMht(string a_sFileName)
  {
    _Report.XtraReport.ExportToMht(a_sFileName);
  }

  /// <summary>
  /// PDF output also exports editable fields as AcroForm fields, the same option used by the
  /// byte-array export.
  /// </summary>
  public void ExportReportPdf(string a_sFileName)
  {
    PdfExportOptions pdfExportOptions = new PdfExportOptions
    {
      ExportEditingFieldsToAcroForms = true
    };

    _Report.XtraReport.ExportToPdf(a_sFileName, pdfExportOptions);
  }

  public void ExportReportRtf(string a_sFileName)
  {
    _Report.XtraReport.ExportToRtf(a_sFileName);
  }

  public void ExportReportText(string a_sFileName)
  {
    _Report.XtraReport.ExportToText(a_sFileName);
  }

  public void ExportReportXls(string a_sFileName)
  {
    _Report.XtraReport.ExportToXls(a_sFileName);
  }

  public void ExportReportXlsx(string a_sFileName)
  {
    _Report.XtraReport.ExportToXlsx(a_sFileName);
  }

  public Report GetReport(int a_iReportId, string a_sFilter, string a_sLinkFilter, List<string> a_lOrderBy,
    Dictionary<string, object> a_dcGlobalParameters, Dictionary<string, object> a_dbReportParameters)
  {
    CreateReport(a_iReportId, a_sFilter, a_sLinkFilter, a_dcGlobalParameters, a_dbReportParameters);
    return _Report;
  }

  public Report GetReport(GetReportApiModel reportModel)
  {
    CreateReport(reportModel);
    return _Report;
  }

  /// <summary>
  /// ExportReportInternal fills FilePath when it is empty, so the bytes go to
  /// BaseDirectory\Export\&lt;generated name&gt;. File.WriteAllBytes does not create that folder,
  /// so it must already exist.
  /// </summary>
  public string ExportReport(ReportExportApiModel reportModel)
  {
    var rectArray = ExportReportInternal(reportModel);
    File.WriteAllBytes(reportModel.FilePath, rectArray);
    return new FileInfo(reportModel.FilePath).Name;
  }


  /// <summary>
  /// Same export as ExportReport, but nothing is written to disk; FilePath on the model may still
  /// be filled in as a side effect.
  /// </summary>
  public byte[] ExportReportGetBytes(ReportExportApiModel reportModel)
  {
    return ExportReportInternal(reportModel);
  }

  /// <summary>
  /// When FilePath is empty, ExportType chooses the format and a file name is generated. When
  /// FilePath is given, its extension chooses the format and ExportType is ignored.
  /// </summary>
  private byte[] ExportReportInternal(ReportExportApiModel reportModel)
  {
    var externalReport = GetXtraReport(reportModel);

    var outputStream = new MemoryStream();
    var fileName = "";
    if (string.IsNullOrEmpty(reportModel.FilePath))
    {
      fileName = string.IsNullOrEmpty(reportModel.ReportName)
        ? externalReport.Name.RemoveSpecialCharsFileName()
        : reportModel.ReportName.RemoveSpecialCharsFileName();
      // Double spaces are collapsed once, then spaces become underscores. For example, "Sales
      // Report" becomes "Sales Report" and then "Sales_Report". The local time stamp
      // ddMMyyyy_HHmmss and the extension are appended after that.
      if (fileName.Contains(" "))
      {
        if (fileName.Contains("  ")) fileName = fileName.Replace("  ", " ");
        fileName = fileName.Replace(" ", "_");
      }

      fileName = fileName + $"_{DateTime.Now:ddMMyyyy_HHmmss}";

      switch (reportModel.ExportType)
      {
        case ReportExportFormat.csv:
          externalReport.ExportToCsv(outputStream);
          fileName = fileName + ".csv";
          break;
        case ReportExportFormat.docx:
          externalReport.ExportToDocx(outputStream);
          fileName = fileName + ".docx";
          break;
        case ReportExportFormat.rtf:
          externalReport.ExportToRtf(outputStream);
          fileName = fileName + ".rtf";
          break;
        case ReportExportFormat.xlsx:
          externalReport.ExportToXlsx(outputStream);
          fileName = fileName + ".xlsx";
          break;
        // Any ExportType other than csv, docx, rtf or xlsx produces PDF.
        default:
          var pdfExportOptions = new PdfExportOptions
          {
            ExportEditingFieldsToAcroForms = true
          };

          externalReport.ExportToPdf(outputStream, pdfExportOptions);
          fileName = fileName + ".pdf";
          break;
      }
    }
    else
    {
      fileName = reportModel.FilePath.SplitAndGetLast(@"\");
      // The comparison is case-sensitive, so an extension such as "CSV", or any unlisted one,
      // falls through to PDF.
      switch (fileName.SplitAndGetLast("."))
      {
        case "csv":
          externalReport.ExportToCsv(outputStream);
          break;
        case "docx":
          externalReport.ExportToDocx(outputStream);
          break;
        case "rtf":
          externalReport.ExportToRtf(outputStream);
          break;
        case "xlsx":
          externalReport.ExportToXlsx(outputStream);
          break;
        default:
          var pdfExportOptions = new PdfExportOptions
          {
            ExportEditingFieldsToAcroForms = true
          };

          externalReport.ExportToPdf(outputStream, pdfExportOptions);
          break;
      }
    }

    if (string.IsNullOrEmpty(reportModel.FilePath))
      reportModel.FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Export", fileName);
    return outputStream.ToArray();
  }

  /// <summary>
  /// Checks that the report id exists, fills default hidden sections for tabular formats and builds
  /// the report. It then names the report from its description, falling back to its name.
  /// </summary>
  private XtraReport GetXtraReport(ReportExportApiModel reportModel)
  {
    var report = new MDB_Reports(_App);
    report.Load_FromDB(reportModel.ReportId);
    if (!report.ExistInDB)
      throw new Exception($@"Report {(string.IsNullOrEmpty(reportModel.ReportName)
        ? reportModel.ReportId.ToString()
        : reportModel.ReportName)} non presente in base dati");
    var dbReport = new MDBReport(_App, report);
    if (dbReport == null)
      throw new Exception($@"Report {(string.IsNullOrEmpty(reportModel.ReportName)
        ? reportModel.ReportId.ToString()
        : reportModel.ReportName)} non valido");

    //in caso di export csv/xlsx di default rimuoviamo le sezioni irrilevanti
    if (reportModel.HiddenSections == null || reportModel.HiddenSections.Count() == 0)
    {
      // For csv and xlsx with no hidden sections given, the margin, report header and page
      // header/footer bands are hidden. The ids of those components are stored on the model before
      // GetReportModel() is called.
      if (reportModel.ExportType == ReportExportFormat.csv || reportModel.ExportType == ReportExportFormat.xlsx)
      {
        var tipi_sezioni_nascondere = new List<string>
        {
          "TopMarginBand",
          "ReportHeaderBand",
          "PageHeaderBand",
          "PageFooterBand",
          "BottomMarginBand"
        };

        reportModel.HiddenSections = dbReport.GetReportComponents(true)
          .Where(p => tipi_sezioni_nascondere.Contains(p.ControlType)).Select(el => el.Id).ToList();
      }
    }

    // A separate instance over the same connection builds the report, so this instance's _Context
    // and _Report stay unchanged.
    var mDBReportManagement = new MDBReportManagement(_App);
    var externalReport = mDBReportManagement.GetReport(reportModel.GetReportModel()).XtraReport;
    externalReport.Name = ClearName(dbReport.Description);
    if (string.IsNullOrEmpty(externalReport.Name)) externalReport.Name = ClearName(dbReport.Name);

    return externalReport;
  }

  /// <summary>
  /// Keeps only characters whose lower-case form is in the allowed set, preserving their case, and
  /// maps accented vowels to plain lower-case ones. For example, "Àrea Nord 15" becomes "area Nord
  /// 15". Null, empty or whitespace-only text is returned unchanged.
  /// </summary>
  public static string ClearName(string p_text)
  {
    if (string.IsNullOrWhiteSpace(p_text)) return p_text;

    var s = new System.Text.StringBuilder();
    var t = "abcdefghilmnopqrstuvzwyxk123456789 ";
    foreach (var c in p_text)
    {
      var l = c.ToString().ToLower();

      switch (l)
      {
        case "à":
          s.Append('a');
          continue;
        case "è":
        case "é":
          s.Append('e');
          continue;
        case "ì":
          s.Append('i');
          continue;
        case "ò":
          s.Append('o');
          continue;
        case "ù":
          s.Append('u');
          continue;
      }

      if (t.Contains(l)) s.Append(c);
    }

    return s.ToString();
  }
}
