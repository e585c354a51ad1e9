/*
 * Declares small data holders (field old/new value pairs, a date range, an authorization token,
 * process-run options, a table-mapping attribute) and MDBValue, which tracks one column's value
 * inside an MDBDataRow. MDBValue is loaded from a DataRow column. Each assignment goes through
 * Value, then ValidateValue, then SetValue, which enforce the column's rules and decide whether
 * the value counts as modified. AcceptChanges commits the current value as the old one, and
 * RejectChanges restores the old value.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace TelneVia
{
    public class ModifiedValues
    {
        public string FieldName { get; set; }

        public object OldValue { get; set; }

        public object NewValue { get; set; }
    }
    public class DatePeriod
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        public DatePeriod() { }

        public DatePeriod(DateTime p_start, DateTime p_end)
        {
            Start = p_start;
            End = p_end;
        }

        /// <summary>
        /// Joins Start and End, each formatted by the ToStringOnlyDateITA extension, with " - "
        /// between them.
        /// </summary>
        public override string ToString()
        {
            return Start.ToStringOnlyDateITA() + " - " + End.ToStringOnlyDateITA();
        }
    }
    public class AuthorizationToken {
        public int? UserId { get; set; }
        public string userName { get; set; }
        public bool IsImpersonating { get; set; }
        public bool IsExternal { get; set; }
        public int? OriginalUserId { get; set; }
        public DateTime expirationDate { get; set; } 
    }
    public class ExecuteProcessParams
    {
        public string command { get; set; }
        /// <summary>
        /// Defaults to true, so a new instance has this option switched on unless it is cleared.
        /// </summary>
        public bool throwErrors { get; set; } = true;
        public string path { get; set; }
        public List<string> anonymizeList { get; set; }
        public bool getCommandInOutput { get; set; }
        public Action<string> outputDataReceivedHandler { get; set; }
        public List<string> skipLineWithPrefixes { get; set; }
    }
    /// <summary>
    /// Holds a column's current value, the value it had before the first uncommitted edit, and a
    /// modified flag, all tied to its column definition and parent row.
    /// </summary>
    internal class MDBValue
    {
        #region Internal and private member variables
        private string m_sName;
        private object m_Value;
        public object m_OldValue;
        private bool m_bModified;
        private MDBDataRow m_ParentRow;
        private MDBColumn m_Column;
        /// <summary>
        /// Lets computed or auto-numbered columns on an existing row accept a new value, which
        /// ValidateValue otherwise ignores for them.
        /// </summary>
        internal bool m_bRecalc;

        /// <summary>
        /// Current and old values start as the same DataRow cell, so a freshly loaded value is
        /// unmodified.
        /// </summary>
        internal MDBValue(MDBColumn a_Column, MDBDataRow a_Row, DataRow a_DataRow)
        {
            m_Value = a_DataRow[a_Column.Name];
            m_OldValue = a_DataRow[a_Column.Name];
            m_sName = a_Column.Name;
            m_Column = a_Column;
            m_ParentRow = a_Row;
            m_bRecalc = false;
        }
        #endregion

        #region Internal properties

        internal object Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // Object == compares references, so this early exit fires only for the same
                // instance (such as DBNull.Value). Equal boxed numbers still go on to validation.
                // New rows always validate.
                if (m_Value == value && !m_ParentRow.IsNew)
                    return;
                this.ValidateValue(value);
            }
        }

        internal object OldValue
        {
            get
            {
                return m_OldValue;
            }
        }


        internal bool Modified
        {
            get
            {
                return m_bModified;
            }
        }
        #endregion

        #region Internal member methods

        internal void RejectChanges()
        {
            m_Value = m_OldValue;
            m_bModified = false;
        }

        internal void AcceptChanges()
        {
            m_OldValue = m_Value;
            m_bModified = false; 
        }
        #endregion

        #region Private support methods and properties

        /// <summary>
        /// The old value is captured only on the first uncommitted edit. After true→false→true,
        /// OldValue stays true, the second edit matches it, and RejectChanges clears the flag.
        /// </summary>
        private void SetValue(object a_Value)
        {
            if (!m_bModified)
                m_OldValue = m_Value;
            m_Value = a_Value;

            // Boolean columns compare parsed truth values rather than text, so differently typed
            // representations of the same boolean do not count as a change.
            if (m_Column.DataType == EColumnDataType.Boolean)
            {
                // With no old value, assigning null reverts to the unmodified state, and anything
                // else marks the value modified.
                if (m_OldValue == null)
                {
                    if (m_Value == null)
                    {
                        this.RejectChanges();
                        return;
                    }
                    m_bModified = true;
                    return;
                }

                // DBNull as the old value always counts as a change, because it cannot be compared
                // as a boolean.
                if (m_OldValue == DBNull.Value || MDBUtilities.ParseBoolValue(m_OldValue) != MDBUtilities.ParseBoolValue(m_Value))
                {
                    m_bModified = true;
                    return;
                }

                this.RejectChanges();
                return;
            }

            // Other types compare their formatted output. If the new value formats the same as the
            // old one, the old value is restored and the flag is cleared.
            if (m_Column.FormatOutputValue(m_OldValue).ToString().Equals(m_Column.FormatOutputValue(m_Value.ToString())))
            {
                this.RejectChanges();
                return;
            }

            m_bModified = true;
        }

        /// <summary>
        /// Checks an assigned value against the column definition before storing it, and throws
        /// MDBException on a type mismatch or an emptied required field.
        /// </summary>
        internal void ValidateValue(object a_RowValue)
        {
            if (!m_ParentRow.IsNew)
            {
                // On an existing row, assignments to computed, numbered or coordinate-type columns
                // are silently dropped unless m_bRecalc is set.
                if (m_Column.DefaultType == EColumnDefaultValue.Inc ||
                    m_Column.DefaultType == EColumnDefaultValue.Cal ||
                    m_Column.DefaultType == EColumnDefaultValue.CalSql ||
                    m_Column.DefaultType == EColumnDefaultValue.NDoc ||
                    m_Column.DefaultType == EColumnDefaultValue.NNote ||
                    m_Column.DefaultType == EColumnDefaultValue.Length ||
                    m_Column.DefaultType == EColumnDefaultValue.X ||
                    m_Column.DefaultType == EColumnDefaultValue.Y ||
                    m_Column.DefaultType == EColumnDefaultValue.Z)
                {                    
                    if (!m_bRecalc)
                        return;
                }
            }

            if (a_RowValue == null || a_RowValue == DBNull.Value)
            {
                // Clearing a key column on an existing row is ignored rather than stored.
                if (m_Column.IsKey && !m_ParentRow.IsNew)
                    return;
                if (m_Column.Required && !m_ParentRow.IsNew)
                    throw new MDBException(this, $"required field [{m_sName}] can't be empty.");
                this.SetValue(DBNull.Value);
            }
            else
            {
                // Incrementing columns skip the type checks below and store whatever value is
                // given.
                if (m_Column.DefaultType != EColumnDefaultValue.Inc)
                {
                    // An empty-text value for a non-required, non-text column is stored as DBNull
                    // instead of being type-checked.
                    if (m_Column.DataType != EColumnDataType.Char && m_Column.DataType != EColumnDataType.Memo && String.IsNullOrEmpty(a_RowValue.ToString()) && !m_Column.Required)
                    {
                        this.SetValue(DBNull.Value);
                        return;
                    }

                    switch (m_Column.DataType)
                    {
                        case EColumnDataType.DateTime:
                        case EColumnDataType.Date:
                        case EColumnDataType.Time:
                            if (!(a_RowValue is DateTime))
                                throw new MDBException(this, "value type doesn't correspond with the column [" + m_Column.Name + "] type");
                            break;
                        case EColumnDataType.Float:
                            // Integer values are accepted for Float columns, but a numeric string
                            // is not.
                            if (!((a_RowValue is float) || (a_RowValue is double) || (a_RowValue is decimal) || (a_RowValue is long) || (a_RowValue is Int32)))
                                throw new MDBException(this, "value type doesn't correspond with the column [" + m_Column.Name + "] type");
                            break;
                        case EColumnDataType.Int:
                        case EColumnDataType.Document:
                            int a = 0;
                            // Int and Document columns also accept a string that parses as an int,
                            // such as "42". The string itself is stored unconverted.
                            if (!((a_RowValue is Int32) || (a_RowValue is long) || int.TryParse(a_RowValue.ToString(), out a)))
                                throw new MDBException(this, "value type doesn't correspond with the column [" + m_Column.Name + "] type");
                            break;
                    }
                }
                this.SetValue(a_RowValue);
            }
        }

        #endregion
    }

    /// <summary>
    /// Carries table-mapping settings. With no AttributeUsage given, it uses the defaults: any
    /// target, single use, inherited.
    /// </summary>
    public class MDB_DBClass_Def : Attribute
    {
        public string TableName { get; set; }

        public string Schema { get; set; }

        public string KeyFieldName { get; set; }
        public bool HistoryEnabled { get; set; }
        public bool SkipHistoryInsertUpdate { get; set; }
    }


    public class UpdatedValue
    {
        public string ColumnName { get; set; }
        public object OldValue { get; set; }
        public object NewValue { get; set; }
    }
}
