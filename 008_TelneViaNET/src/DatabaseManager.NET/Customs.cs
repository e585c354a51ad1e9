/*
 * Loads, creates, edits and deletes custom records kept in the $$CUSTOM table, along with their
 * links: classes in $$CUSTOM_CLASSES, columns in $$CUSTOM_COLUMNS, options in $$CUSTOM_OPTIONS and
 * per-class option values in $$CUSTOM_OPTIONS_VALUES. MDBCustom is built from a data row, from an
 * ID lookup or from in-memory values, and fetches its linked classes, columns and options lazily
 * when their properties are first read. Every write goes through the application's DbProvider; the
 * save and delete methods run their statements between BeginTransaction and CommitTransaction and
 * roll back on failure. Most scalar setters write their one field to the database before changing
 * the cached value. MDBCustomOptions gathers MDBCustomOption objects, either for a whole custom or
 * joined with the values stored for one class code.
 */
using System;
using System.Text;

namespace TelneVia
{
	//////////////////////////////////////////////////////////////////////////
	public class MDBCustom
	{

		// ============================== constructors

		public MDBCustom()
		{
		}

		// ----------------------------------------------------------------------
		public  MDBCustom(MDBApplication a_Application, System.Data.DataRow a_Row)
		{
			// The row must hold ID, Name, Image, Description, ID_CustomType, Width, Height and
			// Component. Numbers are parsed from their string form, so a DBNull field becomes an
			// empty string and the parse throws FormatException.
			m_id = Convert.ToInt32(a_Row["ID"].ToString());

			m_Name = a_Row["Name"].ToString();

			m_Image = a_Row["Image"].ToString();

			m_Description = a_Row["Description"].ToString();

			// The enum cast does not check the value. An integer not defined in CustomType is kept
			// as it is and matches neither branch below, so no links are loaded.
			m_IdCustomType = (CustomType)int.Parse(a_Row["ID_CustomType"].ToString());

			m_Width = Convert.ToInt32(a_Row["Width"].ToString());

			m_Height = Convert.ToInt32(a_Row["Height"].ToString());

			m_Application = a_Application;

			m_Component = a_Row["Component"].ToString();

			// For Class-type customs the class list is filled here, so the Classes getter finds it
			// set and does not query again. m_Columns stays null in every case, so the Columns
			// getter loads the columns when it is first read.
			StringBuilder t_Query = new StringBuilder();
			//caso custom a livello di classi
			if (m_IdCustomType == CustomType.Class)
			{
				// Joins $$CUSTOM_CLASSES to $$Lista by matching ClassCode with CodificaElemento.
				// The query returns the full $$Lista row for each class linked to this custom, and
				// each row becomes an MDBClass.
				t_Query.AppendFormat(	@"SELECT {0}.*
										  FROM {1}
										  JOIN {0} ON {1}.{2} = {0}.{3} 
										  WHERE {4} = {5}",
									   a_Application.DbProvider.ValidateName("$$Lista"),
									   a_Application.DbProvider.ValidateName("$$CUSTOM_CLASSES"),
									   a_Application.DbProvider.ValidateName("ClassCode"),
									   a_Application.DbProvider.ValidateName("CodificaElemento"),
									   a_Application.DbProvider.ValidateName("ID_Custom"),
									   m_id);

				System.Data.DataTable t_dtCustoms = m_Application.DbProvider.GetTableData(t_Query.ToString());
				m_Classes = new MDBClasses();

				foreach (System.Data.DataRow t_Row in t_dtCustoms.Rows)
				{
					m_Classes.Add(new MDBClass(m_Application, t_Row)); 
				}
			}
			//caso custom a livello di campi
			else if (m_IdCustomType == CustomType.Column)
           	{
				t_Query.AppendFormat(	@"SELECT {0}.* 
										  FROM {0} 
										  WHERE ID_Custom = {1}",
									   a_Application.DbProvider.ValidateName("$$CUSTOM_COLUMNS"),
									   m_id);
				System.Data.DataTable t_dtCustoms = m_Application.DbProvider.GetTableData(t_Query.ToString());
			}
		}

		/// <summary>
		/// Loads the $$CUSTOM row whose ID matches. When no row matches, every field keeps its
		/// default, including m_Application. Unlike the row constructor, this one loads no classes;
		/// the Classes getter fetches them on first access.
		/// </summary>
		public MDBCustom(MDBApplication a_Application, int ID)
		{
			System.Data.DataRow dr = null;

			MDBTable tabCustom = new MDBTable(a_Application,"$$CUSTOM",false);

			tabCustom.Fill(string.Format("ID = {0}",ID));

			if(tabCustom.Rows.Count > 0)
			{
				dr = tabCustom.Rows[0];
				m_id = Convert.ToInt32(dr["ID"].ToString());

				m_Name = dr["Name"].ToString();

				m_Image = dr["Image"].ToString();

				m_Description = dr["Description"].ToString();

				m_IdCustomType = (CustomType)int.Parse(dr["ID_CustomType"].ToString());

				m_Width = Convert.ToInt32(dr["Width"].ToString());

				m_Height = Convert.ToInt32(dr["Height"].ToString());

				m_Application = a_Application;

				m_Component = dr["Component"].ToString();
			}

		}


		/// <summary>
		/// Builds an unsaved class-based custom in memory with ID 0. SaveNewCustom must be called
		/// to store it, get its identity and insert one $$CUSTOM_CLASSES row per class in
		/// a_classes.
		/// </summary>
		public MDBCustom(MDBApplication a_application, string a_name, string a_image, string a_description,
			int a_height, int a_width, CustomType a_customType, MDBClasses a_classes)
		{
			m_Application = a_application;
			m_Name = a_name;
			m_Image = a_image;
			m_Description = a_description;
			m_Height = a_height;
			m_Width = a_width;
			m_IdCustomType = a_customType;
			m_Classes = a_classes;

		}

		/// <summary>
		/// Builds an unsaved column-based custom in memory. For a Column-type custom, SaveNewCustom
		/// inserts each column's class code and field name from a_columns.
		/// </summary>
		public MDBCustom(MDBApplication a_application, string a_name, string a_image, string a_description,
			int a_height, int a_width, CustomType a_customType, MDBColumns a_columns)
		{
			m_Application = a_application;
			m_Name = a_name;
			m_Image = a_image;
			m_Description = a_description;
			m_Height = a_height;
			m_Width = a_width;
			m_IdCustomType = a_customType;
			m_Columns = a_columns;
		}
		// ============================== methods

		private void GetCustomClasses()
		{

			// Runs the same join as the row constructor. The new list is assigned to m_Classes
			// only after every row is read, so an exception leaves m_Classes null and the next
			// read of Classes tries again.
			MDBClasses t_Classes = new MDBClasses();
			StringBuilder t_Query = new StringBuilder();
			t_Query.AppendFormat(	@"SELECT {0}.*
										  FROM {1} 
										  JOIN {0} ON {1}.{2} = {0}.{3} 
										  WHERE ID_Custom = {4}",
								   m_Application.DbProvider.ValidateName("$$Lista"),
								   m_Application.DbProvider.ValidateName("$$CUSTOM_CLASSES"),
								   m_Application.DbProvider.ValidateName("ClassCode"),
								   m_Application.DbProvider.ValidateName("CodificaElemento"),
								   m_id);
			System.Data.DataTable t_dtCustoms = m_Application.DbProvider.GetTableData(t_Query.ToString());

			foreach (System.Data.DataRow t_Row in t_dtCustoms.Rows)
			{
				t_Classes.Add(new MDBClass(m_Application, t_Row));
			}

			m_Classes = t_Classes;
		}

		/// <summary>
		/// Removes one class from this custom. The command deletes the option values stored for
		/// that class under each of this custom's options, then deletes the $$CUSTOM_CLASSES link.
		/// All of it is sent as one command inside a transaction, and the cached Classes list is
		/// updated afterwards.
		/// </summary>
		public void DeleteCustomClass(string p_ClassCode)
		{
			System.Text.StringBuilder t_Query = new StringBuilder();
			DbBaseProvider m_Provider = m_Application.DbProvider;
			try
			{
				m_Provider.BeginTransaction();
				//seleziono le customoptions e vado ad eliminare ogni valore
				foreach (MDBCustomOption t_CustOption in CustomOptions)
				{
					// Each DELETE ends with "; " so the statements chain into one batch. For
					// example, two options give three statements: two value deletes and the link
					// delete. With no options, only the link delete runs.
					t_Query.AppendFormat(@"DELETE FROM {3} WHERE {4}={0} AND {5}={1} AND {6}={2}; ",
										m_Provider.ValidateValue(this.ID),
										m_Provider.ValidateValue(p_ClassCode),
										m_Provider.ValidateValue(t_CustOption.ID),
										m_Provider.ValidateName("$$CUSTOM_OPTIONS_VALUES"),
										m_Provider.ValidateName("ID_Custom"),
										m_Provider.ValidateName("ClassCode"),
										m_Provider.ValidateName("ID_Option")
										);
				}
				t_Query.AppendFormat(@"DELETE FROM {0} ", m_Provider.ValidateName("$$CUSTOM_CLASSES"));
				t_Query.AppendFormat(@"WHERE {0}={1} AND {2}={3}",
									   m_Application.DbProvider.ValidateName("ClassCode"),
									   m_Application.DbProvider.ValidateValue(p_ClassCode),
									   m_Application.DbProvider.ValidateName("ID_Custom"),
									   m_Application.DbProvider.ValidateValue(this.ID)
									 );
				m_Provider.ExecuteCommand(t_Query.ToString());
				m_Provider.CommitTransaction();

				// The in-memory list changes only after the commit. If Classes has not been loaded
				// yet, its getter first loads it from the database, and then the application's
				// class object for the code is removed from it.
				this.Classes.Delete(this.m_Application.GetClass(p_ClassCode));
			}
			catch (MDBException exc)
			{
				m_Provider.RollbackTransaction();
				throw new MDBException(string.Format("[MDBCustom]: Custom '{0}' was not added", p_ClassCode), exc);
			}
		}
		/// <summary>
		/// Inserts a single (ID_Custom, ClassCode) link row inside its own transaction.
		/// </summary>
		public void AddCustomClass(string p_ClassCode)
		{
			DbBaseProvider m_Provider = this.m_Application.DbProvider;

			StringBuilder t_Query = new StringBuilder();
			try
			{
				m_Provider.BeginTransaction();
				t_Query.AppendFormat(@"INSERT INTO {0} ({1}, {2}) ",
										   m_Provider.ValidateName("$$CUSTOM_CLASSES"),
											m_Provider.ValidateName("ID_Custom"),
											m_Provider.ValidateName("ClassCode"));
				t_Query.AppendFormat(@"VALUES ( {0}, {1} );",
												m_Provider.ValidateValue(this.ID),
												m_Provider.ValidateValue(p_ClassCode)
												);
				m_Provider.ExecuteCommand(t_Query.ToString());
				m_Provider.CommitTransaction();
			}
			catch (MDBException exc)
			{
				m_Provider.RollbackTransaction();
				throw new MDBException(string.Format("[MDBCustom]: CustomClass '{0}' was not added", p_ClassCode), exc);
			}
			// Placed after the try/catch because the catch always rethrows, so the class is added
			// to the cached list only when the insert has been committed.
			this.Classes.Add(this.m_Application.GetClass(p_ClassCode));
		}

		/// <summary>
		/// Joins $$CUSTOM_COLUMNS to $$Lista on ClassCode = CodificaElemento, and to $$ListaCampi
		/// on FieldName = NomeCampo with a matching NomeTabella. This yields ClassCode, FieldName,
		/// NomeGruppo, LabelCampo and the $$Lista Descrizione for each column of this custom.
		/// </summary>
		private void GetCustomColumns()
		{
			MDBColumns t_Columns = new MDBColumns();
			System.Text.StringBuilder t_Query = new StringBuilder();
			t_Query.AppendFormat(@"SELECT {0}, {1}, {2}, {3}, {4}, {9}.{5} 
									FROM {10} 
									JOIN {9} ON {9}.{6} = {10}.{0} 
									JOIN {11} ON {10}.{1} = {11}.{7} and {11}.{8} = {9}.{8} 
									WHERE {2} = {12}",
									m_Application.DbProvider.ValidateName("ClassCode"),
									m_Application.DbProvider.ValidateName("FieldName"),
									m_Application.DbProvider.ValidateName("ID_Custom"),
									m_Application.DbProvider.ValidateName("NomeGruppo"),
									m_Application.DbProvider.ValidateName("LabelCampo"),
									m_Application.DbProvider.ValidateName("Descrizione"),
									m_Application.DbProvider.ValidateName("CodificaElemento"),
									m_Application.DbProvider.ValidateName("NomeCampo"),
									m_Application.DbProvider.ValidateName("NomeTabella"),
									m_Application.DbProvider.ValidateName("$$Lista"),
									m_Application.DbProvider.ValidateName("$$CUSTOM_COLUMNS"),
									m_Application.DbProvider.ValidateName("$$ListaCampi"),
									m_id);
			System.Data.DataTable t_dtCustomColumns = m_Application.DbProvider.GetTableData(t_Query.ToString());
			System.Data.DataColumn t_DataColumn = null;
			MDBColumn t_Column = null;
			foreach (System.Data.DataRow t_Row in t_dtCustomColumns.Rows)
			{
				// Maps each row back to live objects: the application's class for ClassCode, that
				// class's column named FieldName, and the DataColumn of the same name in the
				// CoreTable of that column's table. Each row must therefore name a class and field
				// the application already knows.
				t_DataColumn = m_Application.GetClass(t_Row["ClassCode"].ToString()).GetColumns()[t_Row["FieldName"].ToString()].Table.CoreTable.Columns[t_Row["FieldName"].ToString()];
				// Wraps that DataColumn in a new MDBColumn bound to the class's table, then copies
				// NomeGruppo into GroupName and LabelCampo into Label.
				t_Column = new MDBColumn(m_Application, t_DataColumn, m_Application.GetClass(t_Row["ClassCode"].ToString()).Table);
				t_Column.GroupName = t_Row["NomeGruppo"].ToString();
				t_Column.Label = t_Row["LabelCampo"].ToString();
				t_Columns.Add(t_Column);
			}
			// Assigned only after the loop finishes, so a failed lookup leaves m_Columns null and
			// the Columns getter will run the query again.
			m_Columns = t_Columns;
		}

		/// <summary>
		/// Works like the private loader but keeps only rows whose ClassCode equals a_classCode,
		/// and returns a new collection without caching it in m_Columns. LabelCampo is not selected
		/// here, so only GroupName is set on each column.
		/// </summary>
		public MDBColumns GetCustomColumns(string a_classCode)
		{
			MDBColumns t_Columns = new MDBColumns();
			System.Text.StringBuilder t_Query = new StringBuilder();
			t_Query.AppendFormat(@"SELECT {0}, {1}, {2}, {3} 
									FROM {7} 
									JOIN {8} ON {8}.{4} = {7}.{0} 
									JOIN {9} ON {7}.{1} = {9}.{5} and {9}.{6} = {8}.{6} 
									WHERE {2} = {10} AND {7}.{0} = {11}",
									m_Application.DbProvider.ValidateName("ClassCode"),
									m_Application.DbProvider.ValidateName("FieldName"),
									m_Application.DbProvider.ValidateName("ID_Custom"),
									m_Application.DbProvider.ValidateName("NomeGruppo"),
									m_Application.DbProvider.ValidateName("CodificaElemento"),
									m_Application.DbProvider.ValidateName("NomeCampo"),
									m_Application.DbProvider.ValidateName("NomeTabella"),
									m_Application.DbProvider.ValidateName("$$CUSTOM_COLUMNS"),
									m_Application.DbProvider.ValidateName("$$Lista"),
									m_Application.DbProvider.ValidateName("$$ListaCampi"),
									m_id,m_Application.DbProvider.ValidateValue(a_classCode));


			System.Data.DataTable t_dtCustomColumns = m_Application.DbProvider.GetTableData(t_Query.ToString());
			System.Data.DataColumn t_DataColumn = null;
			MDBColumn t_Column = null;
			foreach (System.Data.DataRow t_Row in t_dtCustomColumns.Rows)
			{
				t_DataColumn = m_Application.GetClass(t_Row["ClassCode"].ToString()).GetColumns()[t_Row["FieldName"].ToString()].Table.CoreTable.Columns[t_Row["FieldName"].ToString()];
				t_Column = new MDBColumn(m_Application, t_DataColumn, m_Application.GetClass(t_Row["ClassCode"].ToString()).Table);
				t_Column.GroupName = t_Row["NomeGruppo"].ToString();
				t_Columns.Add(t_Column);
			}
			return t_Columns;
		}
		public void SaveNewCustom()
		{
			// A null or empty name is rejected before any database work starts.
			if (string.IsNullOrEmpty(m_Name))
			{
				throw new MDBException("[MDBCustom]: custom name can not be empty");
			}

			foreach (MDBCustom t_Custom in m_Application.Customs)
			{
				// The comparison ignores case, so "Report" clashes with an existing "report". Only
				// customs already in the application's Customs collection are checked.
				if (String.Compare(t_Custom.Name, m_Name, true) == 0)
				{
					throw new MDBException(string.Format("[MDBCustom]: The Custom with name '{0}' already exist", m_Name));
				}
			}
			

			StringBuilder t_Query = new StringBuilder();
			MDBMap t_insertMap = new MDBMap();
			t_insertMap.Add("Name", m_Name);
			t_insertMap.Add("Image", m_Image);
			t_insertMap.Add("Description", m_Description);
			t_insertMap.Add("Height", m_Height);
			t_insertMap.Add("Width", m_Width);
			t_insertMap.Add("ID_CustomType", (int)m_IdCustomType);
			DbBaseProvider m_Provider = m_Application.DbProvider;
			try
			{
				m_Provider.BeginTransaction();
				
				// Must come first because every link row below is built from the new identity
				// stored in m_id.
				this.ID = m_Provider.ExecuteInsert_GetIdentity("$$CUSTOM", t_insertMap);

				if (this.ID_CustomType == CustomType.Class)
				{
					foreach (MDBClass t_Class in m_Classes)
					{
						// Each INSERT starts with "; ", so the statements join into one batch. Two
						// classes give two INSERT statements sharing this custom's ID.
						t_Query.AppendFormat(@"; INSERT INTO {2} ({3}, {4}) VALUES ({0}, {1}) ",
												m_Provider.ValidateValue(m_id),
												m_Provider.ValidateValue(t_Class.Code),
												m_Provider.ValidateName("$$CUSTOM_CLASSES"),
												m_Provider.ValidateName("ID_Custom"),
												m_Provider.ValidateName("ClassCode"));

					}
				}
				else if (this.ID_CustomType == CustomType.Column)
				{
					foreach (MDBColumn t_Col in m_Columns)
					{
						t_Query.AppendFormat(@"; INSERT INTO {3} ({4}, {5}, {6}) VALUES ({0}, {1}, {2}) ",
												m_Provider.ValidateValue(m_id),
												m_Provider.ValidateValue(t_Col.Class.Code),
												m_Provider.ValidateValue(t_Col.FieldName),
												m_Provider.ValidateName("$$CUSTOM_COLUMNS"),
												m_Provider.ValidateName("ID_Custom"),
												m_Provider.ValidateName("ClassCode"),
												m_Provider.ValidateName("FieldName")
												);
					}
				}
				// When there are no linked classes or columns, the text stays empty and no command
				// is sent; only the $$CUSTOM row is committed.
				if (t_Query.ToString().Length > 0)
				{
					m_Provider.ExecuteCommand(t_Query.ToString());
				}
				m_Provider.CommitTransaction();
				// The object joins the application's Customs only after the commit, so later
				// duplicate-name checks see it only once it is stored.
				this.m_Application.Customs.Add(this);
			}
			catch (MDBException exc)
			{
				m_Provider.RollbackTransaction();
				throw new MDBException(string.Format("[MDBCustom]: Custom '{0}' was not added", m_Name), exc);
			}
		}
		/// <summary>
		/// Replaces the stored column links with the current Columns collection: it deletes every
		/// $$CUSTOM_COLUMNS row for this ID, then inserts one row per column, all as one command in
		/// a transaction. If Columns was never loaded, its getter reads it from the database first.
		/// For example, three columns give one DELETE plus three INSERTs; an empty collection gives
		/// only the DELETE.
		/// </summary>
		public void UpdateCustomColumns()
		{
			//elimino le colonne corrispondenti al custom e re-inserisco dalla collection le nuove colonne
			DbBaseProvider m_Provider = m_Application.DbProvider;
			StringBuilder t_Query = new StringBuilder();
			try
			{
				m_Provider.BeginTransaction();
				t_Query.AppendFormat(@"DELETE FROM {0} ", m_Application.DbProvider.ValidateName("$$CUSTOM_COLUMNS"));
				t_Query.AppendFormat(@"WHERE ID_Custom = {0}; ", this.ID);
				foreach (MDBColumn t_Column in this.Columns)
				{
					t_Query.AppendFormat(@"INSERT INTO {0} ({1}, {2}, {3}) ",
											   m_Application.DbProvider.ValidateName("$$CUSTOM_COLUMNS"),
											   m_Application.DbProvider.ValidateName("ID_Custom"),
												m_Application.DbProvider.ValidateName("ClassCode"),
												m_Application.DbProvider.ValidateName("FieldName"));
					t_Query.AppendFormat(@"VALUES ( {0}, {1}, {2} );",
													this.ID,
													m_Application.DbProvider.ValidateValue(t_Column.Class.Code),
													m_Application.DbProvider.ValidateValue(t_Column.FieldName)
													);
				}
				m_Provider.ExecuteCommand(t_Query.ToString());
				m_Provider.CommitTransaction();
			}
			catch (MDBException exc)
			{
				m_Provider.RollbackTransaction();
				throw new MDBException(string.Format("[MDBCustom]: Custom '{0}' was not added", m_Name), exc);
			}
		}
		/// <summary>
		/// Deletes the $$CUSTOM row, then the class or column links depending on the type, then
		/// this custom's rows in $$CUSTOM_OPTIONS, $$CUSTOM_OPTIONS_VALUES and $$S_Custom. Each is
		/// a separate command inside one transaction, and the object is removed from the
		/// application's Customs only after the commit.
		/// </summary>
		public void DeleteCustom()
		{
			DbBaseProvider m_Provider = m_Application.DbProvider;
			try
			{
				m_Provider.BeginTransaction();
				string t_Query = string.Format("DELETE FROM {0} WHERE {1}={2}",
												m_Application.DbProvider.ValidateName("$$CUSTOM"),
												m_Application.DbProvider.ValidateName("ID"),
												m_Application.DbProvider.ValidateValue(this.m_id)
												);
				m_Provider.ExecuteCommand(t_Query);
				
				if (this.m_IdCustomType == CustomType.Class)
				{
					t_Query = string.Format("DELETE FROM {0} WHERE {1}={2}",
												m_Application.DbProvider.ValidateName("$$CUSTOM_CLASSES"),
												m_Application.DbProvider.ValidateName("ID_Custom"),
												m_Application.DbProvider.ValidateValue(this.m_id)
												);
				}
				else if (this.m_IdCustomType == CustomType.Column)
				{
					t_Query = string.Format("DELETE FROM {0} WHERE {1}={2}",
												m_Application.DbProvider.ValidateName("$$CUSTOM_COLUMNS"),
												m_Application.DbProvider.ValidateName("ID_Custom"),
												m_Application.DbProvider.ValidateValue(this.m_id)
												);
				}
				// When the type is neither Class nor Column, t_Query still holds the $$CUSTOM
				// delete text, and that statement is sent a second time.
				m_Provider.ExecuteCommand(t_Query);
				
				t_Query = string.Format("DELETE FROM {0} WHERE {1}={2}",
												m_Application.DbProvider.ValidateName("$$CUSTOM_OPTIONS"),
												m_Application.DbProvider.ValidateName("ID_Custom"),
												m_Application.DbProvider.ValidateValue(this.m_id)
												);
				m_Provider.ExecuteCommand(t_Query);
				
				t_Query = string.Format("DELETE FROM {0} WHERE {1}={2}",
												m_Application.DbProvider.ValidateName("$$CUSTOM_OPTIONS_VALUES"),
												m_Application.DbProvider.ValidateName("ID_Custom"),
												m_Application.DbProvider.ValidateValue(this.m_id)
												);
				m_Provider.ExecuteCommand(t_Query);
				
				t_Query = string.Format("DELETE FROM {0} WHERE {1}={2}",
												m_Application.DbProvider.ValidateName("$$S_Custom"),
												m_Application.DbProvider.ValidateName("ID_Custom"),
												m_Application.DbProvider.ValidateValue(this.m_id)
												);
				m_Provider.ExecuteCommand(t_Query);
				m_Provider.CommitTransaction();
				this.m_Application.Customs.Delete(this);
			}
			catch (MDBException exc)
			{
				m_Provider.RollbackTransaction();
				throw new MDBException("Can't delete custom '" + this.m_Name + "'", exc);
			}
			catch (Exception exc)
			{
				m_Provider.RollbackTransaction();
				throw new MDBException("Can't delete custom '" + this.m_Name + "'", exc);
			}
		}
		/// <summary>
		/// Writes one column of this custom's $$CUSTOM row, matched by the current m_id. The
		/// setters call it before changing their cached field, so a failed write leaves the object
		/// unchanged.
		/// </summary>
		private void UpdateField(string a_sField, object a_Value)
		{
			try
			{
				m_Application.DbProvider.UpdateField("$$CUSTOM", a_sField, a_Value,
					string.Format("{0}={1}", m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateValue(m_id)));
			}
			catch (MDBException exc)
			{
				throw new MDBException(this, string.Format("updating error: table [{0}], field [{1}]", "$$CUSTOM", a_sField), exc);
			}
			catch (Exception exc)
			{
				throw new MDBException(this, string.Format("updating error: table [{0}], field [{1}]", "$$CUSTOM", a_sField), exc);
			}
		}
		// ============================== properties

		public int ID
		{
			get
			{
				return m_id;
			}
			// Changes only the cached value, with no database write. SaveNewCustom uses this
			// setter to store the identity of the new row.
			set
			{
				m_id = value;
			}
		}
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				// The database is written first; if UpdateField throws, m_Name keeps its old
				// value.
				this.UpdateField("Name", value);
				m_Name = value;
			}
		}
		public string Image
		{
			get
			{
				return m_Image;
			}
			set
			{
				this.UpdateField("Image", value);
				m_Image = value;
			}
		}


		public string Description
		{
			get
			{
				return m_Description;
			}
			set
			{
				this.UpdateField("Description", value);
				m_Description = value;
			}
		}

		public CustomType ID_CustomType
		{
			get
			{
				return m_IdCustomType;
			}
			// Changes only the in-memory value. It decides which link table SaveNewCustom fills
			// and which one DeleteCustom clears.
			set
			{
				m_IdCustomType = value;
			}
		}

		public int Width
		{
			get
			{
				return m_Width;
			}
			set
			{
				this.UpdateField("Width", value);
				m_Width = value;
			}
		}

		public int Height
		{
			get
			{
				return m_Height;
			}
			set
			{
				this.UpdateField("Height", value);
				m_Height = value;
			}
		}
		public string AllowToView
		{
			get
			{
				return m_AllowToView;
			}
			set
			{
				// Kept in memory only; no database write happens here.
				m_AllowToView = value;
			}
		}
		public MDBClasses Classes
		{
			get
			{
				// A null field means the classes were not loaded yet. Assigning null through the
				// setter therefore makes the next read query the database again.
				if (m_Classes == null)
				{
					this.GetCustomClasses();
				}
				return m_Classes;
			}
			set
			{
				m_Classes = value;
			}
		}
		public MDBColumns Columns
		{
			get
			{
				// Loaded through the private GetCustomColumns the first time the collection is
				// read, then reused until the field is set again.
				if (m_Columns == null)
				{
					this.GetCustomColumns();
				}
				return m_Columns;
			}
			set
			{
				m_Columns = value;
			}
		}
		public MDBCustomOptions CustomOptions
		{
			get
			{
				// The options are read once per instance by the MDBCustomOptions constructor,
				// without any class values. Setting null forces a reload on the next read.
				if (m_Options == null)
				{
					m_Options = new MDBCustomOptions(m_Application, this);
				}
				return m_Options;
			}
			set
			{
				m_Options = value;
			}
		}

		public string Component
		{
			get
			{
				return m_Component;
			}
			set
			{
				this.UpdateField("Component", value);
				m_Component = value;
			}
		}

		// ============================== fields
		private MDBApplication m_Application;

		/// <summary>
		/// Stays 0 until it is loaded from a row or set by SaveNewCustom.
		/// </summary>
		private int m_id;
		private string m_Name;
		private string m_Image;
		private string m_Description;
		private CustomType m_IdCustomType;
		private int m_Width;
		private int m_Height;
		private string m_AllowToView;
		/// <summary>
		/// Null means not loaded yet; the Classes getter relies on this.
		/// </summary>
		private MDBClasses m_Classes;
		/// <summary>
		/// Null means not loaded yet; the Columns getter relies on this.
		/// </summary>
		private MDBColumns m_Columns;
		private MDBCustomOptions m_Options;
		private string m_Component;


	}
	//////////////////////////////////////////////////////////////////////////
	public class MDBCustomOption
	{
		// ============================== constructors

		public MDBCustomOption(MDBApplication p_Application, System.Data.DataRow p_Row)
		{
			m_Application = p_Application;
			m_id = int.Parse(p_Row["ID"].ToString());

			m_Name = p_Row["Name"].ToString();

			m_Description = p_Row["Description"].ToString();

			// DataColumnCollection returns null for an unknown name, so a row from a table without
			// a Value column gets an empty string instead of an exception.
			m_Value = p_Row.Table.Columns["Value"]==null?string.Empty: p_Row["Value"].ToString();
		}

		/// <summary>
		/// Used by GetCustomOptions. The class code and custom ID are kept so the Value setter can
		/// find this option's row in $$CUSTOM_OPTIONS_VALUES. A value missing from the LEFT JOIN
		/// arrives as DBNull, whose ToString gives an empty string.
		/// </summary>
		public MDBCustomOption(MDBApplication p_Application, System.Data.DataRow p_Row, string p_ClassCode, int p_ID_Custom)
		{
			m_Application = p_Application;
			m_id = int.Parse(p_Row["ID"].ToString());

			m_Name = p_Row["Name"].ToString();

			m_Description = p_Row["Description"].ToString();

			m_Value = p_Row["Value"].ToString();

			m_ClassCode = p_ClassCode;
			m_ID_Custom = p_ID_Custom;
		}

		/// <summary>
		/// Writes a field of this option's own $$CUSTOM_OPTIONS row, matched by ID; the Name and
		/// Description setters use it.
		/// </summary>
		private void UpdateField(string a_sField, object a_Value)
		{
			try
			{
				m_Application.DbProvider.UpdateField("$$CUSTOM_OPTIONS", a_sField, a_Value,
					string.Format("{0}={1}", m_Application.DbProvider.ValidateName("ID"),
					m_Application.DbProvider.ValidateValue(ID)));
			}
			catch (MDBException exc)
			{
				throw new MDBException(this, string.Format("updating error: table [{0}], field [{1}]", "$$CUSTOM_OPTIONS", a_sField), exc);
			}
		}
		/// <summary>
		/// Stores a value for this option under one class code. A non-null value updates the
		/// matching $$CUSTOM_OPTIONS_VALUES rows when any exist, and otherwise inserts a row with
		/// ID_Custom, ClassCode, ID_Option and the value's string form. A null value deletes the
		/// row for this option, class and custom. For example, setting "X" twice runs an INSERT,
		/// then an UPDATE.
		/// </summary>
		private void UpdateField(string a_sField, object a_Value, string a_ClassCode)
		{
			try
			{
				string cmd="";
				if(a_Value!= null)
				{
					string t_Where = string.Format("{0}={1} AND {2}={3}", 
						m_Application.DbProvider.ValidateName("ID_Option"),
						m_Application.DbProvider.ValidateValue(m_id),
						m_Application.DbProvider.ValidateName("ClassCode"),
						m_Application.DbProvider.ValidateValue(a_ClassCode));
					// The lookup matches on ID_Option and ClassCode only; the ID_Custom column is
					// filled only when a new row is inserted.
					System.Data.DataTable t_dtValues = m_Application.DbProvider.GetTableData(
						string.Format("SELECT * FROM {0} WHERE {1}",
						m_Application.DbProvider.ValidateName("$$CUSTOM_OPTIONS_VALUES"), t_Where));
					if (t_dtValues.Rows.Count > 0)
					{
						m_Application.DbProvider.UpdateField("$$CUSTOM_OPTIONS_VALUES", a_sField, a_Value, t_Where); 
					}
					else
					{
						cmd = string.Format(@"INSERT INTO {0} ({1}, {2}, {3}, {4}) VALUES ({5}, {6}, {7}, {8});",
							m_Application.DbProvider.ValidateName("$$CUSTOM_OPTIONS_VALUES"),
							m_Application.DbProvider.ValidateName("ID_Custom"),
							m_Application.DbProvider.ValidateName("ClassCode"),
							m_Application.DbProvider.ValidateName("ID_Option"),
							m_Application.DbProvider.ValidateName(a_sField),
							m_Application.DbProvider.ValidateValue(m_ID_Custom),
							m_Application.DbProvider.ValidateValue(a_ClassCode),
							m_Application.DbProvider.ValidateValue(m_id),
							m_Application.DbProvider.ValidateValue(a_Value.ToString())
							);
						m_Application.DbProvider.ExecuteCommand(cmd);
					}
				}
				else
				{
					cmd = string.Format(@"DELETE FROM {0} WHERE {1}={2} AND {3}={4} AND {5}={6};",
						m_Application.DbProvider.ValidateName("$$CUSTOM_OPTIONS_VALUES"),
						m_Application.DbProvider.ValidateName("ID_Option"),
						m_Application.DbProvider.ValidateValue(ID),
						m_Application.DbProvider.ValidateName("ClassCode"),
						m_Application.DbProvider.ValidateValue(a_ClassCode),
						m_Application.DbProvider.ValidateName("ID_Custom"),
						m_Application.DbProvider.ValidateValue(m_ID_Custom)
						);
					m_Application.DbProvider.ExecuteCommand(cmd.ToString());
				}
			}
			catch (MDBException exc)
			{
				throw new MDBException(this, string.Format("updating error: table [{0}], field [{1}]", "$$CUSTOM_OPTIONS_VALUES", a_sField), exc);
			}
			catch (Exception exc)
			{
				throw new MDBException(this, string.Format("updating error: table [{0}], field [{1}]", "$$CUSTOM_OPTIONS_VALUES", a_sField), exc);
			}
		}
		// ============================== methods
		public void DeleteCustomOption()
		{
			// Delegates to the internal Delete.
			Delete();
			
		}
		/// <summary>
		/// Removes this option's $$CUSTOM_OPTIONS row and its stored values for every class, within
		/// one transaction. It does not remove the object from any collection.
		/// </summary>
		internal void Delete()
		{
			DbBaseProvider m_Provider = m_Application.DbProvider;
			try
			{
				m_Provider.BeginTransaction();
				string t_Query = string.Format(@"DELETE FROM {0} WHERE {1}={2}; ",
												m_Application.DbProvider.ValidateName("$$CUSTOM_OPTIONS"),
												m_Application.DbProvider.ValidateName("ID"),
												m_Application.DbProvider.ValidateValue(ID)
												);
				m_Provider.ExecuteCommand(t_Query);
				
				t_Query = string.Format(@"DELETE FROM {0} WHERE {1}={2};",
												m_Application.DbProvider.ValidateName("$$CUSTOM_OPTIONS_VALUES"),
												m_Application.DbProvider.ValidateName("ID_Option"),
												m_Application.DbProvider.ValidateValue(ID)
												);
				m_Provider.ExecuteCommand(t_Query);
				m_Provider.CommitTransaction();
			}
			catch (MDBException exc)
			{
				m_Provider.RollbackTransaction();
				throw new MDBException("Can't delete custom '" + this.m_Name + "'", exc);
			}
			catch (Exception exc)
			{
				m_Provider.RollbackTransaction();
				throw new MDBException("Can't delete custom '" + this.m_Name + "'", exc);
			}
		}
		// ============================== properties

		public int ID
		{
			get
			{
				return m_id;
			}
			set
			{
				m_id = value;
			}
		}

		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				// The database row is updated first, so a failed write leaves m_Name unchanged.
				this.UpdateField("Name", value);
				m_Name = value;
			}
		}

		public string Description
		{
			get
			{
				return m_Description;
			}
			set
			{
				this.UpdateField("Description", value);
				m_Description = value;
			}
		}

		public string Value
		{
			get
			{
				return m_Value;
			}
			set
			{
				// Goes through the class-aware overload with m_ClassCode. Assigning null deletes
				// the stored value instead of writing null, and m_Value becomes null.
				this.UpdateField("Value", value, m_ClassCode);
				m_Value = value;
			}
		}

		// ============================== fields

		private int m_id;

		private string m_Name;

		private string m_Description;

		private string m_Value;

		/// <summary>
		/// Set only by the class-aware constructor. The plain constructor leaves it null and
		/// m_ID_Custom at 0, and these are what the Value setter uses.
		/// </summary>
		private string m_ClassCode;
		private int m_ID_Custom;
		MDBApplication m_Application;

	}
	//////////////////////////////////////////////////////////////////////////
	public class MDBCustomOptions : MDBCollection<MDBCustomOption>
	{
		// ============================== constructors

		private MDBCustomOptions() 
		{

		}
		/// <summary>
		/// Loads every $$CUSTOM_OPTIONS row belonging to the given custom, with no class-specific
		/// values.
		/// </summary>
		public MDBCustomOptions(MDBApplication p_Application, MDBCustom p_Custom)
		{
			m_Application = p_Application;
			MDBTable t_Table = new MDBTable(p_Application,"$$CUSTOM_OPTIONS", false);
			t_Table.Fill(string.Format("ID_Custom = {0}", p_Custom.ID.ToString()));
			
			foreach (System.Data.DataRow t_Row in t_Table.Rows)
			{
				Add(new MDBCustomOption(m_Application, t_Row));
			}
		}
		//caricamento dei valori ottenuto dalla coppia id_Custom e ClassCode
		public static MDBCustomOptions GetCustomOptions(MDBApplication p_Application, int p_ID_Custom, string p_ClassCode)
		{
			// Starts from the private parameterless constructor, so this collection's
			// m_Application is not set.
			MDBCustomOptions t_Options = new MDBCustomOptions();
			System.Text.StringBuilder t_Query = new System.Text.StringBuilder();
			// Uses a LEFT JOIN with the class condition in the ON clause, so every option of the
			// custom is returned even when no value is stored for this class. For example, if
			// options A and B exist and only A has a value under class C1, the result holds A with
			// its value and B with an empty string.
			t_Query.AppendFormat(@"SELECT {0}, {1}, {2}, {3}
								  FROM {7}
								  LEFT JOIN {8} ON {8}.{4} = {7}.{4}
								  AND {8}.{5} = {7}.{0} 
								  AND {8}.{6} = {9} 
								  WHERE {7}.{4} = {10} ",
								p_Application.DbProvider.ValidateName("ID"),
								p_Application.DbProvider.ValidateName("Name"),
								p_Application.DbProvider.ValidateName("Description"),
								p_Application.DbProvider.ValidateName("Value"),
								p_Application.DbProvider.ValidateName("ID_Custom"),
								p_Application.DbProvider.ValidateName("ID_Option"),
								p_Application.DbProvider.ValidateName("ClassCode"),
								p_Application.DbProvider.ValidateName("$$CUSTOM_OPTIONS"),
								p_Application.DbProvider.ValidateName("$$CUSTOM_OPTIONS_VALUES"),
								p_Application.DbProvider.ValidateValue(p_ClassCode),
								p_ID_Custom);

			System.Data.DataTable t_dtCustomOptions = p_Application.DbProvider.GetTableData(t_Query.ToString());
			foreach (System.Data.DataRow t_Row in t_dtCustomOptions.Rows)
			{
				t_Options.Add(new MDBCustomOption(p_Application, t_Row, p_ClassCode, p_ID_Custom));
			}
			return t_Options;
		}
		/// <summary>
		/// Items are keyed by Name, which the string indexer looks up through the base collection.
		/// </summary>
		protected override string GetIndexingProperty(MDBCustomOption a_CustomOption)
		{
			return a_CustomOption.Name;
		}

		/// <summary>
		/// Scans the collection in order and returns the first option whose ID matches, or null
		/// when none does.
		/// </summary>
		public MDBCustomOption GetItemByID(int a_nID)
		{
			foreach (MDBCustomOption t_Option in this)
			{
				if (t_Option.ID == a_nID)
				{
					return t_Option;
				}
			}
			return null;
		}

		// ============================== indexer

		public new MDBCustomOption this[string a_sName]
		{
			get
			{
				return base[a_sName];
			}
		}

		// ============================== fields

		private MDBApplication m_Application;
	}
}
