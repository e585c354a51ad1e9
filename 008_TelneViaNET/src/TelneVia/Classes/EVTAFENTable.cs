using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelneVia.DBClasses;
using TelneVia.DBClasses.documents;
using TelneVia.DbProviderModels;

namespace TelneVia
{
	/// <summary>
	/// EVTAFENTable.
	/// </summary>
	public class EVTAFENTable
	{
		private EVTAFENApplication m_Application;
		private DataTable m_CoreTable;
		private DbBaseProvider m_DbProvider;
		private EVTAFENColumns m_Columns;
		private EVTAFENColumnGroups m_ColumnGroups;
		private EVTAFENTableSecurity m_TableSecurity; 
		private EVTAFENTableDataProvider m_DataProvider;
		private List<DBColumnProperty> m_DBColumnProperties;

		private string m_dbSchema;
		private bool m_fromClass;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_Application"></param>
		/// <param name="a_sTableName"></param>
		public EVTAFENTable(EVTAFENApplication a_Application, string a_sTableName, bool p_fromClass = false)
		{
			m_CoreTable = new DataTable(a_sTableName);
			m_DbProvider = a_Application.DbProvider;
			m_Application = a_Application;
			m_fromClass = p_fromClass;

		}
		
		
		public EVTAFENTable(EVTAFENApplication a_Application, string a_sName, string a_sdbSchema, bool p_fromClass = false) : this(a_Application, a_sName, p_fromClass)
		{
			m_dbSchema = a_sdbSchema;
		}
		
		/// <summary>
		/// GetColumns
		/// Shared method that is called by both the GetColumns and the GetColumnsAsync methods
		/// The private bool p_sync is use to allow both sync and async operations
		/// </summary>
		/// <param name="p_sync"></param>
		/// <returns></returns>
		private async Task<EVTAFENColumns> GetColumnsAsync(bool p_sync)
		{
			if (m_Columns == null || m_Columns.Count == 0)
			{
				EVTAFENColumns Columns;
				m_Columns = new EVTAFENColumns(m_Application);
				try
				{
					if (m_CoreTable.Columns.Count == 0)
					{
						if(p_sync)
						{
							m_DbProvider.LoadColumns(this);
						}
						else
						{
							await m_DbProvider.LoadColumnsAsync(this);
						}
					}

					if(p_sync)
					{
						GetDBColumnProperties();
					}
					else
					{
						await GetDBColumnPropertiesAsync();
					}
					Columns = new EVTAFENColumns(m_Application, m_CoreTable.Columns, this, m_DBColumnProperties);

					EVTAFENClass l_class;
					if(p_sync)
					{
						l_class = m_Application.GetClass(Name);
					}
					else
					{
						l_class = await m_Application.GetClassAsync(Name);
					}
					if (l_class != null)
					{
						if(p_sync)
						{
							LoadClassColumns(Columns);
							m_Columns.setColumnPermission(l_class.Code);
						}
						else
						{
							await LoadClassColumnsAsync(Columns);
							await m_Columns.setColumnPermissionAsync(l_class.Code);
						}
					}
					else
					{
						m_Columns = Columns;

						// imposta chiave primaria
						List<string> keyColumns = null;
						if(p_sync)
						{
							keyColumns = m_DbProvider.GetDBPrimaryKeyColumns(Name, DbSchema);
						}
						else
						{
							keyColumns = await m_DbProvider.GetDBPrimaryKeyColumnsAsync(Name, DbSchema);
						}
						foreach (EVTAFENColumn l_Column in m_Columns)
						{
							l_Column.DataType = l_Column.GetTypeByRealType();

							if (keyColumns.Contains(l_Column.FieldName))
							{
								l_Column.IsKey = true;
							}
						}
					}
					return m_Columns;
				}
				catch (Exception e)
				{
					throw new EVTAFENException("[EVTAFENTable]: there is columns reading error " + Name, e);
				}
			}
			else
			{
				return m_Columns;
			}
		}
		
		/// <summary>
		/// GetColumns
		/// This method is called by client who need to wait until columns are reade
		/// (e.g. on desktop client)
		/// </summary>
		/// <returns></returns>
		public EVTAFENColumns GetColumns()
		{
			return this.GetColumnsAsync(true).GetAwaiter().GetResult();
		}
		
		/// <summary>
		/// GetColumnsAsync
		/// This method is called by client who need to *not* wait until columns are reade
		/// (e.g. on Web client or async method)
		/// </summary>
		/// <returns></returns>
		public Task<EVTAFENColumns> GetColumnsAsync()
		{
			return this.GetColumnsAsync(false);
		}
		/// <summary>
		/// Columns setter.
		/// </summary>
		/// <param name="p_cols"></param>
		internal void SetColumns(EVTAFENColumns p_cols)
		{
			m_Columns = p_cols;
		}
		/// <summary>
		/// LoadClassColumnsAsync
		/// Shared method that is called by both the LoadClassColumns and the LoadClassColumnsAsync methods
		/// The private bool p_sync is use to allow both sync and async operations
		/// </summary>
		/// <param name="Columns"></param>
		/// <param name="p_sync"></param>
		private async Task LoadClassColumnsAsync(EVTAFENColumns Columns, bool p_sync)
		{
			EVTAFENColumnsSecurity ColumnsSecurity = new EVTAFENColumnsSecurity(m_Application);
			if (m_Application.CurrentUser != null && !m_Application.DbProvider.SkipSecurity)
			{
				if(p_sync)
				{
					ColumnsSecurity.LoadFromTable(this);
				}
				else
				{
					await ColumnsSecurity.LoadFromTableAsync(this);
				}
			}
			if (m_ColumnGroups == null)
				m_ColumnGroups = new EVTAFENColumnGroups(m_Application);

			string l_ListaCampi_OrdineCampo = m_DbProvider.ValidateName("OrdineGruppo") + "," + m_DbProvider.ValidateName("OrdineCampo");
			string sQuery = string.Format
				("select * from {0} where {1}={2} order by {3}",
				m_DbProvider.ValidateName("$$ListaCampi"),
				m_DbProvider.ValidateName("NomeTabella"),
				m_DbProvider.ValidateValue(Name),
				l_ListaCampi_OrdineCampo);
			
			DataTable MetaPropertiesTable;
			if(p_sync)
			{
				MetaPropertiesTable = m_Application.DbProvider.GetTableData(sQuery);
			}
			else
			{
				MetaPropertiesTable = await m_Application.DbProvider.GetTableDataAsync(sQuery);
			}
			foreach (DataRow dr in MetaPropertiesTable.Rows)
			{
				string l_ColumnName = dr["NomeCampo"].ToString();
				EVTAFENColumn l_Column = Columns[l_ColumnName];
				if (l_Column == null)
					continue;

				//Remove column from Columns collection (ALL COLUMNS)
				Columns.Remove(l_ColumnName);

				//Get group
				EVTAFENColumnGroup l_Group = m_ColumnGroups[dr["NomeGruppo"].ToString()];
				//if group doesn't exist we must initialize it with group metaproperties (ordinegruppo, flaglayout)
				if (l_Group == null)
				{
					l_Group = new EVTAFENColumnGroup(m_Application, this, dr);
					m_ColumnGroups.Add(l_Group);
				}
				//Add Column To Group
				l_Group.Add(l_Column);
				l_Column.Group = l_Group;

				//Initialize Security
				l_Column.Security = ColumnsSecurity[l_ColumnName];

				//Load MetaProperties
				l_Column.LoadMetaProperties(dr);

				//Add Column to m_Columns
				m_Columns.Add(l_Column);
			}

			//Add columns without metaproperties (class columns that have no metaproperties) to m_Columns
			foreach (EVTAFENColumn column in Columns)
			{
				m_Columns.Add(column);
			}
		}
		
		
		/// <summary>
		/// LoadClassColumnsAsync
		/// This method is called by the async method GetColumnsAsync
		/// </summary>
		/// <param name="Columns"></param>
		private Task LoadClassColumnsAsync(EVTAFENColumns Columns)
		{
			return this.LoadClassColumnsAsync(Columns, false);
		}

		/// <summary>
		/// LoadClassColumns
		/// This method is called by the async method GetColumnsAsync
		/// when called by the sync method GetColumns
		/// </summary>
		/// <param name="Columns"></param>
		private void LoadClassColumns(EVTAFENColumns Columns)
		{
			LoadClassColumnsAsync(Columns, true).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Core table.
		/// </summary>
		internal DataTable CoreTable
		{
			get	{	return m_CoreTable;	}
			set	{	m_CoreTable = value;	}
		}

		/// <summary>
		/// Crea la sicurezza di una tabella.
		/// </summary>
		internal static void CreateSecurity(EVTAFENApplication a_Application, string a_sTableName)
		{
			DbBaseProvider l_DbProvider = a_Application.DbProvider;

			try
			{
				string l_SQL = string.Format
					("insert into {0} ({1}) values ({2})",
					a_Application.DbProvider.ValidateName("$$S_Tables"),
					a_Application.DbProvider.ValidateName("Name"),
					a_Application.DbProvider.ValidateValue(a_sTableName));

				l_DbProvider.ExecuteCommand(l_SQL);

				l_SQL = string.Format
					("select {0} from {1} where {2}={3}",
					a_Application.DbProvider.ValidateName("ID"),
					a_Application.DbProvider.ValidateName("$$S_Tables"),
					a_Application.DbProvider.ValidateName("Name"),
					a_Application.DbProvider.ValidateValue(a_sTableName));

				int l_IDTable = Convert.ToInt32(l_DbProvider.ExecuteScalar(l_SQL));

				foreach (EVTAFENUserGroup l_UserGroup in a_Application.Security.UserGroups)
				{
					bool l_bAllow = string.Compare(l_UserGroup.Name, "Administrators", true) == 0 || string.Compare(l_UserGroup.Name, "Users", true) == 0;

					l_SQL = string.Format
						("insert into {0} ({1},{2},{3},{4},{5}) values ({6},{7},{8},{9},{10})",
						a_Application.DbProvider.ValidateName("$$S_RowSecurity"),
						a_Application.DbProvider.ValidateName("GroupID"),
						a_Application.DbProvider.ValidateName("TableID"),
						a_Application.DbProvider.ValidateName("SQLFilter"),
						a_Application.DbProvider.ValidateName("AllowToCreate"),
						a_Application.DbProvider.ValidateName("AllowToDelete"),
						a_Application.DbProvider.ValidateValue(l_UserGroup.ID),
						a_Application.DbProvider.ValidateValue(l_IDTable),
						a_Application.DbProvider.ValidateValue(""),
						a_Application.DbProvider.ValidateValue(l_bAllow),
						a_Application.DbProvider.ValidateValue(l_bAllow));

					l_DbProvider.ExecuteCommand(l_SQL);
				}
			}
			catch (EVTAFENException e)
			{
				throw new EVTAFENException(string.Format("Can't create security for table [{0}]", a_sTableName), e);
			}
			catch (Exception e)
			{
				throw new EVTAFENException(string.Format("Can't create security for table [{0}]", a_sTableName), e);
			}
		}

		/// <summary>
		/// Crea un'entità.
		/// </summary>
		public static EVTAFENTable CreateTable(EVTAFENApplication a_Application, string a_sTableName, EVTAFENColumns a_Columns, bool a_bIsClass)
		{
			DbBaseProvider l_DbProvider = a_Application.DbProvider;

			try
			{
				l_DbProvider.BeginTransaction();

				EVTAFENTable l_Table = l_DbProvider.CreateTable(a_sTableName, a_Columns, a_bIsClass);
				l_Table.SetColumns(a_Columns);

				if (a_bIsClass)
				{
					CreateSecurity(a_Application, a_sTableName);
					l_Table.m_ColumnGroups = new EVTAFENColumnGroups(a_Application);						
					foreach (EVTAFENColumn l_Column in l_Table.GetColumns())
					{
						l_Column.Table = l_Table;
						l_Column.Application = a_Application;
						l_Column.CreateMetaProperties();
						l_Column.CreateColumnSecurity();
					}
				}

				a_Application.AddTable(l_Table);
				l_DbProvider.CommitTransaction();
				return l_Table;
			}
			catch (EVTAFENException e)
			{
				l_DbProvider.RollbackTransaction();
				throw e;
			}
			catch (Exception e)
			{
				l_DbProvider.RollbackTransaction();
				throw new EVTAFENException(string.Format("Table [{0}] can't be created", a_sTableName), e);
			}
		}

		/// <summary>
		/// Crea una view.
		/// </summary>
		/// <returns></returns>
		public static EVTAFENTable CreateView(EVTAFENApplication a_Application, string a_sName, string a_sQuery)
		{
			try
			{
				EVTAFENTable l_Table = a_Application.DbProvider.CreateView(a_sName, a_sQuery);
				a_Application.AddTable(l_Table);
				return l_Table;
			}
			catch (EVTAFENException e)
			{
				throw new EVTAFENException("[EVTAFENTable]: can't create new view", e);
			}
			catch (Exception e)
			{
				throw new EVTAFENException("[EVTAFENTable]: can't create new view", e);
			}
		}

		/// <summary>
		/// Crea un attributo all'interno di un'entità.
		/// </summary>
		public EVTAFENColumn CreateColumn(EVTAFENColumn a_Column)
		{
			DbBaseProvider l_DbProvider = m_Application.DbProvider;

			try
			{
				l_DbProvider.BeginTransaction();
				a_Column.Table = this;
				a_Column.Application = m_Application;
				l_DbProvider.CreateColumn(this, a_Column);

				if (m_Application.GetClass(Name) != null)
				{
					a_Column.CreateMetaProperties();
					a_Column.CreateColumnSecurity();
				}
				
				if (m_Columns == null)
				{
					GetColumns();
				}
				else
				{
					m_Columns.Add(a_Column);
				}
				
				l_DbProvider.CommitTransaction();
				return a_Column;
			}
			catch (EVTAFENException e)
			{
				l_DbProvider.RollbackTransaction();
				throw new EVTAFENException(this, "column creation error", e);
			}
			catch (Exception e)
			{
				l_DbProvider.RollbackTransaction();
				throw new EVTAFENException(this, "column creation error", e);
			}
		}

		/// <summary>
		/// Applicazione - ReadOnly.
		/// </summary>
		public EVTAFENApplication Application
		{
			get	{	return m_Application;	}
		}

		/// <summary>
		/// Data provider - ReadOnly.
		/// </summary>
		public EVTAFENTableDataProvider DataProvider
		{
			get
			{
				if (m_DataProvider == null)
				{
					if (m_CoreTable.Columns.Count == 0)
						m_DbProvider.LoadColumns(this);
					m_DataProvider = new EVTAFENTableDataProvider(this);
				}
				return m_DataProvider;
			}
		}

		/// <summary>
		/// Data source - ReadOnly.
		/// </summary>
		public DataTable DataSource
		{
			get	{	return m_CoreTable;	}
		}

		/// <summary>
		/// Nome - ReadOnly.
		/// </summary>
		public string Name
		{
			get	{	return m_CoreTable.TableName;	}
		}

		/// <summary>
		/// Rows - ReadOnly.
		/// </summary>
		internal DataRowCollection Rows
		{
			get	{	return m_CoreTable.Rows;	}
		}

		/// <summary>
		/// ColumnGroups - ReadOnly.
		/// </summary>
		internal EVTAFENColumnGroups ColumnGroups
		{
			get	{	
				if (m_ColumnGroups == null)
				{
					try
					{
						GetColumns();
					}
					catch (EVTAFENException e)
					{
						throw new EVTAFENException(this, "column groups reading error", e);
					}
				}
				return m_ColumnGroups;	
			}
		}
		EVTAFENColumns m_KeyColumns;
		/// <summary>
		/// Shared method that is called by both the GetKeyColumns and the GetKeyColumnsAsync methods
		/// The private bool p_sync is use to allow both sync and async operations
		/// </summary>
		/// <param name="p_sync"></param>
		/// <returns></returns>
		private async Task<EVTAFENColumns> GetKeyColumnsAsync(bool p_sync)
		{
			if (m_KeyColumns == null)
			{
				EVTAFENClass Class;
				if(p_sync)
				{
					Class = m_Application.GetClass(Name);
				}
				else
				{
					Class = await m_Application.GetClassAsync(Name);
				}
				if (Class == null) //table not class -> primary key;
				{
					EVTAFENColumns l_Columns = new EVTAFENColumns();
					
					EVTAFENColumns l_keyCols = new EVTAFENColumns();
					if(p_sync)
					{
						l_Columns = GetColumns();;
					}
					else
					{
						l_Columns = await GetColumnsAsync();
					}
					foreach (EVTAFENColumn p in from EVTAFENColumn p in l_Columns where p.IsKey select p)
					{
						l_keyCols.Add(p);
					}
					m_KeyColumns = l_keyCols;
				}
				else
					m_KeyColumns = Class.GetKeyColumns();
			}
			return m_KeyColumns;
		}
		
		/// <summary>
		/// GetKeyColumns
		/// This method is called by client who need to wait until Key Columns are read
		/// (e.g. on desktop client)
		/// </summary>
		/// <returns></returns>
		public EVTAFENColumns GetKeyColumns()
		{
			return this.GetKeyColumnsAsync(true).GetAwaiter().GetResult();
		}
		
		/// <summary>
		/// GetKeyColumnsAsync
		/// This method is called by client who need to *not* wait until Key Columns are read
		/// (e.g. on Web client or async method)
		/// </summary>
		/// <returns></returns>
		public Task<EVTAFENColumns> GetKeyColumnsAsync()
		{
			return this.GetKeyColumnsAsync(false);
		}


		/// <summary>
		/// Restituisce la classe associata alla tabella.
		/// </summary>
		public EVTAFENClass GetClass()
		{
			return m_Application.GetClass(Name);
		}

		/// <summary>
		/// Restituisce la classe associata alla tabella (versione asincrona).
		/// </summary>
		public Task<EVTAFENClass> GetClassAsync()
		{
			return m_Application.GetClassAsync(Name);
		}

		private EVTAFENDocumentAlias m_DocumentAlias;
		public EVTAFENDocumentAlias DocumentAlias
		{
			get
			{
				if (m_DocumentAlias == null)
				{
					string l_sQuery = string.Format
					("SELECT {0}.* FROM {0} LEFT JOIN {1} ON {0}.{2} = {1}.{3} WHERE lower({1}.{4}) = lower({5})",
					m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_ALIASES"),
					m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_ALIASES_CLASSES"),
					m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateName("Alias_ID"),
					m_Application.DbProvider.ValidateName("NomeTabella"),
					m_Application.DbProvider.ValidateValue(this.Name));

					m_DocumentAlias = new EVTAFENDocumentAlias(m_Application);
					m_DocumentAlias.Load_FromQuery(l_sQuery);

					if(!m_DocumentAlias.ExistInDB)
					{
						m_DocumentAlias = m_Application.DocumentDefaultAlias;
					}
				}
				
				return m_DocumentAlias;
			}
		}

		/// <summary>
		/// Getter - Setter.
		/// </summary>
		public string DbSchema
		{
			get	{	return m_dbSchema;	}
			set	{	m_dbSchema = value;	}
		}

		/// <summary>
		/// Popola la tabella.
		/// E' il metodo che occorre chiamare x far si che sia popolata la datatable m_CoreTable
		/// </summary>
		public void Fill()
		{

			if (m_CoreTable.Rows != null && m_CoreTable.Rows.Count != 0)
				m_CoreTable.Rows.Clear();

			string l_sNome = this.Name;

			m_CoreTable = m_DbProvider.GetTableData(new GetData_Par 
			{ TableName = this.Name, Schema = m_dbSchema});

			m_CoreTable.TableName = l_sNome;
		}

		
		/// <summary>
		/// Popola la tabella. Carica solo le righe rispondenti al filtro.
		/// </summary>
		/// <param name="p_filter"></param>
		public void Fill(string p_filter)
		{
			if (m_CoreTable.Rows != null && m_CoreTable.Rows.Count != 0)
				m_CoreTable.Rows.Clear();

			string l_sNome = this.Name;

			
			m_CoreTable = m_DbProvider.GetTableData(new GetData_Par 
			{ TableName = this.Name, Filter = p_filter, Schema = m_dbSchema});
			

			m_CoreTable.TableName = l_sNome;
		}

		private async Task FillAsync(GetData_Par p_par, bool p_sync)
		{
			if(
				m_CoreTable.Rows != null 
				&& m_CoreTable.Rows.Count != 0
			)
				m_CoreTable.Rows.Clear();

			p_par.TableName = this.Name;
			p_par.Schema = m_dbSchema;

			if(p_sync)
			{
				m_CoreTable = m_DbProvider.GetTableData(p_par);
			}
			else
			{
				m_CoreTable = await m_DbProvider.GetTableDataAsync(p_par);
			}

			m_CoreTable.TableName = p_par.TableName;
		}

		public Task FillAsync(GetData_Par p_par)
		{
			return this.FillAsync(p_par, false);
		}

		public void Fill(GetData_Par p_par)
		{
			this.FillAsync(p_par, true).GetAwaiter().GetResult();
		}

		public int GetQueryTotalCount(string a_sFilter, string a_sGroupBy)
		{	
			return m_DbProvider.GetQueryTotalCount(new GetQueryTotalCount_Par 
			{Table = this, Filter = a_sFilter, GroupBy = a_sGroupBy, Schema = m_dbSchema});
		}

		/// <summary>
		/// GetQueryTotalCountAsync
		/// </summary>
		/// <param name="a_sFilter"></param>
		/// <param name="a_sGroupBy"></param>
		/// <returns></returns>
		public async Task<int> GetQueryTotalCountAsync(string a_sFilter, string a_sGroupBy)
		{	
			 return await m_DbProvider.GetQueryTotalCountAsync(new GetQueryTotalCount_Par 
			{Table = this, Filter = a_sFilter, GroupBy = a_sGroupBy, Schema = m_dbSchema});
		}

		/// <summary>
		/// Property - ReadOnly.
		/// </summary>
		public EVTAFENTableSecurity Security
		{
			get
			{
				if (m_TableSecurity == null && m_Application.GetClass(Name) != null)
					m_TableSecurity = new EVTAFENTableSecurity(m_Application, this);
				return m_TableSecurity;
			}
		}

		/// <summary>
		/// Property - ReadOnly.
		/// </summary>
		public EVTAFENLinks Links
		{
			get	{	return new EVTAFENLinks(this, m_Application);	}
		}
  
		/// <summary>
		/// Filtra valori della tabella.
		/// </summary>
		public DataRow[] Filter(EVTAFENMap a_Values)
		{
			try
			{
				ArrayList l_ResultRows = new ArrayList();

				foreach (DataRow l_Row in this.m_CoreTable.Rows)
				{
					bool l_bRowValid = true;
					foreach (EVTAFENMapSingle l_ValuesElem in a_Values)
						if (!a_Values[l_ValuesElem.Key].Equals(l_Row[l_ValuesElem.Key.ToString()]))
						{
							l_bRowValid = false;
							break;
						}
					if (l_bRowValid)
						l_ResultRows.Add(l_Row);
				}
				return (DataRow[]) l_ResultRows.ToArray(typeof(DataRow));
			}
			catch (EVTAFENException e)
			{
				throw new EVTAFENException("[EVTAFENTable]: can't select necessary rows", e);
			}
			catch (Exception e)
			{
				throw new EVTAFENException("[EVTAFENTable]: can't select necessary rows", e);
			}
		}

		/// <summary>
		/// Elimina un'entità.
		/// </summary>
		public void Delete()
		{
			DbBaseProvider l_DbProvider = m_Application.DbProvider;

			try
			{
				l_DbProvider.BeginTransaction();

				if (m_Application.GetClass(Name) != null)
				{
					foreach (EVTAFENColumn l_Column in this.GetColumns())
					{
						EVTAFENColumnSecurityAttributes l_ColSec = l_Column.Security;
						if (l_ColSec != null)
						{
							l_ColSec.DeleteSecurity();
						}
					}

					string l_SQL = string.Format
						("delete from {0} where {1}={2}",
						l_DbProvider.ValidateName("$$ListaCampi"),
						l_DbProvider.ValidateName("NomeTabella"),
						l_DbProvider.ValidateValue(Name));

					l_DbProvider.ExecuteCommand(l_SQL);

					this.Security.DeleteSecurity();
				}

				string l_sSQL = string.Format
					("drop table {0}",
					l_DbProvider.ValidateName(this.Name));

				l_DbProvider.ExecuteCommand(l_sSQL);
				m_Application.RemoveTable(this);

				l_DbProvider.CommitTransaction();
			}
			catch (EVTAFENException e)
			{
				l_DbProvider.RollbackTransaction();
				throw new EVTAFENException(string.Format("Can't delete table[{0}]", Name), e);
			}
			catch (Exception e)
			{
				l_DbProvider.RollbackTransaction();
				throw new EVTAFENException(string.Format("Can't delete table[{0}]", Name), e);
			}
		}

		/// <summary>
		/// Copia una tabella.
		/// </summary>
		public void Copy(string a_newName)
		{
			DbBaseProvider l_DbProvider = m_Application.DbProvider;

			try
			{
				l_DbProvider.BeginTransaction();

				string l_SQL = string.Format
					("select * into {0} from {1}",
					l_DbProvider.ValidateName(a_newName),
					l_DbProvider.ValidateName(this.Name));

				l_DbProvider.ExecuteCommand(l_SQL);
				l_DbProvider.CommitTransaction();
			}
			catch (EVTAFENException e)
			{
				l_DbProvider.RollbackTransaction();
				throw new EVTAFENException(string.Format("Can't copy table[{0}]", Name), e);
			}
			catch (Exception e)
			{
				l_DbProvider.RollbackTransaction();
				throw new EVTAFENException(string.Format("Can't copy table[{0}]", Name), e);
			}
		}

		internal void FixTableClass()
		{
			if (m_Application.GetClass(Name) != null)
			{
				CreateSecurity(m_Application, this.Name);
				m_ColumnGroups = new EVTAFENColumnGroups(m_Application);
				EVTAFENColumnGroup l_Group = new EVTAFENColumnGroup(m_Application, "Dati");
				
				foreach (EVTAFENColumn l_Column in this.GetColumns())
				{
					l_Column.Group = l_Group;
					if (string.IsNullOrEmpty(l_Column.Label))
						l_Column.Label = l_Column.Name;
					if (string.IsNullOrEmpty(l_Column.Description))
						l_Column.Description = l_Column.Name;
					l_Column.VisualizationType = EColumnVisualizationType.Text;
					
					l_Column.CreateMetaProperties();
					l_Column.CreateColumnSecurity();
				}
			}
		}

		/// <summary>
		/// Restituisce la data di ultimo aggiornamento di una tabella.
		/// Metodo pubblico che richiama la funzione del provider.
		/// </summary>
		/// <returns></returns>
		public DateTime? GetLastUpdate()
		{
			return m_Application.DbProvider.GetLastUpdate(new string[] { this.Name })[0].Date;
		}

		/// <summary>
		/// Restituisce la data di ultimo aggiornamento di una tabella.
		/// Metodo pubblico che richiama la funzione del provider.
		/// (versione asincrona)
		/// </summary>
		/// <returns></returns>
		public async Task<DateTime?> GetLastUpdateAsync()
		{
			return (await m_Application.DbProvider.GetLastUpdateAsync(new string[] { this.Name }))[0].Date;
		}

		/// <summary>
		/// Cancella tutte le colonne aggiunte da EVTAFEN ai core datatable e vi aggiunge solo quelle selezionate.
		/// </summary>
		public void ReloadCoreColumns(string[] selectFields)
		{
			for (int l_iCount = m_CoreTable.Columns.Count -1; l_iCount >= 0; l_iCount--)
			{
				if (m_CoreTable.PrimaryKey.Any(p => p.ColumnName == m_CoreTable.Columns[l_iCount].ColumnName))
					continue;

				m_CoreTable.Columns.RemoveAt(l_iCount);
			}

			EVTAFENColumns columns = GetColumns();
			
			foreach (string selectedFieldName in selectFields)
			{
				if (m_CoreTable.Columns[selectedFieldName] == null)
				{
					m_CoreTable.Columns.Add(columns[selectedFieldName].RealDataColumn);
				}
			}
		}

		/// <summary>
		/// Initialize columns properties of the table
		/// </summary>
		/// <returns></returns>
		public List<DBColumnProperty> GetDBColumnProperties()
		{
			if (m_DBColumnProperties == null)
				m_DBColumnProperties = m_Application.DbProvider.GetDBTableColumns(Name, DbSchema);
			return m_DBColumnProperties;
		}

		public async Task<List<DBColumnProperty>> GetDBColumnPropertiesAsync()
		{
			if (m_DBColumnProperties == null)
				m_DBColumnProperties = await m_Application.DbProvider.GetDBTableColumnsAsync(Name, DbSchema);
			return m_DBColumnProperties;
		}

		/// <summary>
		/// Ritorna le DcoumentCategories associate alla classe/tabella
		/// </summary>
		/// <returns></returns>
		public async Task<EVTAFENDocumentCategories> GetDocumentCategoriesAsync()
		{
			EVTAFENDocumentCategories l_ret = new EVTAFENDocumentCategories();
			MDB_DBClassList<EVTAFEN_DocumentCategory> l_categories = new MDB_DBClassList<EVTAFEN_DocumentCategory>(m_Application);

			string l_sQuery = string.Format
			(
				"SELECT {0}.* FROM {0} LEFT JOIN {1} ON {0}.{2} = {1}.{3} WHERE {1}.{4} IS NULL OR {1}.{4} = {5}",
				m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES"),                                          // Tabella DocumentCategories
				m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES_CLASSES"),                                  // Tabella relazione DocumentCategory Class
				m_Application.DbProvider.ValidateName("ID"),                                                                    // Colonna ID tabella DocumentCategories / 1° Colonna relazione
				m_Application.DbProvider.ValidateName("Category_ID"),                                                           // Colonna ID tabella relazione class has document category / 2° Colonna relazione
				m_Application.DbProvider.ValidateName("NomeTabella"),                                                           // Colonna nometabella / 2° Colonna relazione
				m_Application.DbProvider.ValidateValue(this.Name)                                                               // valore del nome della tabella corrente
			);
		
			await l_categories.Load_FromQueryAsync(l_sQuery);
			foreach (EVTAFEN_DocumentCategory docCat in l_categories)
			{
				l_ret.Add(new EVTAFENDocumentCategory(m_Application, docCat));
			}

			return l_ret;
		}

		/// <summary>
		/// Informa sulla provenienza della EVTAFENTable, se cio? provenga da un oggetto EVTAFENClass.
		/// </summary>
		public bool fromClass { get { return m_fromClass; } }
	}
}
