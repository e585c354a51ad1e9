using System;
using System.Data;
using TelneVia.DbProviderModels;
using System.Linq;

namespace TelneVia
{
	/// <summary>
	/// MDBOption
	///------------------------------------------------------------------------------------
	/// <para> A single option which may be temporary (no saved on database)</para>
	/// </summary>
	public class MDBOption
	{
		private string m_sUser;
		private string m_sName;
		private string m_sValue;
		private string m_sClassCode;
		private MDBApplication m_Application;
		/// <summary>
		/// Starts true and stays true when a lookup constructor finds no row, so IsEmpty is how
		/// callers tell a miss from a loaded option.
		/// </summary>
		private bool m_bIsEmpty = true;

		/// <summary>
		/// Retrieve the option record from database
		/// <para> The sigle option matches [OptName] parameter</para>
		/// </summary>
		/// <param name="a_Application"></param>
		/// <param name="a_sName">[Option Name] parameter</param>
		public MDBOption(MDBApplication a_Application, string a_sName)
		{
			m_Application = a_Application;

			// This check is outside the try block, so an empty name throws this message directly
			// instead of being wrapped as a loading error.
			if (string.IsNullOrEmpty(a_sName))
			{
				throw new MDBException(this, "MDBOption object property 'Name' can't be empty");
			}

			/// A temporary dataset 
			DataTable myDataTable = null;
			DataRow myDataRow = null;
			try
			{
				/// The condition
				string strSql = string.Format("select * from {0} where {1}={2}",
							m_Application.DbProvider.ValidateName("$$Options"),
							m_Application.DbProvider.ValidateName("OptName"),
							m_Application.DbProvider.ValidateValue(a_sName)
							);

				/// Perform query
				myDataTable = m_Application.DbProvider.GetTableData(strSql);

				// No matching row: Name, Value, User and Class all stay null and the option stays
				// empty.
				if (myDataTable.Rows.Count == 0) return;

				myDataRow = myDataTable.Rows[0];

				/// Set properties
				m_sName = a_sName;
				// There is no "top 1" here, so when several users or classes share the name, the
				// first row returned wins. Its OptUser and OptClass are taken from that row.
				m_sValue = myDataRow["OptValue"].ToString();
				m_sUser = myDataRow["OptUser"].ToString();
				m_sClassCode = myDataRow["OptClass"].ToString();

				m_bIsEmpty = false;
			}
			catch (Exception ex)
			{
				// Any failure, including a missing column or a null provider, comes back as an
				// MDBException wrapping the cause.
				throw new MDBException(this, "option loading error", ex);
			}
		}

		/// <summary>
		/// Retrieve the option record from database
		/// <para> The sigle option matches [OptName] and [OptUser] parameters</para>
		/// </summary>
		/// <param name="a_Application"></param>
		/// <param name="a_sName">[Option Name] parameter</param>
		/// <param name="a_User">[Option User] parameter</param>
		public MDBOption(MDBApplication a_Application, string a_sName, MDBUser a_User)
		{
			m_Application = a_Application;
			if (string.IsNullOrEmpty(a_sName))
			{
				throw new MDBException(this, "MDBOption object property 'Name' can't be empty");
			}

			/// A temporary dataset 
			DataTable myDataTable = null;
			DataRow myDataRow = null;
			// a_User.Name is read inside the try block, so a null user surfaces as "option loading
			// error".
			try
			{
				/// The condition
				string strSql = string.Format("select top 1 * from {0} where {1}={2} and {3}={4}",
							m_Application.DbProvider.ValidateName("$$Options"),
							m_Application.DbProvider.ValidateName("OptName"),
							m_Application.DbProvider.ValidateValue(a_sName),
							m_Application.DbProvider.ValidateName("OptUser"),
							m_Application.DbProvider.ValidateValue(a_User.Name)
							);

				/// Perform query
				myDataTable = m_Application.DbProvider.GetTableData(strSql);

				if (myDataTable.Rows.Count == 0) return;

				myDataRow = myDataTable.Rows[0];

				/// Set properties
				m_sName = a_sName;
				m_sValue = myDataRow["OptValue"].ToString();
				// The user comes from the argument, not the row. The row was matched on that name
				// anyway.
				m_sUser = a_User.Name;
				m_sClassCode = myDataRow["OptClass"].ToString();

				m_bIsEmpty = false;
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "option loading error", ex);
			}
		}


		/// <summary>
		/// Retrieve the option record from database
		/// <para> The sigle option matches [OptName], [OptUser] and [OptClass] parameters</para>
		/// </summary>
		/// <param name="a_Application"></param>
		/// <param name="a_sName">[Option Name] parameter</param>
		/// <param name="a_User">[Option User] parameter</param>
		/// <param name="a_Class">[Option Class] parameter</param>
		public MDBOption(MDBApplication a_Application, string a_sName, MDBUser a_User, MDBClass a_Class)
		{
			m_Application = a_Application;
			if (string.IsNullOrEmpty(a_sName))
			{
				throw new MDBException(this, "MDBOption object property 'Name' can't be empty");
			}

			/// A temporary dataset 
			DataTable myDataTable = null;
			// A null user or class is read inside the try block, so it is reported as "option
			// loading error".
			try
			{
				/// The condition
				string strSql = string.Format("select top 1 * from {0} where {1}={2} and {3}={4} and {5}={6}",
							m_Application.DbProvider.ValidateName("$$Options"),
							m_Application.DbProvider.ValidateName("OptName"),
							m_Application.DbProvider.ValidateValue(a_sName),
							m_Application.DbProvider.ValidateName("OptUser"),
							m_Application.DbProvider.ValidateValue(a_User.Name),
							m_Application.DbProvider.ValidateName("OptClass"),
							m_Application.DbProvider.ValidateValue(a_Class.Code)
							);

				/// Perform query
				myDataTable = m_Application.DbProvider.GetTableData(strSql);

				if (myDataTable.Rows.Count == 0) return;

				/// Set properties
				m_sName = a_sName;
				m_sValue = myDataTable.Rows[0]["OptValue"].ToString();
				m_sUser = a_User.Name;
				m_sClassCode = a_Class.Code;

				m_bIsEmpty = false;
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "option loading error", ex);
			}
		}



		/// <summary>
		/// <para> The sigle option matches [OptName] and [OptClass] parameters</para>
		/// </summary>
		/// <param name="a_Application"></param>
		/// <param name="a_sName">[Option Name] parameter</param>
		/// <param name="a_Class">[Option Class] parameter</param>
		public MDBOption(MDBApplication a_Application, string a_sName, MDBClass a_Class)
		{
			m_Application = a_Application;
			if (string.IsNullOrEmpty(a_sName))
			{
				throw new MDBException(this, "MDBOption object property 'Name' can't be empty");
			}

			/// A temporary dataset 
			DataTable myDataTable = null;
			try
			{
				/// The condition
				string strSql = string.Format("select top 1 * from {0} where {1}={2} and {3}={4}",
							m_Application.DbProvider.ValidateName("$$Options"),
							m_Application.DbProvider.ValidateName("OptName"),
							m_Application.DbProvider.ValidateValue(a_sName),
							m_Application.DbProvider.ValidateName("OptClass"),
							m_Application.DbProvider.ValidateValue(a_Class.Code)
							);

				/// Perform query
				myDataTable = m_Application.DbProvider.GetTableData(strSql);

				if (myDataTable.Rows.Count == 0) return;

				/// Set properties
				m_sName = a_sName;
				m_sValue = myDataTable.Rows[0]["OptValue"].ToString();
				// OptUser was not in the filter, but the user is set empty here. Later UpdateField
				// and Delete calls therefore match only rows whose OptUser is empty.
				m_sUser = string.Empty;
				m_sClassCode = a_Class.Code;

				m_bIsEmpty = false;
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "option loading error", ex);
			}
		}



		#region Internal constructors
		/// <summary>
		/// New option like new MDBObject
		/// </summary>
		/// <param name="a_Application"></param>
		/// <param name="a_sName"></param>
		/// <param name="a_Value"></param>
		/// <param name="a_User"></param>
		/// <param name="a_Class"></param>
		internal MDBOption(MDBApplication a_Application, string a_sName, object a_Value, MDBUser a_User, MDBClass a_Class)
		{
			// Builds the object in memory only, with no database access. Null value, user or class
			// become empty strings, the same conversion CreateOption uses when it stores the row.
			m_Application = a_Application;

			if (string.IsNullOrEmpty(a_sName))
			{
				throw new MDBException(this, "MDBOption object property 'Name' can't be empty");
			}

			m_sName = a_sName;
			m_sValue = (a_Value == null ? string.Empty : a_Value.ToString());
			m_sUser = (a_User == null ? string.Empty : a_User.Name);
			m_sClassCode = (a_Class == null ? string.Empty : a_Class.Code);

			m_bIsEmpty = false;
		}

		/// <summary>
		/// Retrieved from database dataset 
		/// </summary>
		/// <param name="a_Application"></param>
		/// <param name="a_Row"></param>
		internal MDBOption(MDBApplication a_Application, DataRow a_Row)
		{
			// A DBNull column becomes an empty string through ToString. A null row or a missing
			// column is rethrown as a loading error.
			try
			{
				m_Application = a_Application;

				/// Set properties
				m_sUser = a_Row["OptUser"].ToString();
				m_sName = a_Row["OptName"].ToString();
				m_sValue = a_Row["OptValue"].ToString();
				m_sClassCode = a_Row["OptClass"].ToString();

				m_bIsEmpty = false;
			}
			catch (MDBException pr_ex)
			{
				throw new MDBException(this, "option loading error", pr_ex);
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "option loading error", ex);
			}

		}
		#endregion

		/// <summary>
		/// Inserts the row first, then builds the object, then caches it, so a failed insert leaves
		/// the cache untouched. An empty name is thrown inside the try block and reaches the caller
		/// wrapped as "can't be created".
		/// </summary>
		public static MDBOption CreateOption(MDBApplication a_Application, string a_sName, object a_Value, MDBUser a_User, MDBClass a_Class)
		{
			try
			{
				///Create option
				MDBMap name_value = new MDBMap();
				if (string.IsNullOrEmpty(a_sName))
				{
					throw new MDBException("MDBOption object property 'Name' can't be empty");
				}
				name_value.Add("OptName", a_sName);
				// Nulls are stored as empty strings, so the cached object's name, user and class
				// match the stored row when they are later used as a filter.
				name_value.Add("OptValue", a_Value == null ? string.Empty : a_Value.ToString());
				name_value.Add("OptUser", a_User == null ? string.Empty : a_User.Name);
				name_value.Add("OptClass", a_Class == null ? string.Empty : a_Class.Code);

				a_Application.DbProvider.ExecuteInsert("$$Options", name_value);
				MDBOption a_Option = new MDBOption(a_Application, a_sName, a_Value, a_User, a_Class);

				/// Add it into cache
				if (a_Application.Options != null)
				{
					// The option is cached only when the Options collection already exists.
					a_Application.Options.Add(a_Option);
				}

				return a_Option;
			}
			catch (MDBException prv_ex)
			{
				throw new MDBException("New MDBOption record can't be created", prv_ex);
			}
			catch (Exception ex)
			{
				throw new MDBException("New MDBOption record can't be created", ex);
			}
		}

		/// <summary>
		/// option empty
		/// </summary>
		internal bool IsEmpty
		{
			get { return m_bIsEmpty; }
		}

		/// <summary>
		/// [OptClass] parameter internal get
		/// </summary>
		internal string ClassCode
		{
			get { return this.m_sClassCode; }
		}

		/// <summary>
		/// [OptUser] parameter internal get
		/// </summary>
		internal string UserName
		{
			get { return this.m_sUser; }
		}

		/// <summary>
		/// Retrieve MDBUser object who own this option
		/// </summary>
		public MDBUser User
		{
			// m_sUser may be empty for options not bound to a user.
			get { return m_Application.Security.Users[m_sUser]; }
			set
			{
				// Equal names skip the database write. A null value throws before any write.
				if (m_sUser == value.Name) return; //-------------------------------------

				// The database update runs first because UpdateField filters on the current name,
				// user and class. The field changes only after the write succeeds, so a failure
				// leaves the object as it was.
				UpdateField("OptUser", value.Name);
				m_sUser = value.Name;
			}

		}
		/// <summary>
		/// [OptName] property
		/// </summary>
		public string Name
		{
			get { return m_sName; }
			set
			{
				if (m_sName == value) return; //-------------------------------------

				// Write first, then change the name, since the old name is part of the update
				// filter.
				UpdateField("OptName", value);
				m_sName = value;
			}
		}
		/// <summary>
		/// [OptValue] property
		/// </summary>
		public string Value
		{
			get { return m_sValue; }
			set
			{
				if (m_sValue == value) return; //-------------------------------------

				// Write first, then change the value. A failed write leaves the old value in
				// place.
				UpdateField("OptValue", value);
				m_sValue = value;
			}

		}
		/// <summary>
		/// Related to MDBClass object
		/// </summary>
		public MDBClass Class
		{
			// m_sClassCode may be empty for options not bound to a class.
			get { return m_Application.GetClass(m_sClassCode); }
			set
			{
				if (m_sClassCode == value.Code) return; //-------------------------------------

				UpdateField("OptClass", value.Code);
				m_sClassCode = value.Code;
			}
		}

		/// <summary>
		/// Remove option from database
		/// </summary>
		public void Delete()
		{
			// Removes every row matching the name, user and class key, inside a transaction. The
			// object and the Application.Options cache are left as they are.
			try
			{
				/// Begin tansaction
				m_Application.DbProvider.BeginTransaction();

				string strSql = string.Format("delete from {0} where {1}={2} and {3}={4} and {5}={6}",
							m_Application.DbProvider.ValidateName("$$Options"),
							m_Application.DbProvider.ValidateName("OptUser"),
							m_Application.DbProvider.ValidateValue(m_sUser),
							m_Application.DbProvider.ValidateName("OptName"),
							m_Application.DbProvider.ValidateValue(m_sName),
							m_Application.DbProvider.ValidateName("OptClass"),
							m_Application.DbProvider.ValidateValue(m_sClassCode)
							);

				/// delete all the record
				m_Application.DbProvider.ExecuteCommand(strSql);

				/// Commit transaction
				m_Application.DbProvider.CommitTransaction();
			}
			catch (MDBException prev_ex)
			{
				// Every failure rolls back before rethrowing, so no partial delete is committed.
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException(this, string.Format("MDBOption '{0}' can't be deleted", m_sName), prev_ex);
			}
			catch (Exception ex)
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException(this, string.Format("MDBOption '{0}' can't be deleted", m_sName), ex);
			}
		}


		/// <summary>
		/// Filters on the current name, user and class, so it must run before the matching field is
		/// changed in memory.
		/// </summary>
		private void UpdateField(string a_sField, object a_Value)
		{
			try
			{
				/// Update field value into database
				string fltr = string.Format("{0}={1} and {2}={3} and {4}={5}",
							m_Application.DbProvider.ValidateName("OptName"),
							m_Application.DbProvider.ValidateValue(m_sName),
							m_Application.DbProvider.ValidateName("OptUser"),
							m_Application.DbProvider.ValidateValue(m_sUser),
							m_Application.DbProvider.ValidateName("OptClass"),
							m_Application.DbProvider.ValidateValue(m_sClassCode));
				m_Application.DbProvider.UpdateField("$$Options", a_sField, a_Value, fltr);
			}
			catch (MDBException prev_ex)
			{
				throw new MDBException(this, "can't update field [" + a_sField + "] in table [$$Options].", prev_ex);
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "can't update field [" + a_sField + "] in table [$$Options].", ex);
			}
		}


	}
}
