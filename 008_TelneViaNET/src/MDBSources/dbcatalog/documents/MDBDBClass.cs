/*
 * Maps between an object's properties and ADO.NET rows by reflection, using the MDB_DBColumn
 * attribute on each property to find its column name and default value. The DataRow constructor
 * copies matching cells into properties. GetDataRow goes the other way and builds a one-row table
 * from the current property values. Initialize fills properties from each attribute's DefaultValue
 * text. Subclasses such as MDB_DocumentCategory call Initialize from their own constructors, after
 * the base constructor has run, so the attribute defaults replace the C# defaults. The generic
 * subclass only adds a constructor that stores the application reference.
 */
using System;
using System.Reflection;
using System.Data;

namespace TelneVia
{
    /// <summary>
    /// Base class to define class for col-table mapping
    /// </summary>
    public class MDB_DBClass {

        public MDB_DBClass() { }

        /// <summary>
        /// Only stores the application for use by subclasses; no property is set here.
        /// </summary>
        public MDB_DBClass(MDBApplication p_Application)
        {
            Application = p_Application;
        }

        /// <summary>
        /// Fills this object from a row by matching each attributed property's column name against
        /// the row's table columns; the property name itself is not used for the lookup.
        /// </summary>
        public MDB_DBClass(DataRow a_Row) 
        {

            // A null row leaves every property at its C# default, and Application stays unset.
            if (a_Row == null) { return; }

            DataColumnCollection dcs = a_Row.Table.Columns;

            foreach (var pInfo in this.GetType().GetProperties())
            {
                //Ricavo proprietï¿½ corrente
                MDB_DBColumn prop = pInfo.GetCustomAttributes(typeof(MDB_DBColumn), false)[0] as MDB_DBColumn;

                // Properties whose column is missing from the row's table are skipped, so a row
                // carrying only some columns fills only those properties.
                if (prop == null || !dcs.Contains(prop.Name)) 
                    continue;

                // Enum columns in the TelneVia.ENUM namespace are set by parsing the cell's text
                // with Enum.Parse against the column's type, so the cell must hold a member name
                // or a numeric value.
                if (dcs[prop.Name].DataType.FullName.StartsWith("TelneVia.ENUM."))
                {
                    pInfo.SetValue(this, Enum.Parse(dcs[prop.Name].DataType, a_Row[prop.Name].ToString()), null);
                }
                else
                {
                    // A DBNull cell leaves the property at the value it already had.
                    if (!Convert.IsDBNull(a_Row[prop.Name]))
                    {
                        try
                        {
                            var value = a_Row[prop.Name];

                            // Conversion runs only when the column type and the property type
                            // differ. For a Nullable property the target is the underlying type;
                            // for example an Int64 cell read into an int? property becomes Int32
                            // first, and SetValue then stores it in the nullable.
                            if(dcs[prop.Name].DataType != pInfo.PropertyType) {
                                value = Convert.ChangeType(value, Nullable.GetUnderlyingType(pInfo.PropertyType) ?? pInfo.PropertyType);
                            }
                            // If conversion or assignment throws, the empty catch leaves this
                            // property unchanged and the loop moves on to the next one.
                            pInfo.SetValue(this, value, null);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Set by the application constructors; it stays null after the parameterless or DataRow
        /// constructor.
        /// </summary>
        protected MDBApplication Application {
            get; set;
        }

        /// <summary>
        /// Builds a new DataTable named after the runtime type and adds one column per property,
        /// named from the attribute. It then creates one row through NewRow, which is never added
        /// to Rows. The row still reports dt as its Table, so callers can read its Columns, as the
        /// MDBDocumentCategory constructor does.
        /// </summary>
        public DataRow GetDataRow()
        {
            DataTable dt = new DataTable(this.GetType().Name);
            DataRow row = dt.NewRow();

            foreach (var pInfo in GetType().GetProperties())
            {
                //Ricavo proprietï¿½ corrente
                MDB_DBColumn prop = pInfo.GetCustomAttributes(typeof(MDB_DBColumn), false)[0] as MDB_DBColumn;

                DataColumn col = dt.Columns.Add
                (
                    (prop as MDB_DBColumn).Name,
                    NullableType(pInfo.PropertyType)
                );

                // A null property value leaves that cell at its default, DBNull.
                object val = pInfo.GetValue(this, null);

                if (prop != null && val != null)
                {
                    // Values of TelneVia.ENUM enums are written as their ToString text; all other
                    // values are assigned as they are.
                    if (val.GetType().FullName.StartsWith("TelneVia.ENUM.")) { row[prop.Name] = val.ToString(); }
                    else { row[prop.Name] = val; }
                }
            }

            return row;
        }

        /// <summary>
        /// DataColumn does not accept System.Nullable types, so int?, long? and DateTime? are
        /// mapped to their underlying types. Any other nullable type, such as bool?, is returned
        /// unchanged.
        /// </summary>
        private System.Type NullableType(System.Type type)
        {
            if (type == typeof(System.Nullable<Int32>)) return typeof(Int32);
            if (type == typeof(System.Nullable<Int64>)) return typeof(Int64);
            if (type == typeof(System.Nullable<DateTime>)) return typeof(DateTime);

            return type;
        }
        /// <summary>
        /// Sets each attributed property of a_Obj from its DefaultValue string, choosing the
        /// conversion by the property's type. The checks run in order, and the first type that
        /// matches ends the work for that property. Properties of any other type, such as decimal
        /// or DateTime?, are left unchanged.
        /// </summary>
        protected void Initialize(MDB_DBClass a_Obj)
        {

            foreach (var pInfo in a_Obj.GetType().GetProperties())
            {
                MDB_DBColumn prop = pInfo.GetCustomAttributes(typeof(MDB_DBColumn), false)[0] as MDB_DBColumn;

                if (prop != null)
                {
                    if (pInfo.PropertyType == typeof(Int32) || pInfo.PropertyType == typeof(Int32?))
                    {
                        object val;
                        // If DefaultValue cannot be converted, the catch chooses null when
                        // NullDefaultValue is set and 0 otherwise. For example, DefaultValue "5"
                        // gives 5, while "abc" gives 0, or null with NullDefaultValue.
                        try { val = Convert.ChangeType(prop.DefaultValue, pInfo.PropertyType); }
                        catch { val = prop.NullDefaultValue ? (Int32?)null : (Int32)0; }
                        a_Obj.GetType().GetProperty(pInfo.Name).SetValue(a_Obj, val, null);
                        continue;
                    }
                    if (pInfo.PropertyType == typeof(Int64) || pInfo.PropertyType == typeof(Int64?))
                    {
                        object val;
                        try { val = Convert.ChangeType(prop.DefaultValue, pInfo.PropertyType); }
                        catch { val = prop.NullDefaultValue ? (Int64?)null : (Int64)0; }
                        a_Obj.GetType().GetProperty(pInfo.Name).SetValue(a_Obj, val, null);
                        continue;
                    }
                    if (pInfo.PropertyType == typeof(DateTime)) 
                    {
                        // A DefaultValue equal to the numeric text of IDate.DefaultValues.Now sets
                        // the current local time. Any other text goes through DateTime.Parse, and
                        // text that does not parse leaves the property unchanged.
                        if (!string.IsNullOrEmpty(prop.DefaultValue) && prop.DefaultValue.ToLower() == ((int)IDate.DefaultValues.Now).ToString())
                        { a_Obj.GetType().GetProperty(pInfo.Name).SetValue(a_Obj, DateTime.Now, null); }
                        else
                        {
                            try { a_Obj.GetType().GetProperty(pInfo.Name).SetValue(a_Obj, DateTime.Parse(prop.DefaultValue), null); }
                            catch { }
                        }
                        continue;
                    }
                    if (pInfo.PropertyType == typeof(Boolean)) 
                    {
                        // The result is true only when DefaultValue equals the numeric text of
                        // IBool.DefaultValues.True; any other text gives false. A null
                        // DefaultValue throws on ToLower, the catch absorbs it, and the property
                        // stays false.
                        try { a_Obj.GetType().GetProperty(pInfo.Name).SetValue(a_Obj, prop.DefaultValue.ToLower() == ((int)IBool.DefaultValues.True).ToString(), null); }
                        catch { }
                        continue;
                    }
                    if (pInfo.PropertyType == typeof(Nullable<Boolean>))
                    {
                        // Nullable bools are read with Boolean.Parse, so they expect "true" or
                        // "false" text, unlike the numeric form used for plain bool just above.
                        try { a_Obj.GetType().GetProperty(pInfo.Name).SetValue(a_Obj, Boolean.Parse(prop.DefaultValue), null); }
                        catch { }
                        continue;
                    }
                    //gestione max enumarativo
                    if (pInfo.PropertyType.BaseType == typeof(Enum)) 
                    {
                        Int32 val = (Int32)0;
                        try { val = Int32.Parse(prop.DefaultValue); }
                        catch { }
                        object o = Convert.ChangeType(Enum.ToObject(pInfo.PropertyType, val), pInfo.PropertyType);
                        a_Obj.GetType().GetProperty(pInfo.Name).SetValue(a_Obj, o, null);
                        continue;
                    }
                    // A string property takes DefaultValue exactly as it is, including null.
                    if (pInfo.PropertyType == typeof(String))
                    {
                        a_Obj.GetType().GetProperty(pInfo.Name).SetValue(a_Obj, prop.DefaultValue, null);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Generic variant whose constructor runs the parameterless base constructor and then sets
    /// Application.
    /// </summary>
    public class MDB_DBClass<T> : MDB_DBClass where T : MDB_DBClass, new() {

        public MDB_DBClass(MDBApplication p_Application) : base() {
            base.Application = p_Application;
        }
    }
}
