/*
 * Loads report definitions from the "$$Reports" table into a collection, optionally restricted by
 * a SQL filter that is either built from a class code or supplied by the caller. Load keeps only
 * rows whose flags qualify, wraps each one in an MDBReport, and records per-row failures in a text
 * log returned by GetErrors instead of stopping. GetReport reads a single report by ID without
 * building a collection. Lookups go by ID, by exact name, or by class code ignoring case, and each
 * report is keyed by its ID as a string.
 */
using System;
using System.Data;
using System.Linq;
using TelneVia.DbProviderModels;

namespace TelneVia
{
    public class MDBReports : MDBCollection<MDBReport>
    {
    private MDBApplication m_Application;
    /// <summary>
    /// Collects one block per row that failed to load, each block preceded by a dashed separator
    /// line.
    /// </summary>
    private string errors = "";
    #region constructor and loader
    /// <summary>
    /// Initializes a new instance of the Reports class.
    /// </summary>
    public MDBReports(MDBApplication a_Application)
    {
      // A null filter loads every row that passes the flag checks in Load.
      Load(a_Application, null);
    }

    public string GetErrors()
    {
      return this.errors;
    }
    /// <summary>
    /// Initializes a new instance of the Reports class.
    /// </summary>
    /// <param name="a_Application"></param>
    /// <param name="a_sClassCode"></param>
    public MDBReports(MDBApplication a_Application, string a_sClassCode)
    {
      // The filter compares the ClassCode column with the given code, so only reports of that
      // class are considered.
      string l_sClassFilter = String.Format("{0}={1}", a_Application.DbProvider.ValidateName("ClassCode"), a_Application.DbProvider.ValidateValue(a_sClassCode));
      Load(a_Application, l_sClassFilter);
    }
    /// <summary>
    /// Initializes a new instance of the Reports class.
    /// </summary>
    public MDBReports(MDBApplication a_Application, string[] a_sFilter)
    {
      // Only the first element is used as the filter. An empty array throws
      // IndexOutOfRangeException before anything is loaded.
      Load(a_Application, a_sFilter[0]);
    }
    /// <summary>
    /// Loads the reports matching the filter.
    /// </summary>
    private void Load(MDBApplication a_Application, string a_sFilter)
    {
      m_Application = a_Application;

      try
      {
				GetData_Par rets = new GetData_Par();
				rets.Fields = new string[] { 
					"ID", 
					"Name", 
					"Description", 
					"ClassCode", 
					"Layout", 
					"PrintOrientation", 
					"Columns", 
					"LinkName", 
					"LinkColumns", 
					"DefaultWeb", 
					"Filter", 
					"ParentID", 
					"Errore", 
					"ID_MODULO", 
					"Simple", 
					"TableName", 
					"SortExpression", 
					"Enabled", 
					"Standard",
					"is_on_query",
					"Codice",
					"note"
				};
				rets.Filter = a_sFilter;
				MDBTable t =new  MDBTable(m_Application,"$$Reports",false);
				t.Fill(rets);
				foreach (DataRow row in t.Rows)
        {
          try
          {
            // A row is kept when is_on_query is true; or Simple is null and ClassCode is set; or
            // Simple is false and ClassCode is set; or Simple is true and TableName is set. For
            // example, Simple true with a null TableName is skipped unless is_on_query is true. A
            // flag column holding a non-boolean value makes its cast throw, and the inner catch
            // records that.
            if (
							row["is_on_query"]!= DBNull.Value && (bool)row["is_on_query"]
							|| (row["Simple"] == DBNull.Value && row["ClassCode"] != DBNull.Value) 
							|| (row["Simple"] != DBNull.Value &&
									((!(bool)row["Simple"] && row["ClassCode"] != DBNull.Value) || 
										((bool)row["Simple"] && row["TableName"] != DBNull.Value)
									)
								)
						)
            {
              this.Add(new MDBReport(m_Application, row));
            }
          }
          catch (Exception e)
          {
            // A bad row or a failing MDBReport constructor only adds its text to errors, and the
            // loop continues with the next row.
            Exception myExcp = new MDBException("[MDBReports]: Impossibile leggere il report dal database.\n", e);
            errors += "------------------------------------------------\n" + myExcp.ToString() + "\n";
          }
        }
      }
      catch (Exception e)
      {
        // Failures outside the per-row handling, such as the table read itself, are rethrown
        // wrapped, with the original as inner exception.
        throw new MDBException("[MDBReports]: can't read Reports from database", e);
      }
    }
    public static MDBReport GetReport(MDBApplication a_Application, int a_iIDReport)
    {
			// Selects the same columns as Load, matched on ID. Unlike Load, no flag checks are
			// applied, and only the first returned row is used.
			string l_sSQL = String.Format(
				@"SELECT {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16}, {17}, {18}, {19}, {20}, {21} FROM {22} WHERE {23} = {24}",
				a_Application.DbProvider.ValidateName("ID"),
				a_Application.DbProvider.ValidateName("Name"),
				a_Application.DbProvider.ValidateName("Description"),
				a_Application.DbProvider.ValidateName("ClassCode"),
				a_Application.DbProvider.ValidateName("Layout"),
				a_Application.DbProvider.ValidateName("PrintOrientation"),
				a_Application.DbProvider.ValidateName("Columns"),
				a_Application.DbProvider.ValidateName("LinkName"),
				a_Application.DbProvider.ValidateName("LinkColumns"),
				a_Application.DbProvider.ValidateName("DefaultWeb"),
				a_Application.DbProvider.ValidateName("Filter"),
				a_Application.DbProvider.ValidateName("ParentID"),
				a_Application.DbProvider.ValidateName("Errore"),
				a_Application.DbProvider.ValidateName("ID_MODULO"),
				a_Application.DbProvider.ValidateName("Simple"),
				a_Application.DbProvider.ValidateName("TableName"),
				a_Application.DbProvider.ValidateName("SortExpression"),
				a_Application.DbProvider.ValidateName("Enabled"),
				a_Application.DbProvider.ValidateName("Standard"),
				a_Application.DbProvider.ValidateName("is_on_query"),
				a_Application.DbProvider.ValidateName("Codice"),
				a_Application.DbProvider.ValidateName("note"),
				a_Application.DbProvider.ValidateName("$$Reports"),
				a_Application.DbProvider.ValidateName("ID"),
				a_Application.DbProvider.ValidateValue(a_iIDReport));
			DataTable rp=a_Application.DbProvider.GetTableData(l_sSQL);
      if (rp.Rows.Count == 0)
      {
        return null;
      }
      return new MDBReport(a_Application, rp.Rows[0]);
    }

    protected string GetClassCodeProperty(MDBReport a_Report)
    {
      // A report without a class yields an empty code, so Find with an empty string matches such
      // reports.
      return (a_Report.Class != null) ? a_Report.Class.Code : string.Empty;
    }
    protected int GetIdProperty(MDBReport a_Report)
    {
      return a_Report.ID;
    }
    #endregion

    #region Public Function's
    /// <summary>
    /// Gets the application the reports belong to.
    /// </summary>
    public MDBApplication Application
    {
      get
      {
        return this.m_Application;
      }
    }
    /// <summary>
    /// Restituisce il report con l'ID indicato.
    /// </summary>
    /// <returns>Il report trovato, oppure null.</returns>
    public MDBReport GetItemByID(int a_nReportID)
    {
      return Find(a_nReportID);
    }
    /// <summary>
    /// Restituisce il report con il nome indicato.
    /// </summary>
    /// <returns>Il report trovato, oppure null.</returns>
    public MDBReport GetItemByName(string a_sReportName)
    {
        // The comparison is exact and case-sensitive. The first match wins on duplicates, and
        // FirstOrDefault gives null when no name matches.
        return this.FirstOrDefault<MDBReport>(p => p.Name == a_sReportName);
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Cerca il report con l'ID indicato.
    /// </summary>
    /// <returns></returns>
    internal MDBReport Find(int a_nReportID)
    {
      return Find(new Predicate<MDBReport>(
                    delegate(MDBReport report)
                    {
                      if (a_nReportID == GetIdProperty(report))
                      {
                        return true;
                      }
                      return false;
                    }));
    }
    /// <summary>
    /// Restituisce il report con il codice di classe indicato.
    /// </summary>
    /// <returns></returns>
    public MDBReport this[string a_sCode]
    {
      get
      {
        // Looks up by class code, not by the ID string the collection is keyed on.
        return Find(a_sCode);
      }
    }
    /// <summary>
    /// Cerca il report con il codice di classe indicato, senza distinguere maiuscole e minuscole.
    /// </summary>
    /// <returns></returns>
    internal MDBReport Find(string a_sCode)
    {
      return Find(new Predicate<MDBReport>(
                    delegate(MDBReport report)
                    {
                      // With ignoreCase true, "abc" matches a class code of "ABC".
                      if (String.Compare(a_sCode, GetClassCodeProperty(report), true) == 0)
                      {
                        return true;
                      }
                      return false;
                    }));
    }
    #endregion

    #region Private members
    /// <summary>
    /// Restituisce l'ID del report usato come chiave.
    /// </summary>
    /// <param name="a_Element">Il report.</param>
    /// <returns>L'ID del report come stringa.</returns>
    protected override string GetIndexingProperty(MDBReport a_Element)
    {
      // An ID of 42 gives the key "42".
      return a_Element.ID.ToString();
    }
    #endregion
    #region MyRegion
    public void Clear()
    {
      // Only the base items are cleared; m_Application and errors keep their values.
      base.Clear();
    }

    #endregion
  }
}
