using System;
using System.Data;

namespace TelneVia
{
	/// <summary>
	/// A multilink is a pair of links created by VIEWs and a table and
	/// used to make realations beetwen several records.
	/// <seealso cref="MDBMultiLinks">MDBMultiLinks</seealso>
	/// </summary>
	public class MDBMultiLink
	{
		public MDBMultiLink()
		{
		}
		
		/// <summary>
		/// Initialize the instance of the class and fill field properties
		/// with values reads from 'a_Row' DataRow object.
		/// </summary>
		/// <param name="a_Application">
		/// MDBApplication object at which user belongs.
		/// </param>
		/// <param name="a_Row">
		/// DataRow object containing field values for current instance.
		/// </param>
		public MDBMultiLink (MDBApplication a_Application, DataRow a_Row)
		{
			m_nID = Convert.ToInt32 (a_Row["ID"].ToString ());
			m_sName = a_Row["Name"].ToString ();
			m_sFromClass = a_Row["FromClass"].ToString ();
			m_sToClass = a_Row["ToClass"].ToString ();
		
			m_sDescription = a_Row["Description"].ToString ();
			m_sLayer = a_Row["Layer"].ToString ();
			
			m_Application = a_Application;
		}


		/// <summary>
		/// This function updates the value of current instance a_sField
		/// to a_Value on the current DBMS.
		/// </summary>
		/// <param name="a_sField">
		/// Field to be updated.
		/// </param>
		/// <param name="a_Value">
		/// New value for the field.
		/// </param>
		private void UpdateField (string a_sField, object a_Value)
		{
			try
			{
				string sWhere = String.Format ("{0}={1}", 
					m_Application.DbProvider.ValidateName("ID"), m_Application.DbProvider.ValidateValue (m_nID));
				m_Application.DbProvider.UpdateField ("$$Multilinks", a_sField, a_Value, sWhere);
			} 
			catch (MDBException e)
			{
				throw new MDBException ("[MDBMultiLink]: can't update field [" + a_sField + "]", e);
			}
			catch (Exception e)
			{
				throw new MDBException ("[MDBMultiLink]: can't update field [" + a_sField + "]", e);
			}
		}

		/// <summary>
		/// Get the name of relational table associated to multilink.
		/// </summary>
		/// <param name="a_sFromTable">
		/// FromClass.Table.Name.
		/// </param>
		/// <param name="a_sToTable">
		/// ToClass.Table.Name.
		/// </param>
		/// <returns></returns>
		private static string RelationalTableName (string a_sFromTable, string a_sToTable)
		{
			return "Rel_" + a_sFromTable + "_" + a_sToTable;
		}

		/// <summary>
		/// Get the name of query associated to multilink relation to ToTable.
		/// </summary>
		/// <param name="a_sFromTable">
		/// FromClass.Table.Name.
		/// </param>
		/// <param name="a_sToTable">
		/// ToClass.Table.Name.
		/// </param>
		/// <returns></returns>
		private static string RelationalToTableQueryName (string a_sFromTable, string a_sToTable)
		{
			return "Q" + RelationalTableName (a_sFromTable, a_sToTable) + "_" + a_sToTable;
		}
		
		/// <summary>
		/// Get the name of query associated to multilink relation to FromTable.
		/// </summary>
		/// <param name="a_sFromTable">
		/// FromClass.Table.Name.
		/// </param>
		/// <param name="a_sToTable">
		/// ToClass.Table.Name.
		/// </param>
		/// <returns></returns>
		private static string FromTableRelationalQueryName (string a_sFromTable, string a_sToTable)
		{
			return "Q" + a_sFromTable + "_" + RelationalTableName (a_sFromTable, a_sToTable);
		}

		/// <summary>
		/// Prepares the view of 'a_sRelationalTableName' joined to 'a_Table':
		/// builds the column list and removes any existing view named
		/// 'a_sRelationalQueryTableName'.
		/// </summary>
		/// <param name="a_Application">
		/// MDByApplication at wich a_Table belongs.
		/// </param>
		/// <param name="a_Table">
		/// MDBTable to be joined to a_sRelationalTableName's table.
		/// </param>
		/// <param name="a_sFields">
		/// String containing comma serparated fields of a_sRelationalTableName's
		/// table to be used in the view
		/// </param>
		/// <param name="a_sFieldsJoined">
		/// 
		/// </param>
		/// <param name="a_sRelationalTableName"></param>
		/// <param name="a_sRelationalQueryTableName"></param>
		/// <returns></returns>
		private static MDBTable CreateRelationalView(
			MDBApplication a_Application, MDBTable a_Table, 
			string a_sFields, string a_sFieldsJoined,
			string a_sRelationalTableName, string a_sRelationalQueryTableName)
		{	
			MDBColumns tcs = a_Table.GetColumns();
			
			string fields = null;
			
			System.Collections.ArrayList lutf = new System.Collections.ArrayList();
			System.Collections.ArrayList ldp = new System.Collections.ArrayList();

			foreach(MDBColumn tc in tcs)
			{	
				string str = null;
				if(tc.VisualizationType == EColumnVisualizationType.ComboBox)
				{
					MDBLookupDataProvider tldp = tc.Lookup.DataProvider;
					lutf.Add(tc.Name);
					ldp.Add(tldp.TemplateQuery);

					str = string.Format ("LDS{0}.DESCRIZIONE AS {1}", (lutf.Count - 1), str);
				}
				
				if(str == null)
				{
					str = "[" + tc.Name + "]";
				}
				
				if(fields == null)
				{
					fields = str;
				}
				else
				{
					fields = fields + "," + str;
				}
			}
			
			string parameters = null;
			for(int i = 0; i < ldp.Count; i++)
			{
				parameters = parameters + string.Format ("({0} AS LDS{1})", ldp[i], i) + ",";
			}
			
			if(parameters != null)
			{
				parameters = "," + parameters.TrimEnd(',');
			}
			
			MDBTable ttScan = a_Application.GetTable(a_sRelationalQueryTableName, false);
			
			if ( ttScan != null )
			{
				ttScan.Delete ();
			}

			return null;
		}

		/// <summary>
		/// Create the MDBLink beetwen a_FromTable and a_ToTable
		/// based on a_RelationalTableColumns.
		/// </summary>
		/// <param name="a_Application">
		/// MDByApplication at wich a_FromTable and a_ToTable belong.
		/// </param>
		/// <param name="a_FromTable">
		/// Master MDBtable for the MDBLink to be created.
		/// </param>
		/// <param name="a_ToTable">
		/// Slave MDBtable for the MDBLink to be created.
		/// </param>
		/// <param name="a_RelationalTableColumns">
		/// MDBColumns of relational table
		/// </param>
		/// <param name="a_bIsFirst">
		/// Is it the front link of the multilink ?
		/// </param>
		/// <returns></returns>
		private static MDBLink CreateAutomaticLink(MDBApplication a_Application, 
			MDBTable a_FromTable, MDBTable a_ToTable, 
			MDBColumns a_RelationalTableColumns, bool a_bIsFirst)
		{
			string sName = "A_" + a_FromTable + a_ToTable;
			MDBLink dLink = a_Application.Links[sName]; 
			if( dLink != null )
			{
				dLink.Delete() ;
			}

			MDBColumns tcs = new MDBColumns(a_Application);

			string q = a_bIsFirst ? "FromClassField" : "ToClassField";
			
			foreach(MDBColumn t in a_RelationalTableColumns)
			{
				if(t.Name.IndexOf (q) != -1)
				{
					tcs.Add(t);
				}
			}

			MDBColumns cs = null;
			
			cs = a_Application.GetClass (a_FromTable.Name).GetKeyColumns ();
			dLink = MDBLink.CreateLink(sName, a_FromTable, cs, a_ToTable, tcs, a_Application);
			
			dLink.Visible = true;
			dLink.HideIfEmpty = true;
			dLink.CopyEnabled = false;
		
			return dLink;
		}

		/// <summary>
		/// Create a new instance of MDBMultiLink
		/// </summary>
		/// <param name="a_Application">
		/// MDByApplication at wich a_FromClass and a_ToClass belong.
		/// </param>
		/// <param name="a_sName">
		/// New multilink name.
		/// </param>
		/// <param name="a_FromClass">
		/// Master class for the multilink to be created.
		/// </param>
		/// <param name="a_ToClass">
		/// Slave class for the multilink to be created.
		/// </param>
		/// <returns></returns>
		public static MDBMultiLink CreateMultiLink (MDBApplication a_Application,
			string a_sName, MDBClass a_FromClass, MDBClass a_ToClass)
		{
			string sFromClass = a_FromClass.Code;
			string sToClass = a_ToClass.Code;
			
			MDBColumns cs = a_FromClass.GetKeyColumns();

			System.Text.StringBuilder fields = new System.Text.StringBuilder ();
			System.Text.StringBuilder fieldsjoined = new System.Text.StringBuilder();
			
			MDBColumns tcs = new MDBColumns (a_Application);
			
			for(int i = 0; i < cs.Count; i++)
			{	
				MDBColumn c = cs[i];
				
				fields.AppendFormat ("FromClassField{0},", i.ToString());
				fieldsjoined.AppendFormat("{0} and ", c.Name);
				
				tcs.Add(new MDBColumn("FromClassField" + i.ToString(), c.DataType, null, c.Length, false));
			}
			
			fields.Remove (fields.Length - 1, 1);
			fieldsjoined.Remove(fieldsjoined.Length - 5, 5);
			
			MDBColumns tes = a_ToClass.GetKeyColumns ();
			System.Text.StringBuilder fields2 = new System.Text.StringBuilder ();
			System.Text.StringBuilder fieldsjoined2 = new System.Text.StringBuilder ();
			
			for(int i = 0; i < tes.Count; i++)
			{
				MDBColumn c = tes[i];
				
				fields2.AppendFormat ("ToClassField{0},", i.ToString());
				fieldsjoined2.AppendFormat("{0} and ", c.Name);

				tcs.Add(new MDBColumn("ToClassField" + i.ToString(), c.DataType, null, c.Length, false));
			}
		
			fields2.Remove (fields2.Length - 1, 1);
			fieldsjoined2.Remove (fieldsjoined2.Length - 5, 5);

			string sFromTable = a_FromClass.Table.Name;
			string sToTable = a_ToClass.Table.Name;
			string srelName = RelationalTableName (sFromTable, sToTable);

			MDBTable rTable = a_Application.GetTable(srelName, false);
			
			if(rTable != null)
			{
				rTable.Delete();
			}
			
			MDBTable.CreateTable (a_Application, srelName, tcs, false);

			MDBTable q1Table = CreateRelationalView(
				a_Application, a_FromClass.Table, 
				fields.ToString(), fieldsjoined.ToString(),
				srelName, RelationalToTableQueryName(sFromTable, sToTable));
			
			MDBTable q2Table = CreateRelationalView(
				a_Application, a_ToClass.Table, 
				fields2.ToString(), fieldsjoined2.ToString(), 
				srelName, FromTableRelationalQueryName(sFromTable, sToTable));
			
			CreateAutomaticLink (a_Application, a_FromClass.Table, q1Table, tcs, true);
			CreateAutomaticLink (a_Application, a_ToClass.Table, q2Table, tcs, false);

			MDBMap tr = new MDBMap ();
			tr.Add ("Name", a_sName);
			tr.Add ("FromClass", sFromClass);
			tr.Add ("ToClass", sToClass);
			a_Application.DbProvider.ExecuteInsert ("$$Multilinks", tr);

			string sSelect = string.Format ("select max({0}) from {1}", a_Application.DbProvider.ValidateName("ID"), a_Application.DbProvider.ValidateName ("$$Multilinks"));
			int nID = Convert.ToInt32 (a_Application.DbProvider.ExecuteScalar (sSelect));

			MDBMultiLink m = new MDBMultiLink ();
			
			m.m_nID = nID;
			m.m_sName = a_sName;
			m.m_sFromClass = sFromClass;
			m.m_sToClass = sToClass;
			m.m_Application = a_Application;
			return m;
		}
		
		/// <summary>
		/// ID of current instance.
		/// </summary>
		public int ID {get{return m_nID;}}
		
		/// <summary>
		/// Name of multilink. Used as identifier on user interface.
		/// </summary>
		public string Name
		{
			get{return m_sName;}
			set
			{
				if (m_sName == value) return;
				
				UpdateField ("Name", value);
				
				m_sName = value;
			}
		}

		/// <summary>
		/// Description for current multilink.
		/// </summary>
		public string Description
		{
			get{return m_sDescription;}
			set
			{
				if (String.Compare (m_sDescription, value, true) == 0) return; 

				UpdateField ("Description", value);
				
				m_sDescription = value;
			}
		}
		
		/// <summary>
		/// Layer code of multilink. Used on GIS to reference a template
		/// to represent multilinks.
		/// </summary>
		public string Layer
		{
			get{return m_sLayer;} 
			set
			{
				if (m_sLayer == value) return;
				
				UpdateField ("Layer", value);
				m_sLayer = value;
			}
		}

		/// <summary>
		/// Return the MDBClass associated to FromClass on m_sFromClass property.
		/// </summary>
		public MDBClass FromClass
		{
			get
			{
				MDBClass cls = m_Application.GetClass (m_sFromClass);
				if (cls == null)
				{	
					throw new MDBException ("[MDBMultiLink]: there aren't class with code '" + m_sFromClass + "'");
				}
				
				return cls;
			}
			set
			{
				string sNewFromClass = value.Code;
				
				if (m_sFromClass == sNewFromClass) return;
				
				UpdateField ("FromClass", sNewFromClass);
				m_sFromClass = sNewFromClass;
			}
		}
		
		/// <summary>
		/// Return the MDBClass associated to ToClass on m_sToClass property.
		/// </summary>
		public MDBClass ToClass
		{
			get
			{
				MDBClass cls = m_Application.GetClass (m_sToClass);
				
				if (cls == null)
				{	
					throw new MDBException ("[MDBMultiLink]: there aren't class with code '" + m_sToClass + "'");
				}
				
				return cls;
			}
			set
			{
				string sNewToClass = value.Code;

				if (m_sToClass == sNewToClass) return;

				UpdateField ("ToClass", sNewToClass);
				m_sToClass = sNewToClass;
			}
		}
		
		/// <summary>
		/// Return the MDBTable associated to FromClass MDBClass.
		/// </summary>
		public MDBTable FromTable
		{
			get{return FromClass.Table;}
		}
		
		/// <summary>
		/// Return the MDBTable associated to ToClass MDBClass.
		/// </summary>
		public MDBTable ToTable
		{
			get{return ToClass.Table;}
		}

		/// <summary>
		/// Get the name of Relational table associated to current multilink.
		/// </summary>
		public MDBTable RelationalTable
		{
			get
			{
				if (FromTable == null) throw new MDBException ("[MDBMultiLink]: 'FromClass' has no table");
				if (ToTable == null) throw new MDBException ("[MDBMultiLink]: 'ToClass' has no table");

				string sTableName = RelationalTableName (FromTable.Name, ToTable.Name);
				return m_Application.GetTable (sTableName, false);
			}
		}

		/// <summary>
		/// Get the name of Relational View on ToTable associated to current multilink.
		/// </summary>
		public MDBTable RelationalToTableQeury
		{
			get
			{
				MDBTable fromTable = FromTable;
				if (fromTable == null) throw new MDBException ("[MDBMultiLink]: 'FromClass' has no table");
				
				MDBTable toTable = ToTable;
				if (toTable == null) throw new MDBException ("[MDBMultiLink]: 'ToClass' has no table");
				
				string sQueryName = RelationalToTableQueryName (fromTable.Name, toTable.Name);
				return m_Application.GetTable (sQueryName, false);
			}
		}
		
		/// <summary>
		/// Get the name of Relational view on FromTable associated to current multilink.
		/// </summary>
		public MDBTable FromTableRelationalQuery
		{
			get
			{
				MDBTable fromTable = FromTable;
				
				if(fromTable == null)
				{
					throw new MDBException("[MDBMultiLink]: 'FromClass' has no table");
				}
				
				MDBTable toTable = ToTable;
				if(toTable == null)
				{
					throw new MDBException("[MDBMultiLink]: 'ToClass' has no table");
				}
				
				string sQueryName = FromTableRelationalQueryName(fromTable.Name, toTable.Name);

				return m_Application.GetTable(sQueryName, false);
			}
		}
		
		private int m_nID;
		private string m_sName;
		private string m_sFromClass;
		private string m_sToClass;
		
		private string m_sDescription;
		private string m_sLayer;
		private MDBApplication m_Application;
	}
}
