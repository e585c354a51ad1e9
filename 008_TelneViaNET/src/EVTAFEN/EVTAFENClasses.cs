using System;
using System.Data;

using System.Threading.Tasks;
using Dapper;

namespace TelneVia
{
/// <summary>
/// Summary description for EVTAFENClasses.
/// </summary>
public class EVTAFENClasses : MDBCollection<EVTAFENClass>
{
	//Variables
    private EVTAFENApplication m_Application;

	/// <summary>
	/// Initializes a new instance of the <see cref="EVTAFENClasses"/> class.
	/// </summary>
	public EVTAFENClasses()
	{
	}

    private async Task LoadAllAsync(EVTAFENApplication a_Application, bool p_sync)
	{
		try
		{
			// Must be set first, because the Application property used below returns this field.
			m_Application= a_Application;

			// Rows are read in OrderNumber order, and the collection keeps that order.
			string l_strSql = string.Format("select * from {0} order by {1}",
				a_Application.Vn("$$Lista"),
				a_Application.Vn("OrderNumber"));

			DataTable tabella;
            // The sync path never awaits, so the task is already complete when LoadAll blocks on
            // GetResult.
            if(p_sync)
            {
                tabella = Application.DbProvider.GetTableData(l_strSql);
            }
            else
            {
                tabella = await Application.DbProvider.GetTableDataAsync(l_strSql);
            }

            foreach (DataRow r in tabella.Rows)
			{
				EVTAFENClass l_newField = new EVTAFENClass(a_Application,r);
				
				// Classes whose Table is null are not added.
				if (l_newField.Table != null)
				{
					this.Add(l_newField);
				}
			}

            return;
        }
         catch(Exception exc)
		{
			throw new EVTAFENException(this,"EVTAFENClasses reading error.", exc);
        }
    }

    public Task LoadAllAsync(EVTAFENApplication a_Application)
    {
        return LoadAllAsync(a_Application, false);
    }

    public void LoadAll(EVTAFENApplication a_Application)
    {
        //sync mode
        LoadAllAsync(a_Application, true).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Gets the indexing property.
    /// </summary>
    /// <param name="a_Class">A_ class.</param>
    /// <returns></returns>
    protected override string GetIndexingProperty(EVTAFENClass a_Class)
	{
		return a_Class.Code;
	}

	#region properties

	/// <summary>
	/// Gets the application.
	/// </summary>
	/// <value>The application.</value>
	public EVTAFENApplication Application
	{
		get
		{
			return m_Application;
		}
	}

    /// <summary>
    /// Gets the <see cref="EVTAFENClass"/> with the specified a_s code.
    /// </summary>
    public new EVTAFENClass this[string a_sCode]
	{
		get
		{
			return base[a_sCode];
		}
	}
		#endregion

		#region private methods

    /// <summary>
    /// Linear search by code. Returns -1 when the code is absent.
    /// </summary>
    internal int IndexByCode(string a_sCode)
	{
		for(int i=0;i<this.Count;i++)
		{
			if(a_sCode == this[i].Code)
				return i;
		}
		return -1;
	}
		#endregion //methods
	}
}
