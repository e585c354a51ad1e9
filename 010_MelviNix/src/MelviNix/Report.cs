/*
 * Builds, runs, edits and saves XtraReports over the application database. A report is based on a
 * class, a plain table or a set of stored queries. From that the code writes SQL for the dialect
 * in use, then fills a DataSet with a "_Master" table, one table per link and DataRelations
 * between them. It then builds a default band layout or loads the saved XML layout, and shows it
 * in a print preview or in the end-user designer. State is shared through the Context object and
 * the _DataSet, _daMaster and _Report fields, so the usual order is ReadReportRecord (or a
 * wizard), then CreateReportQuery or CreateReportOnQueryDataSet, then a sheet builder or
 * CreateReportFromStream, then ShowReport. The nested ReportCommandHandler catches the designer's
 * save, save-as and closing commands and writes the layout back through SaveReport.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports;
using DevExpress.XtraReports.Configuration;
using DevExpress.XtraReports.Security;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UI.Native;
using DevExpress.XtraReports.UserDesigner;
using DevExpress.XtraSplashScreen;
using Licence = LicenseCheckerClientNET;
using CommandVisibility = DevExpress.XtraReports.UserDesigner.CommandVisibility;
using TelneVia;
using TelneVia.DbProviderModels.Report;
using MelviNix.WizardPages;
using Npgsql;
using System.Data.SqlClient;

namespace MelviNix
{
 /// <summary>
 /// Holds one working report at a time: the XtraReport in _Report, its data in _DataSet and the
 /// master adapter in _daMaster. Every entry point overwrites these fields and mutates the shared
 /// Context, so an instance serves one report operation at a time.
 /// </summary>
 [ComVisible(false)]
 public class Report : IDisposable
 {
  MDBApplication _App;
  /// <summary>
  /// Context is also handed to every WizardSheet, so the wizard pages, ReadReportRecord and the
  /// query builders all read and write the same object; it is the main channel between the steps.
  /// </summary>
  Context _Context;

  /// <summary>
  /// Decimal places used for Float columns whose _Length is 0, both in label formats ("{0:f2}") and
  /// in the SQL Server cast to decimal(38,2).
  /// </summary>
  int _Precision = 2;
  /// <summary>
  /// Edit sets this false; OpenForEdit, Create and CreateFromQuery set it true. While true, the
  /// designer turns the Opened state into Changed and Exit does not skip the save prompt.
  /// </summary>
  bool _IsNewReport = true;
  Localizer _Localizer;

  /// <summary>
  /// Rebuilt by CreateReportSheet, CreateReportSheetFromQuery or the FromStream loaders; it stays
  /// null until one of them succeeds.
  /// </summary>
  DevExpress.XtraReports.UI.XtraReport _Report;
  /// <summary>
  /// Replaced by CreateReportQuery (when fetching), CreateReportOnQueryDataSet or
  /// SetReportOnQueryDataSet. Layouts bind DataMember to the name of Tables[0], which is "_Master"
  /// whenever the DataSet is built here.
  /// </summary>
  DataSet _DataSet;
  /// <summary>
  /// Only handed to XtraReport.DataAdapter; the rows themselves are loaded by GetReportTableData.
  /// </summary>
  DataAdapter _daMaster;
  Licence.Utils _lcUtils;
  /// <summary>
  /// When it is non-empty, CreateReportQuery sorts by these names, all ascending, in place of
  /// Context._SortColumns.
  /// </summary>
  List<string> _orderBy;
  /// <summary>
  /// Separator passed to string_agg when the descriptions of multi-select values are joined into
  /// one text column.
  /// </summary>
  string _MultiSelectSeparator = "; ";
  /// <summary>
  /// -1 means the report has no stored record yet: SaveReport inserts when it is -1 and updates
  /// otherwise. ReportCommandHandler reads and writes it through its own _ReportId property.
  /// </summary>
  int _ReportId = -1;

  /// <summary>
  /// Documents query last built by AddDocCatToQuery.
  /// </summary>
  string _ReportQuery;
  string _MasterQuery;
  public string MasterQuery { get { return _MasterQuery; } }

  /// <summary>
  /// Only set by the constructor and exposed through Simple; the per-report flag that drives the
  /// code is Context._Simple.
  /// </summary>
  bool _Simple;

  /// <summary>
  /// Costruttore della classe.
  /// </summary>
  public Report(MDBApplication a_App, Context a_Context, Localizer a_Localizer, Licence.Utils a_Utils, List<string> a_orderby, bool a_Simple = false)
  {
   _App = a_App;
   _Context = a_Context;
   _Localizer = a_Localizer;
   _lcUtils = a_Utils;
   _orderBy = a_orderby;
   _Simple = a_Simple;
   // Keeps designer bindings as DataBindings instead of expressions. FindControls and
   // FillTemplateLayout read and add DataBindings. This setting is process-wide.
   Settings.Default.UserDesignerOptions.ConvertBindingsToExpressions = PromptBoolean.False;

   // Installs a global script permission manager in unrestricted execution mode, so scripts inside
   // loaded layouts run without the library's permission checks. It is process-wide and replaced
   // by each new instance.
   ScriptPermissionManager.GlobalInstance = new ScriptPermissionManager(ExecutionMode.Unrestricted);
  }

  /// <summary>
  /// Get the XtraReport object 
  /// </summary>
  public DevExpress.XtraReports.UI.XtraReport XtraReport { get { return _Report; } }

  public bool Simple { get { return _Simple; } }

  /// <summary>
  /// Gets or sets the report identifier.
  /// </summary>
  /// <value>The identifier.</value>
  public Int32 ID
  {
   get { return _ReportId; }
   set { _ReportId = value; }
  }

  /// <summary>
  /// Apre la form di gestione di un report su trova
  /// </summary>
  public void OpenForEdit(int a_ReportId, int iLimit = -1)
  {
   // Any exception from the lookup, the wizard or report generation is caught below and shown in a
   // message box titled "OpenForEdit error!".
   try
   {
    var bSimple = _App.Reports.GetItemByID(a_ReportId).Simple;
    // Class-based reports need at least one class and table-based ("simple") ones at least one
    // table; otherwise a localized message is shown and nothing opens.
    if (!bSimple && _App.GetAllClasses().Count == 0)
    {
     MessageBox.Show(_Localizer["database_non_contiene_classi_impossibile_creare_report"]);
     return;
    }
    if (bSimple && (_App.DbProvider.GetAllTables().Count == 0))
    {
     MessageBox.Show(_Localizer["database_non_contiene_tabelle_impossibile_creare_report"]);
     return;
    }

    _ReportId = a_ReportId;
    // The record exists, yet the report is flagged new. The designer will then mark it changed on
    // open, and closing it prompts to save.
    _IsNewReport = true;
    // Loads Context from the stored record, so the wizard pages start from its table or class,
    // columns and links.
    ReadReportRecord();

    WizardSheet wz = new WizardSheet(_App, _Context, _Localizer);

    if (bSimple)
    {
     wz.Pages.Add(new SelectTablePage());
     wz.Pages.Add(new SelectLinkPage());
    }
    else
    {
     wz.Pages.Add(new SelectClassPage());
     wz.Pages.Add(new SelectLinkPage());
     wz.Pages.Add(new AddDocPage());
    }
    wz.Text = _Localizer["Modifica"];
    var result = wz.ShowDialog();
    // Any result other than Cancel regenerates everything: an edit-mode query (capped to 10 rows
    // when iLimit is negative), a fresh default layout that replaces any stored one, and the
    // designer.
    if (result != DialogResult.Cancel)
    {
     CreateReportQuery(false, iLimit, true);
     CreateReport(false);
     ShowReport(false);
    }
   }
   catch (Exception exception)
   {
    MessageBox.Show(exception.Message, "OpenForEdit error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
   }
  }

  // apre il report senza finestra di dialogo
  public void Edit(int a_ReportId, int iLimit = -1)
  {
   // ReadReportRecord overwrites Context._ClassCode for class reports, so the caller's value is
   // restored at the end.
   string sPreviousClassCode = _Context._ClassCode;
   _ReportId = a_ReportId;
   _IsNewReport = false;

   // Se il report è su query, lo modifico su query
   if (_App.Reports.GetItemByID(a_ReportId).IsOnQuery)
   {
    EditReportOnQuery();
    return;
   }

   ReadReportRecord();
   // Read-only mode takes columns and links from the stored record and applies no row cap unless
   // iLimit is 0 or more.
   CreateReportQuery(false, iLimit, true);
   // A record with no saved layout XML goes back to the wizard. OpenForEdit re-reads the record
   // and rebuilds query and layout; otherwise the stored layout opens in the designer.
   if (_Context._StreamedReport == string.Empty)
   {
    OpenForEdit(a_ReportId, -1);
   }
   else
   {
    EditReportFromStream();
   }
   _Context._ClassCode = sPreviousClassCode;
  }

  // apre il report senza finestra di dialogo
  public void RunReport(int a_ReportId, bool a_bView, int iLimit, Dictionary<string, object> a_dcGlobalParameters, Dictionary<string, object> a_dcReportParameters)
  {
   string sPreviousClassCode = _Context._ClassCode;
   _ReportId = a_ReportId;

   // Unless Context says to ignore parameters, a fresh parameter set for this report is filled
   // from the global and per-report dictionaries. CreateReportQuery later appends its table to the
   // DataSet.
   if (!_Context._IgnoreParameters)
   {
    _Context._ReportParameters = new MDBReportParameters(_App, a_ReportId);
    _Context._ReportParameters.FillForReport(a_dcGlobalParameters, a_dcReportParameters);
   }

   ReadReportRecord();
   CreateReportQuery(true, iLimit, true);
   
   // An empty layout string means no designed layout was stored, so the default sheet is generated
   // from the record's columns and links.
   if (_Context._StreamedReport == string.Empty)
   {
    CreateReport(true);
   }
   else
   {
    CreateReportFromStream();
   }

   // The preview is skipped while _Report is null. This happens, for example, when the first
   // layout load failed; CreateReportFromStream has already shown the error.
   if (a_bView && _Report != null)
   {
    ShowReport(true);
   }
   _Context._ClassCode = sPreviousClassCode;
  }

  // apre il report senza finestra di dialogo utilizzando i dati contenuti nel modello
  public void RunReport(GetReportApiModel reportModel)
  {
   // The model's filters and hidden sections go into Context before anything reads them.
   // CreateReportQuery uses _Filter, FilterLinkQuery uses _LinkFilter/_LinkFilters and
   // HideReportSections uses _HiddenSections.
   string sPreviousClassCode = _Context._ClassCode;
   this._ReportId = reportModel.ReportId;
   _Context._Filter = reportModel.Filter;
   _Context._LinkFilter = reportModel.FilterDetail;
   _Context._LinkFilters = reportModel.MultipleFilterDetail;
   _Context._HiddenSections = reportModel.HiddenSections;

   if (!_Context._IgnoreParameters)
   {
    _Context._ReportParameters = new MDBReportParameters(_App, this._ReportId);
    _Context._ReportParameters.FillForReport(reportModel.globalParams, reportModel.reportParams);
   }

   // A supplied DataSet or query list is honoured only for query-based reports; for any other
   // report the method returns without building anything.
   if (reportModel.dataSet != null || (reportModel.reportQueries != null && reportModel.reportQueries.Count > 0))
   {
    MDBReport reportObj = MDBReports.GetReport(_App, this._ReportId);
    if (!reportObj.IsOnQuery)
    {
     return;
    }

    _Context._ProjectName = reportObj.Name;
    _Context._Description = reportObj.Description;
    _Context._StreamedReport = reportObj.Report;
    _Context._Layout = reportObj.Layout;
    _Context._Simple = reportObj.Simple;
    _Context._Standard = reportObj.Standard;
    _Context._Codice = reportObj.Codice;
    _Context._Note = reportObj.Note;

    _Context._ReportQueries = new MDBReportQueries(_App, this._ReportId);
    // A supplied DataSet is used as it is, with only the parameters table appended. Otherwise the
    // stored queries are replaced by the model's and executed.
    if (reportModel.dataSet != null)
    {
     SetReportOnQueryDataSet(reportModel.dataSet);
    }
    else
    {
     // Ridefinisco le query con quella passata nel modello
     _Context._ReportQueries.ReplaceQueries(reportModel.reportQueries);

     if (!CreateReportOnQueryDataSet())
     {
      return;
     }
    }
   }
   else
   {
    // With no override data the report is read from its record and queried in read-only mode with
    // no row limit.
    ReadReportRecord();
    CreateReportQuery(true, -1, true);
   }
   
   // Runs before any layout is built, because it rewrites the layout XML held in
   // Context._StreamedReport.
   HideReportSections();

   // This overload never shows the report; the caller reads the result from XtraReport. Without
   // stored layout XML, bands are generated from the master and child queries in
   // Context._ReportQueries.
   if (_Context._StreamedReport == string.Empty)
   {
    CreateReportSheetFromQuery();
   }
   else
   {
    CreateReportFromStream();
   }
   _Context._ClassCode = sPreviousClassCode;
  }

  // apre il report senza finestra di dialogo
  public void RunReport(int a_ReportId, bool a_bView, int iLimit = -1)
  {
   _ReportId = a_ReportId;
   // Query-based reports are routed to RunReportOnQuery, which never runs the class or table query
   // builder.
   if (_App.Reports.GetItemByID(a_ReportId).IsOnQuery)
   {
    RunReportOnQuery(a_bView);
    return;
   }

   string sPreviousClassCode = _Context._ClassCode;

   ReadReportRecord();
   CreateReportQuery(true, iLimit, true);

   if (_Context._StreamedReport == string.Empty)
   {
    CreateReport(true);
   }
   else
   {
    // Applied only when layout XML exists; HideReportSections parses _StreamedReport with
    // XDocument.Parse.
    HideReportSections();

    CreateReportFromStream();
   }

   if (a_bView && _Report != null)
   {
    ShowReport(true);
   }
   _Context._ClassCode = sPreviousClassCode;
  }

  /// <summary>
  /// Runs a query-based report: loads its stored queries and record fields into Context, applies
  /// hidden sections, executes the queries, then renders the stored layout. There is no
  /// default-sheet fallback.
  /// </summary>
  public void RunReportOnQuery(bool a_bView)
  {
   // Query reports are always treated as simple, so the class-only code paths (lookups, documents)
   // stay off.
   _Context._Simple = true;
   _Context._ReportQueries = new MDBReportQueries(this._App, this._ReportId);
   MDBReport reportObj = MDBReports.GetReport(this._App, this._ReportId);

   _Context._ProjectName = reportObj.Name;
   _Context._Description = reportObj.Description;
   _Context._StreamedReport = reportObj.Report;
   _Context._Layout = reportObj.Layout;
   _Context._Enabled = reportObj.Enabled;
   _Context._Standard = reportObj.Standard;
   _Context._Codice = reportObj.Codice;
   _Context._Note = reportObj.Note;

   HideReportSections();

   // Returns when a link's key fields cannot be matched; CreateReportOnQueryDataSet has already
   // shown the message.
   if (!CreateReportOnQueryDataSet())
   {
    return;
   }

   CreateReportFromStream();

   if (a_bView && _Report != null)
   {
    ShowReport(true);
   }
  }

  /// <summary>
  /// Same loading as RunReportOnQuery, without hiding sections; it opens the stored layout in the
  /// designer.
  /// </summary>
  public void EditReportOnQuery()
  {
   _Context._Simple = true;
   _Context._ReportQueries = new MDBReportQueries(this._App, _ReportId);
   MDBReport reportObj = MDBReports.GetReport(this._App, this._ReportId);

   _Context._ProjectName = reportObj.Name;
   _Context._Description = reportObj.Description;
   _Context._StreamedReport = reportObj.Report;
   _Context._Layout = reportObj.Layout;
   _Context._Enabled = reportObj.Enabled;
   _Context._Standard = reportObj.Standard;
   _Context._Codice = reportObj.Codice;
   _Context._Note = reportObj.Note;

   if (!CreateReportOnQueryDataSet())
   {
    return;
   }
   CreateReportFromStream();

   if (_Report != null)
   {
    ShowReport(false);
   }
  }

  // Aggiunte per supportare i report su query
  public void SetReportOnQueryDataSet(DataSet dataSet)
  {
   // Marks Context as query-based so SaveReport takes the query path. The caller's DataSet object
   // becomes _DataSet, and _daMaster keeps whatever value it had.
   _Context._IsOnQuery = true;
   _DataSet = dataSet;

   // Appending the parameters table mutates the DataSet the caller passed in.
   if (!_Context._IgnoreParameters)
   {
    var dtParameters = _Context._ReportParameters.GetParameterDataSourceForReport();
    _DataSet.Tables.Add(dtParameters);
   }
  }

  /// <summary>
  /// Executes the master query and each detail query into a new DataSet and relates every detail to
  /// the table named by its LinkedTo. Returns false, after a message box, when link fields cannot
  /// be matched.
  /// </summary>
  public bool CreateReportOnQueryDataSet()
  {
   _Context._IsOnQuery = true;
   // Recupero la query master
   _MasterQuery = _Context._ReportQueries._Master.Query;

   // A fresh DataSet on every call; the provider's command timeout is set to 180 before the master
   // adapter is created.
   _DataSet = new DataSet();
   _App.DbProvider.CommandTimeout = 180;
   _daMaster = _App.DbProvider.GetDataAdapter(_MasterQuery);

   var masterDataTable = GetReportTableData(_MasterQuery);
   // "_Master" is the name that layouts and the detail DataMember paths refer to.
   masterDataTable.TableName = "_Master";
   _DataSet.Tables.Add(masterDataTable);

   foreach (var linkQuery in _Context._ReportQueries._Details)
   {
    var detailDataTable = GetReportTableData(linkQuery.Query);
    detailDataTable.TableName = linkQuery.Name;
    _DataSet.Tables.Add(detailDataTable);

    // Vado a recuperare i Key attributes per definire la relazione
    string[] fromFieldNames = linkQuery.FromField.Split(',').Select(name => name.Trim()).ToArray();
    string[] toFieldNames = linkQuery.ToField.Split(',').Select(name => name.Trim()).ToArray();

    // FromField and ToField are comma-separated and trimmed; for example "ID, LINE" gives ["ID",
    // "LINE"]. Names match DataTable columns without regard to case.
    DataColumn[] fromPrimaryKeys = null;
    DataColumn[] toPrimaryKeys = null;
    try {
      // From-columns belong to the detail (child) table and to-columns to the parent table named
      // LinkedTo. Each array follows the table's column order, not the order in which the names
      // are listed.
      fromPrimaryKeys = detailDataTable.Columns.Cast<DataColumn>()
      .Where(column => fromFieldNames.Any(fromFieldName => string.Equals(column.ColumnName, fromFieldName, StringComparison.OrdinalIgnoreCase)))
      .ToArray();

      // DataSet.Tables[name] returns null for an unknown name, so .Columns throws and the catch
      // reports a bad key name. The parent must be "_Master" or a detail added earlier in the
      // loop.
      toPrimaryKeys = _DataSet.Tables[linkQuery.LinkedTo].Columns.Cast<DataColumn>()
      .Where(column => toFieldNames.Any(toFieldName => string.Equals(column.ColumnName, toFieldName, StringComparison.OrdinalIgnoreCase)))
      .ToArray();

      // A listed name with no matching column makes the counts differ. For example, FromField
      // "A,B" where only A exists gives 1 against 2; the message lists the names found ("A") and
      // the build fails.
      if (fromPrimaryKeys.Length != fromFieldNames.Length)
      {
        MessageBox.Show(
          string.Format(_Localizer["fmt_errore_fk_multiple_mancanti_report_su_query"], linkQuery.Name, linkQuery.FromField, linkQuery.LinkedTo,
          fromPrimaryKeys.Aggregate(string.Empty, (columnNames, column) => 
          { 
            if (!string.IsNullOrEmpty(columnNames)) { columnNames += ","; } 
            return columnNames + column.ColumnName; })));
        return false;
      }
      if (toPrimaryKeys.Length != toFieldNames.Length)
      {
        MessageBox.Show(
          string.Format(_Localizer["fmt_errore_fk_multiple_mancanti_report_su_query"], linkQuery.LinkedTo, linkQuery.ToField, linkQuery.Name,
          toPrimaryKeys.Aggregate(string.Empty, (columnNames, column) => 
          {
            if (!string.IsNullOrEmpty(columnNames)) { columnNames += ","; }
            return columnNames += column.ColumnName; })));
        return false;
      }
    }
    catch
    {
     MessageBox.Show(string.Format(_Localizer["fmt_errore_nome_fk_report_su_query"], linkQuery.ToField, linkQuery.LinkedTo));
     return false;
    }

    // The relation is named after the detail query, with parent columns first and child columns
    // second. createConstraints is false, so orphan rows and repeated parent keys do not throw.
    _DataSet.Relations.Add(linkQuery.Name, toPrimaryKeys, fromPrimaryKeys, false);

   }

   // aggiungo al set dei dati quello dei parametri
   if (!_Context._IgnoreParameters)
   {
    // The parameters table is appended last, after every detail table and relation.
    var dtParameters = _Context._ReportParameters.GetParameterDataSourceForReport();
    _DataSet.Tables.Add(dtParameters);
   }

   return true;
  }

  /// <summary>
  /// Apre il designer a partire dalla stringa <b>_StreamedReport</b>,
  /// cioè da quanto letto dal record.
  /// </summary>
  public void EditReportFromStream()
  {
   // Allocazione dell'ambiente di progetto (Designer Surface).  
   XRDesignForm xrDesignForm = new XRDesignForm();

   // The layout XML string is written into an in-memory stream and flushed, so the bytes are there
   // before FromStream reads them; disposing the writer closes the stream.
   using (StreamWriter sw = new StreamWriter(new MemoryStream()))
   {
    sw.Write(_Context._StreamedReport);
    sw.Flush();

    try
    {
     DeserializationSettings.InvokeTrusted(() => { _Report = DevExpress.XtraReports.UI.XtraReport.FromStream(sw.BaseStream, true); });
    }
    catch (NotSupportedException)
    {
     MessageBox.Show(_Localizer["conversione_report_necessaria"]);
    }
    catch (Exception exc)
    {
     MessageBox.Show(exc.Message, "EditReportFromStream");
    }
   }

   // The loaded layout is bound to current data. DataMember is Tables[0]'s name, so _DataSet must
   // already be filled by CreateReportQuery or CreateReportOnQueryDataSet.
   if (_Report != null)
   {
    _Report.DataAdapter = _daMaster;
    _Report.DataMember = _DataSet.Tables[0].ToString();
    _Report.DataSource = _DataSet;
        
    xrDesignForm.OpenReport(_Report);

    // The Load handler is attached before the modal ShowDialog, so it runs as the form appears and
    // installs the save/close handler and the command visibility.
    xrDesignForm.Load += OnDesignerLoaded;

    xrDesignForm.ShowDialog();

   }
  }

  /// <summary>
  /// Hides designer commands by the licence's REMOTEAPP extra data. When it is "1" and the report
  /// is not from ACAD, save, save-as, open, close, new, wizards, cut and paste are all hidden. When
  /// it is anything but "1", including the empty value left without a login, open, new, wizards,
  /// cut and paste are hidden but saving stays. When it is "1" and the report is from ACAD, nothing
  /// is hidden.
  /// </summary>
  void ViewSaveButton(XRDesignPanel designPanel)
  {
   System.String sRemoteApp = "";
   if (_lcUtils.IsLoginOk())
   {
    sRemoteApp = _lcUtils.GetExtraData("REMOTEAPP");
   }
   if (!_Context._FromAcad && sRemoteApp == "1")
   {
    designPanel.SetCommandVisibility(ReportCommand.SaveFile, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.SaveFileAs, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.OpenFile, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.Closing, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.NewReport, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.NewReportWizard, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.ReportWizard, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.Editor_Cut, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.Editor_Paste, CommandVisibility.None);
   }
   if (sRemoteApp != "1")
   {
    designPanel.SetCommandVisibility(ReportCommand.OpenFile, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.NewReport, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.NewReportWizard, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.ReportWizard, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.Editor_Cut, CommandVisibility.None);
    designPanel.SetCommandVisibility(ReportCommand.Editor_Paste, CommandVisibility.None);
   }
  }

  /// <summary>
  /// Crea il report a partire dalla stringa <b>_StreamedReport</b>,
  /// cioè gli da un formato, necessario per la fase di calcolo 
  /// e per quella di stampa
  /// </summary>
  public void CreateReportFromStream()
  {
   // Same load as EditReportFromStream, but the report is only prepared for preview or printing,
   // with no designer.
   using (StreamWriter sw = new StreamWriter(new MemoryStream()))
   {
    sw.Write(_Context._StreamedReport);
    sw.Flush();
    try
    {
     DeserializationSettings.InvokeTrusted(() => { _Report = DevExpress.XtraReports.UI.XtraReport.FromStream(sw.BaseStream, true); });
    }
    catch (NotSupportedException)
    {
     MessageBox.Show(_Localizer["conversione_report_necessaria"]);
    }
    catch (Exception exc)
    {
     MessageBox.Show(exc.Message, "CreateReportFromStream");
    }
   }

   // Binding mirrors the designer path: the adapter, then the first table's name as DataMember,
   // then the DataSet.
   if (_Report != null)
   {
    _Report.DataAdapter = _daMaster;
    _Report.DataMember = _DataSet.Tables[0].ToString();
    _Report.DataSource = _DataSet;
   }
  }

  /// <summary>
  /// Create a new report
  /// </summary>
  public void Create(bool fromAcad, bool bSimple, int iLimit = -1)
  {
   // Records whether the wait form was opened, so it is closed only then, including after an
   // exception caught below.
   bool loadingAdded = false;
   try
   {
    if (!bSimple && _App.GetAllClasses().Count == 0)
    {
     MessageBox.Show(_Localizer["database_non_contiene_classi_impossibile_creare_report"]);
     return;
    }

    if (bSimple && (_App.DbProvider.GetAllTables().Count == 0))
    {
     MessageBox.Show(_Localizer["database_non_contiene_tabelle_impossibile_creare_report"]);
     return;
    }
    // Context.Initialize resets it for a new report. History saving is on only outside ACAD and
    // when the licence's SALVASTORICO extra data is "1".
    _Context.Initialize(_App);
    _Context._FromAcad = fromAcad;
    _Context._SaveHistory = !fromAcad && _lcUtils.GetExtraData("SALVASTORICO") == "1";
    // -1 makes SaveReport insert a new record later.
    _ReportId = -1;
    _IsNewReport = true;
    _Context._Simple = bSimple;

    WizardSheet wz = new WizardSheet(_App, _Context, _Localizer);
    wz.Text = _Localizer["Nuovo"];
    if (bSimple)
    {
     wz.Pages.Add(new SelectTablePage());
     wz.Pages.Add(new SelectLinkPage());
    }
    else
    {
     wz.Pages.Add(new SelectClassPage());
     wz.Pages.Add(new SelectLinkPage());
     wz.Pages.Add(new AddDocPage());
    }

    // The parameters page is added only when parameters are in use; the data pages depend on the
    // simple flag.
    if (!_Context._IgnoreParameters)
    {
     wz.Pages.Add(new SetParametersPage(false));
    }

    var result = wz.ShowDialog();
    if (result != DialogResult.Cancel)
    {
     // The wait form appears only after the wizard has closed, so it never covers the modal
     // wizard.
     SplashScreenManager.ShowDefaultWaitForm(_Localizer["Attendere"], _Localizer["creazione_report_in_corso"]);
     loadingAdded = true;

     // Edit mode: columns and links come from the wizard's choices in Context, and a negative
     // iLimit caps the master to 10 rows.
     CreateReportQuery(false, iLimit, true);
     CreateReport(false);
     ShowReport(false);
    }
   }
   catch (Exception exception)
   {
    MessageBox.Show(exception.Message, "Create() error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
   }
   if (loadingAdded)
   {
    SplashScreenManager.CloseDefaultWaitForm();
   }
  }

  /// <summary>
  /// Builds a report from user-entered queries: the wizard fills Context._ReportQueries, then the
  /// DataSet is built and a band skeleton mirroring the query tree opens in the designer.
  /// </summary>
  public void CreateFromQuery(bool fromAcad, int iLimit = -1)
  {
   bool loadingAdded = false;
   try
   {
    _Context.Initialize(_App);
    _Context._Simple = true;
    _Context._FromAcad = fromAcad;
    _Context._SaveHistory = !fromAcad && _lcUtils.GetExtraData("SALVASTORICO") == "1";
    _ReportId = -1;
    _IsNewReport = true;

    WizardSheet wz = new WizardSheet(_App, _Context, _Localizer);
    wz.Text = "Creazione report da query";
    wz.Pages.Add(new SetReportQueries());

    if (!_Context._IgnoreParameters)
    {
     wz.Pages.Add(new SetParametersPage(false));
    }

    var result = wz.ShowDialog();
    if (result == DialogResult.Cancel)
    {
     return;
    }

    // Runs before the wait form appears, so key-matching errors are shown without it and end the
    // method.
    if (!CreateReportOnQueryDataSet())
    {
     return;
    }

    SplashScreenManager.ShowDefaultWaitForm(_Localizer["Attendere"], _Localizer["creazione_report_in_corso"]);
    loadingAdded = true;

    CreateReportSheetFromQuery();
    ShowReport(false);
   }
   catch (Exception exception)
   {
    MessageBox.Show(exception.Message, "CreateFromQuery() error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
   }
   if (loadingAdded)
   {
    SplashScreenManager.CloseDefaultWaitForm();
   }
  }

  /// <summary>
  /// Writes Context into the report store and returns the id. When _ReportId is -1 it inserts a
  /// query, table or class report and saves its queries and parameters under the new id; otherwise
  /// it updates the existing record.
  /// </summary>
  int SaveReport()
  {
   MDBReport reportObj = null;
   // Single quotes are doubled before storing; for example "l'anno" becomes "l''anno".
   string sDescription = _Context._Description.Replace("'", "''");
   MDBCollection<MDBColumn> dcTableColumns = new MDBCollection<MDBColumn>();
   Dictionary<MDBLink, List<MDBColumn>> dcColumns = new Dictionary<MDBLink, List<MDBColumn>>();

   if (_ReportId == -1)
   {
    // aggiunta delle colonne di base della tabella
    List<MDBRMColumn> columns;
    if (_Context._Simple)
    {
     columns = _Context._TableColumns;
    }
    else
    {
     columns = _Context._ClassColumns;
    }

    // Each stored base column keeps only its name and data type.
    foreach (MDBRMColumn _rmColumn in columns)
    {
     MDBColumn col = new MDBColumn(_rmColumn._Name, _rmColumn._DataType, null, true);
     dcTableColumns.Add(col);
    }

    // aggiunta delle colonne estratte dai link
    foreach (KeyValuePair<MDBLink, List<MDBRMColumn>> pair in _Context._dcLink)
    {
     // Links whose column list is null are skipped and so are not written.
     if (pair.Value != null)
     {
      List<MDBColumn> dcLinkColumns = new List<MDBColumn>();

      foreach (MDBRMColumn rmColumn in pair.Value)
      {
       MDBColumn col = new MDBColumn(rmColumn._Name, rmColumn._DataType, null, true);
       dcLinkColumns.Add(col);
      }

      dcColumns.Add(pair.Key, dcLinkColumns);
     }
    }

    // Controllo se devo eliminare il template base prima di salvare il nuovo
    var bDeleteBase = false;
    // When the store held no reports before this insert and holds exactly two afterwards,
    // Delete(1) is called on the collection.
    if (_App.Reports.Count == 0)
    {
     bDeleteBase = true;
    }

    if (_Context._IsOnQuery)
    {
     reportObj = MDBReport.CreateReportOnQuery(_App, _Context._ProjectName, sDescription, _Context._StreamedReport, _Context._Layout, 0, (_Context._FromAcad ? "ACAD" : _lcUtils.Common.UserName), _Context._SaveHistory, _Context._VersionName, _Context._Enabled, _Context._Standard, _Context._Codice, _Context._Note);

     // The queries are marked, moved to the new report id and saved, so they are written under the
     // new record.
     _Context._ReportQueries.MarkAsCopy();
     _Context._ReportQueries.SetReportId(reportObj.ID);
     _Context._ReportQueries.Save();
    }
    // se non sono una query faccio il salvataggio come al solito
    else if (_Context._Simple)
    {
     reportObj = MDBReport.CreateSimpleReport(_App, _App.GetTable(_Context._TableName), dcTableColumns, dcColumns, _Context._ProjectName, sDescription, _Context._StreamedReport, _Context._Layout, 0, string.Empty, (_Context._FromAcad ? "ACAD" : _lcUtils.Common.UserName), _Context._SaveHistory, _Context._VersionName, _Context._Enabled, _Context._Standard, _Context._Codice, _Context._Note);
    }
    else
    {
     reportObj = MDBReport.CreateReport(_App, _App.GetClass(_Context._ClassCode), dcTableColumns, dcColumns, _Context._ProjectName, sDescription, _Context._StreamedReport, _Context._Layout, 0, string.Empty, (_Context._FromAcad ? "ACAD" : _lcUtils.Common.UserName), _Context._SaveHistory, _Context._VersionName, _Context._Enabled, _Context._Standard, _Context._Codice, _Context._Note);
    }

    // Parameters follow the same sequence as the queries: mark, assign to the new id, save.
    if (!_Context._IgnoreParameters)
    {
     _Context._ReportParameters.MarkAsCopy();
     _Context._ReportParameters.AssignReport(reportObj.ID);
     _Context._ReportParameters.Save(false);
    }

    _ReportId = reportObj.ID;
    if (bDeleteBase == true && _App.Reports.Count == 2)
    {
     _App.Reports.Delete(1);
    }
   }
   else
   {
    // On update, Columns is replaced by the base table or class columns only; the link column
    // lists are not passed in this branch.
    reportObj = _App.Reports.GetItemByID(_ReportId);

    List<MDBRMColumn> columns;
    if (_Context._Simple)
    {
     columns = _Context._TableColumns;
    }
    else
    {
     columns = _Context._ClassColumns;
    }

    foreach (MDBRMColumn _rmColumn in columns)
    {
     MDBColumn col = new MDBColumn(_rmColumn._Name, _rmColumn._DataType, null, true);
     dcTableColumns.Add(col);
    }

    reportObj.Name = _Context._ProjectName;
    reportObj.Description = sDescription;
    reportObj.Simple = _Context._Simple;
    reportObj.IsOnQuery = _Context._IsOnQuery;
    // se non sono una query aggiungo riferimento a classe o tabella
    if (!_Context._IsOnQuery)
    {
     if (_Context._Simple)
     {
      reportObj.Table = _App.GetTable(_Context._TableName);
     }
     else
     {
      reportObj.Class = _App.GetClass(_Context._ClassCode);
     }
    }
    reportObj.Columns = dcTableColumns;
    reportObj.Layout = _Context._Layout;
    reportObj.PrintOrientation = 0;
    reportObj.LC_user = (_Context._FromAcad ? "ACAD" : _lcUtils.Common.UserName);
    // The link reference is set only when Context names one, so an existing link stays when
    // _LinkName is empty.
    if (!string.IsNullOrEmpty(_Context._LinkName))
    {
     reportObj.Link = _App.Links[_Context._LinkName];
    }
    reportObj.Report = _Context._StreamedReport;
    reportObj.Enabled = _Context._Enabled;
    reportObj.Standard = _Context._Standard;
    reportObj.Codice = _Context._Codice;
    reportObj.Note = _Context._Note;

    // Update receives the history flag and version name; when history is on, the cached version
    // list is cleared so it is reloaded.
    reportObj.Update(_Context._SaveHistory, _Context._VersionName);

    if (_Context._SaveHistory)
    {
     _App.ReportVersions.Clear();
    }
    // Apporto modifiche anche alle query
    if (_Context._IsOnQuery)
    {
     _Context._ReportQueries.Save();
    }
   }
   // Clears the cached report list so later lookups read the store again.
   _App.Reports.Clear();

   return _ReportId;
  }

  /// <summary>
  /// Walks controls recursively and collects fields from each control's first data binding. The
  /// field is the last dot-segment of DataMember minus its one-letter prefix: "m" goes to the
  /// master lists and "t" to the link lists; other prefixes are ignored. For example "_Master.mQTY"
  /// adds "QTY" once, and its column when found.
  /// </summary>
  void FindControls(XRControlCollection aControls, ref MDBColumns mdbclassColumns, ref MDBColumns mdblinkColumns, ref List<string> mainFieldList, ref List<string> linkFieldList, ref MDBCollection<MDBColumn> classColumns, ref MDBCollection<MDBColumn> linkColumns)
  {
   foreach (DevExpress.XtraReports.UI.XRControl control in aControls)
   {
    if (control.Controls.Count > 0)
    {
     FindControls(control.Controls, ref mdbclassColumns, ref mdblinkColumns, ref mainFieldList, ref linkFieldList, ref classColumns, ref linkColumns);
    }
    if (control.DataBindings.Count != 0)
    {
     string valueTobind = control.DataBindings[0].DataMember;
     // NOOB: non gestiti i master-details, prendo solo il nome del campo
     int index = valueTobind.LastIndexOf('.');
     valueTobind = valueTobind.Substring(index + 1);

     // NOOB: rimuovo il primo carattere e
     // verifico se è un campo del master o di un link
     char prevChar = valueTobind[0];
     valueTobind = valueTobind.Substring(1);
     MDBColumn column;

     switch (prevChar)
     {
      case 'm':
       if (mainFieldList.IndexOf(valueTobind) == -1)
       {
        mainFieldList.Add(valueTobind);
        column = mdbclassColumns[valueTobind];
        if (column != null)
         classColumns.Add(column);
       }
       break;
      case 't':
       if (linkFieldList.IndexOf(valueTobind) == -1)
       {
        linkFieldList.Add(valueTobind);
        column = mdblinkColumns[valueTobind];
        if (column != null)
         linkColumns.Add(column);
       }
       break;
     }
    }
   }
  }

  /// <summary>
  /// Font size that fits every used column into the printable width: width (PageWidth minus both
  /// margins) divided by getCharsInReport, capped at the report font. For example 1800 / 90 = 20,
  /// capped to 9.75. With no used columns the float division gives infinity and the cap returns the
  /// report font size.
  /// </summary>
  private float getFontSize(List<MDBRMColumn> columns)
  {
   float chars = getCharsInReport(columns);
   float size = (_Report.PageWidth - _Report.Margins.Left - _Report.Margins.Right) / chars;
   if (size > _Report.Font.Size)
   {
    size = _Report.Font.Size;
   }
   return size;
  }

  /// <summary>
  /// For each used column, adds the largest of label length, custom label length and declared
  /// length, capped at 50. Lookup and multi-select columns always add 50. For example label 4,
  /// custom 0 and length 30 give 30, and length 200 gives 50.
  /// </summary>
  private float getCharsInReport(List<MDBRMColumn> columns)
  {
   float charactersInReport = 0;
   foreach (var column in columns)
   {
    if (column._IsUsed)
    {
     float maxLength = Math.Max(Math.Max(column._Label.Length, column._CustomLabel.Length), column._Length);
     if (column._IsLookup || maxLength > 50 || column._IsMultiSelect)
     {
      maxLength = 50;
     }

     charactersInReport += maxLength;
    }
   }
   return charactersInReport;
  }

  /// <summary>
  /// Finds a top-level band whose runtime type name is exactly DetailReportBand and whose Name
  /// matches, and returns its DetailBand; null when none matches.
  /// </summary>
  private DetailBand getDetailBand(string detailBandName)
  {
   foreach (var band in _Report.Bands)
   {
    if (band.GetType().Name == "DetailReportBand")
    {
     var dRb = (DetailReportBand)band;
     if (dRb.Name == detailBandName)
     {
      return (DetailBand)dRb.Bands.GetBandByType(typeof(DetailBand));
     }
    }
   }
   return null;
  }

  /// <summary>
  /// Searches each DetailReportBand's controls for a Band with the given name and casts it to
  /// ReportHeaderBand; a band of another type with that name throws an InvalidCastException.
  /// </summary>
  private ReportHeaderBand getDetailReportHeaderBand(string detailBandName)
  {
   foreach (var band in _Report.Bands)
   {
    if (band.GetType().Name == "DetailReportBand")
    {
     var dRb = (DetailReportBand)band;
     foreach (var contrl in dRb.Controls)
     {
      if (contrl is Band && ((Band)contrl).Name == detailBandName)
      {
       return (ReportHeaderBand)contrl;
      }
     }
    }
   }
   return null;
  }

  /// <summary>
  /// Fills the skeleton from CreateReportSheet. Each used class column gets a bold label and a
  /// value in the main detail band, each link a bordered row in its header and detail bands, and
  /// the Document band a picture. Simple (table) reports return at once.
  /// </summary>
  void FillTemplateLayout(bool isReadOnly)
  {
   
   if (_Context._Simple)
   {
    return;
   }

   // Calcolo l'orientamento della stampa.
   int takenspace = (int)_Report.PageWidth - (int)_Report.Margins.Left - (int)_Report.Margins.Right;
   int iPageWidth = Convert.ToInt16((Convert.ToDouble(takenspace) / 2.54));

   Dictionary<MDBLink, List<MDBRMColumn>> dcLinkColumns = new Dictionary<MDBLink, List<MDBRMColumn>>();

   // Read-only mode uses the stored link columns. Otherwise each class link with a target class
   // gets all its target columns, marked used, with "t" names.
   if (isReadOnly)
   {
    dcLinkColumns = _Context._dcLink;
   }
   else
   {
    List<MDBRMColumn> localColumns = new List<MDBRMColumn>();

    foreach (MDBLink link in _App.GetClass(_Context._ClassCode).Links)
    {
     localColumns = new List<MDBRMColumn>();
     if (_Context._Simple || (link.ToClass != null))
     {
      foreach (MDBColumn mdbColumn in link.ToClass.GetColumns())
      {
       MDBRMColumn rmColumn = new MDBRMColumn();

       rmColumn._Name = rmColumn._ColumnName = mdbColumn.Name;
       rmColumn._Label =
           rmColumn._CustomLabel = (mdbColumn.Description != null ? (mdbColumn.Description.Length > 0 ? mdbColumn.Description : mdbColumn.Name) : mdbColumn.Name);
       rmColumn._DSName = string.Format("t{0}", rmColumn._Name);
       rmColumn._IsUsed = true;
       rmColumn._DataType = mdbColumn.DataType;
       rmColumn._Length = mdbColumn.Length;

       localColumns.Add(rmColumn);
      }
      dcLinkColumns.Add(link, localColumns);
     }
    }
   }

   // The first DetailBand at report level is the MainDetail created by CreateReportSheet.
   DevExpress.XtraReports.UI.DetailBand bandParameters = (DevExpress.XtraReports.UI.DetailBand)_Report.Bands.GetBandByType(typeof(DevExpress.XtraReports.UI.DetailBand));

   // declared here to reuse it later for links
   DevExpress.XtraReports.UI.DetailBand bandLinks;

   DevExpress.XtraReports.UI.DetailBand bandDoc = getDetailBand("Document");

   // calcolo delle dimensioni dell'area in cui vengono visualizzati i valori dei parametri.
   int lblparamlen = 0;
   // Longest label among the used class columns, taking the custom label when it is non-empty; it
   // sizes the label column at 10 units per character.
   foreach (MDBRMColumn column in _Context._ClassColumns)
    if (column._IsUsed)
    {
     int columnCustomLabelLength;
     if (column._CustomLabel.Length != 0)
      columnCustomLabelLength = column._CustomLabel.Length;
     else
      columnCustomLabelLength = column._Label.Length;
     lblparamlen = Math.Max(lblparamlen, columnCustomLabelLength);
    }

   // Labels start at x 0 with width longest·10, and values start right after them with width
   // iPageWidth − label width − 120; each row is 20 high and moves down 20. For example, longest
   // 12 and width 709 give a label 120 wide and a value 469 wide at x 120.
   Rectangle rlbl = new Rectangle(0, 10, lblparamlen * 10, 20);
   Rectangle rtxt = new Rectangle(lblparamlen * 10, 10, iPageWidth - rlbl.Width - 120, 20);
   Font flbl = new Font(_Report.Font, FontStyle.Bold);
   foreach (MDBRMColumn column in _Context._ClassColumns)
   {
    if (column._IsUsed)
    {
     // Per l'utilizzo reale è sufficiente l'utilizzo di CustomLabel, ma su managed per il refresh delle etichette
     // è utile prendere Label quando CustomLabel è vuoto
     string strLabel;
     if (column._CustomLabel.Length != 0)
      strLabel = column._CustomLabel;
     else
      strLabel = column._Label;

     XRLabel lbl = new XRLabel();
     lbl.Font = flbl;
     lbl.Text = strLabel;
     lbl.Bounds = rlbl;
     lbl.Borders = DevExpress.XtraPrinting.BorderSide.None;
     lbl.CanGrow = false;
     lbl.CanShrink = false;
     bandParameters.Controls.Add(lbl);

     // Detailed printing based on DataType
     string printStyle = "";

     // Float columns get the format "{0:fN}", where N is _Length or _Precision when _Length is 0:
     // length 3 gives "{0:f3}" and 0 gives "{0:f2}".
     if (column._DataType == EColumnDataType.Float)
     {
      int decimaldigit = column._Length;
      if (decimaldigit == 0)
      { decimaldigit = _Precision; }
      printStyle = string.Format("{{0:f{0}}}", decimaldigit);
     }

     XRLabel txt = new XRLabel();
     txt.Font = _Report.Font;
     txt.Name = column._ColumnName.ToLower();
     // Binds to the master column by its "m"-prefixed alias from the query, for example
     // "_Master.mQTY".
     txt.DataBindings.Add("Text", _DataSet, string.Concat("_Master." + column._DSName), printStyle);
     txt.Bounds = rtxt;
     txt.Borders = DevExpress.XtraPrinting.BorderSide.None;
     txt.BorderColor = Color.LightGray;
     txt.CanShrink = false;
     txt.CanGrow = false;
     bandParameters.Controls.Add(txt);

     rlbl.Y += 20;
     rtxt.Y += 20;
    }
   }

   // aggiunta dei dettagli "legati"
   bool first = true;
   // iTable counts every link, including those without a band, and indexes _DataSet.Relations.
   // Link order here must therefore match the order in which CreateReportQuery added the
   // relations.
   int iTable = -1;
   foreach (KeyValuePair<MDBLink, List<MDBRMColumn>> pairs in dcLinkColumns)
   {
    iTable++;
    // Uses the "Link_<name>" band created by CreateReportSheet; links whose band was not created
    // are skipped.
    bandLinks = getDetailBand("Link_" + pairs.Key.Name);
    if (bandLinks != null)
    {
     bool first2 = true;

     // NOOB: calcolo lo spazio in pagina che si occuperanno le colonne dei link
     var chars = getCharsInReport(pairs.Value);
     // Label and value fonts are shrunk together so the whole row fits the printable width.
     var fontSize = getFontSize(pairs.Value);

     Font flbl2 = new Font(_Report.Font.Name, fontSize, FontStyle.Bold);
     Font ftxt = new Font(_Report.Font.Name, fontSize);

     // NOOB: spazio vuoto prima delle stringhe
     int stringsStartX = Convert.ToInt32((iPageWidth - chars * fontSize) / 2);
     // Header labels sit at y 20, under the link title that fills 0–20 of the 40-high header band;
     // values sit at y 0 in the 20-high detail band.
     Rectangle rLinklbl = new Rectangle(stringsStartX, 20, 0, 20);
     Rectangle rLinktxt = new Rectangle(stringsStartX, 0, 0, 20);

     var linkHeaderBand = getDetailReportHeaderBand("HeaderLink_" + pairs.Key.Name);
     if (pairs.Value != null)
     {
      foreach (var column in pairs.Value)
      {
       if (column._IsUsed)
       {
        int maxLength = Math.Max(Math.Max(column._Label.Length, column._CustomLabel.Length), column._Length);
        if (maxLength > 50 || column._IsLookup || column._IsMultiSelect)
        {
         maxLength = 50;
        }
        // A column's width is its capped character count times the font size, matching the sum
        // used by getCharsInReport.
        rLinklbl.Width = Convert.ToInt32(maxLength * fontSize);
        rLinktxt.Width = Convert.ToInt32(maxLength * fontSize);

        //Per l'utilizzo reale è sufficiente l'utilizzo di CustomLabel, ma su managed per il refresh delle etichette
        //è utile prendere Label quando CustomLabel è vuoto
        string strlblLinkText;
        if (column._CustomLabel.Length != 0)
         strlblLinkText = column._CustomLabel;
        else
         strlblLinkText = column._Label;

        XRLabel lbl = new XRLabel();
        lbl.Font = flbl2;
        lbl.Text = strlblLinkText;
        lbl.Bounds = rLinklbl;
        // The first cell gets every border and later cells omit the left one, so neighbours share
        // one line; value cells follow the same rule without a top border.
        if (first2)
        {
         lbl.Borders = DevExpress.XtraPrinting.BorderSide.All;
        }
        else
        {
         lbl.Borders = DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom;
        }
        lbl.BorderColor = Color.Black;
        lbl.CanGrow = false;
        lbl.CanShrink = false;

        linkHeaderBand.Controls.Add(lbl);

        // Detailed printing based on DataType
        string printStyle = "";

        if (column._DataType == EColumnDataType.Float)
        {
         int decimaldigit = column._Length;
         if (decimaldigit == 0)
         { decimaldigit = _Precision; }
         printStyle = string.Format("{{0:f{0}}}", decimaldigit);
        }
        XRLabel txt = new XRLabel();
        txt.Font = ftxt;
        txt.Name = column._ColumnName.ToLower();
        // Text receives two bindings: the bare "t" column name, then a path through the master
        // relation. Only the first link, when it is also its class's first link, uses the path
        // without a name suffix; this mirrors AddLinkTableToDataset.
        txt.DataBindings.Add("Text", _DataSet.Relations[iTable].DataSet, column._DSName, printStyle);
        txt.Bounds = rLinktxt;
        if (first2)
        {
         txt.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom;
        }
        else
        {
         txt.Borders = DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom;
        }
        txt.BorderColor = Color.Black;
        txt.CanShrink = false;
        txt.CanGrow = false;
        MDBLink firstlink = pairs.Key.FromClass.Links[0];
        if (first && firstlink != null && firstlink.Name == pairs.Key.Name)
        {
         txt.DataBindings.Add("Text", _DataSet.Relations[iTable].DataSet, "_Master. DetailsLink (_detailLink)." + column._DSName, printStyle);
        }
        else
        {
         txt.DataBindings.Add("Text", _DataSet.Relations[iTable].DataSet, "_Master. DetailsLink (_detailLink_" + pairs.Key.Name + ")." + column._DSName, printStyle);
        }

        bandLinks.Controls.Add(txt);

        // Both boxes advance by the column width, so cells sit side by side.
        rLinklbl.X += rLinklbl.Width;
        rLinktxt.X += rLinktxt.Width;
        first2 = false;

       }
      }
     }

    }
    // Cleared after the first link whether or not it had a band.
    first = false;
   }

   if (bandDoc != null)
   {
    // A 90×90 picture box centred horizontally at y 5. Its ImageUrl binds to the document path
    // through the documents relation, which AddDocCatToQuery adds only when Layout is greater than
    // 0.
    Rectangle rDoc = new Rectangle((iPageWidth - 90) / 2, 5, 90, 90);
    XRPictureBox pDoc = new XRPictureBox();
    pDoc.Bounds = rDoc;
    pDoc.DataBindings.Add("ImageUrl", _DataSet, "_Master. DetailsDoc (_detailDoc).path");
    bandDoc.Controls.Add(pDoc);
   }
  }

  /// <summary>
  /// Builds an empty band skeleton: a title header, a page header, a bottom margin with date and
  /// page numbers, the main detail, one DetailReportBand per selected link, an optional Document
  /// band and a footer line. FillTemplateLayout then finds these bands by the names set here.
  /// </summary>
  void CreateReportSheet(bool isReadOnly)
  {
   Dictionary<MDBLink, List<MDBRMColumn>> l_dcLink = new Dictionary<MDBLink, List<MDBRMColumn>>();

   // Se sono in modalità di sola lettura inizializzo l'elenco dei link subito
   if (isReadOnly)
   {
    // In edit mode the candidates are every link of the table or class with a usable target; only
    // those also in Context._dcLink are kept below.
    l_dcLink = _Context._dcLink;
   }
   else
   {
    List<MDBRMColumn> l_colLink = new List<MDBRMColumn>();

    // aggiunta dei dettagli "legati"
    var linksCollection = _Context._Simple ? _App.GetTable(_Context._TableName).Links : _App.GetClass(_Context._ClassCode).Links;
    foreach (MDBLink l_Link in linksCollection)
    {
     l_colLink.Clear();
     if (_Context._Simple || (l_Link.ToClass != null))
     {
      var colLink = _Context._Simple ? l_Link.ToTable.GetColumns() : l_Link.ToClass.GetColumns();
      foreach (MDBColumn l_col in colLink)
      {
       MDBRMColumn l_rmCol = new MDBRMColumn();

       l_rmCol._Name = l_rmCol._ColumnName = l_col.Name;
       l_rmCol._Label =
           l_rmCol._CustomLabel = (l_col.Description != null ? (l_col.Description.Length > 0 ? l_col.Description : l_col.Name) : l_col.Name);
       l_rmCol._DSName = string.Format("t{0}", l_rmCol._Name);
       l_rmCol._IsUsed = true;

       l_colLink.Add(l_rmCol);
      }
      l_dcLink.Add(l_Link, l_colLink);
     }
    }
   }
   //fine pezza

   // aggiunta del documento a partire dallo stile selezionato
   // e settaggio delle sue proprietà...
   _Report = new DevExpress.XtraReports.UI.XtraReport();
   
   // Defaults: Arial 9.75, A4, units in tenths of a millimetre, 150 (15 mm) on every margin.
   _Report.Font = new System.Drawing.Font("Arial", 9.75F);
   _Report.PaperKind = DevExpress.Drawing.Printing.DXPaperKind.A4;
   // DataMember uses the first table's name, so _DataSet must already be filled.
   _Report.DataMember = _DataSet.Tables[0].ToString();
   _Report.DataAdapter = _daMaster;
   _Report.DataSource = _DataSet;
   _Report.ReportUnit = DevExpress.XtraReports.UI.ReportUnit.TenthsOfAMillimeter;
   _Report.Margins.Left = 150;
   _Report.Margins.Right = 150;
   _Report.Margins.Top = 150;
   _Report.Margins.Bottom = 150;

   // Calcolo l'orientamento della stampa.
   int takenspace = (int)_Report.PageWidth - (int)_Report.Margins.Left - (int)_Report.Margins.Right;
   int iPageWidth = Convert.ToInt16((Convert.ToDouble(takenspace) / 2.54));

   DevExpress.XtraReports.UI.ReportHeaderBand header = new DevExpress.XtraReports.UI.ReportHeaderBand();
   header.Height = 50;
   _Report.Bands.Add(header);
   var sTitle = new DevExpress.XtraReports.UI.XRLabel();
   sTitle.Text = _Context._ProjectName;
   sTitle.Font = new System.Drawing.Font(_Report.Font.Name, 20);
   // The title spans the printable width minus one unit, 30 high, centred at the top.
   sTitle.Bounds = new Rectangle(0, 0, iPageWidth - 1, 30);
   sTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopCenter;
   header.Controls.Add(sTitle);

   // intestazioni su pagine successive alla prima
   DevExpress.XtraReports.UI.PageHeaderBand pbHeader = new DevExpress.XtraReports.UI.PageHeaderBand();
   pbHeader.Height = 30;
   _Report.Bands.Add(pbHeader);

   // configurazione del footer.
   DevExpress.XtraReports.UI.BottomMarginBand footer = new DevExpress.XtraReports.UI.BottomMarginBand();
   // The bottom margin band is as tall as the bottom margin, 150.
   footer.Height = (int)_Report.Margins.Bottom;
   _Report.Bands.Add(footer);

   DevExpress.XtraReports.UI.XRPageInfo pageInfoDate = new DevExpress.XtraReports.UI.XRPageInfo();
   pageInfoDate.Font = _Report.Font;
   pageInfoDate.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
   pageInfoDate.PageInfo = DevExpress.XtraPrinting.PageInfo.DateTime;
   pageInfoDate.Bounds = new Rectangle(0, 20, 180, 12);
   footer.Controls.Add(pageInfoDate);

   DevExpress.XtraReports.UI.XRPageInfo pageInfoNumber = new DevExpress.XtraReports.UI.XRPageInfo();
   pageInfoNumber.Font = _Report.Font;
   pageInfoNumber.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
   pageInfoNumber.PageInfo = DevExpress.XtraPrinting.PageInfo.NumberOfTotal;
   // The page-number box is 60 wide and starts at (iPageWidth − 24) / 2.
   pageInfoNumber.Bounds = new Rectangle((iPageWidth - 24) / 2, 20, 60, 12);
   footer.Controls.Add(pageInfoNumber);

   // parte dei parametri principali
   DevExpress.XtraReports.UI.DetailBand MainDetail = new DevExpress.XtraReports.UI.DetailBand();
   MainDetail.Height = 30;
   _Report.Bands.Add(MainDetail);

   // aggiunta dei dettagli "legati"
   int iTable = -1;
   foreach (KeyValuePair<MDBLink, List<MDBRMColumn>> pairs in l_dcLink)
   {
    // Incremented before the filter below, so a skipped link still uses up its relation index and
    // later links stay aligned.
    iTable++;

    // Aggiungo solo i link selezionati, ricercandoli tra quelli già precaricati
    bool bAdd = false;
    // A link gets a band only when its key is also in Context._dcLink, compared with ==.
    foreach (KeyValuePair<MDBLink, List<MDBRMColumn>> pairLinkSalvati in _Context._dcLink)
    {
     if (pairLinkSalvati.Key == pairs.Key)
     {
      bAdd = true;
      break;
     }
    }
    if (bAdd == false)
    {
     continue;
    }

    // parto sempre con la linea che divide i dati....
    // creazione del bordo
    DevExpress.XtraReports.UI.XRLine line = new DevExpress.XtraReports.UI.XRLine();
    // A separator line in the main detail band for each selected link.
    line.Bounds = new Rectangle(1, 5, iPageWidth - 2, 1);
    MainDetail.Controls.Add(line);

    // gestione della tabella dei link!
    DevExpress.XtraReports.UI.DetailReportBand linksDetailRB = new DevExpress.XtraReports.UI.DetailReportBand();
    // "Link_<name>" and "HeaderLink_<name>" are the names getDetailBand and
    // getDetailReportHeaderBand search for.
    linksDetailRB.Name = "Link_" + pairs.Key.Name;
    linksDetailRB.Height = 70;
    // The band does not print when a master row has no related link rows.
    linksDetailRB.ReportPrintOptions.PrintOnEmptyDataSource = false;
    linksDetailRB.DataSource = _DataSet;
    // DataMember is "<master>.<relation name>", for example "_Master. DetailsLink (_DetailLink)";
    // relation names start with a space, as added in SetDatasetRelationsForLink.
    linksDetailRB.DataMember = _DataSet.Tables[0].ToString() + "." + _DataSet.Relations[iTable].ToString();
    _Report.Bands.Add(linksDetailRB);

    DevExpress.XtraReports.UI.ReportHeaderBand blinks = new DevExpress.XtraReports.UI.ReportHeaderBand();
    blinks.Name = "HeaderLink_" + pairs.Key.Name;
    blinks.Height = 40;
    linksDetailRB.Bands.Add(blinks);

    DevExpress.XtraReports.UI.XRLabel lblinkname = new DevExpress.XtraReports.UI.XRLabel();
    lblinkname.Text = pairs.Key.Name;
    lblinkname.Font = new System.Drawing.Font(_Report.Font.Name, 12);
    lblinkname.Bounds = new Rectangle(0, 0, iPageWidth - 1, 20);
    lblinkname.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopCenter;
    blinks.Controls.Add(lblinkname);

    DevExpress.XtraReports.UI.DetailBand linksDetail = new DevExpress.XtraReports.UI.DetailBand();
    linksDetail.Height = 20;
    linksDetailRB.Bands.Add(linksDetail);
  }
   //fine pezza


   // Se ho specificato che voglio un documento associato lo stampo
   if (_Context._Subreport.Count > 0)
   {
    var idbDetails = new DevExpress.XtraReports.UI.DetailReportBand();
    idbDetails.Name = "Document";
    idbDetails.Height = 95;
    idbDetails.ReportPrintOptions.PrintOnEmptyDataSource = false;
    idbDetails.DataSource = _DataSet;
    // The Document band uses relation 0 when there are no link columns and relation 1 otherwise.
    if (_Context._LinkColumns.Count == 0)
    {
     idbDetails.DataMember = _DataSet.Tables[0].ToString() + "." + _DataSet.Relations[0].ToString();
    }
    else
    {
     idbDetails.DataMember = _DataSet.Tables[0].ToString() + "." + _DataSet.Relations[1].ToString();
    }
    _Report.Bands.Add(idbDetails);

    DevExpress.XtraReports.UI.DetailBand bdDetails = new DevExpress.XtraReports.UI.DetailBand();
    bdDetails.Height = 95;
    idbDetails.Bands.Add(bdDetails);
   }

   // pezza
   // NOOB: add empty footer
   DevExpress.XtraReports.UI.ReportFooterBand rFooter = new DevExpress.XtraReports.UI.ReportFooterBand();
   // A 10-high report footer with a single full-width line.
   rFooter.Height = 10;
   _Report.Bands.Add(rFooter);

   // creazione del bordo
   DevExpress.XtraReports.UI.XRLine lineF = new DevExpress.XtraReports.UI.XRLine();
   lineF.Bounds = new Rectangle(1, 5, iPageWidth - 2, 1);
   rFooter.Controls.Add(lineF);
   //fine pezza
  }

  /// <summary>
  /// Skeleton for query-based reports. It has the same page setup, page header, bottom margin and
  /// main detail as CreateReportSheet but an empty report header; detail bands follow the tree of
  /// stored queries.
  /// </summary>
  void CreateReportSheetFromQuery()
  {
   _Report = new DevExpress.XtraReports.UI.XtraReport();
   
   _Report.Font = new System.Drawing.Font("Arial", 9.75F);
   _Report.PaperKind = DevExpress.Drawing.Printing.DXPaperKind.A4;
   _Report.DataMember = _DataSet.Tables[0].ToString();
   _Report.DataAdapter = _daMaster;
   _Report.DataSource = _DataSet;
   _Report.ReportUnit = DevExpress.XtraReports.UI.ReportUnit.TenthsOfAMillimeter;
   _Report.Margins.Left = 150;
   _Report.Margins.Right = 150;
   _Report.Margins.Top = 150;
   _Report.Margins.Bottom = 150;

   // Calcolo l'orientamento della stampa.
   int takenspace = (int)_Report.PageWidth - (int)_Report.Margins.Left - (int)_Report.Margins.Right;
   int iPageWidth = Convert.ToInt16((Convert.ToDouble(takenspace) / 2.54));

   DevExpress.XtraReports.UI.ReportHeaderBand header = new DevExpress.XtraReports.UI.ReportHeaderBand();
   header.Height = 50;
   _Report.Bands.Add(header);

   // intestazioni su pagine successive alla prima
   DevExpress.XtraReports.UI.PageHeaderBand pbHeader = new DevExpress.XtraReports.UI.PageHeaderBand();
   pbHeader.Height = 30;
   _Report.Bands.Add(pbHeader);

   // configurazione del footer.
   DevExpress.XtraReports.UI.BottomMarginBand footer = new DevExpress.XtraReports.UI.BottomMarginBand();
   footer.Height = (int)_Report.Margins.Bottom;
   _Report.Bands.Add(footer);

   DevExpress.XtraReports.UI.XRPageInfo pageInfoDate = new DevExpress.XtraReports.UI.XRPageInfo();
   pageInfoDate.Font = _Report.Font;
   pageInfoDate.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
   pageInfoDate.PageInfo = DevExpress.XtraPrinting.PageInfo.DateTime;
   pageInfoDate.Bounds = new Rectangle(0, 20, 180, 12);
   footer.Controls.Add(pageInfoDate);

   DevExpress.XtraReports.UI.XRPageInfo pageInfoNumber = new DevExpress.XtraReports.UI.XRPageInfo();
   pageInfoNumber.Font = _Report.Font;
   pageInfoNumber.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
   pageInfoNumber.PageInfo = DevExpress.XtraPrinting.PageInfo.NumberOfTotal;
   pageInfoNumber.Bounds = new Rectangle((iPageWidth - 24) / 2, 20, 60, 12);
   footer.Controls.Add(pageInfoNumber);

   // parte dei parametri principali
   DevExpress.XtraReports.UI.DetailBand MainDetail = new DevExpress.XtraReports.UI.DetailBand();
   MainDetail.Height = 30;
   _Report.Bands.Add(MainDetail);


   // Nests detail bands from the master query's children downward.
   AddChildrenDetailBands(_Context._ReportQueries._Master, _Report);

   // NOOB: add empty footer
   DevExpress.XtraReports.UI.ReportFooterBand rFooter = new DevExpress.XtraReports.UI.ReportFooterBand();
   rFooter.Height = 10;
   _Report.Bands.Add(rFooter);
  }

  /// <summary>
  /// Depth-first. For each child query it adds a DetailReportBand named after the child and bound
  /// to child.GetDetailDataMemberName(), with a 40-high "HeaderLink - &lt;name&gt;" band and a
  /// 20-high detail band, then recurses with the new band as parent, so band nesting follows the
  /// query tree.
  /// </summary>
  void AddChildrenDetailBands(MDBReportQuery BaseQuery, DevExpress.XtraReports.UI.XtraReportBase Parent)
  {
   foreach (var child in BaseQuery.GetChildren())
   {
    var detailReportBand = new DevExpress.XtraReports.UI.DetailReportBand();
    detailReportBand.Name = child.Name;
    detailReportBand.Height = 70;
    detailReportBand.ReportPrintOptions.PrintOnEmptyDataSource = false;
    detailReportBand.DataSource = _DataSet;
    detailReportBand.DataMember = child.GetDetailDataMemberName();
    Parent.Bands.Add(detailReportBand);

    var headerBand = new DevExpress.XtraReports.UI.ReportHeaderBand();
    headerBand.Name = "HeaderLink - " + child.Name;
    headerBand.Height = 40;
    detailReportBand.Bands.Add(headerBand);

    DevExpress.XtraReports.UI.DetailBand myLinkDetailsBand = new DevExpress.XtraReports.UI.DetailBand();
    myLinkDetailsBand.Height = 20;
    detailReportBand.Bands.Add(myLinkDetailsBand);
    // Ricorsivamente richiamo la funzione per includere le miei bande figlie
    AddChildrenDetailBands(child, detailReportBand);
   }
  }

  /// <summary>
  /// Crea il report dagli elementi inseriti nel record.
  /// </summary>
  void CreateReport(bool isReadOnly)
  {
   // The order is required: FillTemplateLayout finds bands by name and reads the page size of the
   // report that CreateReportSheet creates.
   CreateReportSheet(isReadOnly);
   FillTemplateLayout(isReadOnly);
  }

  /// <summary>
  /// Visualizza il report, utilizzando i parametri impostati precedentemente.
  /// </summary>
  void ShowReport(bool a_IsPreview)
  {
   // true shows a modal print preview; false opens the end-user designer with the save/close
   // handler.
   if (a_IsPreview)
   {
    using (ReportPrintTool printTool = new ReportPrintTool(_Report, false))
    {
     // With a valid login, not from ACAD and REMOTEAPP "1", every printing-system command is
     // hidden, so the preview only displays.
     if (_lcUtils.IsLoginOk() == true && _Context._FromAcad == false && _lcUtils.GetExtraData("REMOTEAPP") == "1")
     {
      // disabilito tutto
      foreach (PrintingSystemCommand command in Enum.GetValues(typeof(PrintingSystemCommand)))
      {
       printTool.PrintingSystem.SetCommandVisibility(command, DevExpress.XtraPrinting.CommandVisibility.None);
      }
     }
     printTool.ShowPreviewDialog(UserLookAndFeel.Default);
    }
   }
   else
   {
    // The designer gets the same Load hook as EditReportFromStream, so saves go through
    // ReportCommandHandler.
    XRDesignForm l_xrDesignForm = new XRDesignForm();
    l_xrDesignForm.OpenReport(_Report);

    l_xrDesignForm.Load += OnDesignerLoaded;

    l_xrDesignForm.ShowDialog();
    
   }
  }

  /// <summary>
  /// Hides the report sections
  /// </summary>
  void HideReportSections()
  {
   // No hidden sections: the layout string is left untouched, and no XML is parsed.
   if (_Context._HiddenSections == null || _Context._HiddenSections.Count == 0)
   {
    return;
   }

   // Every element whose Ref attribute parses as an int in _HiddenSections gets Visible="false";
   // for example Ref="7" with {7}. A non-numeric Ref throws a FormatException from int.Parse.
   XDocument reportXml = XDocument.Parse(_Context._StreamedReport);
   reportXml.Descendants()
       .Where(node =>
       {
        var refAttribute = node.Attribute("Ref");
        var refAttributeValue = refAttribute?.Value;
        return !string.IsNullOrEmpty(refAttributeValue) && _Context._HiddenSections.Contains(int.Parse(refAttributeValue));
       })
       .ForEach(section => section.SetAttributeValue("Visible", false));

   // The edited XML is saved to memory and decoded as UTF-8 back into _StreamedReport, which the
   // stream loaders then read.
   var stream = new MemoryStream();
   reportXml.Save(stream);
   _Context._StreamedReport = Encoding.UTF8.GetString(stream.ToArray());
   // The list is consumed here, so it affects only this layout string.
   _Context._HiddenSections.Clear();
  }

  // metodo di estrazione dalla query base delle colonne da mettere nel report.
  // Le colonne della tabella su cui è basata la classe vengono aggiunte automaticamente
  //  dalla preparazione del cursore in RefreshCursor.
  private void AddClassOrTableColumn(MDBColumns keys, ref MDBColumns columns, ref Dictionary<string, bool> orders)
  {
   // Adds any non-image source column not yet in Context's table or class list as an unused "m"
   // entry, so the query still selects it. Lookup and multi-select flags come from the
   // visualization type.
   foreach (MDBColumn mdbColumn in columns)
   {
    //Esclusione immagini nelle query, causa problemi SQL
    if (mdbColumn.DataType != EColumnDataType.Image)//definizione è = 8
    {
     //Verifica se il campo è già in Context
     bool bExist = false;
     List<MDBRMColumn> columnCollection;
     if (_Context._Simple)
     {
      columnCollection = _Context._TableColumns;
     }
     else
     {
      columnCollection = _Context._ClassColumns;
     }

     foreach (MDBRMColumn rmColumn in columnCollection)
     {
      if (rmColumn._DataType == EColumnDataType.Image || rmColumn._ColumnName == mdbColumn.Name)
      {
       bExist = true;
       break;
      }
     }

     if (bExist == false)
     {
      MDBRMColumn rmColumn = new MDBRMColumn();
      rmColumn._ColumnName = mdbColumn.Name;
      // aggiungo anche il nome nella report manager per uniformità
      rmColumn._Name = mdbColumn.Name;
      rmColumn._DSName = string.Format("m{0}", rmColumn._Name);
      rmColumn._IsUsed = false;
      rmColumn._IsLink = false;
      rmColumn._IsLookup = mdbColumn.VisualizationType == EColumnVisualizationType.ComboBox;
      rmColumn._IsMultiSelect = mdbColumn.VisualizationType == EColumnVisualizationType.TagBox;

      if (_Context._Simple)
      {
       _Context._TableColumns.Add(rmColumn);
      }
      else
      {
       _Context._ClassColumns.Add(rmColumn);
      }
     }
    }
   }

   // Aggiungo colonne per l'ordinamento
   foreach (var clmnKey in keys)
   {
    // Key columns go after the existing sort entries, all ascending: sort {NAME} with key ID
    // becomes NAME, then ID.
    if (!orders.Any(column => column.Key == clmnKey.Name))
    {
     orders.Add(clmnKey.Name, true);
    }
   }
  }

  // metodo di estrazione dalla query base delle colonne dei link da mettere nel report.
  private void AddLinkColumn(MDBColumns keys, MDBColumns columns, ref MDBColumns orders)
  {
   // Fills Context._LinkColumns with unused "t" entries for link-table columns not yet listed, and
   // collects the link's key columns into orders. Any key still missing from orders is appended at
   // the end.
   foreach (MDBColumn mdbColumn in columns)
   {
    bool exist = false;
    foreach (MDBRMColumn rmColumn in _Context._LinkColumns)
    {
     if (rmColumn._DataType == EColumnDataType.Image)
     {
      exist = true;
      break;
     }
     if (rmColumn._ColumnName == mdbColumn.Name)
     {
      // Aggiungo i campi della link key all'ordinamento
      if (keys[mdbColumn.Name] != null)
      {
       orders.Add(mdbColumn);
      }
      exist = true;
      break;
     }
    }
    if (exist == false)
    {
     // Aggiungo i campi della link key all'ordinamento
     if (keys[mdbColumn.Name] != null)
     {
      orders.Add(mdbColumn);
     }
     MDBRMColumn rmColumn = new MDBRMColumn();
     rmColumn._ColumnName = mdbColumn.Name;
     // aggiungo anche il nome nella report manager per uniformità
     rmColumn._Name = mdbColumn.Name;
     rmColumn._DSName = string.Format("t{0}", rmColumn._Name);
     rmColumn._IsUsed = false;
     rmColumn._IsLink = true;
     // The lookup flag is set only for class reports whose column has a Lookup.
     rmColumn._IsLookup = _Context._Simple == false && mdbColumn.Lookup != null;
     _Context._LinkColumns.Add(rmColumn);
    }
   }
   foreach (MDBColumn column in keys)
   {
    if (orders[column.Name] == null)
    {
     orders.Add(column);
    }
   }
  }

  ///****************************************************************************
  /// <summary>Tenta di sostituire <b>sViewName</b> in <b>sQuery</b> con la query interna.</summary>
  /// <param name="sViewName">Nome eventuale della view...</param>
  /// <param name="sQuery">Query da cui fare la sostituzione.</param>
  /// <returns>True se la sostituzione è avvenuta.</returns>
  private bool GetScriptedQuery(string sViewName, string filter, ref string sQuery)
  {
   // When filter is non-empty and the source is a PostgreSQL or SQL Server view whose definition
   // holds the placeholder predicate, the quoted view name in sQuery is replaced by the view's SQL
   // in parentheses, with the filter in place of the placeholder. Otherwise it returns false and
   // leaves sQuery unchanged.
   string sTemp, sQueryForScript;

   string sCode = "";
   if (filter == null || filter == "")
   {
    return false;
   }

   // Strips the alias and whitespace from the FROM fragment: "\"orders\" as m \n" becomes
   // "\"orders\"", and the quotes are removed below for PostgreSQL.
   sViewName = sViewName.Replace("as m", "").Replace("as t", "").Replace(" ", "").Replace("\n", "");

   string keyFilter;

   if (_App.TypeProvider == EDbProvider.PostgreSql)
   {
    sViewName = sViewName.Replace("\"", "");
    sQueryForScript = string.Format("SELECT pg_get_viewdef(to_regclass('{0}'))", _App.DbProvider.ValidateName(sViewName));
    // keyFilter is the exact text searched for in the definition; the PostgreSQL form carries
    // ::text casts.
    keyFilter = "'iesreplace'::text = 'iesreplace'::text";
   }
   else if (_App.TypeProvider == EDbProvider.MSSqlServer)
   {
    sQueryForScript = string.Format("SELECT OBJECT_DEFINITION(OBJECT_ID(N'{0}'))", _App.DbProvider.ValidateName(sViewName));
    keyFilter = "'iesreplace' = 'iesreplace'";
   }
   else
   {
    return false;
   }

   if (GetScriptFromView(sQueryForScript, filter, ref sCode, keyFilter) == false)
   {
    return false;
   }

   // Newlines and parentheses let the view SQL stand where the table name was.
   sCode = "\n ( \n" + sCode + "\n ) ";

   sTemp = sQuery;
   // Only the form space, quote, name, quote, space is replaced. If nothing matched, the method
   // returns false and sQuery keeps its old value.
   sViewName = " \"" + sViewName + "\" ";
   sTemp = sTemp.Replace(sViewName, sCode);
   if (sTemp == sQuery)
   {
    return false;
   }
   else
   {
    sQuery = sTemp;
    return true;
   }
  }


  /// <summary>Estrae lo script da view e lo trasforma aggiungendo filtro delle righe attive.</summary>
  /// <param name="sQueryScript">Query per trovare il codice della View..</param>
  /// <param name="sViewScript">Codice estratto.</param>
  /// <returns>True se il codice è stato estratto.</returns>
  private bool GetScriptFromView(string sQueryScript, string filter, ref string sViewScript, string sKeyFilter)
  {
   string temp;
   // The result is the single string returned for sQueryScript; null, for example when no such
   // view exists, returns false.
   string sScriptRead = _App.db.GetDataSingle<string>(sQueryScript);

   if (sScriptRead == null)
   {
    return false;
   }

   // On SQL Server the definition is the whole CREATE VIEW statement. The leading "create view
   // <name> as" is removed case-insensitively, and Singleline lets the name span lines.
   if (_App.DbProvider.DbProvider == EDbProvider.MSSqlServer)
   {
    // Rimuovo il "create view xyz as" dalla query
    Regex reRemovePartial = new Regex(@"^create\s+view\s+.+?\s+as\s+", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    sScriptRead = reRemovePartial.Replace(sScriptRead.Trim(), string.Empty).Trim();

    // Cerco un eventuale with e, se presente, restituisco false
    Regex reWithPartial = new Regex(@"with\s+.+?\s+as\s+\(", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    // A definition containing "with … as (" returns false, so views built on a WITH clause are
    // never inlined.
    if (reWithPartial.IsMatch(sScriptRead))
    {
     return false;
    }
   }

   // Trailing semicolons are removed so the text can sit inside parentheses.
   sScriptRead = sScriptRead.TrimEnd(';');

   // An empty filter drops "WHERE (<placeholder>)" entirely. Otherwise the placeholder becomes the
   // filter: "WHERE ('iesreplace' = 'iesreplace')" with "m.QTY > 5" gives "WHERE (m.QTY > 5)".
   if (string.IsNullOrEmpty(filter))
   {
    temp = sScriptRead.Replace(string.Format("WHERE ({0})", sKeyFilter), "");
   }
   else
   {
    temp = sScriptRead.Replace(sKeyFilter, filter);
   }
   // An unchanged text means the placeholder was missing, so the caller keeps the plain table.
   if (temp == sScriptRead)
   {
    return false;
   }
   else
   {
    sViewScript = temp;
    return true;
   }
  }

  /// <summary>
  /// Descrive la tabella con mdbkey + join + 15 righe 
  /// Utilizzabile come tabella esterna (definizione origine report su trova) 
  /// </summary>
  public (string, Dictionary<string, string>) CreateReportQuery(bool bIsReadOnly, int iLimit = -1, bool bFetchData = true)
  {
   // Configura sulla base della simplicity, Tabella o classe
   MDBTable tblTable = null;
   // Builds the master query and one detail query per link, and runs them when bFetchData is true.
   // Returns the master SQL and the detail SQL keyed "_Detail" for the first link and
   // "_Detail_<name>" for the others. With bFetchData false, _DataSet is left as it was.
   MDBClass clsClass = null;
   MDBColumns classColumns;
   MDBColumns keysColumns;
   MDBLinks links;

   if (_Context._Simple)
   {
    tblTable = _App.GetTable(_Context._TableName);
    classColumns = tblTable.GetColumns();
    keysColumns = tblTable.GetKeyColumns();
    links = tblTable.Links;
   }
   else
   {
    clsClass = _App.GetClass(_Context._ClassCode);
    classColumns = clsClass.GetColumns();
    keysColumns = clsClass.GetKeyColumns();
    links = clsClass.Links;

    tblTable = clsClass.Table;
   }

   // recupero tabella dalla classe
   string tblName = tblTable.Name;

   // scorro gli elementi dell'ordinamento della pagina
   Dictionary<string, bool> orderColumns = new Dictionary<string, bool>(); // indica se ascendente (true) o discendete

   // Controllo che l'elenco degli oggetti sia compatibile con viste
   bool bIsView = false;
   // The view check runs only on PostgreSQL, SQL Server and SQLite; Access sources are always
   // treated as tables.
   if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.MSSqlServer || _App.TypeProvider == EDbProvider.SQLite)
   {
    bIsView = _App.DbProvider.CheckIfObjectIsView(tblName, tblTable.DbSchema);
   }
   // _orderBy wins and sorts everything ascending; a repeated name there makes Dictionary.Add
   // throw. Otherwise Context._SortColumns is used by reference, so the key columns added later
   // also land in Context.
   if (_orderBy != null && _orderBy.Count > 0)
   {
    foreach (string key in _orderBy)
    {
     orderColumns.Add(key, true);
    }
   }
   else if (_Context._SortColumns != null && _Context._SortColumns.Count > 0)
   {
    orderColumns = _Context._SortColumns;
   }

   Dictionary<MDBLink, List<MDBRMColumn>> l_link = new Dictionary<MDBLink, List<MDBRMColumn>>();
   // GetLimit gives an empty string for a negative iLimit; AddColumns may replace it with a 10-row
   // cap in edit mode.
   string sLimitRows = GetLimit(iLimit);
   AddColumns(bIsReadOnly, iLimit, keysColumns, links, ref classColumns, ref orderColumns, ref l_link, ref sLimitRows);

   // Inizializzo le proprietà delle colonne del report manager con quelle della classe
   if (!_Context._Simple)
   {
    // Class reports refresh labels, types and lookup data, which AddColumnsToQuery needs to build
    // lookup joins.
    InitMDBColumns();
   }

   // The select list starts with the mdbkey expression, so column 1 of the master is always
   // mdbkey.
   string sColumns = AddKeyColumnsToQuery(tblName, keysColumns);

   string sTables = GetTableNameQuery(tblName);

   string sJoins = string.Empty;
   // The return value counts the Access lookup joins, which need matching "(" prefixes in the
   // FROM.
   int iNJoinsForAccess = AddColumnsToQuery(iLimit, tblName, keysColumns, ref sColumns, bIsView, classColumns, ref sJoins);

   string sWhereMaster = FilterMasterQuery(tblName);
   string sOrderClause = GetOrderClause(orderColumns);
   string querymasterForlink = string.Empty;
   // Fills _MasterQuery and the keys-free FROM/WHERE tail used by the link queries. After this
   // step, if the source is a view, GetScriptedQuery inlines it with the filter.
   AssembleMasterQueries(sWhereMaster, sColumns, sTables, sOrderClause, sLimitRows, sJoins, iLimit, bIsReadOnly, iNJoinsForAccess, ref _MasterQuery, ref querymasterForlink);

   // Senza parametri globali query originale
   GetScriptedQuery(sTables, _Context._Filter, ref _MasterQuery);

   // Eseguo questo codice senza però effettivamente fetchare i dati
   if (bFetchData)
   {
    // Fetching replaces _DataSet and _daMaster and loads the master rows as table "_Master".
    _DataSet = new DataSet();
    _App.DbProvider.CommandTimeout = 180;
    _daMaster = _App.DbProvider.GetDataAdapter(_MasterQuery);

    // Aggiunta tabella dei master
    DataTable masterDataTable = GetReportTableData(_MasterQuery);
    masterDataTable.TableName = "_Master";
    _DataSet.Tables.Add(masterDataTable);
   }

   bool first = true;

   Dictionary<string, string> dcQueries = new Dictionary<string, string>();
   // Keeps the original tail: AddUsefulFieldsToMasterJoin prepends a SELECT to querymasterForlink,
   // so each link after the first starts again from this copy.
   string masterQueryInner = querymasterForlink;
   foreach (KeyValuePair<MDBLink, List<MDBRMColumn>> pairs in l_link)
   {
    MDBLink currentLink = pairs.Key;
    if (!first)
    {
     querymasterForlink = masterQueryInner;
    }

    // In class mode, links without a target class are skipped.
    if (_Context._Simple || (currentLink.ToClass != null))
    {
     //Recupero tutti i pezzi necessari a generare la query secondaria tipo traverse
     MDBColumns FromKeys = currentLink.FromColumns;
     MDBColumns ToKeys = currentLink.ToColumns;
     MDBColumns MasterTableKeys = new MDBColumns(); // Parte vuoto
     MDBTable ToTable = currentLink.ToTable;

     // Preparo le colonne quelle di base comuni a tutti le classi
     _Context._LinkColumns.Clear();

     // Context._LinkColumns is cleared just above, so AddLinkColumn refills it for this link only.
     MDBColumns linkColumns = ToTable.GetColumns();
     MDBColumns linkKeyColumns = _Context._Simple ? currentLink.ToTable.GetKeyColumns() : currentLink.ToClass.GetKeyColumns();

     AddLinkColumn(linkKeyColumns, linkColumns, ref MasterTableKeys);

     // Inizializzo le proprietà delle colonne del report manager con quelle della classe
     InitMDBLinks(currentLink);

     // Controllo se la tabella collegata è una vista
     bool bIsView2 = false;
     if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.MSSqlServer || _App.TypeProvider == EDbProvider.SQLite)
     {
      // The linked table is checked as a view in the master table's schema.
      bIsView2 = _App.DbProvider.CheckIfObjectIsView(ToTable.Name, tblTable.DbSchema);
     }
     string sTablesOrig = string.Empty;
     // ipotizzo che il procedimento di seguito possa essere comune a tutte le link
     // quindi lo eseguo per ogni link... male che vada ne assegno ogni volta uno
     //*****************************************************************************
     ManageIxrarixReplaceForLinks(ToTable.Name, ref sTablesOrig, ref sTables);

     // Seleziono le colonne:
     // 1) Tutti i campi che non sono della key
     MDBColumns masterTableOtherColumns = new MDBColumns();
     // Master key columns that are not among the link's from-columns travel through the link query
     // as "_Master_PK_" columns and widen the relation. For example, key (CODE, LINE) with from
     // (CODE) gives {LINE}.
     foreach (MDBColumn column in keysColumns)
     {
      if (currentLink.FromColumns.Contains(column) == false)
      {
       masterTableOtherColumns.Add(column);
      }
     }
     // 2) Otherwhise eventual order column
     MDBColumns masterSelectedOrderingColumns = new MDBColumns();
     foreach (var columnOrdering in orderColumns)
     {
       // A sort name ending in "_cod" that is not itself a column maps to the column without the
       // suffix, for example "CUSTOMER_cod" → "CUSTOMER".
       if (!columnOrdering.Key.EndsWith("_cod") || classColumns[columnOrdering.Key] != null)
        masterSelectedOrderingColumns.Add(classColumns[columnOrdering.Key]);
       else
        masterSelectedOrderingColumns.Add(classColumns[columnOrdering.Key.Remove(columnOrdering.Key.Length - 4)]);
     }

     // Preparo e compilo il collegamento
     AddUsefulFieldsToMasterJoin(ref querymasterForlink, currentLink.FromColumns, masterTableOtherColumns, masterSelectedOrderingColumns, orderColumns, iLimit, bIsReadOnly);

     // Both strings are reset so this link's column and join text start empty.
     sColumns = string.Empty;
     sJoins = string.Empty;
     int iJoins = AddLinkColumnsToQuery(iLimit, ToTable.Name, linkKeyColumns, masterTableOtherColumns, ref sColumns, ref sJoins, bIsView2, linkColumns);

     string sConstraint = CreateLinkConstraint(FromKeys, ToKeys);
     string sWhereDetail = FilterLinkQuery(currentLink);

     string sDetailQueryLink = AssembleLinkQuery(querymasterForlink, sColumns, sTables, sConstraint, sWhereDetail, sLimitRows, sJoins, iJoins);

     // Applico eventuale filtro replace
     GetScriptedQuery(sTablesOrig, _Context._Filter, ref sDetailQueryLink);

     // The first processed link is stored as "_Detail", later ones as "_Detail_<link name>".
     dcQueries.Add(first ? "_Detail" : "_Detail_" + pairs.Key.Name, sDetailQueryLink);

     // The link table has to be in the DataSet before its relation, because the relation looks up
     // its columns.
     if (bFetchData)
     {
      //Aggiungo il dataset della Query Detail
      AddLinkTableToDataset(sDetailQueryLink, first, _Context._Simple ? tblTable.Links : clsClass.Links, pairs.Key.Name);

      //Aggiungo la relazione & datacolumns al dataset
      SetDatasetRelationsForLink(FromKeys, ToKeys, _Context._Simple ? tblTable.Links : clsClass.Links, pairs.Key.Name, masterTableOtherColumns, first);
     }

     // Imposta first a false solo dopo il primo link elaborato
     if (first)
     {
      first = false;
     }
    }
   }

   if (bFetchData)
   {
    // A DataColumn's type can only change while its table holds no rows, which the Count < 1 check
    // guarantees.
    if (_DataSet.Tables[0].Rows.Count < 1 && _App.TypeProvider == EDbProvider.SQLite)
    {
     // è necessario altrimenti la creazione di una riga col campo a null lancia un'eccezione del tipo
     // Tentativo di archiviazione di un valore null in una colonna per la '' colonna. La colonna accetta solo valori che non superino i 2147483647 valori.
     // Per far funzionare il tutto lavorando sui report vuoti, cambio la colonna mdbKey che per il massimo è text e ci si inseirsce l'empty string
     _DataSet.Tables[0].Columns["mdbkey"].DataType = typeof(string);
    }

    // Aggiunta documentazione a partire dal dataset
    if (!_Context._Simple)
    {
     // Document attachments exist only for class reports.
     AddDocCatToQuery();
    }

    // aggiungo al set dei dati quello dei parametri
    if (!_Context._IgnoreParameters)
    {
     var dtParameters = _Context._ReportParameters.GetParameterDataSourceForReport();
     _DataSet.Tables.Add(dtParameters);
    }
   }
   // resetting del filtro
   if (!_Context._FromAcad)
   {
    // The filter is single-use outside ACAD: it is cleared so the next query runs unfiltered.
    _Context._Filter = string.Empty;
   }

   return (_MasterQuery, dcQueries);
  }

  /// <summary>
  /// A negative value gives "". Otherwise PostgreSQL and SQLite get "limit N " and the other
  /// providers "top N "; for example 50 gives "limit 50 ". The assembly code puts "limit" at the
  /// end and "top" right after SELECT.
  /// </summary>
  private string GetLimit(int iLimit)
  {
   // gestione numero massimo di righe da visualizzare, se richiesto
   if (iLimit >= 0)
   {
    string limit;
    if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
    {
     limit = string.Format("limit {0} ", iLimit);
    }
    else
    {
     limit = string.Format("top {0} ", iLimit);
    }
    return limit;
   }

   return string.Empty;
  }
  /// <summary>
  /// Read-only: adds the missing columns and keys, takes links from Context._dcLink and leaves
  /// sLimitRows alone. Edit mode: a negative iLimit becomes a 10-row cap, and every usable link is
  /// listed with all its target columns marked used.
  /// </summary>
  private void AddColumns(bool bIsReadOnly, int iLimit, MDBColumns keys,MDBLinks tblLinks, ref MDBColumns columns, ref Dictionary<string, bool> orderColumns, ref Dictionary<MDBLink, List<MDBRMColumn>> l_link, ref string sLimitRows)
  {
   if (bIsReadOnly)
   {
    AddClassOrTableColumn(keys, ref columns, ref orderColumns);
    l_link = _Context._dcLink;
    return;
   }

   // gestione numero massimo di righe da visualizzare.
   if (iLimit < 0)
   {
    if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
    {
     sLimitRows = "limit 10 ";
    }
    else
    {
     sLimitRows = "top 10 ";
    }
   }
   AddClassOrTableColumn(keys, ref columns, ref orderColumns);


   // aggiunta dei dettagli "legati"
   var localColumns = new List<MDBRMColumn>();

   foreach (MDBLink link in tblLinks)
   {
    localColumns.Clear();
    if (_Context._Simple || (link.ToClass != null))
    {
     var colLink = _Context._Simple ? link.ToTable.GetColumns() : link.ToClass.GetColumns();
     foreach (MDBColumn column in colLink)
     {
      MDBRMColumn rmColumn = new MDBRMColumn();

      rmColumn._Name = rmColumn._ColumnName = column.Name;
      rmColumn._Label = rmColumn._CustomLabel = (column.Description != null ? (column.Description.Length > 0 ? column.Description : column.Name) : column.Name);
      rmColumn._DSName = string.Format("t{0}", rmColumn._Name);
      rmColumn._IsUsed = true;
      localColumns.Add(rmColumn);
     }
     l_link.Add(link, localColumns);
    }
   }
  }

  /// <summary>
  /// mdbkey is the table name, "!", then each key value as text with no separator; table ORDERS
  /// with keys 12 and 3 gives "ORDERS!123". Access uses CStr and +, SQL Server CAST(... as
  /// nvarchar(max)), and PostgreSQL/SQLite || with CAST(... as text).
  /// </summary>
  string AddKeyColumnsToQuery(string tblName, MDBColumns keys)
  {
   // aggiunta del campo chiave composto da chari di tutti i campi chiave.
   string sColumns = string.Format("'{0}!'", tblName);
   foreach (MDBColumn column in keys)
   {
    if (_App.TypeProvider == EDbProvider.MSAccess)
    {
     sColumns = string.Concat(sColumns, string.Format("+ CStr(m.{0})", column.Name));
    }
    else if (_App.TypeProvider == EDbProvider.MSSqlServer)
    {
     sColumns = string.Concat(sColumns, string.Format("+ CAST(m.{0} as nvarchar(max))", column.Name));
    }
    else if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
    {
     sColumns = string.Concat(sColumns, string.Format(" || CAST(m.\"{0}\" as text)", column.Name));
    }
   }
   sColumns = string.Concat(sColumns, " as mdbkey ");
   return sColumns;
  }

  /// <summary>
  /// The table name is quoted "name" for PostgreSQL/SQLite and [name] otherwise, always with alias
  /// m.
  /// </summary>
  string GetTableNameQuery(string tblName)
  {
   if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
   {
    return string.Format("\"{0}\" as m \n", tblName);
   }
   else
   {
    return string.Format("[{0}] as m \n", tblName);
   }
  }

  /// <summary>
  /// Aggiunge le colonne al report
  /// </summary>
  /// <param name="sTableName">Nome della tabella radice dei master.</param>
  /// <param name="sColumns">La stringa aggiunta ai risultati delle colonne.</param>
  /// <returns>Il numero delle join aggiunte (caso access)</returns>
  int AddColumnsToQuery(int iLimit, string sTableName, MDBColumns keys, ref string sColumns, bool bIsView, MDBColumns mdbColumns, ref string sJoins)
  {
   List<MDBRMColumn> l_cols;

   if (_Context._Simple)
   {
    l_cols = _Context._TableColumns;
   }
   else
   {
    l_cols = _Context._ClassColumns;
   }

   // Each column adds one select item, and lookup columns add two; a separator is placed before
   // every item.
   int iCount = l_cols.Count;

   // Contatore delle select annidate
   int nNestedSelect = 0;

   // Per ogni colonna della classe la accodo alla stringa di query
   for (int i = 0; i < iCount; i++)
   {
    if (sColumns.Length > 0)
    {
     sColumns = sColumns + ",\n";
    }
    var clmn = l_cols[i];

    // The lookup branches index _Context._ClassColumns rather than l_cols; the !_Simple guard
    // makes both the same list. A lookup column yields its raw value as m<name>_cod and its
    // description as m<name>; column STATUS at index 3 gives "mSTATUS_cod" and "l3.descrizione".
    if (!_Context._Simple && _Context._ClassColumns[i]._IsLookup && !_Context._ClassColumns[i]._IsMultiSelect)
    {
     // trasformata la colonna key in codice_key
     sColumns = sColumns + string.Format("m.{0} as {1},\n", _App.DbProvider.ValidateName(clmn._Name), _App.DbProvider.ValidateName("m" + clmn._Name + "_cod"));
     // NOOB: aggiungo join necessaria per il lookup, in questi casi va bene la translate
     string sLookupQuery = clmn._Lookup;
     // The left join to the lookup query (alias l<i>, joined on CODICE) is added except for Int
     // columns on SQL Server. Those use a TOP 1 subquery that compares both sides as
     // nvarchar(MAX).
     if (clmn._DataType != EColumnDataType.Int || _App.DbProvider.DbProvider != EDbProvider.MSSqlServer)
     {
      // On Access each lookup join ends with ")", and AssembleMasterQueries prefixes one "(" per
      // join, using the count returned here.
      sJoins = sJoins + string.Format("{4}left join ({0}) l{1} on m.{2} = l{1}.{3}{5}", sLookupQuery, i, _App.DbProvider.ValidateName(clmn._Name), _App.DbProvider.ValidateName("CODICE"), sJoins.Length > 0 ? "\n" : "", _App.DbProvider.DbProvider == EDbProvider.MSAccess ? ")" : "");
     }
     // The rename reaches only the SQL Server Int subquery below; the join above already holds the
     // original text.
     sLookupQuery = sLookupQuery.Replace("as disabled_fields", "as ds");
     if (_App.TypeProvider == EDbProvider.MSAccess)
     {
      sColumns = sColumns + string.Format("l{0}.descrizione as {1}", i, _App.DbProvider.ValidateName("m" + clmn._Name));
      nNestedSelect += 1;
     }
     else if (_App.TypeProvider == EDbProvider.MSSqlServer)
     {
      if (clmn._DataType == EColumnDataType.Int)
      {
       sColumns = sColumns + string.Format("(select top 1 descrizione from ({0}) l{1} where CONVERT(nvarchar(MAX), m.[{2}]) = CONVERT(nvarchar(MAX), codice)) as m{2} ", sLookupQuery, i, clmn._Name);
      }
      else
      {
       sColumns = sColumns + string.Format("l{0}.descrizione as {1}", i, _App.DbProvider.ValidateName("m" + clmn._Name));
      }
     }
     else if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
     {
      sColumns = sColumns + string.Format("l{0}.descrizione as {1}", i, _App.DbProvider.ValidateName("m" + clmn._Name));
     }
    }
    // Campi di selezione multipla MultiSelect
    else if (!_Context._Simple && _Context._ClassColumns[i]._IsMultiSelect)
    {
     // costruisco colonna select in caso di campi di selezione multipla
     string sLookupQuery = clmn._Lookup;
     sLookupQuery = sLookupQuery.Replace("as disabled_fields", "as ds");
     if (_App.TypeProvider == EDbProvider.MSAccess)
     {
      // NOOB: su ACCESS non supportiamo le selezioni multiple
      sColumns = sColumns + string.Format("'Campi selezione multipla non supportati nei report su DB Access' as m{0} ", clmn._Name);
     }
     else if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.MSSqlServer || _App.TypeProvider == EDbProvider.SQLite)
     {
      // Multi-select descriptions are joined with string_agg from the $$MultiSelect rows matching
      // this table (NomeTabella), column (NomeCampo) and lookup code (ToKey), grouped by FromKey,
      // then left-joined on FromKey = master key. Views use the column's origin table and key.
      string tableName = bIsView ? mdbColumns[clmn._Name].TabellaOrigineVista : sTableName;
      string primaryKey = bIsView ? mdbColumns[clmn._Name].ChiaveOrigineVista : GetPrimaryKeyForMultiSelectQuery(keys);
      string tablePrefix = bIsView ? "m." : "";
      
      string sJoinConstraint = string.Format("{12}left join (select string_agg(lk.descrizione, {0}) as descrizione, {8} from {1} ms inner join ({2}) lk on ms.{3} = {4} and ms.{5} = {6} and ms.{7} = lk.codice group by ms.{8}) l{9} on l{9}.{8} = {10}{11}", _App.DbProvider.ValidateValue(_MultiSelectSeparator), _App.DbProvider.ValidateName("$$MultiSelect"), sLookupQuery, _App.DbProvider.ValidateName("NomeTabella"), _App.DbProvider.ValidateValue(tableName), _App.DbProvider.ValidateName("NomeCampo"), _App.DbProvider.ValidateValue(clmn._Name), _App.DbProvider.ValidateName("ToKey"), _App.DbProvider.ValidateName("FromKey"), i, tablePrefix, primaryKey, sJoins.Length > 0 ? "\n" : "");
      sJoins = sJoins + sJoinConstraint;

      sColumns = sColumns + string.Format("l{0}.descrizione as {1}", i, _App.DbProvider.ValidateName("m" + clmn._Name));
     }
    }
    else if (_App.TypeProvider == EDbProvider.MSSqlServer && clmn._DataType == EColumnDataType.Float)
    {
     // MSSQL: trasformo il double in decimal con il numero di decimali corrente.
     int decimaldigit = clmn._Length;
     if (decimaldigit == 0)
     {
      decimaldigit = _Precision;
     }
     sColumns = sColumns + string.Format("CAST(m.[{0}] as decimal(38,{1})) as [m{0}] ", clmn._Name, decimaldigit);
    }
    // patch per trattare le date ora al fuso inserito nelle colonne
    else if (_App.TypeProvider == EDbProvider.PostgreSql && mdbColumns[clmn._Name].ColumnProperty.IsUTCDate == true)
    {
     // PostgreSQL columns flagged as UTC dates are read as UTC and converted to the europe/rome
     // time zone.
     sColumns = sColumns + string.Format("m.{0} at time zone 'utc' at time zone 'europe/rome' as {1}", _App.DbProvider.ValidateName(clmn._Name), _App.DbProvider.ValidateName("m" + clmn._Name));
    }
    else 
    {
     sColumns = sColumns + string.Format("m.{0} as {1} ", _App.DbProvider.ValidateName(clmn._Name), _App.DbProvider.ValidateName("m" + clmn._Name));
    }
   }
   // Only the Access lookup branch increments this count.
   return nNestedSelect;
  }

  /// <summary>
  /// One key gives "m.&lt;key&gt;" (or "t." for links); several give CONCAT(m.A, ',', m.B, …). The
  /// result is compared with FromKey in the multi-select join.
  /// </summary>
  string GetPrimaryKeyForMultiSelectQuery(MDBColumns keys, bool bForLinks = false) 
  { 
    string primaryKey;
    if (keys.Count == 1)
    {
     primaryKey = string.Format("{0}.{1}", bForLinks ? "t" : "m", _App.DbProvider.ValidateName(keys[0].Name));
    }
    else
    {
     primaryKey = "CONCAT(";
     int idx = 0;
     foreach (var key in keys)
     {
      if (idx != 0) { primaryKey += ", ',', "; }
      primaryKey += string.Format("{0}.{1}", bForLinks ? "t" : "m", _App.DbProvider.ValidateName(key.Name)); idx++;
     }
     primaryKey += ")";
    }
    return primaryKey;
  }

  /// <summary>
  /// Turns the FROM/WHERE tail into a keys-only SELECT that the link query joins as mm. It selects
  /// the link's from-columns and the other master keys as m&lt;name&gt;, or m&lt;name&gt;_cod for
  /// class lookup keys, plus the sort columns not already selected.
  /// </summary>
  void AddUsefulFieldsToMasterJoin(ref string _MasterQueryForLink, MDBColumns keyColumns, MDBColumns masterTableKeys, MDBColumns mdbOrderColumns, Dictionary<string, bool> orderColumns,int iLimit, bool bIsReadOnly)
  {
   string sColumns = string.Empty;
   string sLimit = string.Empty;
   // SQL Server and Access get TOP here: in read-only mode only with an explicit limit, in edit
   // mode the limit or 10. PostgreSQL and SQLite already carry "limit" in the tail.
   if ((_App.DbProvider.DbProvider == EDbProvider.MSSqlServer) || (_App.DbProvider.DbProvider == EDbProvider.MSAccess))
   {
    if (bIsReadOnly)
    {
     sLimit = iLimit != -1 ? string.Format("TOP {0} ", iLimit) : "";
    }
    else
    {
     sLimit = string.Format("TOP {0} ", iLimit != -1 ? iLimit : 10);
    }
   }

   // From-columns come first, then the other master keys, which is the column order the relation
   // expects.
   List<MDBColumn> masterTableAllKeys = keyColumns.Concat(masterTableKeys).ToList();

   // Aggiungo la chiava della tabella master di collegamento
   foreach (MDBColumn key in masterTableAllKeys)
   {
    if (sColumns != string.Empty)
    {
     sColumns = sColumns + ", \n";
    }
    // NOOB: gestisco il caso in cui ho anche il campo look up, se è tutto corretto funziona, se è la seconda volta che
    // giro su un campo che è sia pk di un join che di un elemento nei parametri aggiungo _cod... verificare questo
    string lookupSuffix = "";
    if (!_Context._Simple && key.Lookup != null)
    {
     lookupSuffix = "_cod";
    }
    var sKeyColumnName = string.Format("m{0}{1}", key.Name, lookupSuffix);
    sColumns = sColumns + string.Format("m.{0} as {1}", _App.DbProvider.ValidateName(key.Name), sKeyColumnName);
   }

   // Aggiungo le colonne utili per l'ordinamento (campi mostrati in pagina) e che non sono già presenti tra le chiavi
   if (iLimit >= 0 || !bIsReadOnly)
   {
    foreach (var orderPair in orderColumns)
    {
     var orderColumn = mdbOrderColumns[orderPair.Key];
     var columnOrderingExpression = string.Empty;

     // A "_cod" sort name with no matching column is renamed, for example "CUSTOMER_cod" →
     // m.CUSTOMER as "mCUSTOMER_cod". It is skipped when that column is already a selected key.
     bool hasBeenRenamed = orderPair.Key.EndsWith("_cod") && mdbOrderColumns[orderPair.Key] == null;
     var renamedColumnName = hasBeenRenamed ? orderPair.Key.Remove(orderPair.Key.Length - 4) : "";
     orderColumn = hasBeenRenamed ? mdbOrderColumns[renamedColumnName] : orderColumn;

     if (hasBeenRenamed)
     {
       if (masterTableAllKeys.Contains(orderColumn)) 
       {
        continue;
       }
      columnOrderingExpression = string.Format("m.{0} as {1}", _App.DbProvider.ValidateName(renamedColumnName), _App.DbProvider.ValidateName("m" + orderPair.Key));
     }
     else if (_Context._Simple || (orderColumn.VisualizationType == EColumnVisualizationType.Text))
     {
      if (masterTableAllKeys.Contains(orderColumn))
      {
       continue;
      }
      columnOrderingExpression = string.Format("m.{0} as {1}", _App.DbProvider.ValidateName(orderPair.Key), _App.DbProvider.ValidateName("m" + orderPair.Key));
     }
     else if (orderColumn.VisualizationType == EColumnVisualizationType.ComboBox)
     {
      if (masterTableAllKeys.Contains(orderColumn))
      {
        continue;
      }

      var lookupQuery = orderColumn.Lookup.Query;

      columnOrderingExpression = string.Format("(SELECT DISTINCT {0} FROM ({1}) lk WHERE m.{2} = lk.{3}) as {4}", _App.DbProvider.ValidateName(orderColumn.Lookup.ValueColumnName), lookupQuery, _App.DbProvider.ValidateName(orderPair.Key), _App.DbProvider.ValidateName(orderColumn.Lookup.KeyColumnName), _App.DbProvider.ValidateName("m" + orderPair.Key));
     }

     // An expression is appended only when it is non-empty, after at least one key.
     if (sColumns != string.Empty && columnOrderingExpression != string.Empty)
     {
      sColumns = sColumns + ", \n" + columnOrderingExpression;
     }
    }
   }

   // For example: "select TOP 10 m.ID as mID \nfrom [orders] as m …".
   _MasterQueryForLink = string.Format("select {0}{1} {2}", sLimit, sColumns, _MasterQueryForLink);
  }

  /// <summary>
  /// Aggiunge le colonne al report
  /// </summary>
  /// <param name="sToTableName">Nome della tabella radice dei master.</param>
  /// <param name="sColumns">La stringa aggiunta ai risultati delle colonne.</param>
  /// <returns>Il numero delle join aggiunte (caso access)</returns>
  int AddLinkColumnsToQuery(int iLimit, string sToTableName, MDBColumns keyColumns, MDBColumns masterTableKeys, ref string sColumns, ref string sJoins, bool bIsView, MDBColumns mdbColumns)
  {
   // Contatore delle select annidate
   int nNestedSelect = 0;

   // Mirrors AddColumnsToQuery for the link table: alias t, "t"-prefixed result names, and the
   // same lookup, multi-select and UTC-date rules.
   int iCount = _Context._LinkColumns.Count;
   for (int i = 0; i < iCount; i++)
   {
    if (sColumns.Length > 0)
    {
     sColumns = sColumns + ",\n";
    }
    if (!_Context._Simple && _Context._LinkColumns[i]._IsLookup && !_Context._LinkColumns[i]._IsMultiSelect)
    {
     // trasformata la colonna key in codice_key
     sColumns = sColumns + string.Format("t.{0} as {1},\n", _App.DbProvider.ValidateName(_Context._LinkColumns[i]._Name), _App.DbProvider.ValidateName("t" + _Context._LinkColumns[i]._Name + "_cod"));
     // NOOB: aggiungo join necessaria per il lookup, in questi casi va bene la translate
     string sLookupQuery = _Context._LinkColumns[i]._Lookup;
     if (_Context._LinkColumns[i]._DataType != EColumnDataType.Int || _App.DbProvider.DbProvider != EDbProvider.MSSqlServer)
     {
      sJoins = sJoins + string.Format("{4}left join ({0}) l{1} on t.{2} = l{1}.{3}{5}", sLookupQuery, i, _App.DbProvider.ValidateName(_Context._LinkColumns[i]._Name), _App.DbProvider.ValidateName("CODICE"), sJoins.Length > 0 ? "\n" : "", _App.DbProvider.DbProvider == EDbProvider.MSAccess ? ")" : "");
     }
     // aggiunta per distinguere il doppio _cod
     sLookupQuery = sLookupQuery.Replace("[t", "[tt").Replace("_cod]", "_cod_cod]");
     if (_App.TypeProvider == EDbProvider.MSAccess)
     {

      sColumns = sColumns + string.Format("l{0}.descrizione as {1}", i, _App.DbProvider.ValidateName("t" + _Context._LinkColumns[i]._Name));
      nNestedSelect += 1;
     }
     else if (_App.TypeProvider == EDbProvider.MSSqlServer)
     {
      if (_Context._LinkColumns[i]._DataType == EColumnDataType.Int)
      {
       sColumns = sColumns + string.Format("(select top 1 descrizione from ({0}) t{1} where CONVERT(nvarchar(MAX), t.[{2}]) = CONVERT(nvarchar(MAX), codice)) as t{2}", sLookupQuery, i, _Context._LinkColumns[i]._Name);
      }
      else
      {
       sColumns = sColumns + string.Format("l{0}.descrizione as {1}", i, _App.DbProvider.ValidateName("t" + _Context._LinkColumns[i]._Name));
      }
     }
     else if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
     {
      sColumns = sColumns + string.Format("l{0}.descrizione as {1}", i, _App.DbProvider.ValidateName("t" + _Context._LinkColumns[i]._Name));
     }
    }
    // Campi di selezione multipla MultiSelect
    else if (!_Context._Simple && _Context._LinkColumns[i]._IsMultiSelect)
    {
     // costruisco colonna select in caso di campi di selezione multipla
     string sLookupQuery = _Context._LinkColumns[i]._Lookup;
     sLookupQuery = sLookupQuery.Replace("as disabled_fields", "as ds");
     if (_App.TypeProvider == EDbProvider.MSAccess)
     {
      // NOOB: su ACCESS non supportiamo le selezioni multiple
      sColumns = sColumns + string.Format("'Campi selezione multipla non supportati nei report su DB Access' as t{0}", _Context._LinkColumns[i]._Name);
     }
     else if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.MSSqlServer || _App.TypeProvider == EDbProvider.SQLite)
     {
      string tableName = bIsView ? mdbColumns[_Context._LinkColumns[i]._Name].TabellaOrigineVista : sToTableName;
      string primaryKey = bIsView ? mdbColumns[_Context._LinkColumns[i]._Name].ChiaveOrigineVista : GetPrimaryKeyForMultiSelectQuery(keyColumns, true);
      string tablePrefix = bIsView ? "t." : "";

      string sJoinConstraint = string.Format("{12}left join (select string_agg(lk.descrizione, {0}) as descrizione, {8} from {1} ms inner join ({2}) lk on ms.{3} = {4} and ms.{5} = {6} and ms.{7} = lk.codice group by ms.{8}) l{9} on l{9}.{8} = {10}{11}", _App.DbProvider.ValidateValue(_MultiSelectSeparator), _App.DbProvider.ValidateName("$$MultiSelect"), sLookupQuery, _App.DbProvider.ValidateName("NomeTabella"), _App.DbProvider.ValidateValue(tableName), _App.DbProvider.ValidateName("NomeCampo"), _App.DbProvider.ValidateValue(_Context._LinkColumns[i]._Name), _App.DbProvider.ValidateName("ToKey"), _App.DbProvider.ValidateName("FromKey"), i, tablePrefix, primaryKey, sJoins.Length > 0 ? "\n" : "");
      sJoins = sJoins + sJoinConstraint;

      sColumns = sColumns + string.Format("l{0}.descrizione as {1}", i, _App.DbProvider.ValidateName("t" + _Context._LinkColumns[i]._Name));
     }
    }
    // patch per trattare le date ora al fuso inserito nelle colonne
    else if ( _App.TypeProvider == EDbProvider.PostgreSql && mdbColumns[_Context._LinkColumns[i]._Name].ColumnProperty.IsUTCDate == true)
    {
     sColumns = sColumns + string.Format("t.{0} at time zone 'utc' at time zone 'europe/rome' as {1}", _App.DbProvider.ValidateName(_Context._LinkColumns[i]._Name), _App.DbProvider.ValidateName("t" + _Context._LinkColumns[i]._Name));
    }
    else
    {
     sColumns = sColumns + string.Format(" t.{0} as {1} ", _App.DbProvider.ValidateName(_Context._LinkColumns[i]._Name), _App.DbProvider.ValidateName("t" + _Context._LinkColumns[i]._Name));
    }
   }

   // Costruisco e bindo la query sulla tabella master e mi serve per un subreport
   // NOOB: ora cerco di passare tutti i campi di tipo chiave
   foreach (MDBColumn column in masterTableKeys)
   {
    // Each extra master key is carried from mm as _Master_PK_m<name>[_cod]; for example CODE gives
    // "mm.mCODE as _Master_PK_mCODE", the child column that SetDatasetRelationsForLink looks up.
    string lookupSuffix = "";
    if (!_Context._Simple && column.Lookup != null)
    {
     lookupSuffix = "_cod";
    }
    var sKeyColumnName = string.Format("m{0}{1}", column.Name, lookupSuffix);
    var sMasterJoinColumn = string.Format("mm.{0}", _App.DbProvider.ValidateName(sKeyColumnName));
    var sResultAlias = "_Master_PK_" + sKeyColumnName;

    sColumns = sColumns + string.Format(", \n {0} as {1}", sMasterJoinColumn, _App.DbProvider.ValidateName(sResultAlias));
   }

   return nNestedSelect;
  }

  /// <summary>
  /// Pairs keys by position: mm.m&lt;from&gt;[_cod] = t.&lt;to&gt;, joined with "and"; Int keys on
  /// SQL Server are compared as nvarchar(MAX) on both sides. toKeys needs at least fromKeys.Count
  /// entries.
  /// </summary>
  string CreateLinkConstraint(MDBColumns fromKeys, MDBColumns toKeys)
  {
   string sConstraint = string.Empty;
   for (int i = 0; i < fromKeys.Count; i++)
   {
    var lookupSuffix = "";
    if (!_Context._Simple && fromKeys[i].Lookup != null)
    {
     lookupSuffix = "_cod";
    }
    string sFromCol = string.Format("mm.{0}", _App.DbProvider.ValidateName("m" + fromKeys[i].Name + lookupSuffix));
    string sToCol = string.Format("t.{0}", _App.DbProvider.ValidateName(toKeys[i].Name));
    if (fromKeys[i].DataType == EColumnDataType.Int && _App.TypeProvider == EDbProvider.MSSqlServer)
    {
     sFromCol = string.Format("CONVERT(nvarchar(MAX), {0})", sFromCol);
     sToCol = string.Format("CONVERT(nvarchar(MAX), {0})", sToCol);
    }
    if (sConstraint.Length > 0)
    {
     sConstraint = sConstraint + " and ";
    }
    sConstraint = sConstraint + string.Format(" {0} = {1} \n", sFromCol, sToCol);
   }
   return sConstraint;
  }

  void ManageIxrarixReplaceForLinks(string tblName, ref string sTablesOrig, ref string sTables)
  {
   // The plain aliased link table, "\"T\" as t" or "[T] as t", used when no view is inlined and by
   // GetScriptedQuery on the detail query.
   if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
   {
    sTablesOrig = string.Format("\"{0}\" as t \n", tblName);
   }
   else
   {
    sTablesOrig = string.Format("[{0}] as t \n", tblName);
   }
   _App.DbProvider.ValidateName(sTablesOrig);

   if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.MSSqlServer)
   {
    // Aggiungo il replace sul link anche nel caso di single
    string sQueryScript;
    string keyFilter;
    if (_App.TypeProvider == EDbProvider.PostgreSql)
    {
     sQueryScript = string.Format("SELECT pg_get_viewdef(to_regclass('{0}'))", _App.DbProvider.ValidateName(tblName));
     keyFilter = "'iesreplace'::text = 'iesreplace'::text";
    }
    else
    {
     sQueryScript = string.Format("SELECT OBJECT_DEFINITION(OBJECT_ID(N'{0}'))", _App.DbProvider.ValidateName(tblName));
     keyFilter = "'iesreplace' = 'iesreplace'";
    }
    // sTables becomes "(<view SQL with the filter resolved>) as t" when the definition holds the
    // placeholder. Otherwise, and on SQLite and Access, it is the plain table.
    if (!string.IsNullOrEmpty(_App.db.GetDataSingle<string>(sQueryScript)))
    {
     if (GetScriptFromView(sQueryScript, _Context._Filter, ref sTables, keyFilter))
     {
      sTables = string.Format("({0}) as t \n", sTables);
     }
     else
     {
      sTables = sTablesOrig;
     }
    }
    else
    {
     sTables = sTablesOrig;
    }
   }
   else
   {
    sTables = sTablesOrig;
   }
  }

  /// <summary>
  /// Crea la stringa di ordinamento.
  /// </summary>
  /// <param name="orderColumns">Colonne di ordinamento.</param>
  /// <returns>Stringa ORDER BY.</returns>
  string GetOrderClause(Dictionary<string, bool> orderColumns)
  {
   // No sort columns gives "order by 1", which is mdbkey in the master. Otherwise each entry
   // becomes its "m" alias with ASC or DESC, for example "order by mNAME ASC, mDATE DESC" before
   // name quoting.
   if (orderColumns.Count == 0) { return "order by 1"; }
   // scorro la lista dell'ordinamento e creo la stringa...
   string sOrderClause = string.Empty;
   foreach (KeyValuePair<string, bool> p in orderColumns)
   {
    if (sOrderClause.Length > 0)
    {
     sOrderClause += ", ";
    }
    sOrderClause = sOrderClause + _App.DbProvider.ValidateName("m" + p.Key);
    sOrderClause += (p.Value ? " ASC" : " DESC");
   }
   return "order by " + sOrderClause;
  }

  /// <summary>
  /// Crea la clasule di selezione della query del master
  /// </summary>
  string FilterMasterQuery(string tblName)
  {
   // Replaces each quoted occurrence of the master table name with m: "[orders].QTY > 5" gives
   // "where m.QTY > 5 \n". Unquoted references are left as written.
   string where = string.Empty;
   if ((_Context._Filter != null) && (_Context._Filter.Length != 0))
   {
    string qTblName;
    if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
    {
     qTblName = string.Format("\"{0}\"", tblName);
    }
    else
    {
     qTblName = string.Format("[{0}]", tblName);
    }
    string sIntermedio = _Context._Filter.Replace(qTblName, "m");
    where = string.Format("where {0} \n", sIntermedio);
   }
   return where;
  }

  /// <summary>
  /// Costruisce la query base master e poi viene inglobata dalla classica report manager
  /// </summary>
  void AssembleMasterQueries(string sWhereMaster, string sColumns, string sTables, string sOrderClause, string sLimitRows, string sJoins, int iLimit, bool bIsReadOnly, int iNJoinsForAccess, ref string _MasterQuery, ref string _MasterQueryForLink)
  {
   // ricavo where dal filtro
   string sWhere = sWhereMaster;

   // Anything from "order by" onward in the filter is cut off for the link tail only; _MasterQuery
   // keeps the full WHERE.
   int iPos = sWhere.ToLower().IndexOf("order by");
   if (iPos > -1)
   {
    sWhere = sWhere.Substring(0, iPos);
   }

   // gestione numero massimo di righe da visualizzare.
   if (!bIsReadOnly && iLimit < 0)
   {
    if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
    {
     sLimitRows = "limit 10 ";
    }
    else
    {
     sLimitRows = "top 10 ";
    }
   }

   // PostgreSQL/SQLite master: select, from, joins, where, order, limit. The tail carries ORDER BY
   // and limit only when a limit exists.
   if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
   {
    _MasterQuery = string.Format("select {0} \nfrom {1} {2} {3} {4} {5}", sColumns, sTables, (sJoins != "") ? sJoins + "\n" : "", sWhereMaster, sOrderClause, string.IsNullOrEmpty(sLimitRows) ? "" : "\n" + sLimitRows);
    _MasterQueryForLink = string.Format(" \nfrom {0} {1} {2} {3}", sTables, sWhere, string.IsNullOrEmpty(sLimitRows) ? "" : sOrderClause, string.IsNullOrEmpty(sLimitRows) ? "" : "\n" + sLimitRows);
   }
   else
   {
    // On Access, each bracketed alias in ORDER BY is replaced by the text before " as " on its
    // line in sColumns: with "m.[NAME] as [mNAME]", "[mNAME] ASC" becomes "m.[NAME]  ASC". idx
    // then skips past the inserted text.
    if (_App.DbProvider.DbProvider == EDbProvider.MSAccess)
    {
     // patch per l'uso del filtro dinamico in access
     // il filtro è posto con i nomi colonna fissi
     for (int idx = sOrderClause.IndexOf('['); idx != -1; idx = sOrderClause.IndexOf('[', idx + 1))
     {
      // cerco il parametro in Order By
      int iEnd = sOrderClause.IndexOf(']', idx) + 1;
      string scolParam = sOrderClause.Substring(idx, iEnd - idx);

      // ricerco nella query generata da dove parte il parametro andando a ritroso
      int i = sColumns.IndexOf(scolParam) - 4;
      int j = i;
      while (sColumns[j] != '\n')
      {
       j--;
      }
      // prendo il parametro intero riga per riga
      string scol2 = sColumns.Substring(j + 1, i - j);

      // sostituisco nel Filter
      sOrderClause = sOrderClause.Replace(scolParam, scol2);
      idx += scol2.Length - scolParam.Length;

     }
     _MasterQueryForLink = string.Format(" \nfrom {0} {1} {2}", sTables, sWhere, string.IsNullOrEmpty(sLimitRows) ? "" : sOrderClause);
     // One "(" per Access lookup join, matching the ")" each join appended.
     for (int i = 0; i < iNJoinsForAccess; i++)
     {
      sTables = "(" + sTables;
     }
    }
    else
    {
     _MasterQueryForLink = string.Format(" \nfrom {0} {1} {2}", sTables, sWhere, string.IsNullOrEmpty(sLimitRows) ? "" : sOrderClause);
    }

    // SQL Server/Access master: select TOP n, columns, from, joins, where, order.
    _MasterQuery = string.Format("select {0}{1} \nfrom {2} {3} {4} {5}", sLimitRows, sColumns, sTables, (!string.IsNullOrEmpty(sJoins) ? sJoins + "\n" : ""), sWhereMaster, sOrderClause);
   }
  }

  // NOOB: link table filter
  string FilterLinkQuery(MDBLink link)
  {
   // The link's own filter is always kept. A per-link entry in _LinkFilters wins over the single
   // _LinkFilter. Both give " WHERE <link> AND <runtime>", either one alone gives " WHERE <it>",
   // and neither gives "".
   string sLinkFilter = string.Empty;
   string sLinkFilterFromClass = string.Empty;
   if (!string.IsNullOrEmpty(link.Filter))
   {
    // NOOB: dal member
    sLinkFilterFromClass = link.Filter;
   }
   // se ho un filtro multiplo utilizzo quello
   var sLinkFilterFromFilterObject = _Context._LinkFilters == null ? null : MDBExtensions.GetValueIfExist(_Context._LinkFilters, link.Name);
   if (!string.IsNullOrEmpty(sLinkFilterFromFilterObject))
   {
    sLinkFilter = sLinkFilterFromFilterObject;
   }
   // se no utilizzo il filtro legacy
   else if (!string.IsNullOrEmpty(_Context._LinkFilter))
   {
    sLinkFilter = _Context._LinkFilter;
   }

   string sWhereDetail = string.Empty;
   if (!string.IsNullOrEmpty(sLinkFilterFromClass))
   {
    sWhereDetail = " WHERE " + sLinkFilterFromClass;
    if (!string.IsNullOrEmpty(sLinkFilter))
    {
     sWhereDetail += " AND " + sLinkFilter;
    }
   }
   else if (!string.IsNullOrEmpty(sLinkFilter))
   {
    sWhereDetail = " WHERE " + sLinkFilter;
   }
   return sWhereDetail;
  }

  // fa l'assemblaggio della query relativa di un link
  string AssembleLinkQuery(string _MasterQueryForLink, string sColumns, string sTables, string constraint, string sWhereDetail, string sLimitRows, string sJoins, int iNJoinsForAccess)
  {
   // PostgreSQL/SQLite: select columns from the link table, its joins, inner join (master keys
   // query) as mm on the constraint, then the link WHERE and the limit.
   if (sJoins != "")
   {
    sJoins += "\n";
   }
   // Assemblaggio della query SQL
   _MasterQueryForLink = _MasterQueryForLink.TrimEnd('\n', '\t', ' ');
   string sDetailQueryLink;
   if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
   {
    sDetailQueryLink = string.Format("select {0} \nfrom {1} {2} inner join \n ({3}) as mm \n on {4} {5} {6}", sColumns, sTables, sJoins, _MasterQueryForLink, constraint, (sWhereDetail != null) ? sWhereDetail : string.Empty, sLimitRows);
   }
   else
   {
    string cleanupTable = string.Empty;
    if (_App.DbProvider.DbProvider == EDbProvider.MSAccess)
    {
     for (int i = 0; i < iNJoinsForAccess; i++)
     {
      sTables = "(" + sTables;
     }

     // Access needs the master subquery in parentheses and one "(" prefix per lookup join.
     _MasterQueryForLink = "(" + _MasterQueryForLink + ")";
    }
    else if (_App.DbProvider.DbProvider == EDbProvider.MSSqlServer)
    {
     // On SQL Server the master keys query is first copied into a # table named with a fresh GUID
     // (32 hex digits) in the same batch, and the detail query joins that table as mm.
     string masterQueryTable = _App.db.ValidateName($"#temp_master_{Guid.NewGuid().ToString("N")}");
     cleanupTable = string.Format("select * \ninto {0} \nfrom ({1}) as mm;\n", masterQueryTable, _MasterQueryForLink);
     _MasterQueryForLink = masterQueryTable;
    }

    sDetailQueryLink = string.Format("{0}select {1}{2} \nfrom {3} {4} inner join \n {5} as mm \n on {6} {7}", cleanupTable, sLimitRows, sColumns.Replace(" [tt", "[t"), sTables, sJoins, _MasterQueryForLink, constraint, (sWhereDetail != null) ? sWhereDetail : string.Empty);
   }

   // Leading and trailing newlines, tabs and spaces are trimmed from the finished query.
   return sDetailQueryLink.Trim('\n', '\t', ' ');
  }

  void AddLinkTableToDataset(string sDetailQueryLink, bool first, MDBLinks links, string sCurrentLinkName)
  {
   // creo la tabella di dati dei link....
   DataTable dtLink = GetReportTableData(sDetailQueryLink);
   // NOOB: uso un nome specifico per identificare se è la tabella dei link univoca oppure se rappresenta un link
   if (first && links[0] != null && links[0].Name == sCurrentLinkName)
   {
    dtLink.TableName = "_DetailLink";
   }
   else
   {
    dtLink.TableName = "_DetailLink_" + sCurrentLinkName;
   }

   _DataSet.Tables.Add(dtLink);
  }

  void SetDatasetRelationsForLink(MDBColumns fromKeys, MDBColumns toKeys, MDBLinks links, string sCurrentLinkName, MDBColumns masterTableKeys, bool first)
  {
   // Relazione tecnica tra una chiave esterna di una tabella e la chiave primaria di un'altra
   DataColumn[] pcoldtl = new DataColumn[(fromKeys.Count + masterTableKeys.Count)];
   DataColumn[] ccoldtl = new DataColumn[(toKeys.Count + masterTableKeys.Count)];
   
   for (int i = 0; i < fromKeys.Count; i++)
   {
    string fromKeyColumnLookupSuffix = "";
    if (!_Context._Simple && fromKeys[i].Lookup != null)
    {
     fromKeyColumnLookupSuffix = "_cod";
    }
    string toKeyColumnLookupSuffix = "";
    if (!_Context._Simple && toKeys[i].Lookup != null)
    {
     toKeyColumnLookupSuffix = "_cod";
    }

    pcoldtl[i] = _DataSet.Tables[0].Columns[string.Format("m{0}{1}", fromKeys[i].Name, fromKeyColumnLookupSuffix)];
    // NOOB: ci potenziamo con la prima tabella
    if (first && links[0] != null && links[0].Name == sCurrentLinkName)
    {
     ccoldtl[i] = _DataSet.Tables["_DetailLink"].Columns[string.Format("t{0}{1}", toKeys[i].Name, toKeyColumnLookupSuffix)];
     if (ccoldtl[i] == null)
     {
      // The first link falls back to the column name without the "t" prefix and throws when
      // neither exists; other links have no fallback.
      ccoldtl[i] = _DataSet.Tables["_DetailLink"].Columns[string.Format("{0}{1}", toKeys[i].Name, toKeyColumnLookupSuffix)];
     }
     if (ccoldtl[i] == null)
     {
      throw new Exception("Debug: Il campo '" + toKeys[i].Name + "' non è gestito");
     }
    }
    else
    {
     ccoldtl[i] = _DataSet.Tables["_DetailLink_" + sCurrentLinkName].Columns[string.Format("t{0}{1}", toKeys[i].Name, toKeyColumnLookupSuffix)];
    }
   }

   int nKeys = fromKeys.Count;

   for (int i = 0; i < masterTableKeys.Count; i++)
   {
    string lookupSuffix = "";
    if (!_Context._Simple && masterTableKeys[i].Lookup != null)
    {
     lookupSuffix = "_cod";
    }
    var CurrentColumnname = "m" + masterTableKeys[i].Name + lookupSuffix;
    pcoldtl[nKeys + i] = _DataSet.Tables[0].Columns[CurrentColumnname];
    //=============fine parte della chiave di collegamento============
    string currentLinkTableName = first && links[0] != null && links[0].Name == sCurrentLinkName ? "_DetailLink" : "_DetailLink_" + sCurrentLinkName;
    ccoldtl[nKeys + i] = _DataSet.Tables[currentLinkTableName].Columns["_Master_PK_" + CurrentColumnname];
   }


   // NOOB: ci potenziamo con la prima tabella
   if (first && links[0] != null && links[0].Name == sCurrentLinkName)
   {
    // Relation names start with a space, " DetailsLink (_DetailLink)" or " DetailsLink
    // (_DetailLink_<name>)"; CreateReportSheet builds DataMember from them. createConstraints is
    // false.
    _DataSet.Relations.Add(" DetailsLink (_DetailLink)", pcoldtl, ccoldtl, false);
   }
   else
   {
    _DataSet.Relations.Add(" DetailsLink (_DetailLink_" + sCurrentLinkName + ")", pcoldtl, ccoldtl, false);
   }
  }
  
  void AddDocCatToQuery()
  {
   // Documents are loaded only when Layout is greater than 0.
   if (_Context._Layout > 0)
   {
    string sDocPath;
    // NOOB: mssql non supporta || per concatenare stringhe
    if (_App.TypeProvider == EDbProvider.MSSqlServer)
    {
     // The path is alias path (or "" when null) + original path + original name; SQL Server uses
     // ISNULL and +, PostgreSQL/SQLite CASE and ||, Access IIF.
     sDocPath = "convert(nvarchar(MAX),  ISNULL(dda.PATH, '') + dd.ORIGINAL_PATH) + convert(nvarchar(MAX),dd.ORIGINAL_NAME) as path, ";
     sDocPath += "convert(nvarchar(MAX), dd.STORED_NAME) as webName";
    }
    else if (_App.TypeProvider == EDbProvider.PostgreSql || _App.TypeProvider == EDbProvider.SQLite)
    {
     sDocPath = string.Format(" CASE WHEN dda.{0} IS NULL THEN '' ELSE dda.{0} END || dd.{1} || dd.{2} as path, ", _App.DbProvider.ValidateName("PATH"), _App.DbProvider.ValidateName("ORIGINAL_PATH"), _App.DbProvider.ValidateName("ORIGINAL_NAME"));
     sDocPath += string.Format("dd.{0} as webName", _App.DbProvider.ValidateName("STORED_NAME"));
    }
    else
    {
     sDocPath = " IIF(dda.PATH IS NULL, '', dda.PATH) + dd.ORIGINAL_PATH + dd.ORIGINAL_NAME as path, ";
     sDocPath += "dd.STORED_NAME as webName";
    }
    // Documents inner-join their alias; the UNION adds a row with ID −1 and an empty PATH, so
    // documents with alias −1 still match. Categories are left-joined for the category filter.
    _ReportQuery = string.Format("SELECT dd.{0}, {1} FROM (({2} AS dd INNER JOIN (SELECT {3}, {4} FROM {5} UNION SELECT -1 AS {3}, '' AS {4} FROM {2}) AS dda ON dd.{6}=dda.{3}) LEFT JOIN {7} AS ddc ON dd.{3}=ddc.{8}) ",
       _App.DbProvider.ValidateName("DOC_KEY"),
       sDocPath,
       _App.DbProvider.ValidateName("$$DOCCAT_DOCUMENTS"),
       _App.DbProvider.ValidateName("ID"),
       _App.DbProvider.ValidateName("PATH"),
       _App.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_ALIASES"),
       _App.DbProvider.ValidateName("ALIAS_ID"),
       _App.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS"),
       _App.DbProvider.ValidateName("DOCUMENT_ID"));
    // fine variazione dovuta a mssql
    string sSubreportWhereExpr = CreateSubreportWhereExpr();
    _ReportQuery += sSubreportWhereExpr;
    DataTable dtDocCat = GetReportTableData(_ReportQuery);
    _DataSet.Tables.Add(dtDocCat);
    DataColumn[] pColDoc = new DataColumn[1];
    DataColumn[] cColDoc = new DataColumn[1];
    // Each document row joins its master row where DOC_KEY equals mdbkey, for example
    // "ORDERS!123"; the documents table is the last one added.
    pColDoc[0] = _DataSet.Tables[0].Columns["mdbkey"];
    cColDoc[0] = _DataSet.Tables[_DataSet.Tables.Count - 1].Columns["DOC_KEY"];
    _DataSet.Relations.Add(" DetailsDoc (_detailDoc)", pColDoc, cColDoc, false);
   }
  }

  void InitMDBColumns()
  {
   // recupera la classe e va ad impostare i valori di type e array
   MDBClass mdbClass = _App.GetClass(_Context._ClassCode);

   // Entries with a group function are skipped; the others take label, type, length, lookup data,
   // group and key flag from the class column of the same name.
   foreach (MDBRMColumn column in _Context._ClassColumns)
   {
    // skippo i campi calcolati
    if (column._GroupFunc == null || column._GroupFunc.Length <= 0)
    {
     string sName = column._Name;
     MDBColumn mdbColumn = mdbClass.GetColumns()[sName];

     column._Label = (mdbColumn.Description != null ? (mdbColumn.Description.Length > 0 ? mdbColumn.Description : mdbColumn.Name) : mdbColumn.Name); // il Label in un campo vuoto equivale al nome del campo
     column._DataType = mdbColumn.DataType;
     column._Length = mdbColumn.Length;

     // Sincronizzo la label
     if (mdbColumn.Label != null && column._CustomLabel != null && column._CustomLabel.Length == 0)
     {
      // The custom label is filled from the column's Label only while it is blank.
      column._CustomLabel = mdbColumn.Label;
     }

     // ora gestisco il Lookup
     if (_Context._Simple == false && mdbColumn.Lookup != null)
     {
      column._IsLookup = true;
      column._IsMultiSelect = mdbColumn.VisualizationType == EColumnVisualizationType.TagBox;
      // A lookup without a query uses its template when it is parametric, with "[*" turned into
      // "m.[" (for example "[*CODE]" becomes "m.[CODE]"). Otherwise the lookup is turned off and a
      // localized error is shown.
      if (mdbColumn.Lookup.Query == null)
       if (mdbColumn.Lookup.IsParametric)

       {
        column._Lookup = mdbColumn.Lookup.TemplateQuery;
        column._Lookup = column._Lookup.Replace("[*", "m.[");
       }
       else
       {
        column._IsLookup = false;
        MessageBox.Show(string.Format(_Localizer["fmt_errore_campo_lookup"], _Context._ClassCode, column._Name));
       }
      else
      {
       column._Lookup = mdbColumn.Lookup.Query;
      }
     }
     else
     {
      column._IsLookup = false;
      column._IsMultiSelect = false;
     }

     // verifico gruppo appartenenza
     column._VGName = mdbColumn.GroupName;

     // controllo se fa parte della chiave
     column._IsKey = (mdbClass.GetKeyColumns()[sName] != null);
    }
   }
  }

  /// <summary>
  /// Same refresh for link columns, read from link.ToTable. Unknown names are skipped, lookups
  /// always take Lookup.Query, and _IsKey is always false.
  /// </summary>
  void InitMDBLinks(MDBLink link)
  {
   // recupera la classe e va ad impostare i valori di type e array
   foreach (MDBRMColumn column in _Context._LinkColumns)
   {
    // skippo i campi calcolati
    if (column._GroupFunc == null || column._GroupFunc.Length <= 0)
    {
     string sName = column._Name;
     MDBColumn mdbColumn = link.ToTable.GetColumns()[sName];
     if (mdbColumn != null)
     {
      column._Label = (mdbColumn.Description != null ? (mdbColumn.Description.Length > 0 ? mdbColumn.Description : mdbColumn.Name) : mdbColumn.Name);
      column._DataType = mdbColumn.DataType;
      column._Length = mdbColumn.Length;
      // Sincronizzo la label
      if (mdbColumn.Label != null && column._CustomLabel.Length == 0)
      {
       column._CustomLabel = mdbColumn.Label;
      }
      // ora gestisco il Lookup
      if (_Context._Simple == false && mdbColumn.Lookup != null)
      {
       column._IsLookup = true;
       column._IsMultiSelect = mdbColumn.VisualizationType == EColumnVisualizationType.TagBox;
       column._Lookup = mdbColumn.Lookup.Query;
      }
      else
      {
       column._IsLookup = false;
       column._IsMultiSelect = false;
      }
      // verifico gruppo appartenenza
      column._VGName = mdbColumn.GroupName;
      // controllo se fa parte della chiave
      column._IsKey = false;
     }
    }
   }
  }

  /// <summary>
  /// Crea la clausola where che filtra i documenti dei subreport selezionati
  /// </summary>
  /// <returns></returns>
  string CreateSubreportWhereExpr()
  {
   // Starts with DOC_KEY LIKE '<table>!%', the mdbkey prefix of the master table. Each subreport
   // adds a TYPE_ID test, a CATEGORY_ID test or both, when the id is greater than 1: the first
   // with "and", later ones with "or". Ids of 0 or 1 add nothing.
   string sWhereClause;
   string sTableName;
   if (_Context._Simple)
   {
    sTableName = _App.GetTable(_Context._TableName).Name;
   }
   else
   {
    sTableName = _App.GetClass(_Context._ClassCode).Table.Name;
   }

   sWhereClause = string.Format(" where ((dd.{0}) Like '{1}!%')", _App.DbProvider.ValidateName("DOC_KEY"), sTableName);
   for (int i = 0; i < _Context._Subreport.Count; i++)
   {
    string sConj = "and";
    if (i > 0)
    {
     sConj = "or";
    }
    string sConditionType = null;
    string sConditionCategory = null;
    int n = _Context._Subreport[i]._TypeId;
    if (n > 1)
    {
     sConditionType = string.Format("dd.{0} = {1}", _App.DbProvider.ValidateName("TYPE_ID"), n);
    }
    n = _Context._Subreport[i]._CategoryId;
    if (n > 1)
    {
     // aggiunto anche mssql dato il bug di mssql sulla categoria che non accetta il like mentre invece accetta il = come postgre
     sConditionCategory = string.Format("ddc.{0} = {1}", _App.DbProvider.ValidateName("CATEGORY_ID"), n);
    }
    if (sConditionType != null && sConditionCategory != null)
    {
     sConditionType = string.Format("{0} and {1}", sConditionType, sConditionCategory);
    }
    else if (sConditionType == null && sConditionCategory != null)
    {
     sConditionType = sConditionCategory;
    }
    else if (sConditionType == null && sConditionCategory == null)
    {
     continue;
    }

    sWhereClause = String.Format("{0} {1} {2} ", sWhereClause, sConj, sConditionType);
   }
   return sWhereClause;
  }

  public void ReadReportRecord()
  {
   // Clears every column list, the links and the sort columns, and resets the simple and query
   // flags before loading.
   _Context._TableColumns.Clear();
   _Context._ClassColumns.Clear();
   _Context._LinkColumns.Clear();
   _Context._dcLink.Clear();
   _Context._SortColumns.Clear();

   _Context._Simple = false;
   _Context._IsOnQuery = false;

   // With no id the columns come from Context._ClassCode's class: every non-image column, marked
   // used, with lookup and multi-select flags from the visualization type.
   if (_ReportId == -1)
   {
    // aggiunta delle colonne di base della tabella
    foreach (MDBColumn column in _App.GetClass(_Context._ClassCode).GetColumns())
    {
     //Esclusione immagini nelle query, causa problemi SQL
     if (column.DataType != EColumnDataType.Image)//definizione è = 8
     {
      MDBRMColumn rmColumn = new MDBRMColumn();
      rmColumn._Name = rmColumn._ColumnName = column.Name;
      rmColumn._Label =
          rmColumn._CustomLabel = (column.Description != null ? (column.Description.Length > 0 ? column.Description : column.Name) : column.Name);
      rmColumn._DSName = string.Format("m{0}", rmColumn._Name);
      rmColumn._IsUsed = true;
      rmColumn._IsLookup = column.VisualizationType == EColumnVisualizationType.ComboBox;
      rmColumn._IsMultiSelect = column.VisualizationType == EColumnVisualizationType.TagBox;

      _Context._ClassColumns.Add(rmColumn);
     }
    }
   }
   else
   {
    // lettura delle caratteristiche direttamente da record...
    MDBReport reportObj = MDBReports.GetReport(_App, _ReportId);
    // A stored record sets the simple flag, then the table name or the class code, then name,
    // description, layout XML and layout flag.
    _Context._Simple = reportObj.Simple;

    _Context._Enabled = reportObj.Enabled;
    _Context._Standard = reportObj.Standard;
    _Context._Codice = reportObj.Codice;
    _Context._Note = reportObj.Note;

    if (_Context._Simple)
    {
     _Context._TableName = reportObj.Table.Name;
    }
    else
    {
     _Context._ClassCode = reportObj.Class.Code;
    }

    if (reportObj.Link != null)
    {
     _Context._LinkName = reportObj.Link.Name;
    }

    _Context._ProjectName = reportObj.Name;
    _Context._Description = reportObj.Description;
    _Context._StreamedReport = reportObj.Report;
    _Context._Layout = reportObj.Layout;

    foreach (MDBColumn column in reportObj.Columns)
    {
     if (column != null && string.IsNullOrEmpty(column.Name) == false)
     {
      MDBRMColumn rmColumn = new MDBRMColumn();
      rmColumn._Name = rmColumn._ColumnName = column.Name;
      rmColumn._DSName = string.Format("m{0}", rmColumn._Name);
      rmColumn._Label =
          rmColumn._CustomLabel = (column.Description != null ? (column.Description.Length > 0 ? column.Description : column.Name) : column.Name); // il Label in un campo vuoto equivale al nome del campo
      rmColumn._IsUsed = true;
      rmColumn._IsLookup = column.VisualizationType == EColumnVisualizationType.ComboBox;
      rmColumn._IsMultiSelect = column.VisualizationType == EColumnVisualizationType.TagBox;
      if (_Context._Simple)
      {
       _Context._TableColumns.Add(rmColumn);
      }
      else
      {
       _Context._ClassColumns.Add(rmColumn);
      }
     }
    }

    // A stored sort expression is copied only when it is non-empty, so an empty one keeps
    // Context's previous value.
    if (!string.IsNullOrEmpty(reportObj.SortExpression))
    {
     _Context._SortExpression = reportObj.SortExpression;
    }

    {
     // The link selections are rebuilt as "t" entries, all used, and replace Context._dcLink with
     // a new dictionary.
     Dictionary<MDBLink, List<MDBRMColumn>> l_link = new Dictionary<MDBLink, List<MDBRMColumn>>();
     // Aggiunta delle sottobande in caso di documentazione legata al report
     foreach (KeyValuePair<MDBLink, List<MDBColumn>> p in reportObj.dcLink)
     {
      List<MDBRMColumn> col = new List<MDBRMColumn>();
      foreach (MDBColumn column in p.Value)
      {
       MDBRMColumn rmColumn = new MDBRMColumn();
       rmColumn._Name = rmColumn._ColumnName = column.Name;
       rmColumn._Label =
           rmColumn._CustomLabel = (column.Description != null ? (column.Description.Length > 0 ? column.Description : column.Name) : column.Name); // il Label in un campo vuoto equivale al nome del campo
       rmColumn._DSName = string.Format("t{0}", column.Name);
       rmColumn._IsUsed = true;

       col.Add(rmColumn);
      }
      l_link.Add(p.Key, col);
     }
     _Context._dcLink = l_link;
    }
   }
  }

  /// <summary>
  /// Installs a ReportCommandHandler bound to this Report, so save, save-as and close go through
  /// SaveReport. It then applies the REMOTEAPP command visibility and watches state changes.
  /// </summary>
  void OnDesignerLoaded(object sender, EventArgs e)
  {
   XRDesignPanel designPanel = ((XRDesignForm)sender).ActiveDesignPanel;
   ICommandHandler handler = new ReportCommandHandler(designPanel, this, _lcUtils);
   designPanel.AddCommandHandler(handler);
   ViewSaveButton(designPanel);

   designPanel.ReportStateChanged += designPanel_ReportStateChanged;
  }

  void designPanel_ReportStateChanged(object sender, ReportStateEventArgs e)
  {
   // For a new report, the Opened state becomes Changed, so the designer treats it as unsaved and
   // closing offers to save.
   if (_IsNewReport && e.ReportState == DevExpress.XtraReports.UserDesigner.ReportState.Opened)
   {
    var designPanel = ((XRDesignPanel)sender);
    designPanel.ReportState = DevExpress.XtraReports.UserDesigner.ReportState.Changed;
   }
  }
  #region Handler for standard commands

  /// <summary>
  /// Handles only SaveFile, SaveFileAs and Closing; CanHandleCommand sends every other command to
  /// the next handler. It uses the outer Report's private members directly.
  /// </summary>
  public class ReportCommandHandler : ICommandHandler
  {
   readonly XRDesignPanel _Panel;
   readonly MDBApplication _App;
   readonly Context _Context;
   readonly Report _Report;
   readonly Localizer _Localizer;
   readonly Licence.Utils _LCUtils;

   /// <summary>
   /// Proxies the outer Report's field, so the insert/update choice and the id returned by
   /// SaveReport stay shared.
   /// </summary>
   int _ReportId
   {
    get => _Report._ReportId;
    set => _Report._ReportId = value;
   }

   /// <summary>
   /// Remembered so that SaveAs can tell it runs inside Closing and cancel the close when its
   /// wizard is cancelled.
   /// </summary>
   ReportCommand _Command;

   public ReportCommandHandler(XRDesignPanel a_Panel,  Report a_Report, Licence.Utils a_LCUtils)
   {
    _Panel = a_Panel;
    _Report = a_Report;
    _App = a_Report._App;
    _Context = a_Report._Context;
    _Localizer = a_Report._Localizer;
    _LCUtils = a_LCUtils;
   }

   /// <summary>
   /// SaveFile updates a stored report and asks for properties on a new one; SaveFileAs always
   /// saves as new; Closing goes to Exit.
   /// </summary>
   public void HandleCommand(ReportCommand command, object[] args)
   {
    _Command = command;
    if (command == ReportCommand.SaveFile && _ReportId != -1)
    {
     Save();
     return;
    }
    if (command == ReportCommand.SaveFile && _ReportId == -1)
    {
     SaveAs(args);
     return;
    }
    if (command == ReportCommand.SaveFileAs)
    {
     SaveAs(args, true);
     return;
    }
    if (command == ReportCommand.Closing)
    {
     Exit(args);
     return;
    }
   }
   public bool CanHandleCommand(ReportCommand command, ref bool useNextHandler)
   {
    // This handler can handle the command if the command is in the handled commands list.
    useNextHandler = !(command == ReportCommand.SaveFile ||
    command == ReportCommand.SaveFileAs ||
    command == ReportCommand.Closing);

    // If useNextHandler is false, the command is handled and the next handler is not invoked.
    return !useNextHandler;
   }
   /// <summary>
   /// Returns silently for an existing report not marked Changed, or for any Saved state. Otherwise
   /// it asks: Cancel keeps the designer open, Yes saves, No closes without saving.
   /// </summary>
   void Exit(object[] args)
   {
    // Show SaveAs window if the report has unsaved changes, otherwise no action
    if ((_Panel.ReportState != DevExpress.XtraReports.UserDesigner.ReportState.Changed &&
        _Report._IsNewReport == false) ||
        _Panel.ReportState == DevExpress.XtraReports.UserDesigner.ReportState.Saved)
    {
     return;
    }

    var messageBoxAnswer = MessageBox.Show(_Localizer["q_modifiche_vuoi_salvare"], _Localizer["Salva"], MessageBoxButtons.YesNoCancel);

    if (messageBoxAnswer == DialogResult.Cancel)
    {
     Cancel(args);
     return;
    }
    else if (messageBoxAnswer == DialogResult.Yes)
    {
     if (_ReportId != -1)
     {
      Save();
     }
     else
     {
      SaveAs(args);
     }
    }
   }
   /// <summary>
   /// Standard reports need a valid login and the Admin module, otherwise nothing happens. The
   /// designer's layout is written as XML into Context, history is turned off, the record is saved
   /// and the panel is marked Saved.
   /// </summary>
   void Save()
   {
    if (_Context._Standard)
    {
     if (_LCUtils.IsLoginOk() == false || _LCUtils.IsModuleEnabled("Admin") == false)
     {
      return;
     }
    }

    MemoryStream ms = new MemoryStream();
    _Panel.Report.SaveLayoutToXml(ms);
    ms.Position = 0;
    StreamReader sr = new StreamReader(ms);
    _Context._StreamedReport = sr.ReadToEnd();
    _Context._SaveHistory = false;
    sr.Close();

    _ReportId = _Report.SaveReport();
    _Panel.ReportState = DevExpress.XtraReports.UserDesigner.ReportState.Saved;
   }

   /// <summary>
   /// Same gate and layout capture as Save. asNewReport sets the id to -1 so SaveReport inserts. A
   /// cancelled wizard restores the old id and, during Closing, cancels the close.
   /// </summary>
   void SaveAs(object[] args, bool asNewReport = false)
   {
    if (_Context._Standard)
    {
     if (_LCUtils.IsLoginOk() == false || _LCUtils.IsModuleEnabled("Admin") == false)
     {
      return;
     }
    }

    MemoryStream ms = new MemoryStream();
    _Panel.Report.SaveLayoutToXml(ms);
    ms.Position = 0;
    StreamReader sr = new StreamReader(ms);
    _Context._StreamedReport = sr.ReadToEnd();
    sr.Close();

    var tmpReportId = _ReportId;

    if (asNewReport)
    {
     _ReportId = -1;
    }

    WizardSheet wz = new WizardSheet(_App, _Context, _Localizer);

    wz.Pages.Add(new ReportPropertiesPage(_LCUtils, _ReportId != -1, true, false));
    wz.Pages.Add(new SaveToHistoryPage(_ReportId != -1, false));

    wz.Text = _Localizer["Salva"];
    var wzResult = wz.ShowDialog();

    if (wzResult == DialogResult.Cancel)
    {
     _ReportId = tmpReportId;

     if (_Command == ReportCommand.Closing)
     {
      Cancel(args);
     }
    }
    else
    {
     _ReportId = _Report.SaveReport();
     _Panel.ReportState = DevExpress.XtraReports.UserDesigner.ReportState.Saved;
    }
    // Workaround per impostare il flag di layout inizializzato a true su SaveAs
    // non tramite lo specifico page
    wz.Pages[0].m_layOutOk = true;
   }

   /// <summary>
   /// The Closing command's args carry a CancelEventArgs at index 1; setting Cancel keeps the
   /// designer open.
   /// </summary>
   static void Cancel(object[] args)
   {
    ((CancelEventArgs)args[1]).Cancel = true;
   }
  }
  #endregion

  /// <summary>
  /// Only suppresses finalization; the report, DataSet and adapter held in fields are not disposed
  /// here.
  /// </summary>
  public void Dispose()
  {
   GC.SuppressFinalize(this);
  }

  // Apertura Reports salvati (recuperati) da Versions
  // per distinguere il flusso da quello di reportid
  // quest'istruzione inizializza _Context in base alla versione selezionata
  public void ReadReportVersionRecord(MDBReportVersion a_ReportVersion)
  {
   // Loads Context from a saved version as ReadReportRecord does for a record, with
   // description-or-name labels. It leaves _IsOnQuery, _LinkName and _SortExpression untouched.
   _Context._TableColumns.Clear();
   _Context._ClassColumns.Clear();
   _Context._LinkColumns.Clear();
   _Context._dcLink.Clear();
   _Context._SortColumns.Clear();

   _Context._Simple = a_ReportVersion.Simple;

   _Context._Enabled = a_ReportVersion.Enabled;
   _Context._Standard = a_ReportVersion.Standard;
   _Context._Codice = a_ReportVersion.Codice;
   _Context._Note = a_ReportVersion.Note;

   if (_Context._Simple)
   {
    _Context._TableName = a_ReportVersion.Table.Name;
   }
   else
   {
    _Context._ClassCode = a_ReportVersion.Class.Code;
   }

   _Context._ProjectName = a_ReportVersion.Name;
   _Context._Description = a_ReportVersion.Description;
   _Context._StreamedReport = a_ReportVersion.Report;
   _Context._Layout = a_ReportVersion.Layout;

   foreach (MDBColumn column in a_ReportVersion.Columns)
   {
    if (column != null && string.IsNullOrEmpty(column.Name) == false)
    {
     MDBRMColumn rmColumn = new MDBRMColumn();
     rmColumn._Name = rmColumn._ColumnName = column.Name;
     rmColumn._DSName = string.Format("m{0}", rmColumn._Name);
     rmColumn._Label =
         rmColumn._CustomLabel = (!string.IsNullOrEmpty(column.Description) ? (column.Description) : column.Name);
     rmColumn._IsUsed = true;
     rmColumn._IsLookup = column.VisualizationType == EColumnVisualizationType.ComboBox;
     rmColumn._IsMultiSelect = column.VisualizationType == EColumnVisualizationType.TagBox;
     if (_Context._Simple)
     {
      _Context._TableColumns.Add(rmColumn);
     }
     else
     {
      _Context._ClassColumns.Add(rmColumn);
     }
    }
   }

   {
    Dictionary<MDBLink, List<MDBRMColumn>> l_link = new Dictionary<MDBLink, List<MDBRMColumn>>();
    // Aggiunta delle sottobande in caso di documentazione legata al report
    foreach (KeyValuePair<MDBLink, List<MDBColumn>> p in a_ReportVersion.dcLink)
    {
     List<MDBRMColumn> col = new List<MDBRMColumn>();

     foreach (MDBColumn column in p.Value)
     {
      MDBRMColumn rmColumn = new MDBRMColumn();
      rmColumn._Name = rmColumn._ColumnName = column.Name;
      rmColumn._Label =
          rmColumn._CustomLabel = (!string.IsNullOrEmpty(column.Description) ? column.Description : column.Name);
      rmColumn._DSName = string.Format("t{0}", column.Name);
      rmColumn._IsUsed = true;

      col.Add(rmColumn);
     }
     l_link.Add(p.Key, col);
    }
    _Context._dcLink = l_link;
   }
  }

  // apre il report senza finestra di dialogo
  public void RunReportVersion(MDBReportVersion a_ReportVersion, int a_iLimit = -1)
  {
   // The caller's class code is restored at the end, and by CheckReportContent on an early exit.
   string sPreviousClassCode = _Context._ClassCode;
   // codice shared con OpenEditorForReportVersion

   if (a_ReportVersion.IsOnQuery)
   {
    // Query versions take their queries from the report's current query records through ReportID;
    // the layout and fields come from the version.
    ReadReportVersionOnQueryData(a_ReportVersion);

    if (!CreateReportOnQueryDataSet())
    {
     return;
    }

    if (!CheckReportContent(sPreviousClassCode))
    {
     return;
    }
   }
   else
   {
    ReadReportVersionRecord(a_ReportVersion);

    if (!CheckReportContent(sPreviousClassCode))
    {
     return;
    }

    // Read-only query with an optional row limit, then always the stored layout in a preview.
    CreateReportQuery(true, a_iLimit);
   }

   CreateReportFromStream();
   ShowReport(true);
   // end codice shared con OpenEditorForReportVersion

   _Context._ClassCode = sPreviousClassCode;
  }

  /// <summary>
  /// Same loading as RunReportVersion, but the stored layout opens in a designer with saving
  /// hidden.
  /// </summary>
  public void OpenEditorForReportVersion(MDBReportVersion a_ReportVersion, int a_iLimit = -1)
  {
   string sPreviousClassCode = _Context._ClassCode;

   if (a_ReportVersion.IsOnQuery)
   {
    ReadReportVersionOnQueryData(a_ReportVersion);

    if (!CreateReportOnQueryDataSet())
    {
     return;
    }

    if (!CheckReportContent(sPreviousClassCode))
    {
     return;
    }
   }
   else
   {
    ReadReportVersionRecord(a_ReportVersion);

    if (!CheckReportContent(sPreviousClassCode))
    {
     return;
    }

    CreateReportQuery(true, a_iLimit);
   }

   OpenDesignerForReportVersion();
   _Context._ClassCode = sPreviousClassCode;
  }

  #region Versions services

  /// <summary>
  /// Copies the version's fields into Context; CreateReportOnQueryDataSet then sets the query flag.
  /// </summary>
  void ReadReportVersionOnQueryData(MDBReportVersion a_ReportVersion)
  {
   _Context._ReportQueries = new MDBReportQueries(_App, a_ReportVersion.ReportID);

   _Context._Simple = a_ReportVersion.Simple;
   _Context._ProjectName = a_ReportVersion.Name;
   _Context._Description = a_ReportVersion.Description;
   _Context._StreamedReport = a_ReportVersion.Report;
   _Context._Layout = a_ReportVersion.Layout;
   _Context._Enabled = a_ReportVersion.Enabled;
   _Context._Standard = a_ReportVersion.Standard;
   _Context._Codice = a_ReportVersion.Codice;
   _Context._Note = a_ReportVersion.Note;
  }

  bool CheckReportContent(string a_sPreviousClassCode)
  {
   // A null, empty or whitespace-only layout counts as missing: a message is shown, the class code
   // is restored and false is returned.
   if (string.IsNullOrWhiteSpace(_Context._StreamedReport))
   {
    MessageBox.Show(_Localizer["errore_manca_parte_grafica"]);
    _Context._ClassCode = a_sPreviousClassCode;
    return false;
   }

   return true;
  }

  /// <summary>
  /// Save and cancel handlers that call DoNothing, plus hidden save, open, close, new, wizard, cut
  /// and paste commands, turn the version designer into a view-only editor.
  /// </summary>
  void OnDesignerLoadedForReportVersion(object sender, EventArgs e)
  {
   XRDesignPanel designPanel = ((XRDesignForm)sender).ActiveDesignPanel;
   ICommandHandler saveHandler = new SaveCommandHandler(DoNothing);
   designPanel.AddCommandHandler(saveHandler);
   ICommandHandler exitHandler = new CancelCommandHandler(DoNothing);
   designPanel.AddCommandHandler(exitHandler);

   // Nasconde tutto il resto
   designPanel.SetCommandVisibility(ReportCommand.SaveFile, CommandVisibility.None);
   designPanel.SetCommandVisibility(ReportCommand.SaveFileAs, CommandVisibility.None);
   designPanel.SetCommandVisibility(ReportCommand.OpenFile, CommandVisibility.None);
   designPanel.SetCommandVisibility(ReportCommand.Closing, CommandVisibility.None);
   designPanel.SetCommandVisibility(ReportCommand.NewReportWizard, CommandVisibility.None);
   designPanel.SetCommandVisibility(ReportCommand.ReportWizard, CommandVisibility.None);
   designPanel.SetCommandVisibility(ReportCommand.Editor_Cut, CommandVisibility.None);
   designPanel.SetCommandVisibility(ReportCommand.Editor_Paste, CommandVisibility.None);
   designPanel.SetCommandVisibility(ReportCommand.NewReport, CommandVisibility.None);

  }

  public void DoNothing(ReportCommand command)
  {
  }

  /// <summary>
  /// Unlike EditReportFromStream, layout load errors are not caught here, and _Report is used as
  /// soon as it is loaded.
  /// </summary>
  public void OpenDesignerForReportVersion()
  {
   // Allocazione dell'ambiente di progetto (Designer Surface).  
   XRDesignForm xrDesignPanel = new XRDesignForm();

   using (StreamWriter sw = new StreamWriter(new MemoryStream()))
   {
    sw.Write(_Context._StreamedReport);
    sw.Flush();
    DeserializationSettings.InvokeTrusted(() => { _Report = DevExpress.XtraReports.UI.XtraReport.FromStream(sw.BaseStream, true); });

   }

   _Report.DataAdapter = _daMaster;
   _Report.DataMember = _DataSet.Tables[0].ToString();
   _Report.DataSource = _DataSet;

   xrDesignPanel.OpenReport(_Report);
   xrDesignPanel.Load += OnDesignerLoadedForReportVersion;
   xrDesignPanel.ShowDialog();
  }
  #endregion
  /// <summary>
  /// Runs the query through the ADO.NET adapter for the active provider on DbProvider's connection
  /// and fills a new, unnamed DataTable; callers set the name. Fill opens and closes the connection
  /// itself when it is closed. Any other provider throws NotImplementedException.
  /// </summary>
  public DataTable GetReportTableData(string query)
  {
   var dataTable = new DataTable();

   switch (_App.DbProvider.DbProvider)
   {
    case EDbProvider.PostgreSql:
     using (var da = new NpgsqlDataAdapter(query, ((NpgsqlConnection)_App.DbProvider.Connection)))
     {
      da.Fill(dataTable);
     }
     break;
    case EDbProvider.SQLite:
     using (var da = new System.Data.SQLite.SQLiteDataAdapter(query, ((System.Data.SQLite.SQLiteConnection)_App.DbProvider.Connection)))
     {
      da.Fill(dataTable);
     }
     break;
    case EDbProvider.MSAccess:
     using (var da = new OleDbDataAdapter(query, ((OleDbConnection)_App.DbProvider.Connection)))
     {
      da.Fill(dataTable);
     }
     break;
    case EDbProvider.MSSqlServer:
     using (var da = new SqlDataAdapter(query, ((SqlConnection)_App.DbProvider.Connection)))
     {
      da.Fill(dataTable);
     }
     break;
    default:
     throw new NotImplementedException();
   }

   return dataTable;
  }
 }
}
