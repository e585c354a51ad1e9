using System;
using System.Data;

namespace TelneVia
{
/// <summary>
/// Summary description for EVTAFENClassLayouts.
/// </summary>
public class EVTAFENClassLayouts : MDBCollection<EVTAFENClassLayout>
{
	//Variables
	private EVTAFENApplication m_Application;
	private EVTAFENClass m_Class;
	private bool m_Loaded;

    /// <summary>
    /// Initializes a new instance of the <see cref="EVTAFENClassLayouts" /> class.
    /// </summary>
    /// <param name="a_Application">A_ application.</param>
    /// <param name="a_Class">A_ class.</param>
    public  EVTAFENClassLayouts(EVTAFENApplication a_Application, EVTAFENClass a_Class)
	{
		//set the values to the members
		m_Application = a_Application;
		m_Class = a_Class;

		// m_Loaded is always false on a new instance, so construction always loads from the
		// database.
		if( m_Loaded == false ) 
		{
			this.Load(); 
		}
	}

    private void Load()
	{
		//remove all the elements
		this.Clear();

		//create a string for the groupID filter
		string l_strGroup = string.Empty;
		// Builds a comma-separated list of the current user's group IDs for the IN clause below.
		foreach( EVTAFENUserGroup l_Group in m_Application.CurrentUser.GetGroups())
		{
			l_strGroup = l_strGroup + l_Group.ID.ToString() + ",";
		}
		// remove the last coma
		if( l_strGroup.Length > 0 )
			l_strGroup = l_strGroup.Substring(0,l_strGroup.Length - 1);
		else
			l_strGroup = "NULL";

		//add the layout just for the current user
		EVTAFENTableDataProvider l_DataProvider = this.m_Application.GetTable("$$ClassLayouts",false).DataProvider;

		// Matches the class code plus one of three cases: the user's own rows, rows with user 0
		// for one of the user's groups, or the 0/0 default row. {0} to {2} are filled in below.
		string l_sWhere = "(" + m_Application.DbProvider.ValidateName("ClassCode") + " ={0}) AND ("+
							"( " + m_Application.DbProvider.ValidateName("UserID") + " = {1}) OR ("+
							"( " + m_Application.DbProvider.ValidateName("UserID") + " = 0) AND ("+
							m_Application.DbProvider.ValidateName("GroupID") + " IN ({2}))) OR ("+
							"(" + m_Application.DbProvider.ValidateName("UserID") + " = 0) AND ("+ 
							m_Application.DbProvider.ValidateName("GroupID") + " = 0)" +
							"))";

		l_DataProvider.Filter = string.Format(l_sWhere,m_Application.DbProvider.ValidateValue(this.m_Class.Code),
			                                          this.m_Application.CurrentUser.ID,
			                                          l_strGroup);
		l_DataProvider.Load();

		foreach(DataRow l_Row in l_DataProvider.FilteredDataSource.Rows)
		{
			this.AddNoCheck(new EVTAFENClassLayout(l_Row,m_Application));
		}

		//set the flag to true
		m_Loaded = true;
	}
    /// <summary>
    /// Adds the layout.
    /// </summary>
    /// <param name="ClassCode">The class code.</param>
    /// <param name="UserID">The user ID.</param>
    /// <param name="GroupID">The group ID.</param>
    /// <param name="Tipo">The type.</param>
    /// <param name="Layout">The layout.</param>
    /// <param name="Def">The definition.</param>
    /// <returns></returns>
    public EVTAFENClassLayout AddLayout(string ClassCode, int UserID, int GroupID, string Tipo, string Layout, int Def)
    {
        EVTAFENClassLayout newLayout = new EVTAFENClassLayout(ClassCode, UserID, GroupID, Tipo, Layout, Def, this.m_Application);
        // The constructor throws on a duplicate before Add, so a failed create leaves the
        // collection unchanged.
        base.Add(newLayout);
        return newLayout;
    }
    protected override string GetIndexingProperty(EVTAFENClassLayout p_layout)
	{
		return GetIndexingPropertyValue(p_layout.UserID,p_layout.GroupID);
	}

	/// <summary>
	/// Gets the indexing property value.
	/// </summary>
	/// <param name="userID">The user ID.</param>
	/// <param name="groupID">The group ID.</param>
	/// <returns></returns>
	public string GetIndexingPropertyValue(int userID, int groupID)
	{
		// Key is "code,user,group", for example "code,3,0". GetIndexingProperty uses the same
		// format, so Find works with it.
		return string.Format("{0},{1},{2}",m_Class.Code,userID,groupID);
	}

	#region properties
	/// <summary>
	/// Gets the prefered layout.
	/// </summary>
	/// <returns></returns>
	public EVTAFENClassLayout GetPreferedLayout()
	{
        EVTAFENClassLayout l_Layout = null;
        bool l_bFoundUser = false;

        // The current user's row always wins. Otherwise the last user-0 row in collection order is
        // returned, whether it is a group row or the default. Returns null when the collection is
        // empty.
        foreach (EVTAFENClassLayout layout in this)
		{
			if(layout.UserID == 0 && !l_bFoundUser) l_Layout=layout;
			if(layout.UserID == m_Class.Application.CurrentUser.ID){
				l_Layout=layout;
				l_bFoundUser=true;
			}
		}

		return l_Layout;
	}

	#endregion
	/// <summary>
	/// Gets the <see cref="EVTAFENClassLayout" /> at the specified a_n index.
	/// </summary>
	public new EVTAFENClassLayout this[int a_nIndex]
	{
		get
		{
			try
			{
				return base[a_nIndex] as EVTAFENClassLayout;
			}
			catch(ArgumentOutOfRangeException exc)
			{
				throw new EVTAFENException(this,"this index value is out of range", exc);
			}
		}
	}

	/// <summary>
	/// Gets the <see cref="EVTAFENClassLayout" /> at the specified a_s indexing property.
	/// </summary>
	public new EVTAFENClassLayout this[string a_sIndexingProperty]
	{
		get
		{
			return Find(a_sIndexingProperty);
		}
	}
	/// <summary>
	/// Gets the count.
	/// </summary>
	/// <value>The count.</value>
	public new int Count
	{
		get{return base.Count;}
	}

	#region public methods
	/// <summary>
	/// Removes the layout.
	/// </summary>
	/// <param name="p_userid">The p_userid.</param>
	/// <param name="p_groupid">The p_groupid.</param>
	public void RemoveLayout(int p_userid, int p_groupid)
	{
		//prima cancello il record della classlayout
		string delClaLayoutSql = "delete from [$$ClassLayouts] where UserID=" + p_userid.ToString() + " and GroupID=" + p_groupid.ToString() + " and ClassCode=" + m_Application.DbProvider.ValidateValue(m_Class.Code);
		// The database row goes first, then the in-memory entry found by the same key.
		m_Application.DbProvider.ExecuteCommand(delClaLayoutSql);

		//poi lo cancello anche dall'arraylist
		string index = GetIndexingPropertyValue(p_userid, p_groupid);
		EVTAFENClassLayout l_ClassLayout = Find(index);
		Delete(l_ClassLayout);
	}

	/// <summary>
	/// Updates the layout layout type.
	/// </summary>
	/// <param name="p_userid">The p_userid.</param>
	/// <param name="p_groupid">The p_groupid.</param>
	/// <param name="p_type">The p_type.</param>
	public void UpdateLayoutLayoutType(int p_userid, int p_groupid, string p_type)
    {
        string index = this.GetIndexingPropertyValue(p_userid, p_groupid);
        // The layout must already be in the collection under this key.
        this[index].UpdateLayoutType(p_type);
	}

	/// <summary>
	/// Updates the layout layout.
	/// </summary>
	/// <param name="p_userid">The p_userid.</param>
	/// <param name="p_groupid">The p_groupid.</param>
	/// <param name="p_html">The p_html.</param>
	public void UpdateLayoutLayout(int p_userid, int p_groupid, string p_html)
    {
        string index = GetIndexingPropertyValue(p_userid, p_groupid);
        this[index].UpdateLayoutLayout(p_html);
	}
	#endregion //methods

}
}
