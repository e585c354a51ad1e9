/*
 * Holds the mutable state of one report session: the class, table and link columns, filters, sort
 * order and flags that the report views read and write. Initialize must run first: it resets that
 * state and loads the parameter and query helpers from the application. Column lists should be
 * filled before a sort expression is set, because SetSortExpression keeps only names found in
 * those lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using LicenseCheckerClientNET;
using TelneVia;

namespace MelviNix;

[ComVisible(false)]
public class Context
{
  public bool _IsReadOnly;
  public int _Layout;
  public bool _SaveHistory;
  public bool _Simple;
  public bool _IsOnQuery;
  public bool _Standard;

  public bool _IgnoreParameters;
  public MDBReportParameters _ReportParameters;
  public MDBReportQueries _ReportQueries;

  public string _ClassCode = "";
  public List<MDBRMColumn> _ClassColumns = new List<MDBRMColumn>();
  public string _TableName = "";
  public string _srvCode = "";
  public string _LinkName = "";
  public List<MDBRMColumn> _LinkColumns = new List<MDBRMColumn>();
  public string _ProjectName = "";
  public List<MDBRMSubreportItem> _Subreport = new List<MDBRMSubreportItem>();
  public string _Description = "";
  public string _Filter = "";
  public string _LinkFilter = "";
  public string _StreamedReport = "";
  public string _Constraint = "";
  private string _SortExpressionString = "";
  public bool _FromAcad = true;
  public string _VersionName = "";
  public List<MDBRMColumn> _TableColumns = new List<MDBRMColumn>();
  public Dictionary<string, bool> _SortColumns = new Dictionary<string, bool>();
  public Dictionary<MDBLink, List<MDBRMColumn>> _dcLink = new Dictionary<MDBLink, List<MDBRMColumn>>();

  public bool _Enabled = true;
  public string _Codice = "";
  public string _Note = "";

  public bool _AskForParameterValues = true;
  public bool _AskForReportSections = true;
  public List<int> _HiddenSections = new List<int>();
  public Dictionary<string, string> _LinkFilters = new Dictionary<string, string>();
  public Dictionary<int, string> _CurrentSessionFilters = new Dictionary<int, string>();

  /// <summary>
  /// Reading returns the raw text last stored; writing goes through SetSortExpression, which also
  /// rebuilds _SortColumns.
  /// </summary>
  public string _SortExpression
  {
    get => _SortExpressionString;
    set => SetSortExpression(value);
  }

  /// <summary>
  /// Resets the session before each report run. Fields it does not assign, such as _LinkFilter,
  /// _srvCode, _Enabled, _Codice and _Note, keep their values across calls.
  /// </summary>
  public void Initialize(MDBApplication a_Application)
  {
    _ClassColumns.Clear();
    _TableColumns.Clear();
    _LinkColumns.Clear();
    _Subreport.Clear();
    _SortColumns.Clear();
    _FromAcad = true;
    _ClassCode = "";
    _TableName = "";
    _LinkName = "";
    _ProjectName = "";
    _Description = "";
    _Filter = "";
    _dcLink.Clear();
    _StreamedReport = "";
    _Constraint = "";
    _IsReadOnly = false;
    _Layout = 0;
    _SaveHistory = false;
    _Simple = false;
    _IsOnQuery = false;
    _VersionName = "";
    _SortExpressionString = "";
    _CurrentSessionFilters.Clear();

    // Parameters are used only when the parameters table exists. Without it, nothing is asked and
    // _ReportParameters is not reassigned, so it keeps any earlier instance.
    if (!a_Application.DbProvider.TableExist(MDBReportParameter.ParametersTableName))
    {
      _IgnoreParameters = true;
      _AskForParameterValues = false;
    }
    else
    {
      _IgnoreParameters = false;
      _AskForParameterValues = true;
      _ReportParameters = new MDBReportParameters(a_Application);
    }

    _ReportQueries = new MDBReportQueries(a_Application);
    _AskForReportSections = false;

    _HiddenSections?.Clear();
    _LinkFilters.Clear();
  }

  /// <summary>
  /// Stores the text as given, then rebuilds _SortColumns from its comma-separated items. A null
  /// argument throws at Split, and a name listed twice makes Dictionary.Add throw.
  /// </summary>
  public void SetSortExpression(string a_sSortExpression)
  {
    _SortExpressionString = a_sSortExpression;
    _SortColumns.Clear();
    var sortString = a_sSortExpression.Split(',');
    // The list used for matching depends on _Simple, so set that flag and fill the columns before
    // calling this.
    var c = _Simple ? _TableColumns : _ClassColumns;
    foreach (var t in sortString)
    {
      var colName = t;
      var ascending = true;
      // A trailing "(1)" means descending and "(0)" ascending; an item with no suffix is
      // ascending. Items are not trimmed, so " Name" does not match "Name".
      if (t.EndsWith("(1)"))
      {
        colName = t.Remove(t.Length - 3);
        ascending = false;
      }
      else if (t.EndsWith("(0)"))
      {
        colName = t.Remove(t.Length - 3);
        ascending = true;
      }

      // Example: "Name(1),Area_cod" gives Name→false if Name is a known column, and Area_cod→true
      // even if it is not listed.
      if (c.Any(column => column._ColumnName == colName) || colName.EndsWith("_cod"))
        _SortColumns.Add(colName, ascending);
    }
  }
}
