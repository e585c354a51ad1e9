/*
 * Implements the Oracle provider on top of DbBaseProvider. The constructor only records the
 * provider kind, and DataBase reads the data source from the inherited connection. Most of its
 * working code turns .NET values into Oracle SQL literals: date, time and datetime values become
 * TO_DATE calls whose .NET and Oracle format masks match, and every other value goes to the base
 * class. CorrectTableNameLength cuts table names to 30 characters before quoting them, and
 * CreateParameter wraps values in OracleParameter objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.OracleClient;

namespace TelneVia {
	public class DbOracleProvider : DbBaseProvider {
		public DbOracleProvider(MDBApplication a_Application, string a_sConnectionString): base(a_Application, a_sConnectionString) {
			m_eProvider = EDbProvider.Oracle;
		}

		public override string DataBase {
			// Casts the shared m_Connection to OracleConnection and returns its DataSource. If the
			// connection is any other kind, the cast throws InvalidCastException; if it is null,
			// reading DataSource throws a NullReferenceException.
			get { return ((System.Data.OracleClient.OracleConnection)m_Connection).DataSource; }
		}

		public override void CreateColumn(MDBTable a_Table, MDBColumn a_Column) {}

		public override IDataAdapter DataAdapter() {
			throw new NotImplementedException();
		}

		public override void Fill(MDBTable a_Table, string a_sFilter, string a_sOrdering) {
			throw new NotImplementedException();
		}

		public override void Fill(MDBTable a_Table, int a_nPageNumber, int n_RecordsInPage, string a_sFilter, string a_sOrdering) {
			throw new NotImplementedException();
		}

		public override void Fill(MDBTable a_Table, string a_sFilter, string a_sOrdering, string a_sColumns) {
			throw new NotImplementedException();
		}

		public override void Fill(MDBTable a_Table, int a_nPageNumber, int n_RecordsInPage, string a_sFilter, string a_sOrdering, string a_sGroupBy) {
			throw new NotImplementedException();
		}

		public override DataSet Fill(MDBTable a_Table, int a_nPageNumber, int a_nRecordsInPage, string[] selectFields, string a_sFilter, string a_sOrdering, string a_sGroupBy) {
			throw new NotImplementedException();
		}

		public override string GetQuery(MDBTable a_Table, string a_sFilter, string a_sOrdering, string a_sColumns) {
			throw new NotImplementedException();
		}

		public override string GetQuery(MDBTable a_Table, int a_nPageNumber, int n_RecordsInPage, string a_sFilter, string a_sOrdering, string a_sGroupBy) {
			throw new NotImplementedException();
		}

		public override string GetQuery(MDBTable a_Table, int a_nPageNumber, int n_RecordsInPage, string[] selectFields, string a_sFilter, string a_sOrdering, string a_sGroupBy) {
			throw new NotImplementedException();
		}

		public override int GetQueryTotalCount(MDBTable a_Table) {
			throw new NotImplementedException();
		}

		public override int GetQueryTotalCount(MDBTable a_Table, string a_sFilter) {
			throw new NotImplementedException();
		}

		public override int GetQueryTotalCount(MDBTable a_Table, string a_sFilter, string a_sGroupBy) {
			throw new NotImplementedException();
		}

		public override string ValidateName(string a_sName) {
			throw new NotImplementedException();
		}

		public override string FormStringAndBit(object a_Value) {
			throw new NotImplementedException();
		}

		internal override void LoadColumns(MDBTable a_Table) {
			throw new NotImplementedException();
		}

		public override MDBTables Tables() {
			throw new NotImplementedException();
		}

		public override void UpdateField(string a_sTableName, string a_sField, object a_Value, string a_sFilter) {
			base.UpdateField(a_sTableName, a_sField, a_Value, a_sFilter);
		}

		public override MDBTable CreateTable(string a_sTableName, MDBColumns a_Columns, bool a_bIsClass) {
			return null;
		}

		internal override MDBTable CreateView(string a_sName, string a_sQuery) {
			return new MDBTable(this.m_Application, a_sName);
		}

		/// <summary>
		/// Names longer than 30 characters are cut to their first 30 before quoting, so a
		/// 35-character name keeps characters 0 to 29. Shorter names are quoted unchanged.
		/// </summary>
		internal override string CorrectTableNameLength(String a_sTableName) {
			if (a_sTableName.Length > 30)
				return this.ValidateName(a_sTableName.Substring(0, 30));

			return this.ValidateName(a_sTableName);
		}

		/// <summary>
		/// CheckRequiredValue runs first, so it alone decides whether a null or badly typed value
		/// is acceptable for the column. Only a value that passes it and is null becomes the
		/// literal NULL.
		/// </summary>
		public override string ValidateValue(Object a_Value, MDBColumn a_Column) {
#region Check the required value
			if (!CheckRequiredValue(a_Value, a_Column))
				throw new MDBException(this, String.Format("format or data type of the value for the column [{0}] is not valid.", a_Column.Name));

			if (a_Value == null)
				return "NULL";
#endregion
			switch (a_Column.DataType) {
				// A DateTime, or a string that DateTime.TryParse accepts under the current
				// culture, becomes TO_DATE with the date part only. Any other value breaks out of
				// the switch and hits the "value format is undefined" exception.
				case EColumnDataType.Date:
					if (a_Value is DateTime)
						return String.Format("TO_DATE('{0}', 'YYYY-MM-DD')", ((DateTime)a_Value).ToString("yyyy-MM-dd"));
					else {
						DateTime dateValue;

						if ((a_Value is string) && DateTime.TryParse(a_Value.ToString(), out dateValue))
							return String.Format("TO_DATE('{0}', 'YYYY-MM-DD')", dateValue.ToString("yyyy-MM-dd"));
					}
					break;

				// The hyphen-separated .NET mask "HH-mm-ss" matches Oracle's "HH24-MI-SS", and
				// "HH" is the 24-hour clock in .NET. So 14:05:09 is written as TO_DATE('14-05-09',
				// 'HH24-MI-SS').
				case EColumnDataType.Time:
					if (a_Value is DateTime)
						return String.Format("TO_DATE('{0}', 'HH24-MI-SS')", ((DateTime)a_Value).ToString("HH-mm-ss"));
					else {
						DateTime timeValue;

						if ((a_Value is string) && DateTime.TryParse(a_Value.ToString(), out timeValue))
							return String.Format("TO_DATE('{0}', 'HH24-MI-SS')", timeValue.ToString("HH-mm-ss"));
					}
					break;

				// Joins the date and time masks with a space on both sides, so the .NET text and
				// the Oracle mask line up field by field. An unparsable string breaks out to the
				// exception below, just like the Date case.
				case EColumnDataType.DateTime:
					if (a_Value is DateTime)
						return String.Format("TO_DATE('{0}', 'YYYY-MM-DD HH24-MI-SS')", ((DateTime)a_Value).ToString("yyyy-MM-dd HH-mm-ss"));
					else {
						DateTime dtValue;

						if ((a_Value is string) && DateTime.TryParse(a_Value.ToString(), out dtValue))
							return String.Format("TO_DATE('{0}', 'YYYY-MM-DD HH24-MI-SS')", dtValue.ToString("yyyy-MM-dd HH-mm-ss"));
					}
					break;

				default:
					// Any data type other than Date, Time or DateTime is formatted by the base
					// class with the column's information.
					return base.ValidateValue(a_Value, a_Column);
			}

			// Reached only when a Date, Time or DateTime column gets a value that is neither a
			// DateTime nor a parsable string.
			throw new MDBException(this, "value format is undefined");
		}

		/// <summary>
		/// Picks the format from the runtime type's full name, so a_Value must not be null, because
		/// GetType is called on it. A DateTime always keeps both date and time here, with the same
		/// masks as the DateTime column case. Every other type is formatted by the base class.
		/// </summary>
		public override string ValidateValue(Object a_Value) {
			String _sName = a_Value.GetType().ToString();

			switch (_sName) {
				case "System.DateTime":
					return "TO_DATE('" + ((DateTime)a_Value).ToString("yyyy-MM-dd HH-mm-ss") + "', 'YYYY-MM-DD HH24-MI-SS')";

				default:
					return base.ValidateValue(a_Value);
			}
		}

		public override object GetIdentityValue(MDBTable a_Table) {
			throw new NotImplementedException();
		}

		internal override void Commit(DataTable a_DataTable, DataRow[] a_DataRows) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Wraps the name and value in an OracleParameter; the value is not converted first.
		/// </summary>
		internal override IDataParameter CreateParameter(String a_sParamName, object a_oValue) {
			return new OracleParameter(a_sParamName, a_oValue);
		}

		public override DataTable GetTableData(string a_sQuery) {
			throw new NotImplementedException();
		}

		public override int ExecuteInsert_GetIdentity(string p_TableName, MDBMap p_Values) {
			throw new NotImplementedException();
		}

		public override DataTable GetTableDataFromStoredProcedure(string p_SP_Name, List<StoredProcedureParameter> p_Parameters) {
			throw new NotImplementedException();
		}

		public override DataAdapter GetDataAdapter(string p_query) {
			throw new NotImplementedException();
		}

		public override bool TableExist(string p_TableName) {
			throw new NotImplementedException();
		}

		public override bool ColumnExist(string p_TableName, string p_ColumnName) {
			throw new NotImplementedException();
		}

		public override List<LastTableUpdate> GetLastUpdate(string[] p_Tables) {
			throw new NotImplementedException();
		}

		public override DataTable GetTableData(string a_sTable, string a_sFilter, string a_sSelectFields) {
			throw new NotImplementedException();
		}

		public override DataTable GetTableData(string a_sLinkedServer, string a_sTable, string a_sFilter, string a_sSelectFields) {
			throw new NotImplementedException();
		}

		public override int Get_MaxLegth(string p_TableName, string p_FieldName) {
			throw new NotImplementedException();
		}

		public override void ExecuteStoredProcedure(string p_SP_Name, List<StoredProcedureParameter> p_Parameters) {
			throw new NotImplementedException();
		}

		public override int Delete_Cascade(string p_Nome_Tabella, string p_Filter) {
			throw new NotImplementedException();
		}

		public override int ExecuteInsert_GetIdentity(string p_TableName, MDBMap p_Values, string p_ID_FieldName) {
			throw new NotImplementedException();
		}

		public override int ExecuteInsert_GetIdentity(string p_LinkedServer, string p_TableName, MDBMap p_Values) {
			throw new NotImplementedException();
		}

		public override int ExecuteInsert_GetIdentity(string p_LinkedServer, string p_TableName, MDBMap p_Values, string p_ID_FieldName) {
			throw new NotImplementedException();
		}
	}
}
