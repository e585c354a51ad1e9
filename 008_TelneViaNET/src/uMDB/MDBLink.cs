/*
 * Represents one join definition between two tables, mirrored from a row of the $$Links table.
 * Instances come from a DataRow read by MDBLinks or from CreateLink, which inserts a new CLDA row
 * and adds the link to the application's Links. Each setter first compares with the current value,
 * writes that one column through UpdateField keyed by the current link name, and only then changes
 * the in-memory field, so a failed write leaves the object unchanged. MDB_Links describes the same
 * table's columns by attributes.
 */
using System;
using System.Data;

namespace TelneVia
{
	/// <summary>
	/// Metadati per descrivere un Join fra due classi
	/// </summary> 
	public class MDBLink
	{		
		private string m_sName;
		private string m_sFromTable;
		private string m_sFromFields;
		private string m_sToTable;
		private string m_sToFields;
		private string m_sFilter;
		private string m_sDescription;
		private string m_sNote;
		private bool m_bVisible;
		private bool m_bCopyEnabled;
		private bool m_bHideIfEmpty;
		private int m_nCalculationOrder;
		private MDBApplication m_Application;
		
		private MDBLink(){}
		/// <summary>
		/// Text columns are read with ToString, so a DBNull value becomes an empty string; flags
		/// and the order go through the MDBUtilities converters.
		/// </summary>
		internal MDBLink(MDBApplication a_Application, DataRow a_Row)
		{
			m_sName = a_Row["LinkName"].ToString();
			m_sFromTable = a_Row["FromTable"].ToString();
			m_sFromFields = a_Row["FromFields"].ToString();
			m_sToTable = a_Row["ToTable"].ToString();
			m_sToFields = a_Row["ToFields"].ToString();
			m_sFilter = a_Row["Filter"].ToString();
			m_sDescription = a_Row["LinkDesc"].ToString();
			m_sNote = a_Row["LinkNote"].ToString();		
			m_bVisible = MDBUtilities.ToBool(a_Row["LinkVisible"]);
			m_bCopyEnabled = MDBUtilities.ToBool(a_Row["CopyEnabled"]);
			m_bHideIfEmpty = MDBUtilities.ToBool(a_Row["HideIfEmpty"]);
			m_nCalculationOrder = MDBUtilities.ToInt(a_Row["RecalcOrder"]);
	
			m_Application = a_Application;
		}
	
		/// <summary>
		/// The $$Links row is inserted first and the in-memory link is built only after that
		/// succeeds; a new link is visible, copy-enabled, hidden when empty and has calculation
		/// order 0.
		/// </summary>
		public static MDBLink CreateLink(string a_sName, MDBTable a_FromTable, MDBColumns a_FromFields, MDBTable a_ToTable, MDBColumns a_ToFields, MDBApplication a_Application)
		{
			if (a_FromTable==null || a_ToTable==null)
			{
				throw new MDBException("[MDBLink]: can't create new link. There are not linked tables");
			}

			MDBMap map = new MDBMap();			
			map.Add("LinkName", a_sName);
			map.Add("FromTable", a_FromTable.Name);
			map.Add("ToTable", a_ToTable.Name);

			string fields = null;
			// Column names are joined with commas, so columns ID and CODE give "ID,CODE"; at least
			// one column is required, since with none fields stays null and TrimEnd throws before
			// anything is inserted.
			foreach (MDBColumn column in a_FromFields)
			{
				fields += column.Name + ",";
			}
			fields = fields.TrimEnd(new char[]{','});
			map.Add("FromFields", fields);
			
			string toFields = null;
			foreach (MDBColumn column in a_ToFields)
			{
				toFields += column.Name + ",";
			}
			toFields = toFields.TrimEnd(new char[]{','});
			map.Add("ToFields", toFields);

			map.Add("LinkType", "CLDA");
			map.Add("LinkVisible", 1);
			map.Add("CopyEnabled", 1);
			map.Add("HideIfEmpty", 1);
			map.Add("RecalcOrder", 0);
						
			a_Application.DbProvider.ExecuteInsert("$$Links", map);

			MDBLink link = new MDBLink();
			link.m_sName = a_sName;
			link.m_sFromTable = a_FromTable.Name;
			link.m_sToTable = a_ToTable.Name;
			link.m_sFromFields = fields;
			link.m_sToFields = toFields;
			link.m_bVisible = true;
			link.m_bCopyEnabled = true;
			link.m_bHideIfEmpty = true;
			link.m_nCalculationOrder = 0;
			link.m_Application = a_Application;	
			
			a_Application.Links.Add(link);

			return link;
		}

		/// <summary>
		/// The where clause uses the current m_sName, which is why the Name setter must call this
		/// before storing the new name.
		/// </summary>
		private void UpdateField(string a_sField, object a_Value)
		{
			try
			{
				string where = string.Format("{0}={1}",m_Application.DbProvider.ValidateName("LinkName"),m_Application.DbProvider.ValidateValue(m_sName));
				m_Application.DbProvider.UpdateField ("$$Links",a_sField,a_Value,where);
			}
			catch(MDBException exc)
			{
				throw new MDBException("[MDBLinks]: can't update field ["+a_sField+"]",exc);
			}
			catch (System.Exception exc)
			{
				throw new MDBException("[MDBLinks]: can't update field ["+a_sField+"]",exc);
			}
		}

		public MDBApplication Application
		{	
			get { return m_Application; }	
		}
		
		public string Name
		{	
			get { return m_sName; }
			set
			{
				// The comparison ignores case, so changing only the letter case is never written
				// to the database; the same holds for every string setter below.
				if (String.Compare(m_sName, value, true) == 0)
				{
					return;
				}
				
				UpdateField("LinkName", value);					
				m_sName = value;
			}
		}
		
		public MDBClass FromClass
		{
			get { return FromTable.GetClass();}
		}
			
		public MDBTable FromTable
		{
			get
			{
				// Only the table name is stored; the table object is fetched from the application
				// on each read.
				return m_Application.GetTable(m_sFromTable,false);
			}
			set
			{
				// Null is rejected before any write, and a table with the same name in any case is
				// ignored.
				if (value == null)
				{
					throw new MDBException("[MDBLinks]: [FromTable] can't be empty");
				}
				
				string name = value.Name;
				if (String.Compare(m_sFromTable, name, true) == 0)
				{
					return;
				}
				
				UpdateField("FromTable", name);					
				m_sFromTable = name;
			}
		}
		
		public MDBClass ToClass
		{
			get { return ToTable.GetClass();}
		}
			
		public MDBTable ToTable
		{
			get
			{
				return m_Application.GetTable(m_sToTable,false);
			}
			set
			{
				if (value == null)
				{
					throw new MDBException("[MDBLinks]: [ToTable] can't be empty");
				}
				
				string name = value.Name;
				if (String.Compare(m_sToTable, name, true) == 0)
				{
					return;
				}
				
				UpdateField("ToTable", name);					
				m_sToTable = name;
			}
		}
		
		public string FromFields
		{	
			get { return m_sFromFields; }
		}
		
		public string ToFields
		{	
			get { return m_sToFields; }
		}
		
		public MDBColumns FromColumns
		{	
			get 
			{
				MDBColumns columns = FromTable.GetColumns();
				// Each comma-separated name must exist in FromTable: "ID,CODE" yields two columns
				// in that order, and an unknown name throws MDBException.
				string[] fields = m_sFromFields.Split(new char[]{','});
				MDBColumns linkColumns = new MDBColumns(m_Application);
				
				foreach (string @field in fields)
				{
					MDBColumn column = columns[@field];
					if (column == null)
					{
						throw new MDBException("[MDBLinnk]: 'FromTable' has no column ["+ @field+"]");
					}

					linkColumns.Add(column);
				}
				
				return linkColumns;
			}
			set 
			{
				// The list is rebuilt the same way as in CreateLink and written only when it
				// differs, ignoring case.
				string fields = null;
				foreach (MDBColumn column in value)
				{
					fields += column.Name + ",";
				}

				fields = fields.TrimEnd(new char[]{','});
				if (String.Compare(m_sFromFields, fields, true) == 0)
				{
					return;
				}

				UpdateField("FromFields", fields);					
				m_sFromFields = fields;
			}	
		}
		
		public MDBColumns ToColumns
		{	
			get 
			{
				// Mirrors FromColumns against ToTable and the ToFields list.
				MDBColumns columns = ToTable.GetColumns();
				string[] fields = m_sToFields.Split(new char[]{','});
				MDBColumns linkColumns = new MDBColumns(m_Application);
				
				foreach (string @field in fields)
				{
					MDBColumn column = columns[@field];
					if (column == null)
					{
						throw new MDBException("[MDBLinnk]: 'ToTable' has no column ["+ @field+"]");
					}

					linkColumns.Add(column);
				}
				
				return linkColumns;
			}
			set 
			{
				string fields = null;
				foreach (MDBColumn column in value)
				{
					fields += column.Name + ",";
				}

				fields = fields.TrimEnd(new char[]{','});
				if (String.Compare(m_sToFields, fields, true) == 0)
				{
					return;
				}

				UpdateField("ToFields", fields);					
				m_sToFields = fields;
			}	
		}
		
		public bool Visible
		{	
			get { return m_bVisible; }
			set 
			{
				// Flag and order setters compare exactly and skip the write when nothing changes.
				if (m_bVisible == value)
				{
					return;
				}
				
				UpdateField("LinkVisible", value);					
				m_bVisible = value;
			}
		}

		public bool CopyEnabled
		{	
			get { return m_bCopyEnabled; }
			set 
			{
				if (m_bCopyEnabled == value)
				{
					return;
				}
				
				UpdateField("CopyEnabled", value);					
				m_bCopyEnabled = value;
			}
		}

		public bool HideIfEmpty
		{	
			get { return m_bHideIfEmpty; }
			set 
			{
				if (m_bHideIfEmpty == value)
				{
					return;
				}
				
				UpdateField("HideIfEmpty", value);					
				m_bHideIfEmpty = value;
			}
		}
			
		public int CalculationOrder
		{	
			get { return m_nCalculationOrder; }
			set 
			{
				if (m_nCalculationOrder == value)
				{
					return;
				}
				
				UpdateField("RecalcOrder", value);					
				m_nCalculationOrder = value;
			}
		}
	
		public string Filter
		{	
			get { return m_sFilter; }
			set 
			{
				if (String.Compare(m_sFilter, value, true) == 0)
				{
					return;
				}
				
				UpdateField("Filter", value);					
				m_sFilter = value;
			}
		}

		public string Description
		{
			get {return m_sDescription;}
			set
			{
				if (String.Compare(m_sDescription, value, true) == 0)
				{
					return;
				}
				
				UpdateField("LinkDesc", value);					
				m_sDescription = value;
			}
		}
			
		public string Note
		{	
			get { return m_sNote; }
			set 
			{
				if (String.Compare(m_sNote, value, true) == 0)
				{
					return;
				}
				
				UpdateField("LinkNote", value);					
				m_sNote = value;
			}
		}

		public void Delete()
		{
			try
			{
				// Only the $$Links row whose LinkName matches is removed, inside a transaction
				// that is rolled back before either kind of failure is rethrown as MDBException.
				m_Application.DbProvider.BeginTransaction();

				string coDelete = String.Format("delete from {0} where {1}={2}",
					m_Application.DbProvider.ValidateName("$$Links"),	
					m_Application.DbProvider.ValidateName("LinkName"),
					m_Application.DbProvider.ValidateValue(m_sName)
					);
					
				m_Application.DbProvider.ExecuteCommand(coDelete);
				
				m_Application.DbProvider.CommitTransaction();
			}
			catch (MDBException exc)
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException("[MDBLink]: can't delete link",exc);
			}
			catch (System.Exception exc)
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException("[MDBLink]: can't delete link",exc);
			}
		}
	}
		
	/// <summary>
	/// MDB_Links
	/// </summary>
	[MDB_DBClass_Def(TableName = "$$Links", KeyFieldName = "LinkName")]
	public class MDB_Links : MDB_DBClass
	{
		/// <summary>
		/// Attribute-described layout of $$Links keyed by LinkName, with a size given for each text
		/// column.
		/// </summary>
		[MDB_DBColumn(Size=255)]public string LinkName		{ get; set; }
		[MDB_DBColumn(Size=255)]public string FromTable		{ get; set; }
		[MDB_DBColumn(Size=255)]public string ToTable		{ get; set; }
		[MDB_DBColumn(Size=255)]public string FromFields	{ get; set; }
		[MDB_DBColumn(Size=255)]public string ToFields		{ get; set; }
		/// <summary>
		/// Four characters hold the CLDA value written by CreateLink.
		/// </summary>
		[MDB_DBColumn(Size=  4)]public string LinkType		{ get; set; }
		[MDB_DBColumn()]public bool LinkVisible				{ get; set; }
		[MDB_DBColumn()]public bool CopyEnabled				{ get; set; }
		[MDB_DBColumn()]public bool HideIfEmpty				{ get; set; }
		[MDB_DBColumn()]public System.String Filter			{ get; set; }
		[MDB_DBColumn(Size=255)]public string LinkDesc		{ get; set; }
		[MDB_DBColumn(Size=255)]public string Layer			{ get; set; }
		[MDB_DBColumn()]public int? RecalcOrder				{ get; set; }
		[MDB_DBColumn()]public System.String LinkNote		{ get; set; }

		public MDB_Links()
		{
			Initialize(this);
		}
		public MDB_Links(MDBApplication p_Application) : base(p_Application)
		{
			Initialize(this);
		}
	}
}
