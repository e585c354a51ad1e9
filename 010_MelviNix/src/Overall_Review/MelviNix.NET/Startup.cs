/*
 * Runs one report by id without a UI session and exports it to one file per requested format.
 * InvokeNoTask returns a status code, and Invoke calls it with fixed arguments and returns a
 * greeting.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MelviNix;

public class Startup
{
  /// <summary>
  /// Returns 0 on success, -2 at the first unsupported format (files for earlier formats are
  /// already written), and -1 after showing any exception. A bad connection string leaves the
  /// connection null, so CreateReport throws and the result is -1.
  /// </summary>
  public int InvokeNoTask(int idReport, string sConn, string sPath, string[] formats)
  {
    try
    {
      var reportManagement = new MDBReportManagement();
      reportManagement.Language = "I";
      reportManagement.ConnectionString = sConn;
      reportManagement.CreateReport(idReport, "", new List<string>());
      foreach (var format in formats)
      {
        // The format string itself becomes the extension appended to sPath.
        var fileName = sPath + "." + format;
        if (format.Equals("csv"))
          reportManagement.ExportReportCsv(fileName);
        else if (format.Equals("xls"))
          reportManagement.ExportReportXls(fileName);
        else if (format.Equals("xlsx"))
          reportManagement.ExportReportXlsx(fileName);
        else if (format.Equals("pdf"))
          reportManagement.ExportReportPdf(fileName);
        else
          return -2;
      }
    }
    catch (Exception ex)
    {
      MessageBox.Show(ex.Message, "InvokeNoTask");
      return -1;
    }

    return 0;
  }

  public Task<object> Invoke(object input)
  {
    var path = "c:\\C\\node-js\\XtraReport\\Reports\\Report1";
    var connectionString = "Provider=SQLOLEDB.1;Persist Security Info=True;Data Source=sqltest.example\\sql2014;Initial Catalog=TestAS;Integrated Security=SSPI;";
    var formats = new[] { "pdf" };
    // The status code is ignored, and the greeting is returned either way; a null input throws at
    // ToString.
    InvokeNoTask(1, connectionString, path, formats);
    return Task.FromResult<object>(".NET welcomes MelviNix!!!!" + input.ToString());
  }
}
