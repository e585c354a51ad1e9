/*
 * Starts the reporting application after a license login through Utils and exits quietly if the
 * login fails. If the "Admin" module is enabled, the user types a connection string in
 * ConnStrDialog. Otherwise the connection string comes from the "DATABASES" extra data, which
 * holds description and connection-string pairs separated by '|'; when there are several pairs, a
 * chooser is shown. Both paths end in StartReport.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using LicenseCheckerClientNET;

namespace MelviNix.Test.NET
{
  static class Program
  {
    /// <summary>
    /// The same Utils instance handles login, module checks and extra data, and is also passed to
    /// each MDBReportManagement.
    /// </summary>
    static readonly Utils Utils = new Utils(new LicenseCheckerCommon.Common());

    private struct edDatabase
    {
      public string description;
      public string connectiosString;
    }

    public static void StartReport(string connectionString) 
    { 
      try
      {
        MDBReportManagement rpM = new MDBReportManagement(Utils);
        string sErr = string.Empty;
        string sCurrDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // The messages file is read from the executing assembly's folder. A load error is only
        // displayed, and the report still starts.
        rpM.LoadMessagesFile(Path.Combine(sCurrDir, "MelviNix.NET.msg"), out sErr);
        if (!string.IsNullOrEmpty(sErr))
        {
          MessageBox.Show(sErr, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        rpM.Language = "I";
        rpM.ConnectionString = connectionString;
        // Any exception from setup or ManageReports is caught below and shown as a message box.
        rpM.ManageReports("", "", "", false);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      int dbCnt;
      string dbTxt = "";
      string[] dbList;
      edDatabase actDB;
      List<edDatabase> dbs = new List<edDatabase>();
      string message;
      string app_version = "";

      string product_version = System.Windows.Forms.Application.ProductVersion;
      string app_name = System.Windows.Forms.Application.ProductName;
      string app_company = System.Windows.Forms.Application.CompanyName;
      string app_fullname = System.Reflection.Assembly.GetEntryAssembly().FullName;
      string app_path = System.Reflection.Assembly.GetEntryAssembly().Location;
      int indx = 0;
      char[] sep = { '.' };
      string[] arForVersion = product_version.Split(sep);
      foreach (string s in arForVersion)
      {
        app_version += s;
        indx ++;
        if (indx > 1)
          break;
      }

      string app_description = String.Format("Product name: {0}Version: {1}Company: {2}Full name: {3}Path: {4}", app_name, product_version, app_company, app_fullname, app_path);

      Utils.DoLogin("MelviNix", app_version, app_description);

      if (Utils.IsLoginOk())
      {
        if (Utils.IsModuleEnabled("Admin"))
        {
          Application.Run(new ConnStrDialog());
          return;
        }

        // Carica le connessioni ai database accessibili dall'utente/password indicati
        dbTxt = Utils.GetExtraData("DATABASES");

        if (dbTxt == string.Empty)
        {
          MessageBox.Show("Impossibile ottenere la lista dei database a cui accedere (ED:DATABASES)!", "MelviNix", MessageBoxButtons.OK, MessageBoxIcon.Error);
          Application.Exit();
          return;
        }

        // Items alternate between description and connection string, so "A|cs1|B|cs2" becomes two
        // entries: A with cs1 and B with cs2.
        dbList = dbTxt.Split('|');
        dbCnt = dbList.Length;
        // An odd count, as in "A|cs1|B", leaves an incomplete pair, so the app stops here.
        if ((dbCnt & 1) != 0)
        {
          message = String.Format("Il numero di parametri {0} dei possbili database a cui accedere è errato (dispari) (ED:DATABASES)", dbCnt);
          MessageBox.Show(message);
          return;
        }

        for (indx = 0; indx < (dbCnt - 1); indx += 2)
        {
          actDB.description = dbList[indx];
          actDB.connectiosString = dbList[indx + 1];
          dbs.Add(actDB);
        }
        dbCnt = dbs.Count;

        int dbIndex;
        if (dbCnt > 1)
        {
          DialogResult dlgRes = DialogResult.OK;
          EDSelDB frmSelDB = new EDSelDB();
          for (indx = 0; indx < dbs.Count; indx++)
          {
            // Items are added in list order, so SelectedIndex maps directly to dbs.
            frmSelDB.DB_ComboBox.Items.Add(dbs[indx].description);
          }
          frmSelDB.DB_ComboBox.SelectedItem = frmSelDB.DB_ComboBox.Items[0];
          dlgRes = frmSelDB.ShowDialog();
          if (dlgRes == DialogResult.Cancel)
            return;
          dbIndex = frmSelDB.DB_ComboBox.SelectedIndex;
        }
        else
        {
          dbIndex = 0;
        }
        StartReport(dbs[dbIndex].connectiosString);
      }
      else
      {
        // Uscire dall'applicazione
        return;
      }
    }
  }
}
