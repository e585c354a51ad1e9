using System;
using System.Data;

namespace TelneVia
{
/// <summary>
/// Summary description for EVTAFENClassLayout.
/// </summary>
public class EVTAFENClassLayout
{
	//Variables
	#region Properties

	private EVTAFENApplication m_Application;
	string m_sClassCode = string.Empty;
	int m_iClassLayoutID;
	int m_iUserID;
	int m_iGroupID;
	string m_sLayout = string.Empty;
	string m_sLayoutType = string.Empty;

    #region public methods


	/// <summary>
	/// <para>Summary description for PropName.</para>
	/// </summary>
	public int ID {get{return m_iClassLayoutID;}}		//read-only


	/// <summary>
	/// <para>Summary description for UserID.</para>
	/// </summary>
	public int UserID {get{return m_iUserID;}}		//read-only


	/// <summary>
	/// <para>Summary description for GroupID.</para>
	/// </summary>
	public int GroupID {get{return m_iGroupID;}}		//read-only


	/// <summary>
	/// <para>Summary description for ClassCode.</para>
	/// </summary>
	public string ClassCode {get{return m_sClassCode;}}		//read-only

	/// <summary>
	/// <para>Summary description for Layout.</para>
	/// </summary>
	public string Layout {
		get
		{ return m_sLayout; }
		set
		{
			m_sLayout = value;
			// Writes straight to the row with this ID. The cached field is assigned first and is
			// not restored if the write throws.
			UpdateField("Layout",value);
		}
	}//

	/// <summary>
	/// Gets or sets the layout type.
	/// </summary>
	public string LayoutType {
		get
		{ return m_sLayoutType; }
		set
		{
			m_sLayoutType = value;
			// The database column for LayoutType is named Tipo.
			UpdateField("Tipo", value);
		}
	}//
    #endregion

	#endregion //Variables

	#region Constructor

	/// <summary>
	/// Costruttore
	/// </summary>
	public  EVTAFENClassLayout()
	{
	}

	/// <summary>
	/// Costruttore
	/// </summary>
	/// <param name="p_ClassLayoutID"></param>
	/// <param name="p_application"></param>
	public  EVTAFENClassLayout(string p_ClassLayoutID, EVTAFENApplication p_application)
	{
		this.m_Application = p_application;
		//get the record
		string strQry = string.Empty;
		strQry = strQry + "select * from [$$ClassLayouts] cl where ID =" + this.m_Application.DbProvider.ValidateValue(p_ClassLayoutID);

		// Only the first row is copied. With no row, ID stays 0 and the strings stay empty, so
		// later UpdateField calls target ID 0.
		foreach (DataRow l_row in this.m_Application.DbProvider.GetTableData(strQry).Rows)
		{
            CopyFrom(new EVTAFENClassLayout(l_row, this.m_Application));
            break;
        }
		//now we have the layout for the main form just for the current user
	}
	/// <summary>
	/// Costruttore
	/// </summary>
	/// <param name="p_class"></param>
	public  EVTAFENClassLayout(EVTAFENClass p_class)
	{
		this.m_Application = p_class.Application;
		//get the current user
		int iUserID = this.m_Application.CurrentUser.ID;
		//get the record
		string strQry = string.Empty;
		strQry = strQry + "select cl.*, ";
		// Score that ranks matches: groupid + userid * (highest group ID + 1). With a highest
		// group ID of 9 the multiplier is 10, so user 3 with group 0 scores 30, group 5 with user
		// 0 scores 5, and the 0/0 default scores 0. Any user row outranks every group row.
		strQry = strQry + " cl.groupid + cl.userid*(select max([$$S_groups].ID)+1 from [$$S_groups]) as punteggio";
		strQry = strQry + " from [$$ClassLayouts] cl";
		strQry = strQry + " left join [$$S_Authority] a on cl.groupid=a.groupid ";
		strQry = strQry + " where ";
		strQry = strQry + "\t(a.userid=" + iUserID.ToString() + " \t";
		strQry = strQry + " or";
		strQry = strQry + "\tcl.userid=" + iUserID.ToString() + " ";
		strQry = strQry + " or ";
		strQry = strQry + "\tcl.userid=0 and cl.groupid=0) ";
		strQry = strQry + " and";
		strQry = strQry + "\tcl.classcode=" + this.m_Application.DbProvider.ValidateValue(p_class.Code);
		// Descending order puts the best-scoring match first, and the loop below keeps only that
		// first row.
		strQry = strQry + " order by punteggio desc";

		foreach (DataRow l_row in this.m_Application.DbProvider.GetTableData(strQry).Rows)
		{
            CopyFrom(new EVTAFENClassLayout(l_row, this.m_Application));
            break;
		}
		//now we have the layout for the main form just for the current user
	}
	/// <summary>
	/// Costruttore
	/// </summary>
	/// <param name="p_class"></param>
	/// <param name="p_GroupID"></param>
	/// <param name="p_UserID"></param>
	public  EVTAFENClassLayout(EVTAFENClass p_class, int p_GroupID, int p_UserID)
	{
		this.m_Application = p_class.Application;
        //get the current user
        _ = this.m_Application.CurrentUser.ID;
        //get the record
        string strQry = string.Empty;
		strQry = strQry + "select cl.* ";
		strQry = strQry + " from [$$ClassLayouts] cl";
		strQry = strQry + " where ";
		strQry = strQry + "\tcl.userid=" + p_UserID.ToString() + " ";
		strQry = strQry + " and ";
		strQry = strQry + "\tcl.groupid=" + p_GroupID.ToString() + " ";
		strQry = strQry + " and";
		strQry = strQry + "\tcl.classcode=" + this.m_Application.DbProvider.ValidateValue(p_class.Code);

		// Exact match on user, group and class, with no fallback. With no row, the fields keep
		// their defaults.
		foreach (DataRow l_row in this.m_Application.DbProvider.GetTableData(strQry).Rows)
		{
			CopyFrom(new EVTAFENClassLayout(l_row, this.m_Application));
			break;
		}
		//now we have the layout for the main form just for the current user
	}

	/// <summary>
	/// Costruttore
	/// </summary>
	/// <param name="a_Row"></param>
	/// <param name="a_Application"></param>
	public  EVTAFENClassLayout(DataRow a_Row, EVTAFENApplication a_Application)
	{
		m_Application = a_Application;

		//set row values to class fields
		m_sLayout = a_Row["Layout"].ToString();
		m_sClassCode = a_Row["ClassCode"].ToString();
		m_sLayoutType = a_Row["Tipo"].ToString();
		// ID is parsed from text and must be an integer; a null ID throws here.
		m_iClassLayoutID = Convert.ToInt32(a_Row["ID"].ToString());

		// A null column reads back as an empty string, so user and group stay 0 in that case.
		if (!a_Row["UserID"].ToString().Equals(string.Empty))
		{
			m_iUserID = Convert.ToInt32(a_Row["UserID"].ToString());
		}
		if (!a_Row["GroupID"].ToString().Equals(string.Empty))
		{
			m_iGroupID = Convert.ToInt32(a_Row["GroupID"].ToString());
		}
	}

	/// <summary>
	/// Costruttore
	/// </summary>
	public  EVTAFENClassLayout(string ClassCode, int UserID, int GroupID, string Tipo, string Layout, int Def, EVTAFENApplication a_Application)
    {
        this.m_Application = a_Application;

        //crea testo html predefinito
        if (CreateOnDB(UserID, GroupID, ClassCode, Tipo, Layout, Def) == -1)
        {
            // Thrown only for the duplicate-key case reported by CreateOnDB.
            throw new EVTAFENException("Impossibile creare il layout, esiste già per quella classe, utente, gruppo");
        }
    }
    #region class methods
    /// <summary>
    /// Returns -1 when a layout with the same class code, user and group already exists; otherwise
    /// returns the new ID.
    /// </summary>
    private int CreateOnDB(int UserID, int GroupID, string ClassCode, string Tipo, string Layout, int Def)
    {
        int RetVal = -1;

        EVTAFENTableDataProvider l_ClassLayouts = this.m_Application.GetTable("$$ClassLayouts", false).DataProvider;
        l_ClassLayouts.Filter = string.Format(" ClassCode={0} AND USERID = {1} AND GROUPID ={2} ", this.m_Application.DbProvider.ValidateValue(ClassCode), UserID, GroupID);
        l_ClassLayouts.Load();

        //verifico che non ci siano già layout con la stessa chiave
        if (l_ClassLayouts.Rows.Count > 0)
        {
            //non è valida
            return RetVal;
        }
        else
        {
            EVTAFENTableRow l_NewRecord = l_ClassLayouts.NewRow();
            l_NewRecord["ClassCode"] = ClassCode;
            l_NewRecord["UserID"] = UserID;
            l_NewRecord["GroupID"] = GroupID;
            l_NewRecord["Tipo"] = Tipo;
            l_NewRecord["Layout"] = Layout;
            l_NewRecord["Def"] = Def;
            l_NewRecord.Update();
            // The ID is read from the record only after Update(). The fields are set only on this
            // path, so a rejected insert leaves the instance empty.
            RetVal = m_iClassLayoutID = (int)(l_NewRecord["ID"]);
            m_sClassCode = ClassCode;
            m_iUserID = UserID;
            m_iGroupID = GroupID;
            m_sLayoutType = Tipo;
            m_sLayout = Layout;
        }
        return RetVal;
    }
    /// <summary>
    /// Updates the layout type.
    /// </summary>
    /// <param name="p_type">type is text or html</param>
    public void UpdateLayoutType(string p_type)
    {
        m_sLayoutType = p_type;
        this.UpdateField("Tipo", p_type);
    }

    /// <summary>
    /// Updates the layout.
    /// </summary>
    /// <param name="p_layout"></param>
    public void UpdateLayoutLayout(string p_layout)
    {
        m_sLayout = p_layout;
        this.UpdateField("Layout", p_layout);
    }
    #endregion
    /// <summary>
    /// Copies every field except m_Application, which the caller has already set.
    /// </summary>
    private void CopyFrom(EVTAFENClassLayout p_Source)
    {
        m_sLayout = p_Source.m_sLayout;
        m_sClassCode = p_Source.m_sClassCode;
        m_sLayoutType = p_Source.m_sLayoutType;
        m_iClassLayoutID = p_Source.m_iClassLayoutID;
        m_iUserID = p_Source.m_iUserID;
        m_iGroupID = p_Source.m_iGroupID;
    }
    /// <summary>
    /// Targets the row by m_iClassLayoutID and wraps any failure in an EVTAFENException that names
    /// the field.
    /// </summary>
    private void UpdateField(string p_sField, object p_Value)
	{
		try
		{
			DbBaseProvider l_DbProvider = m_Application.DbProvider;

			string l_sWhere = string.Format("{0}={1}",
				l_DbProvider.ValidateName("ID"),
				l_DbProvider.ValidateValue(m_iClassLayoutID));

			l_DbProvider.UpdateField("$$ClassLayouts", p_sField, p_Value, l_sWhere);
		}
		catch (EVTAFENException exc)
		{
			throw new EVTAFENException("field [" + p_sField + "] updating error.", exc );
		}
        catch (Exception exc)
        {
            throw new EVTAFENException("field [" + p_sField + "] updating error.", exc);
        }
    }
	#endregion //methods
}
}
