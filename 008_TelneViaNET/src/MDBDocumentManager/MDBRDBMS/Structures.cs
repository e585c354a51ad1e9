/*
 * Declares data holders used by the database layer: descriptions of one stored-procedure
 * parameter, of table update times, columns and foreign keys, argument bags for insert, update,
 * delete, paged read and count calls, and row shapes for configuration values and SQLite table
 * info. Only ColumnProperty and MDB_HistoryOfValues contain logic. ColumnProperty maps a CLR type
 * to an EColumnDataType unless an explicit type overrides it. MDB_HistoryOfValues is an
 * attribute-mapped record of the $$HistoryOfValues table that also formats a user and time label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace TelneVia
{
    /// <summary>
    /// Describes one stored-procedure parameter. Type and Direction are nullable, so a caller can
    /// leave them unset and have that told apart from any explicit enum value.
    /// </summary>
    public class StoredProcedureParameter
    {
        #region Properties
        public string Name { get; set; }
        public object Value { get; set; }
        public SqlDbType? Type { get; set; } 

        public ParameterDirection? Direction { get; set; } 
        #endregion
    }

    /// <summary>
    /// Pairs a table name with a nullable date, so a table can be listed without a timestamp.
    /// </summary>
    public class LastTableUpdate
    {
        #region Properties
        public string TableName { get; set; }
        public DateTime? Date { get; set; }
        #endregion
    }

    public class ColumnProperty
    {
        public string ColumnName { get; set; }
        public int ColumnSize { get; set; }
        public Type DataType { get; set; }

        /// <summary>
        /// When this has a value, MDBDataType returns it and skips the type-name matching entirely.
        /// </summary>
        public EColumnDataType? CustomDataType { get; set; }

        public EColumnDataType MDBDataType 
        {
            get
            {
                if (this.CustomDataType.HasValue)
                {
                    return this.CustomDataType.Value;
                }
                else
                {
                    // Matching works on substrings of the lowercased full type name, so DataType
                    // must be set whenever CustomDataType is empty. "System.String" becomes
                    // "system.string" and yields Char. "System.Int64" yields Int, and so does
                    // "System.UInt32", because it contains "int32". Single and Double both give
                    // Float.
                    string type = this.DataType.FullName.ToLower();

                    if (type.Contains("string"))
                        return EColumnDataType.Char;
                    else if (type.Contains("int16") || type.Contains("int32") || type.Contains("int64"))
                        return EColumnDataType.Int;
                    else if (type.Contains("datetime"))
                        return EColumnDataType.DateTime;
                    else if (type.Contains("bool"))
                        return EColumnDataType.Boolean;
                    else if (type.Contains("timespan"))
                        return EColumnDataType.Time;
                    else if (type.Contains("single"))
                        return EColumnDataType.Float;
                    else if (type.Contains("double"))
                        return EColumnDataType.Float;
                    // Reached for any other type, for example System.Decimal or System.Byte[].
                    return EColumnDataType.Unrecognized;
                }
            }
        }
        
    }

    /// <summary>
    /// Column description that keeps DataType as a string, unlike ColumnProperty, which holds a CLR
    /// Type.
    /// </summary>
    public class DBColumnProperty
    {
        public string ColumnName { get; set; }
        public string ColumnDefault { get; set; }
        public bool IsNullable { get; set; }
        public bool IsIdentity { get; set; }
        public string DataType { get; set; }
        public int Size { get; set; }
        public bool IsUTCDate { get; set; }
    }

    /// <summary>
    /// Uses public fields instead of properties, unlike the other holders in this namespace.
    /// </summary>
    public class DBForeingKeyProperty
    {
        public string ColumnName;
        public string ForeignTableName;
        public string ForeignColumnName;
        public bool CascadeOnDelete;
        public bool IsNullable;
    }

    /// <summary>
    /// Values is a column-name-to-value map, filled the same way CreateAlias in MDBDocumentAlias
    /// fills an MDBMap with "NAME" and "PATH".
    /// </summary>
    public class ExecuteInsert_Par
    {
        public string LinkedServer { get; set; }
        public string Schema { get; set; }
        public string TableName { get; set; }
        public MDBMap Values { get; set; }

    }

    /// <summary>
    /// Carries both the new column values and a filter map. Unlike Delete_Par, it has no plain-text
    /// filter.
    /// </summary>
    public class UpdateFields_Par
    {
        public string LinkedServer { get; set; }
        public string Schema { get; set; }
        public string TableName { get; set; }
        public MDBMap Values { get; set; }
        public MDBMap Filter { get; set; }
    }

    /// <summary>
    /// Offers the filter both as an MDBMap and as a string.
    /// </summary>
    public class Delete_Par
    {
        public string LinkedServer { get; set; }
        public string Schema { get; set; }
        public string TableName { get; set; }
        public MDBMap Filter { get; set; }
        public string FilterString { get; set; }
    }

    /// <summary>
    /// Adds the name of the column whose generated value the insert should return.
    /// </summary>
    public class ExecuteInsert_GetIdentity_Par : ExecuteInsert_Par
    {
        public string ID_FieldName { get; set; }
    }

    /// <summary>
    /// Paged read request. PageNumber and PageSize select the page, and Filter, Sort and GroupBy
    /// are given as SQL fragments in string form.
    /// </summary>
    public class GetData_Par
    {
        public string LinkedServer { get; set; }
        public string TableName { get; set; }
        public string[] Fields { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }

        public string Filter { get; set; }
        public string Sort { get; set; }
        public string GroupBy { get; set; }

        public bool DecodeLookup { get; set; }
        public bool ConvertGeomToText { get; set; }

        public string Schema { get; set; }

        public List<DBColumnProperty> DBColumnProperties { get; set; }
    }

    /// <summary>
    /// Takes the MDBTable object itself rather than a table name, unlike the other argument
    /// classes.
    /// </summary>
    public class GetQueryTotalCount_Par
    {
        public MDBTable Table { get; set; }
        public string Filter { get; set; }
        public string GroupBy { get; set; }
        public string Schema { get; set; }
    }

    class ConfigValue
    {
        public string nome { get; set; }
        public string valore { get; set; }
        public string applicationname { get; set; }
    }

    class SQLiteTableInfo
    {
        public int cid { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public bool notnull { get; set; }
        public string dflt_value { get; set; }
        public bool pk { get; set; }
    }

    /// <summary>
    /// Maps this class to the $$HistoryOfValues table with ID as its key. Each property marked
    /// MDB_DBColumn is a stored column, and Size caps some of the string columns.
    /// </summary>
    [MDB_DBClass_Def(TableName = "$$HistoryOfValues", KeyFieldName = "ID")]
    public class MDB_HistoryOfValues : MDB_DBClass
    {
        [MDB_DBColumn]
        public int ID { get; set; }

        [MDB_DBColumn]
        public String CodificaElemento { get; set; }

        [MDB_DBColumn]
        public DateTime Date { get; set; }

        [MDB_DBColumn(Size = 255)]
        public String UserID { get; set; }

        [MDB_DBColumn(Size = 255)]
        public String SysUserID { get; set; }

        [MDB_DBColumn(Size = 16)]
        public String Software { get; set; }

        [MDB_DBColumn(Size = 20)]
        public String Action { get; set; }

        [MDB_DBColumn(Size = 255)]
        public String Key { get; set; }

        [MDB_DBColumn(Size = 255)]
        public String FieldName { get; set; }

        [MDB_DBColumn]
        public String OldValue { get; set; }

        [MDB_DBColumn]
        public String NewValue { get; set; }

        /// <summary>
        /// Carries no MDB_DBColumn attribute and is computed from UserID and Date on every read.
        /// </summary>
        public string UserAndData
        {
            get
            {
                // Produces "<UserID> - " followed by the date as day/month/year and a 24-hour
                // time. The "/" in the format string is replaced by the current culture's date
                // separator.
                return string.Format("{0} - {1}", this.UserID, Date.ToString("dd/MM/yyyy HH:mm:ss"));
            }
        }

        /// <summary>
        /// Both constructors call Initialize(this); this one does so without passing an application
        /// to the base class.
        /// </summary>
        public MDB_HistoryOfValues()
        {
            Initialize(this); // Usefull for initialize object
        }

        public MDB_HistoryOfValues(MDBApplication p_Application)
            : base(p_Application)
        {
            Initialize(this); // Usefull for initialize object
        }
    }
}
