/*
 * Represents one table column: a wrapped System.Data.DataColumn holds the physical name, .NET
 * type, length and key flags, while the fields mirror the column's $$ListaCampi metadata row
 * (label, group, order, visibility, data kind, default value). LoadMetaProperties reads that row.
 * CreateMetaProperties and CreateColumnSecurity insert rows for a new column. Most metadata
 * setters write the changed field through UpdateField before updating memory. MovePrevious,
 * MoveNext and Delete change several rows in one provider transaction. The remaining methods
 * format stored values for display, parse and check input by EColumnDataType, and turn lookup or
 * multiselect keys into display text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelneVia.DBClasses;
using TelneVia.DbProviderModels;
using System.Linq;

namespace TelneVia
{
    public class MDBColumn
    {
        /// <summary>
        /// Only the internal constructors or the Application setter fill this. UpdateField, Class,
        /// the move methods, CreateColumnSecurity, CreateMetaProperties and Delete all go through
        /// it to the provider, so a column built with a public constructor needs an application
        /// before any of them runs.
        /// </summary>
        MDBApplication m_Application = null;
        /// <summary>
        /// The Table property fills this lazily from the DataColumn's table name. Class,
        /// UpdateField, CreateColumnSecurity, CreateMetaProperties and Delete read the field
        /// directly, so for them it must already be set.
        /// </summary>
        MDBTable m_Table = null;

        /// <summary>
        /// Holds the physical side of the column. Name reads its Caption, FieldName reads its
        /// ColumnName, and every Real_* property except Real_PrimaryKey reads and writes it.
        /// </summary>
        System.Data.DataColumn m_DataColumn = null;

        MDBColumnSecurityAttributes m_Security = null;
        MDBColumnGroup m_Group = null;
        MDBUser.MDBColumnPermissions m_Permissions = null;

        /// <summary>
        /// Filled by the key-aware constructors, or by checking DataTable.PrimaryKey membership
        /// when an existing column is wrapped. Real_PrimaryKey exposes it; IsKey does not read it.
        /// </summary>
        bool m_bPrimaryKey = false;
        /// <summary>
        /// Read and written by IsKey only while the column has no class; once Class resolves, IsKey
        /// asks the class's key columns instead.
        /// </summary>
        bool m_bIsPrimaryKey = false;

        bool m_bVisible = false;
        bool m_bRequired = false;
        bool m_bReadOnly = false;
        bool m_bReadOnlyWeb = false;
        bool m_bExportable = false;
        /// <summary>
        /// Starts true so that a metadata table without an IsStored column still yields stored
        /// columns; LoadMetaProperties overwrites it only when that column exists.
        /// </summary>
        bool m_bStored = true;
        bool m_bGroupVisible = false;

        string m_sLabel = "";
        string m_sForm = "";
        string m_sDescription = "";

        EColumnVisualizationType m_eVisualizationType = EColumnVisualizationType.Text;

        string m_sGroupName = "";

        int m_nPosition = 0;
        int m_nGroupPosition = 0;
        /// <summary>
        /// Metadata length, with several meanings by data kind. For Date, DateTime and Time,
        /// MapLength stores 1, 0 or 2 in its place. FormatOutputValue uses it as the decimal-digit
        /// count for Float, and ValidateValue uses it as the maximum text length for Char.
        /// </summary>
        int m_nLength = 0;

        /// <summary>
        /// This field and the next are filled from TabellaOrigineVista and ChiaveOrigineVista in
        /// LoadMetaProperties and are only exposed read-only.
        /// </summary>
        string m_tabellaOrigineVista = string.Empty;
        string m_chiaveOrigineVista = string.Empty;

        EColumnDataType m_eDataType = EColumnDataType.Char;

        string m_sOutputFormat = "";

        /// <summary>
        /// Null until LoadMetaProperties or the DefaultType setter creates it. DefaultType copes
        /// with null, but DefaultInitValue, DefaultValueStr, DefaultValueQuery, InitValueQuery and
        /// QueryOrder dereference it directly.
        /// </summary>
        MDBColumnDefaultValue m_DefaultValue = null;
        MDBLookup m_Lookup = null;

        /// <summary>
        /// Set only by the four-argument internal constructor; ColumnProperty returns null for
        /// every other construction path.
        /// </summary>
        TelneVia.DbProviderModels.DBColumnProperty m_DBColumnProperty = null;

        #region public methods

        /// <summary>
        /// Simple class constructor
        /// </summary>
        public MDBColumn()
        {
            // create a new physical datacolumn instance
            m_DataColumn = new DataColumn();
        }

        /// <summary>
        /// Create a column to define the structure of an example table
        /// </summary>
        public MDBColumn(
            string a_sName,
            string s_LabelCampo,
            string s_DescrizioneCampo,
            string s_NomeMaschera,
            string s_OutputFormat,
            EColumnVisualizationType s_VisualizationType,
            EColumnDataType a_Type,
            MDBColumnGroup a_Group,
            int a_nLength,
            bool a_bGroupVisible,
            bool a_bVisible,
            bool a_bAllowDbNull
        ) : this(a_sName, a_Type, a_Group, a_bAllowDbNull)
        {
            // The chained overload has already set caption, .NET type, nullability, group and data
            // kind. These assignments add display metadata in memory only: nothing reaches
            // $$ListaCampi until CreateMetaProperties inserts the row.
            m_sLabel = s_LabelCampo;
            m_sDescription = s_DescrizioneCampo;
            m_sForm = s_NomeMaschera;
            m_sOutputFormat = s_OutputFormat;
            m_eVisualizationType = s_VisualizationType;
            m_bGroupVisible = a_bGroupVisible;
            m_bVisible = a_bVisible;
            m_nLength = a_nLength;
        }

        /// <summary>
        /// Create a column to define the structure of an example table
        /// </summary>
        public MDBColumn(
            string a_sName,
            EColumnDataType a_Type,
            MDBColumnGroup a_Group,
            bool a_bAllowDbNull
        )
            : this()
        {
            // The logical name goes into Caption, which Name reads back. ColumnName is left
            // untouched, so FieldName stays whatever the DataColumn defaults to until it is set.
            m_DataColumn.Caption = a_sName;
            // The .NET type comes from MapSystemType. Kinds without a case of their own there,
            // such as Boolean, fall to the default and become string columns.
            m_DataColumn.DataType = MapSystemType(a_Type);
            m_DataColumn.AllowDBNull = a_bAllowDbNull;
            m_Group = a_Group;
            m_eDataType = a_Type;
        }

        /// <summary>
        /// Create a column to define the structure of an example table
        /// </summary>
        public MDBColumn(
            string a_sName,
            EColumnDataType a_Type,
            MDBColumnGroup a_Group,
            int a_nLength,
            bool a_bAllowDbNull
        )
            : this(a_sName, a_Type, a_Group, a_bAllowDbNull)
        {
            // Stores only the metadata length; the DataColumn's MaxLength is not touched, so
            // Real_Length can differ from Length.
            m_nLength = a_nLength;
        }

        /// <summary>
        /// Create a column to define the structure of an example table
        /// </summary>
        public MDBColumn(
            string a_sName,
            EColumnDataType a_Type,
            MDBColumnGroup a_Group,
            bool a_bAllowDbNull,
            bool a_bUnique,
            bool a_bPrimaryKey)
            : this(a_sName, a_Type, a_Group, a_bAllowDbNull)
        {
            // Uniqueness goes onto the DataColumn, while the primary-key flag stays in this object
            // (Real_PrimaryKey), because a lone DataColumn has no key setting of its own.
            m_DataColumn.Unique = a_bUnique;
            m_bPrimaryKey = a_bPrimaryKey;
        }

        /// <summary>
        /// Create a column to define the structure of an example table
        /// </summary>
        public MDBColumn(
            string a_sName,
            EColumnDataType a_Type,
            MDBColumnGroup a_Group,
            int a_nLength,
            bool a_bAllowDbNull,
            bool a_bUnique,
            bool a_bPrimaryKey)
            : this(a_sName, a_Type, a_Group, a_bAllowDbNull, a_bUnique, a_bPrimaryKey)
        {
            // Same as the overload above, plus the metadata length.
            m_nLength = a_nLength;
        }

        /// <summary>
        /// This overload sets no group. Visible and CreateMetaProperties both dereference Group, so
        /// a group must be assigned before either is used.
        /// </summary>
        public MDBColumn(
            string a_sName,
            EColumnDataType a_Type,
            int a_nLength,
            bool a_bIncrement,
            bool a_bPrimaryKey,
            bool a_bAllowDbNull,
            bool a_bUnique)
            : this()
        {
            // Repeats the caption, type and nullability steps of the grouped overload instead of
            // chaining to it, and also sets AutoIncrement and Unique on the DataColumn.
            m_DataColumn.Caption = a_sName;
            m_DataColumn.DataType = MapSystemType(a_Type);
            m_DataColumn.AllowDBNull = a_bAllowDbNull;
            m_DataColumn.AutoIncrement = a_bIncrement;
            m_DataColumn.Unique = a_bUnique;
            m_bPrimaryKey = a_bPrimaryKey;
            m_eDataType = a_Type;
            m_nLength = a_nLength;
        }



        /// <summary>
        /// Create a column (also physical) to define the structure of an existing table.
        /// </summary>
        internal MDBColumn(
            MDBApplication a_Application)
        {
            // Does not chain to the parameterless constructor, so no DataColumn exists yet. Name,
            // FieldName and the Real_* properties throw until one is assigned, as the next
            // overload does.
            m_Application = a_Application;
        }

        internal MDBColumn(
            MDBApplication a_Application,
            DataColumn a_Column,
            MDBTable a_Table
        )
            : this(a_Application)
        {
            // Wraps the caller's DataColumn itself rather than a copy, so changes made through the
            // Real_* setters reach the caller's table. Length starts as MaxLength, which is -1 for
            // an unlimited column.
            m_DataColumn = a_Column;
            m_nLength = a_Column.MaxLength;
            m_Table = a_Table;

            m_bPrimaryKey = false;

            // Membership is tested by reference against the owning table's PrimaryKey array. The
            // column must already belong to a DataTable; if Table is null this line throws.
            foreach (DataColumn column in a_Column.Table.PrimaryKey)
                if (a_Column == column)
                {
                    m_bPrimaryKey = true;
                    break;
                }
        }

        internal MDBColumn(
            MDBApplication a_Application,
            DataColumn a_Column,
            MDBTable a_Table,
            TelneVia.DbProviderModels.DBColumnProperty a_DBColumnProperty)
            : this(a_Application, a_Column, a_Table)
        {
            // Adds the provider's column description on top of the plain wrapping constructor.
            m_DBColumnProperty = a_DBColumnProperty;
        }

        #endregion

        #region public static methods

        /// <summary>
        /// Add to the database table "$$ListaCampi" a new instance of Table class for the column metadata
        /// </summary>
        public static void CreateColumn(MDBTable a_Table, MDBColumn a_Column)
        {
            // Delegates the whole creation to the table's CreateColumn.
            a_Table.CreateColumn(a_Column);
        }

        #endregion

        #region internal methods
        #region MDBColumn Methods

        /// <summary>
        /// Copies one metadata row into the fields; the columns read match those
        /// CreateMetaProperties writes. m_Application must be set first, because MDBLookup and
        /// MDBColumnDefaultValue are built from it.
        /// </summary>
        internal void LoadMetaProperties(DataRow a_row)
        {
            m_sLabel = a_row["LabelCampo"].ToString();
            m_sDescription = a_row["DescrizioneCampo"].ToString();
            m_sForm = a_row["NomeMaschera"].ToString();
            m_sGroupName = a_row["NomeGruppo"].ToString();
            m_nGroupPosition = MDBUtilities.ToInt(a_row["OrdineGruppo"]);
            m_nPosition = MDBUtilities.ToInt(a_row["OrdineCampo"]);
            m_sOutputFormat = a_row["OutputFormat"].ToString();
            m_tabellaOrigineVista = a_row["TabellaOrigineVista"].ToString();
            m_chiaveOrigineVista = a_row["ChiaveOrigineVista"].ToString();

            // Matched case-insensitively, so the upper-case names written by VisualizationType and
            // CreateMetaProperties read back correctly. Any other value leaves the visualization
            // type unchanged, Text on a new instance, and creates no lookup.
            switch (a_row["TipoVisualizzazioneCampo"].ToString().ToLowerInvariant())
            {
                case "combobox":
                    m_eVisualizationType = EColumnVisualizationType.ComboBox;
                    // The lookup definition is read from the same metadata row. Validate and
                    // GetLookupValue depend on m_Lookup being non-null for these two visualization
                    // types.
                    m_Lookup = new MDBLookup(m_Application, this, a_row);
                    break;
                case "tagbox":
                    m_eVisualizationType = EColumnVisualizationType.TagBox;
                    m_Lookup = new MDBLookup(m_Application, this, a_row);
                    m_tabellaOrigineVista = a_row["TabellaOrigineVista"].ToString();
                    m_chiaveOrigineVista = a_row["ChiaveOrigineVista"].ToString();
                    break;
                case "text":
                    m_eVisualizationType = EColumnVisualizationType.Text;
                    break;
            }

            // Length is read before the data kind because MapType needs it to tell Date, DateTime
            // and Time apart. A DBNull length becomes 0, which for a DATE row means DateTime.
            Object o = a_row["LunghezzaCampo"];
            m_nLength = ((o == DBNull.Value) ? 0 : MDBUtilities.ToInt(o));
            m_eDataType = MapType(a_row["TipoCampo"].ToString(), m_nLength);
            m_bRequired = MDBUtilities.ToBool(a_row["IsRequired"]);
            m_bReadOnly = MDBUtilities.ToBool(a_row["IsReadOnly"]);
            m_bReadOnlyWeb = MDBUtilities.ToBool(a_row["IsReadOnlyWeb"]);
            m_bVisible = MDBUtilities.ToBool(a_row["CampoVisibile"]);
            m_bGroupVisible = MDBUtilities.ToBool(a_row["GruppoVisibile"]);

            // IsExportable and IsStored are read only when the row's table has those columns.
            // Otherwise the defaults stay: false for exportable, true for stored.
            if (a_row.Table.Columns["IsExportable"] != null)
                m_bExportable = MDBUtilities.ToBool(a_row["IsExportable"]);

            if (a_row.Table.Columns["IsStored"] != null)
                m_bStored = MDBUtilities.ToBool(a_row["IsStored"]);

            // Built last, after the data kind and length are known, from the same row.
            m_DefaultValue = new MDBColumnDefaultValue(m_Application, this, a_row);
        }

        #endregion

        public object DefaultInitValue
        {
            get
            {
                // Throws NullReferenceException if no default value object exists yet, for example
                // on a column created with a public constructor before LoadMetaProperties.
                return m_DefaultValue.LoadInitValue();
            }
        }


        /// <summary>
        /// Chooses the .NET type for the DataColumn. Char, Memo and SqlGeometry become String;
        /// Document shares Int32 with Int; the three date kinds all become DateTime.
        /// </summary>
        private Type MapSystemType(EColumnDataType a_eType)
        {
            switch (a_eType)
            {
                case EColumnDataType.Char:
                    return typeof(String);

                case EColumnDataType.Memo:
                    return typeof(String);

                case EColumnDataType.Float:
                    return typeof(System.Single);

                case EColumnDataType.Int:
                    return typeof(System.Int32);

                case EColumnDataType.Date:
                case EColumnDataType.DateTime:
                case EColumnDataType.Time:
                    return typeof(System.DateTime);

                case EColumnDataType.Document:
                    return typeof(System.Int32);

                case EColumnDataType.SqlGeometry:
                    return typeof(System.String);

                default:
                    return typeof(string);
            }
        }
        /// <summary>
        /// Infers the kind from the DataColumn's actual .NET type by substring tests on its
        /// lower-cased full name, so the order of the tests matters. For example, "system.int64"
        /// matches Int, "system.byte" matches Boolean, "system.timespan" matches Time, and any
        /// unmatched type such as Guid falls back to Char.
        /// </summary>
        public EColumnDataType GetTypeByRealType()
        {
            string sRealType = this.Real_DataType.FullName.ToLower();
            if (sRealType.Contains("int16") || sRealType.Contains("int32") || sRealType.Contains("int64"))
                return EColumnDataType.Int;
            else if (sRealType.Contains("datetime"))
                return EColumnDataType.DateTime;
            else if (sRealType.Contains("bool") || sRealType.Contains("byte"))
                return EColumnDataType.Boolean;
            else if (sRealType.Contains("timespan"))
                return EColumnDataType.Time;
            else if (sRealType.Contains("single") || sRealType.Contains("double") || sRealType.Contains("decimal"))
                return EColumnDataType.Float;
            else
                return EColumnDataType.Char;
            
        }
        /// <summary>
        /// Decodes the TipoCampo text written by the enum overload below. The match is
        /// case-sensitive, so "date" or an unknown code gives Unrecognized.
        /// </summary>
        private static EColumnDataType MapType(string a_sType, int a_nLength)
        {
            switch (a_sType)
            {
                case "MEMO": return EColumnDataType.Memo;
                case "CHAR": return EColumnDataType.Char;
                case "FLOAT": return EColumnDataType.Float;
                case "INT": return EColumnDataType.Int;
                case "DOC": return EColumnDataType.Document;
                case "GEOM": return EColumnDataType.SqlGeometry;


                // For DATE the subtype comes from the length. For example, a TipoCampo of "DATE"
                // with LunghezzaCampo 1 gives Date, length 2 gives Time, length 0 or DBNull gives
                // DateTime, and length 5 gives Unrecognized.
                case "DATE":
                    switch (a_nLength)
                    {
                        case 0:
                            return EColumnDataType.DateTime;

                        case 1:
                            return EColumnDataType.Date;

                        case 2:
                            return EColumnDataType.Time;

                        default:
                            return EColumnDataType.Unrecognized;
                    }

                case "BOOL":
                    return EColumnDataType.Boolean;

                default:
                    return EColumnDataType.Unrecognized;
            }
        }

        /// <summary>
        /// Inverse of the string overload: the three date kinds all give "DATE", and MapLength
        /// keeps them apart. Unrecognized and any other kind give an empty string.
        /// </summary>
        public static string MapType(EColumnDataType a_eDataType)
        {
            switch (a_eDataType)
            {
                case EColumnDataType.Memo:
                    return "MEMO";
                case EColumnDataType.Char:
                    return "CHAR";
                case EColumnDataType.Float:
                    return "FLOAT";
                case EColumnDataType.Int:
                    return "INT";
                case EColumnDataType.Document:
                    return "DOC";
                case EColumnDataType.DateTime:
                case EColumnDataType.Date:
                case EColumnDataType.Time:
                    return "DATE";
                case EColumnDataType.SqlGeometry:
                    return "GEOM";
                case EColumnDataType.Boolean:
                    return "BOOL";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Supplies the LunghezzaCampo value for CreateMetaProperties. Date kinds get their subtype
        /// code (DateTime 0, Date 1, Time 2), so MapType can decode them on reload; every other
        /// kind keeps the metadata length.
        /// </summary>
        public int MapLength(EColumnDataType a_DataType)
        {
            switch (a_DataType)
            {
                case EColumnDataType.DateTime: return 0;
                case EColumnDataType.Date: return 1;
                case EColumnDataType.Time: return 2;
                default:
                    return m_nLength;
            }
        }

        //Metodo generico x aggiornare un campo di una tabella MDB
        private void UpdateField(string a_sField, object a_Value)
        {

            try
            {
                DbBaseProvider db = m_Application.DbProvider;

                // Selects this column's metadata row by table and column name, each passed through
                // the provider's ValidateName or ValidateValue. Both m_Table and m_Application
                // must be set.
                string sWhere = String.Format("{0}={1} and {2}={3}",
                                    db.ValidateName("NomeTabella"),
                                    db.ValidateValue(m_Table.Name),
                                    db.ValidateName("NomeCampo"),
                                    db.ValidateValue(Name));

                // Writes one field of that row only. The callers assign the in-memory field
                // afterwards, so when this throws, memory keeps the old value.
                db.UpdateField("$$ListaCampi", a_sField, a_Value, sWhere);

            }
            catch (MDBException e)
            {
                // Any failure is rethrown as an MDBException naming the field, with the original
                // exception attached.
                throw new MDBException(this, "field [" + a_sField + "] updating error.", e);
            }
            catch (Exception e)
            {
                throw new MDBException(this, "field [" + a_sField + "] updating error.", e);
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Columns data type
        /// </summary>
        public EColumnDataType DataType
        {
            // Unlike most setters here, a new data kind is kept in memory only; TipoCampo in the
            // metadata row is not updated.
            get { return m_eDataType; }
            set
            {
                if (m_eDataType == value)
                    return;
                else
                {
                    m_eDataType = value;
                }
            }
        }

        public bool IsKey
        {
            get
            {
                // Without a resolvable class the flag set through this property is returned.
                // Otherwise a key is a column found by name in the class's key columns, and the
                // flag is ignored.
                if (this.Class == null)
                    return m_bIsPrimaryKey;
                else
                    return this.Class.GetKeyColumns()[this.Name] != null;
            }
            set
            {
                // Writes are ignored once the column belongs to a class, because the getter then
                // asks the class.
                if (this.Class == null)
                    m_bIsPrimaryKey = value;
            }
        }

        /// <summary>
        /// The column description
        /// </summary>
        public string Description
        {
            get { return m_sDescription; }
            set
            {
                // The comparison ignores case, so changing only the letter case (for example
                // "code" to "Code") writes nothing and keeps the old text.
                if (String.Compare(m_sDescription, value, true) == 0)
                    return;
                else
                {
                    // Database first, then memory, so a failed write leaves both sides unchanged.
                    this.UpdateField("DescrizioneCampo", value);
                    m_sDescription = value;
                }
            }
        }

        /// <summary>
        /// The column label of string value
        /// </summary>
        public string Label
        {
            get { return m_sLabel; }
            set
            {
                // Same case-insensitive check as Description, so a change in case alone is
                // dropped.
                if (String.Compare(m_sLabel, value, true) == 0)
                    return;
                else
                {
                    this.UpdateField("LabelCampo", value);
                    m_sLabel = value;
                }
            }
        }

        /// <summary>
        /// The column form name
        /// </summary>
        public string Form
        {
            get { return m_sForm; }
            set
            {
                // Same case-insensitive check as Description.
                if (String.Compare(m_sForm, value, true) == 0)
                    return;
                else
                {
                    this.UpdateField("NomeMaschera", value);
                    m_sForm = value;
                }
            }
        }

        /// <summary>
        /// The max number of chars 
        /// </summary>
        public int Length
        {
            get { return m_nLength; }
            set
            {
                // The raw value is written to LunghezzaCampo. For date kinds that field holds the
                // subtype code, so setting Length to 5 on a Date column makes MapType return
                // Unrecognized on the next load.
                if (m_nLength == value)
                    return;
                else
                {
                    this.UpdateField("LunghezzaCampo", value);
                    m_nLength = value;
                }
            }
        }

        /// <summary>
        /// The column is read only
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return m_bReadOnly;
            }
            set
            {
                // Each of the flag setters below follows the same pattern: return if the value is
                // unchanged, write the metadata field, then update memory.
                if (m_bReadOnly == value)
                    return;
                else
                {
                    this.UpdateField("IsReadOnly", value);
                    m_bReadOnly = value;
                }
            }
        }

        /// <summary>
        /// The column is read only in the web
        /// </summary>
        public bool ReadOnlyWeb
        {
            get
            {
                return m_bReadOnlyWeb;
            }
            set
            {
                if (m_bReadOnlyWeb == value)
                    return;
                else
                {
                    // Writes IsReadOnlyWeb; CreateMetaProperties always inserts false there, so
                    // this setter is the only way to turn it on.
                    this.UpdateField("IsReadOnlyWeb", value);
                    m_bReadOnlyWeb = value;
                }
            }
        }

        /// <summary>
        /// The column must contain a value
        /// </summary>
        public bool Required
        {
            get
            {
                return m_bRequired;
            }
            set
            {
                if (m_bRequired == value)
                    return;
                else
                {
                    this.UpdateField("IsRequired", value);
                    m_bRequired = value;
                }
            }
        }

        /// <summary>
        /// The column can be exported
        /// </summary>
        public bool Exportable
        {
            get
            {
                return m_bExportable;
            }
            set
            {
                if (m_bExportable == value)
                    return;
                else
                {
                    // Writes IsExportable even though LoadMetaProperties treats that column as
                    // optional; the update fails if the metadata table does not have it.
                    this.UpdateField("IsExportable", value);
                    m_bExportable = value;
                }
            }
        }

        /// <summary>
        /// The column must be stored inside db
        /// </summary>
        public bool Stored
        {
            get
            {
                return m_bStored;
            }
            set
            {
                if (m_bStored == value)
                    return;
                else
                {
                    // Like Exportable, writes a column that LoadMetaProperties treats as optional.
                    this.UpdateField("IsStored", value);
                    m_bStored = value;
                }
            }
        }

        /// <summary>
        /// The column is visible
        /// </summary>
        public bool Visible
        {
            get
            {
                // A column counts as visible only when its own flag and its group's flag are both
                // true; Group must be non-null. The setter changes only the column's own flag.
                return (m_bVisible && this.Group.Visible);
            }
            set
            {
                if (m_bVisible == value)
                    return;
                else
                {
                    this.UpdateField("CampoVisibile", value);
                    m_bVisible = value;
                }
            }
        }

        /// <summary>
        /// Assigned by the grouped constructors or set directly. CreateMetaProperties, Visible and
        /// Delete dereference it, so it must be set before those run.
        /// </summary>
        internal MDBColumnGroup Group
        {
            get { return m_Group; }
            set { m_Group = value; }
        }

        /// <summary>
        /// The column group
        /// </summary>
        public string GroupName
        {
            get
            {
                return m_sGroupName;
            }
            set
            {
                if (m_sGroupName == value)
                    return;

                // The new name must already name a group of the table; otherwise the setter
                // silently keeps the old name. No UpdateField call is made, so NomeGruppo in the
                // metadata row is not changed here.
                MDBColumnGroup group = m_Table.ColumnGroups[value];

                if (group == null) return;

                group.Name = value;
                m_sGroupName = value;
            }
        }

        public string TabellaOrigineVista
        {
            get
            {
                return m_tabellaOrigineVista;
            }
        }
        public string ChiaveOrigineVista
        {
            get
            {
                return m_chiaveOrigineVista;
            }
        }

        public string DefaultValueStr
        {
            // These pass-through properties require m_DefaultValue; see the field above.
            get { return m_DefaultValue.Value; }
            set { m_DefaultValue.Value = value; }
        }

        /// <summary>
        /// Column default value
        /// </summary>
        public MDBColumnDefaultValue DefaultValue
        {
            get
            { return m_DefaultValue; }
        }

        public string DefaultValueQuery
        {
            get { return m_DefaultValue.Query; }
            set { m_DefaultValue.Query = value; }
        }

        public string InitValueQuery
        {
            get { return m_DefaultValue.QueryInitValue; }
            set { m_DefaultValue.QueryInitValue = value; }
        }

        public string QueryOrder
        {
            get { return m_DefaultValue.QueryOrder; }
            set { m_DefaultValue.QueryOrder = value; }
        }

        public EColumnDefaultValue DefaultType
        {
            get
            {
                // Null-safe, so CheckInputValue, Validate and ValidateValue can call it on a
                // column that has no default value object.
                if (m_DefaultValue == null) return EColumnDefaultValue.None;
                return m_DefaultValue.DefaultType;
            }
            set
            {
                // A new default value object replaces the old one, so earlier Value, Query or
                // QueryInitValue settings are not carried over. Nothing changes when the column
                // has no class or application.
                if (this.Class != null && m_Application != null)
                {
                    m_DefaultValue = new MDBColumnDefaultValue(m_Application, this);
                    m_DefaultValue.DefaultType = value;
                }
            }
        }

        public string OutputFormat
        {
            get { return m_sOutputFormat; }
            set
            {
                // The comparison is case-sensitive, unlike Label, because format strings such as
                // "MM" and "mm" mean different things.
                if (m_sOutputFormat == value)
                    return;

                this.UpdateField("OutputFormat", value);

                m_sOutputFormat = value;
            }
        }

        /// <summary>
        /// The column group order position
        /// </summary>
        public int GroupPosition
        {
            // Read-only; it comes only from OrdineGruppo in LoadMetaProperties.
            get { return m_nGroupPosition; }
        }


        /// <summary>
        /// The column order position
        /// </summary>
        public int Position
        {
            get { return m_nPosition; }
            // The internal setter lets MovePrevious and MoveNext give the swapped neighbour its
            // new position.
            internal set { m_nPosition = value; }
        }

        public bool IsFirst
        {
            get
            {
                // True when no column in this column's group, looked up through the class, has a
                // smaller position. An empty group also gives true. Class must resolve.
                foreach (MDBColumn column in this.Class.ColumnGroups[this.GroupName])
                    if (m_nPosition > column.Position)
                        return false;

                return true;
            }
        }

        public bool IsLast
        {
            get
            {
                // Mirror of IsFirst: true when no column in the group has a larger position.
                foreach (MDBColumn column in this.Class.ColumnGroups[this.GroupName])
                    if (m_nPosition < column.Position)
                        return false;

                return true;
            }
        }

        public void MovePrevious()
        {
            // The early exit uses the in-memory positions. The query below checks again against
            // the database and commits an empty transaction if no lower row is found.
            if (this.IsFirst) return;

            DataTable dt = null;
            DbBaseProvider db = m_Application.DbProvider;

            try
            {
                db.BeginTransaction();
                // Picks the metadata row in the same table and group with the highest OrdineCampo
                // below this column's own, which is the immediate predecessor even when positions
                // have gaps. For example, with positions 2, 5 and 8, moving the column at 8 finds
                // 5.
                string sComando = string.Format("select top 1 {0} from {1} where {2}={3} and {4}={5} and {6}<{7} order by {6} desc",
                                   db.ValidateName("NomeCampo"),
                                   db.ValidateName("$$ListaCampi"),
                                   db.ValidateName("NomeTabella"),
                                   db.ValidateValue(this.Table.Name),
                                   db.ValidateName("NomeGruppo"),
                                   db.ValidateValue(this.GroupName),
                                   db.ValidateName("OrdineCampo"),
                                   db.ValidateValue(m_nPosition));

                dt = db.GetTableData(sComando);

                MDBColumn oColumnToMove = null;
                if (dt.Rows.Count > 0)
                    oColumnToMove = this.Class.GetColumns()[dt.Rows[0][0].ToString()];
                else
                {
                    db.CommitTransaction();
                    return;
                }

                // The two updates swap OrdineCampo between this column and the neighbour. Both
                // read the old in-memory positions, so the in-memory swap has to come after them.
                sComando = string.Format("update {0} set {1}={2} where {3}={4} and {5}={6}",
                    db.ValidateName("$$ListaCampi"),
                    db.ValidateName("OrdineCampo"),
                    db.ValidateValue(oColumnToMove.Position),
                    db.ValidateName("NomeTabella"),
                    db.ValidateValue(this.Table.Name),
                    db.ValidateName("NomeCampo"),
                    db.ValidateValue(Name));

                db.ExecuteCommand(sComando);

                sComando = string.Format("update {0} set {1}={2} where {3}={4} and {5}={6}",
                    db.ValidateName("$$ListaCampi"),
                    db.ValidateName("OrdineCampo"),
                    db.ValidateValue(m_nPosition),
                    db.ValidateName("NomeTabella"),
                    db.ValidateValue(this.Table.Name),
                    db.ValidateName("NomeCampo"),
                    db.ValidateValue(oColumnToMove.Name));
                db.ExecuteCommand(sComando);

                // Swaps in memory to match the database. Continuing the example, this column takes
                // 5 and the neighbour 8.
                int nPos = oColumnToMove.Position;
                oColumnToMove.Position = m_nPosition;
                m_nPosition = nPos;

                MDBColumnGroup group = this.Class.ColumnGroups[this.GroupName];
                // Reverses the two-entry range that starts at whichever of the pair had the lower
                // position before the swap (here the neighbour), so the group's order follows the
                // new positions.
                group.Reverse(group.IndexByName(oColumnToMove.Name),2);

                db.CommitTransaction();
            }
            catch
            {
                // Any failure, including one in the in-memory steps, rolls back both updates and
                // raises MDBException without the original exception attached.
                db.RollbackTransaction();
                throw new MDBException(this, "can't write new position");
            }
        }

        public void MoveNext()
        {
            // Mirror of MovePrevious, working on the successor instead.
            if (this.IsLast) return;

            DataTable dt = null;
            DbBaseProvider db = m_Application.DbProvider;

            try
            {
                db.BeginTransaction();
                // Takes the row with the lowest OrdineCampo above this column's, ascending. For
                // example, with positions 2, 5 and 8, moving the column at 2 finds 5.
                string sComando = string.Format("select top 1 {0} from {1} where {2}={3} and {4}={5} and {6}>{7} order by {6}",
                                   db.ValidateName("NomeCampo"),
                                   db.ValidateName("$$ListaCampi"),
                                   db.ValidateName("NomeTabella"),
                                   db.ValidateValue(this.Table.Name),
                                   db.ValidateName("NomeGruppo"),
                                   db.ValidateValue(this.GroupName),
                                   db.ValidateName("OrdineCampo"),
                                   db.ValidateValue(this.Position));

                dt = db.GetTableData(sComando);

                MDBColumn oColumnToMove = null;
                if (dt.Rows.Count > 0)
                    oColumnToMove = this.Class.GetColumns()[dt.Rows[0][0].ToString()];
                else
                {
                    db.CommitTransaction();
                    return;
                }

                sComando = string.Format("update {0} set {1}={2} where {3}={4} and {5}={6}",
                    db.ValidateName("$$ListaCampi"),
                    db.ValidateName("OrdineCampo"),
                    db.ValidateValue(oColumnToMove.Position),
                    db.ValidateName("NomeTabella"),
                    db.ValidateValue(this.Table.Name),
                    db.ValidateName("NomeCampo"),
                    db.ValidateValue(this.Name));

                db.ExecuteCommand(sComando);

                // this.Position still holds the old value here, because the in-memory swap only
                // happens below, so the neighbour receives this column's original position.
                sComando = string.Format("update {0} set {1}={2} where {3}={4} and {5}={6}",
                    db.ValidateName("$$ListaCampi"),
                    db.ValidateName("OrdineCampo"),
                    db.ValidateValue(this.Position),
                    db.ValidateName("NomeTabella"),
                    db.ValidateValue(this.Table.Name),
                    db.ValidateName("NomeCampo"),
                    db.ValidateValue(oColumnToMove.Name));
                db.ExecuteCommand(sComando);

                // After the swap, in the example this column holds 5 and the neighbour 2.
                int nPos = oColumnToMove.Position;
                oColumnToMove.Position = m_nPosition;
                m_nPosition = nPos;

                MDBColumnGroup group = this.Class.ColumnGroups[this.GroupName];
                // Here this column had the lower position before the swap, so the two-entry
                // reverse starts at its index.
                group.Reverse(group.IndexByName(this.Name), 2);

                db.CommitTransaction();
            }
            catch
            {
                db.RollbackTransaction();
                throw new MDBException(this, "can't write new position");
            }
        }

        /// <summary>
        /// The column group is visible
        /// </summary>
        public bool GroupVisible
        {
            // Reflects the GruppoVisible metadata read at load time or given to the full
            // constructor; CreateMetaProperties writes this value.
            get
            { return m_bGroupVisible; }
            set
            {
            }
        }

        /// <summary>
        /// The column visualization type
        /// </summary>
        public EColumnVisualizationType VisualizationType
        {
            get
            { return m_eVisualizationType; }
            set
            {
                if (m_eVisualizationType == value) return;

                // Stored upper-case (for example "COMBOBOX"), which LoadMetaProperties lowers
                // again before matching.
                this.UpdateField("TipoVisualizzazioneCampo", value.ToString().ToUpper());

                m_eVisualizationType = value;
                // Only a switch to ComboBox creates a missing lookup. Switching to TagBox leaves
                // m_Lookup null unless one already exists.
                if (m_eVisualizationType == EColumnVisualizationType.ComboBox && m_Lookup == null)
                    m_Lookup = new MDBLookup(m_Application, this);
            }
        }

        public MDBLookup Lookup
        {
            // Null for Text columns and for columns never loaded or switched to ComboBox.
            // GetLookupValue checks for this; Validate assumes a lookup whenever the type is
            // ComboBox.
            get
            { return m_Lookup; }
        }

        public MDBApplication Application
        {
            get
            {
                return m_Application;
            }
            internal set
            {
                m_Application = value;
            }
        }

        public MDBClass Class
        {
            // Resolved on every call from the application by the field m_Table's name, not through
            // the lazy Table property, so it needs both fields set. Null means the table has no
            // class, which makes CreateMetaProperties and CreateColumnSecurity do nothing.
            get { return m_Application.GetClass(m_Table.Name); }
        }

        /// <summary>
        /// The physical field name
        /// </summary>
        public string FieldName
        {
            // The physical DataColumn name, separate from Name, which is the Caption.
            get
            { return m_DataColumn.ColumnName; }
            set
            {
                if (m_DataColumn.ColumnName != value)
                    m_DataColumn.ColumnName = value;
            }
        }

        public string Name
        {
            // DataColumn.Caption returns ColumnName while no caption is set, so a wrapped existing
            // column reports its physical name here until a caption is given.
            get
            { return m_DataColumn.Caption; }
            set
            {
                if (m_DataColumn.Caption != value)
                    m_DataColumn.Caption = value;
            }
        }

        public System.Type Real_DataType
        {
            get
            { return m_DataColumn.DataType; }
            set
            {
                if (m_DataColumn.DataType != value)
                    m_DataColumn.DataType = value;
            }
        }

        public int Real_Length
        {
            // DataColumn.MaxLength, which is -1 when unlimited. Validate treats -1 as no limit for
            // Char and Memo; ValidateValue checks Memo only when it is above 0.
            get
            { return m_DataColumn.MaxLength; }
            set
            {
                if (m_DataColumn.MaxLength != value)
                    m_DataColumn.MaxLength = value;
            }
        }

        public bool Real_Unique
        {
            get
            { return m_DataColumn.Unique; }
            set
            {
                if (m_DataColumn.Unique != value)
                    m_DataColumn.Unique = value;
            }
        }

        public bool Real_AutoIncrement
        {
            get
            { return m_DataColumn.AutoIncrement; }
            set
            {
                if (m_DataColumn.AutoIncrement != value)
                    m_DataColumn.AutoIncrement = value;
            }
        }

        public bool Real_AllowDBNull
        {
            get
            {
                return m_DataColumn.AllowDBNull;
            }
            set
            {
                if (m_DataColumn.AllowDBNull != value)
                    m_DataColumn.AllowDBNull = value;
            }
        }

        public bool Real_PrimaryKey
        {
            // Kept in this object rather than on the DataColumn; CreateMetaProperties does not
            // persist it.
            get
            { return m_bPrimaryKey; }
            set
            {
                if (m_bPrimaryKey != value)
                    m_bPrimaryKey = value;
            }
        }

        public MDBTable Table
        {
            get
            {
                // Lazy fallback: looks the table up by the DataColumn's table name, with false as
                // the second argument, and caches it. It needs the DataColumn to belong to a
                // DataTable.
                if (m_Table == null)
                    m_Table = m_Application.GetTable(m_DataColumn.Table.TableName, false);

                return m_Table;
            }
            internal set
            {
                m_Table = value;
            }
        }

        internal MDBColumnSecurityAttributes Security
        {
            get { return m_Security; }
            set { m_Security = value; }
        }

        public MDBUser.MDBColumnPermissions Permissions
        {
            get
            {
                // Created on first read for the application's current user and then cached, so a
                // later change of user is not seen until the setter replaces it.
                if (m_Permissions == null)
                    m_Permissions = new MDBUser.MDBColumnPermissions(this, m_Application.CurrentUser);

                return m_Permissions;
            }
            set
            {
                m_Permissions = value;
            }
        }

        public DataColumn RealDataColumn
        {
            get
            {
                return m_DataColumn;
            }
        }

        public TelneVia.DbProviderModels.DBColumnProperty ColumnProperty
        {
            get
            {
                return m_DBColumnProperty;
            }
        }

        /// <summary>
        /// Insert in $$S_Columns and $$S_ColumnSecurity
        /// </summary>
        internal void CreateColumnSecurity()
        {
            // Nothing happens when security already exists or the table has no class, so calling
            // this twice does not insert duplicate rows from the same instance.
            if (this.m_Security != null || m_Application.GetClass(m_Table.Name) == null)
                return;

            DbBaseProvider db = m_Application.DbProvider;

            try
            {
                // First the column row in $$S_Columns, linked by the table's security ID and the
                // column name.
                MDBMap record = new MDBMap();
                record.Add("TableID", m_Table.Security.ID);
                record.Add("Name", this.Name);
                db.ExecuteInsert("$$S_Columns", record);

                // The new row's ID is read back with a separate query on Name and TableID, so it
                // depends on that pair matching only the row just inserted.
                string sCommand = string.Format("select {0} from {1} where {2}={3} and {4}={5}",
                        db.ValidateName("ID"),
                        db.ValidateName("$$S_Columns"),
                        db.ValidateName("Name"),
                        db.ValidateValue(Name),
                        db.ValidateName("TableID"),
                        Table.Security.ID.ToString());
                int nColumnID = Convert.ToInt32(db.ExecuteScalar(sCommand));

                m_Security = new MDBColumnSecurityAttributes(m_Application, nColumnID, Name);

                // One $$S_ColumnSecurity row is written per existing user group; groups created
                // later get no row from here.
                foreach (MDBUserGroup group in m_Application.Security.UserGroups)
                {
                    MDBMap record2 = new MDBMap();
                    record2.Add("GroupID", group.ID);
                    record2.Add("ColumnID", nColumnID);

                    // Groups named exactly "Administrators" or "Users" may view and edit; every
                    // other group gets false for both. The same flag fills both columns and the
                    // in-memory attribute.
                    bool allow = (group.Name == "Administrators" || group.Name == "Users");
                    record2.Add("AllowToView", allow);

                    allow = (group.Name == "Administrators" || group.Name == "Users");
                    record2.Add("AllowToEdit", allow);

                    db.ExecuteInsert("$$S_ColumnSecurity", record2);

                    m_Security.Add(new MDBColumnSecurityAttribute(m_Application, group.ID, nColumnID, allow, allow));
                }
            }
            catch (MDBException e)
            {
                // Errors are wrapped with the table name and the original exception. No
                // transaction is used, so rows inserted before the failure remain.
                throw new MDBException(this, "Can't create column security in table[" + m_Table.Name + "].", e);
            }
            catch (Exception e)
            {
                throw new MDBException(this, "Can't create column security in table[" + m_Table.Name + "].", e);
            }
        }

        /// <summary>
        /// Insert in $$ListaCampi
        /// </summary>
        internal void CreateMetaProperties()
        {
            // Skipped when the table has no class, the same condition used by
            // CreateColumnSecurity.
            if (m_Application.GetClass(m_Table.Name) == null)
                return;

            try
            {
                MDBMap record = new MDBMap();
                record.Add("NomeTabella", m_Table.Name);
                record.Add("NomeCampo", Name);
                record.Add("LabelCampo", Label);
                record.Add("DescrizioneCampo", Description);
                record.Add("NomeGruppo", Group.Name);
                // The group is matched by name among the table's existing groups, which decides
                // both order values below.
                MDBColumnGroup existingGroup = Table.ColumnGroups[Group.Name];
                // An existing group keeps its position and the column goes after its current
                // columns; a new group is placed after all current groups at field position 0. For
                // example, with 3 groups, a new group gets OrdineGruppo 3, and an existing group
                // holding 4 columns gives OrdineCampo 4.
                record.Add("OrdineGruppo", (existingGroup == null) ? Table.ColumnGroups.Count : existingGroup.Position);
                record.Add("OrdineCampo", (existingGroup == null) ? 0 : existingGroup.Columns.Count);
                record.Add("GruppoVisibile", GroupVisible);
                // Visible combines the column's flag with its group's, so the stored CampoVisibile
                // is false whenever the group is hidden.
                record.Add("CampoVisibile", Visible);
                record.Add("TipoVisualizzazioneCampo", VisualizationType.ToString().ToUpper());
                record.Add("TipoCampo", MapType(this.DataType));
                // Date kinds store their subtype code here instead of a length, as MapType expects
                // on reload.
                record.Add("LunghezzaCampo", MapLength(m_eDataType));
                record.Add("IsReadOnly", ReadOnly);
                // Always false on creation; only ReadOnlyWeb can change it afterwards.
                record.Add("IsReadOnlyWeb", false);
                record.Add("IsRequired", Required);
                record.Add("IsExportable", Exportable);
                record.Add("IsStored", Stored);
                // The row is inserted before any in-memory group change, so a failed insert leaves
                // the table's groups as they were.
                m_Application.DbProvider.ExecuteInsert("$$ListaCampi", record);
                if (existingGroup == null)
                {
                    // A new group takes the next group index and is linked to the table before
                    // being registered.
                    Group.m_nPosition = Table.ColumnGroups.Count;
                    Group.m_Table = Table;
                    Table.ColumnGroups.Add(Group);
                }

                // The column joins its own Group object, both for a new group and for a name that
                // already existed.
                Group.Add(this);
            }
            catch (MDBException e)
            {
                throw new MDBException(this, "Can't create metaproperties for column [" + Name + "].", e);
            }
            catch (Exception e)
            {
                throw new MDBException(this, "Can't create metaproperties for column [" + Name + "].", e);
            }
        }

        /// <summary>
        /// Remove a column
        /// </summary>
        public void Delete()
        {
            // Removes security rules, the metadata row and the physical column inside one provider
            // transaction, then updates the in-memory group and table collections.
            DbBaseProvider db = m_Application.DbProvider;

            try
            {
                // Security must be non-null. If it was never created or loaded, the next line
                // throws and the catch rolls the transaction back.
                db.BeginTransaction();

                //delete security rules of column
                this.Security.DeleteSecurity();

                //remove column from metaproperties table
                string sCommand = string.Format("delete from {0} where {1}={2} and {3}={4}",
                                db.ValidateName("$$ListaCampi"),
                                db.ValidateName("NomeTabella"),
                                db.ValidateValue(this.Table.Name),
                                db.ValidateName("NomeCampo"),
                                db.ValidateValue(this.Name));
                db.ExecuteCommand(sCommand);

                //delete physical column
                sCommand = string.Format("alter table {0} drop column {1}", db.ValidateName(m_Table.Name), db.ValidateName(this.Name));
                // Drops the physical column from the database table after its metadata row is
                // gone.
                db.ExecuteCommand(sCommand);

                //remove column from his group
                this.Group.Columns.Remove(this.Name);
                //if the group is empty, delete it
                if (this.Group.Count == 0)
                    this.m_Table.ColumnGroups.Delete(this.Group);

                //remove column from table
                this.m_Table.GetColumns().Remove(this.Name);

                db.CommitTransaction();
            }
            catch (MDBException e)
            {
                // Rolled back on any failure and rethrown as MDBException with the original
                // exception attached.
                db.RollbackTransaction();
                throw new MDBException(this, "Deleting operation for column [" + Name + "] was not executed.", e);
            }
            catch (Exception e)
            {
                db.RollbackTransaction();
                throw new MDBException(this, "Deleting operation for column [" + Name + "] was not executed.", e);
            }
        }

        /// <summary>
        /// Format database values by number of decimals specified
        /// </summary>
        public object FormatOutputValue(object Value)
        {
            // Null, DBNull, an empty string or the literal text "NULL" all give an empty string.
            // Any other value takes the path chosen by visualization type, output format and data
            // kind.
            object result = string.Empty;
            if (Value != null)
            {
                if ((Value != DBNull.Value) && (!string.IsNullOrEmpty(Value.ToString()) && (Value.ToString() != "NULL")))
                {
                    // Only Text columns are formatted; ComboBox and TagBox values fall to the
                    // plain ToString at the end.
                    if (this.VisualizationType == EColumnVisualizationType.Text)
                    {
                        System.Globalization.CultureInfo ci;
                        DateTime myDate;
                        double myDouble;

                        //---se il formato di uscita non è specificato--------------------------------------
                        if (string.IsNullOrEmpty(this.OutputFormat))
                        {


                            // With no OutputFormat, the data kind and the application culture
                            // decide the output.
                            switch (this.DataType)
                            {
                                case EColumnDataType.Unrecognized:
                                case EColumnDataType.Char:
                                case EColumnDataType.Memo:
                                case EColumnDataType.Document:
                                case EColumnDataType.SqlGeometry:
                                case EColumnDataType.Boolean:
                                    result = Value.ToString();
                                    break;


                                case EColumnDataType.Int:
                                    // An Int column is formatted by its actual .NET type: a
                                    // Boolean source becomes the integer 1 or 0 (not a string),
                                    // Double or Decimal sources are parsed as double, and anything
                                    // else is parsed as long.
                                    switch (Real_DataType.Name.ToLower())
                                    {
                                        case "boolean":
                                            result = (bool.Parse(Value.ToString()) != false ? 1 : 0);
                                            break;

                                        case "double":
                                        case "decimal":
                                            myDouble = double.Parse(Value.ToString());
                                             result = myDouble.ToString(Application.CultureInfo.DateTimeFormat);
                                            break;
                                            
                                        default:
                                           result = long.Parse(Value.ToString()).ToString(Application.CultureInfo.DateTimeFormat);
                                            break;
                                    }
                                    break;


                                case EColumnDataType.Float:
                                    // The culture is cloned so that setting the column's decimal
                                    // digits does not change the shared Application.CultureInfo.
                                    // Length supplies the digit count, for example 2.
                                    ci = (System.Globalization.CultureInfo)Application.CultureInfo.Clone();
                                    ci.NumberFormat.CurrencyDecimalDigits = this.Length;
                                    ci.NumberFormat.NumberDecimalDigits = this.Length;

                                    if (Value is double)
                                        result = ((double)Value).ToString(ci);

                                    else if (Value is float)
                                        result = ((float)Value).ToString(ci);

                                    else if (Value is decimal)
                                        result = ((decimal)Value).ToString(ci);

                                    else
                                        result = Convert.ToDouble(Value).ToString(ci);
                                    break;


                                case EColumnDataType.Date:
                                    // The pattern comes from the application culture but is
                                    // applied with InvariantCulture, so separators in the pattern
                                    // such as '/' come out as the invariant characters.
                                    result = DateTime.Parse(Value.ToString()).ToString(Application.CultureInfo.DateTimeFormat.ShortDatePattern, System.Globalization.CultureInfo.InvariantCulture);
                                    break;


                                case EColumnDataType.Time:
                                    result = DateTime.Parse(Value.ToString()).ToString(Application.CultureInfo.DateTimeFormat.ShortTimePattern, System.Globalization.CultureInfo.InvariantCulture);
                                    break;


                                // DateTime joins the short date and the short time with one space,
                                // both produced the same way as the Date and Time cases.
                                case EColumnDataType.DateTime:
                                    myDate = DateTime.Parse(Value.ToString());
                                    result = string.Format("{0} {1}",
                                        myDate.ToString(Application.CultureInfo.DateTimeFormat.ShortDatePattern, System.Globalization.CultureInfo.InvariantCulture),
                                        myDate.ToString(Application.CultureInfo.DateTimeFormat.ShortTimePattern, System.Globalization.CultureInfo.InvariantCulture));
                                    break;
                            }
                        }
                        //--se il formato è specificato-----------------------------------------------------
                        else
                        {
                            // With an OutputFormat, the format string decides the layout; Boolean
                            // and text kinds still ignore it.
                            switch (this.DataType)
                            {
                                case EColumnDataType.Unrecognized:
                                case EColumnDataType.Char:
                                case EColumnDataType.Memo:
                                case EColumnDataType.Boolean:
                                    result = Value.ToString();
                                    break;

                                case EColumnDataType.Int:
                                case EColumnDataType.Document:
                                    // Int and Document are parsed as long and formatted
                                    // invariantly; for example, format "00000" turns 42 into
                                    // "00042". A non-integer string throws FormatException.
                                    result = long.Parse(Value.ToString()).ToString(this.OutputFormat, System.Globalization.CultureInfo.InvariantCulture);
                                    break;

                                case EColumnDataType.Float:
                                    if (Value is double)
                                        result = ((double)Value).ToString(this.OutputFormat, Application.CultureInfo);
                                    else if (Value is float)
                                        result = ((float)Value).ToString(this.OutputFormat, Application.CultureInfo);
                                    else if (Value is decimal)
                                        result = ((decimal)Value).ToString(this.OutputFormat, Application.CultureInfo);
                                    else
                                    {
                                        double temp = 0;
                                        // Non-numeric values are first stripped by DeleteNoNumbers
                                        // (for example "1,5 kg" becomes "1,5") and parsed with the
                                        // application culture. The raw text is tried next, and
                                        // only when both fail is an MDBException thrown.
                                        if (double.TryParse(DeleteNoNumbers(Value.ToString()), System.Globalization.NumberStyles.Any, Application.CultureInfo, out temp))
                                        {
                                            result = temp.ToString(this.OutputFormat, Application.CultureInfo);
                                        }
                                        else if (double.TryParse(Value.ToString(), System.Globalization.NumberStyles.Any, Application.CultureInfo, out temp))
                                        {
                                            result = temp.ToString(this.OutputFormat, Application.CultureInfo);
                                        }
                                        else
                                        {
                                            throw new MDBException("Unable to parse value to double in FormatOutputValue method.");
                                        }
                                    }
                                    break;

                                case EColumnDataType.DateTime:
                                case EColumnDataType.Date:
                                case EColumnDataType.Time:
                                    // All three date kinds parse the value's text and apply
                                    // OutputFormat invariantly, so one pattern serves Date, Time
                                    // and DateTime.
                                    result = DateTime.Parse(Value.ToString()).ToString(this.OutputFormat, System.Globalization.CultureInfo.InvariantCulture);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Non-Text visualizations return the raw text, leaving lookup keys as
                        // stored.
                        result = Value.ToString();
                    }
                }
            }
            return result;
        }

        public object CheckInputValue(object Value)
        {
            object result = null;
            // Columns whose default type is one of these nine kinds return null: the input value
            // is discarded rather than parsed.
            if ((this.DefaultType == EColumnDefaultValue.Inc) ||
                (this.DefaultType == EColumnDefaultValue.Cal) ||
                (this.DefaultType == EColumnDefaultValue.CalSql) ||
                (this.DefaultType == EColumnDefaultValue.NDoc) ||
                (this.DefaultType == EColumnDefaultValue.NNote) ||
                (this.DefaultType == EColumnDefaultValue.Length) ||
                (this.DefaultType == EColumnDefaultValue.X) ||
                (this.DefaultType == EColumnDefaultValue.Y) ||
                (this.DefaultType == EColumnDefaultValue.Z)
               )
                return result;
            // Null, DBNull, an empty string and "NULL" all give null. Otherwise the text is
            // converted by data kind.
            if ((Value != null) && (Value != DBNull.Value) &&
                (!string.IsNullOrEmpty(Value.ToString()) && (Value.ToString() != "NULL")))
            {
                switch (this.DataType)
                {
                    case EColumnDataType.Unrecognized:
                    case EColumnDataType.Char:
                    case EColumnDataType.Memo:
                        result = Value.ToString();
                        break;
                    
                    case EColumnDataType.SqlGeometry:
                        result = Value.ToString();
                        break;
                    
                    case EColumnDataType.Int:
                    case EColumnDataType.Document:
                        // In this overload Document is parsed as int with the application culture,
                        // while the second overload keeps Document as text.
                        result = int.Parse(Value.ToString(), Application.CultureInfo);
                        break;

                    case EColumnDataType.Float:
                        // Float uses the thread's current culture here, unlike the other overload,
                        // which uses Application.CultureInfo; "1,5" may therefore parse
                        // differently between the two.
                        result = double.Parse(Value.ToString());
                        break;

                    case EColumnDataType.Date:
                        result = DateTime.Parse(Value.ToString());
                        break;

                    case EColumnDataType.Time:
                        result = DateTime.Parse(Value.ToString());
                        break;

                    case EColumnDataType.DateTime:
                        result = DateTime.Parse(Value.ToString());
                        break;

                    case EColumnDataType.Boolean:
                        // Boolean comes back as the string "1" or "0", not a bool: "1" or any
                        // casing of "true" gives "1", and everything else, for example "yes",
                        // gives "0".
                        result = Value.ToString().Equals("1") || Value.ToString().ToLower().Equals("true") ? "1" : "0";
                        break;
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Same gating and empty handling as the overload above; the conversions differ for
        /// Document, Int and Float.
        /// </summary>
        public object CheckInputValue(object Value, System.Globalization.NumberFormatInfo culture)
        {
            object result = null;
            if ((this.DefaultType == EColumnDefaultValue.Inc) ||
                (this.DefaultType == EColumnDefaultValue.Cal) ||
                (this.DefaultType == EColumnDefaultValue.CalSql) ||
                (this.DefaultType == EColumnDefaultValue.NDoc) ||
                (this.DefaultType == EColumnDefaultValue.NNote) ||
                (this.DefaultType == EColumnDefaultValue.Length) ||
                (this.DefaultType == EColumnDefaultValue.X) ||
                (this.DefaultType == EColumnDefaultValue.Y) ||
                (this.DefaultType == EColumnDefaultValue.Z)
               )
                return result;
            if ((Value != null) && (Value != DBNull.Value) && (!string.IsNullOrEmpty(Value.ToString()) && (Value.ToString() != "NULL")))
            {
                switch (this.DataType)
                {
                    case EColumnDataType.Unrecognized:
                    case EColumnDataType.Char:
                    case EColumnDataType.Memo:
                    // Document is kept as text here instead of being parsed as an integer.
                    case EColumnDataType.Document:
                    case EColumnDataType.SqlGeometry:
                        result = Value.ToString();
                        break;

                    case EColumnDataType.Int:
                        result = int.Parse(Value.ToString());
                        break;

                    case EColumnDataType.Float:
                        // Float parses with Application.CultureInfo, while Int uses the thread's
                        // current culture.
                        result = double.Parse(Value.ToString(), Application.CultureInfo);
                        break;

                    case EColumnDataType.Date:
                        result = DateTime.Parse(Value.ToString());
                        break;

                    case EColumnDataType.Time:
                        result = DateTime.Parse(Value.ToString());
                        break;

                    case EColumnDataType.DateTime:
                        result = DateTime.Parse(Value.ToString());
                        break;

                    case EColumnDataType.Boolean:
                        result = Value.ToString().Equals("1") || Value.ToString().ToLower().Equals("true") ? "1" : "0";
                        break;
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Returns false and puts a message key into validateDescription when the text fails a
        /// check, true otherwise. Checks run in a fixed order: computed default types, required,
        /// lookup, then data kind.
        /// </summary>
        public bool Validate(string value, ref string validateDescription)
        {
            // Block plus the nine computed default types are accepted without any check. Block is
            // not in the skip lists of CheckInputValue or ValidateValue.
            if ((this.DefaultType == EColumnDefaultValue.Block) ||
                (this.DefaultType == EColumnDefaultValue.Inc) ||
                (this.DefaultType == EColumnDefaultValue.Cal) ||
                (this.DefaultType == EColumnDefaultValue.CalSql) ||
                (this.DefaultType == EColumnDefaultValue.NDoc) ||
                (this.DefaultType == EColumnDefaultValue.NNote) ||
                (this.DefaultType == EColumnDefaultValue.Length) ||
                (this.DefaultType == EColumnDefaultValue.X) ||
                (this.DefaultType == EColumnDefaultValue.Y) ||
                (this.DefaultType == EColumnDefaultValue.Z)
               )
                return true;

            // An empty or null value fails for a required column before any other check.
            if (this.Required && string.IsNullOrEmpty(value))
            {
                validateDescription = "RequiredValidation";
                return false;
            }

            // A non-empty ComboBox value is valid only when the lookup finds a row for it; the
            // data-kind checks below are then skipped. TagBox values are not checked against the
            // lookup.
            if (this.VisualizationType == EColumnVisualizationType.ComboBox && !string.IsNullOrEmpty(value))
            {
                MDBLookupRow lookupRow = null;

                // A parametric lookup with parameters loads rows for the key and takes the first;
                // otherwise a single row is loaded directly.
                if (this.Lookup.IsParametric && this.Lookup.HaveParameters)
                {
                    this.Lookup.DataProvider.Load(value, this.Lookup.Parameters);
                    lookupRow = (this.Lookup.DataProvider.Rows.Count > 0) ? this.Lookup.DataProvider.Rows[0] : null;
                }
                else
                    lookupRow = this.Lookup.DataProvider.LoadRow(value);

                if (lookupRow == null)
                {
                    validateDescription = "LookupNotValid";
                    return false;
                }
                return true;
            }

            switch (this.DataType)
            {
                case EColumnDataType.Float:
                    try
                    {
                        // The number check runs only for non-empty text, since a required empty
                        // value has already failed above.
                        if (!string.IsNullOrEmpty(value) || this.Required)
                        {
                            double.Parse(string.Format(Application.CultureInfo, "{0}", value), Application.CultureInfo);
                        }
                    }
                    catch(Exception e)
                    {
                        // Overflow, format and other parse errors map to different keys; for
                        // example, "99999999999" for Int gives OverflowValidation and "abc" gives
                        // FormatValidation.
                        if (e is OverflowException)
                            validateDescription = "OverflowValidation";
                        else if (e is FormatException)
                            validateDescription = "FormatValidation";
                        else
                            validateDescription = "InvalidNumber";
                        return false;
                    }
                    break;

                case EColumnDataType.Int:
                    try
                    {
                        if (!string.IsNullOrEmpty(value) || this.Required)
                        {
                            int.Parse(string.Format(Application.CultureInfo, "{0}", value), Application.CultureInfo);
                        }
                    }
                    catch (Exception e)
                    {
                        if (e is OverflowException)
                            validateDescription = "OverflowValidation";
                        else if (e is FormatException)
                            validateDescription = "FormatValidation";
                        else
                            validateDescription = "InvalidNumber";
                        return false;
                    }
                    break;

                case EColumnDataType.Date:
                    try
                    {
                        // ValidateDate throws instead of returning a result; the catch below maps
                        // its exception to a message key.
                        ValidateDate(value);
                    }
                    catch (Exception e)
                    {
                        if (e is OverflowException)
                            validateDescription = "OverflowValidation";
                        else if (e is FormatException || e is ArgumentOutOfRangeException)
                            validateDescription = "FormatValidation";
                        else
                            validateDescription = "InvalidDate";
                        return false;
                    }
                    break;

                case EColumnDataType.Time:
                    try
                    {
                        ValidateTime(value);
                    }
                    catch (Exception e)
                    {
                        if (e is OverflowException)
                            validateDescription = "OverflowValidation";
                        else if (e is FormatException || e is ArgumentOutOfRangeException)
                            validateDescription = "FormatValidation";
                        else
                            validateDescription = "InvalidTime";
                        return false;
                    }
                    break;
                case EColumnDataType.DateTime:
                    try
                    {
                        // Text containing a space is split there into a date part and a time part.
                        // Without a space, both checks see the whole text; for example, "1.2.3"
                        // passes both, because ValidateTime also accepts '.' as a separator.
                        string date = value;
                        string time = value;
                        if (value != null && value.Contains(" "))
                        {
                            date = value.Split(new char[] { ' ' })[0];
                            time = value.Split(new char[] { ' ' })[1];
                        }
                        ValidateDate(date);
                        ValidateTime(time);
                    }
                    catch (Exception e)
                    {
                        if (e is OverflowException)
                            validateDescription = "OverflowValidation";
                        else if (e is FormatException || e is ArgumentOutOfRangeException)
                            validateDescription = "FormatValidation";
                        else
                            validateDescription = "InvalidDateTime";
                        return false;
                    }
                    break;
                case EColumnDataType.Char:
                case EColumnDataType.Memo:
                    // Text is limited by the DataColumn's MaxLength, with -1 meaning unlimited.
                    // For example, 21 characters against MaxLength 20 gives StringOverflow.
                    if (value != null && value.Length > this.Real_Length && this.Real_Length != -1)
                    {
                        validateDescription = "StringOverflow";
                        return false;
                    }
                    break;

                default:
                    {
                        break;
                    }

            }
            return true;
        }

        /// <summary>
        /// Checks three separated numbers for range only: day up to 31, month up to 12, year up to
        /// 9999. Empty text passes. Separators are tried in the order '.', '/', '-'; text with none
        /// of them throws MDBException("DisplayMisMatch").
        /// </summary>
        private void ValidateDate(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                string token = string.Empty;
                if (value.IndexOf(".") != -1)
                    token = ".";
                else
                    if (value.IndexOf("/") != -1)
                        token = "/";
                    else
                        if (value.IndexOf("-") != -1)
                            token = "-";
                        else
                            throw new MDBException("DisplayMisMatch");

                // The second separator is searched after the first, and the third part ends at a
                // space or at the end of the text. For example, "1.2.3" gives first 1, last 3, and
                // parts "1", "2", "3".
                int first = value.IndexOf(token);
                int last = value.IndexOf(token, first + 1);
                int last2 = value.IndexOf(" ", last + 1);
                if (last2 == -1)
                    last2 = value.Length;
                string part1 = value.Substring(0, first);
                // With only one separator, last is -1 and the Substring length is negative; for
                // "1.2" this throws ArgumentOutOfRangeException, which Validate reports as
                // FormatValidation.
                string part2 = value.Substring(first + 1, last - first - 1);
                string part3 = value.Substring(last + 1, last2 - last - 1);

                // A non-numeric part throws FormatException from int.Parse; only values above the
                // maximum throw OverflowException.
                if (int.Parse(part1) > 31)
                    throw new OverflowException();
                if (int.Parse(part2) > 12)
                    throw new OverflowException();
                if (int.Parse(part3) > 9999)
                    throw new OverflowException();

            }
        }

        /// <summary>
        /// Works like ValidateDate from the right-hand end: hours up to 23, minutes and seconds up
        /// to 59. Empty text passes. '.' is preferred over ':' as the separator.
        /// </summary>
        private void ValidateTime(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                string token = string.Empty;
                if (value.IndexOf(".") != -1)
                    token = ".";
                else
                    if (value.IndexOf(":") != -1)
                        token = ":";

                // For "10:20:30", last is 5 and first is 2; no space precedes it, so the hour part
                // starts at 0, and the parts are "10", "20" and "30".
                int last = value.LastIndexOf(token);
                int first = value.LastIndexOf(token, last - 1);
                int first2 = value.LastIndexOf(" ", first - 1);
                if (first2 == -1)
                    first2 = 0;
                string part1 = value.Substring(first2, first - first2);
                string part2 = value.Substring(first + 1, last - first - 1);
                string part3 = value.Substring(last + 1, value.Length - last - 1);

                // A value such as "24:00:00" throws OverflowException, which Validate turns into
                // OverflowValidation.
                if (int.Parse(part1) > 23)
                    throw new OverflowException();
                if (int.Parse(part2) > 59)
                    throw new OverflowException();
                if (int.Parse(part3) > 59)
                    throw new OverflowException();

            }
        }

        /// <summary>
        /// Keeps only digits, '.', ',' and '-', in their original order; for example, "ab-12.5x"
        /// becomes "-12.5". Each character is tested by parsing it alone as an integer. A null
        /// value throws.
        /// </summary>
        public string DeleteNoNumbers(string value)
        {
            int num2;
            string str = "";
            for (int i = 0; i < value.Length; i++)
            {
                if (int.TryParse(value[i].ToString(), out num2))
                {
                    str = str + value[i];
                }
                else if ((value[i].Equals('.') || value[i].Equals(',')) || value[i].ToString().Equals("-"))
                {
                    str = str + value[i];
                }
            }
            return str;
        }

        /// <summary>
        /// Results the value controlled for type and length
        /// </summary>
        public object ValidateValue(object Value)
        {
            // Returns the value converted for storage, or throws when it is empty but required,
            // too long, or not convertible.
            object result = null;
            // Computed default types return the input unchanged, while CheckInputValue returns
            // null for the same types.
            if ((this.DefaultType == EColumnDefaultValue.Cal ) ||
                (this.DefaultType == EColumnDefaultValue.CalSql ) ||
                (this.DefaultType == EColumnDefaultValue.Inc ) ||
                (this.DefaultType == EColumnDefaultValue.NDoc ) ||
                (this.DefaultType == EColumnDefaultValue.NNote) ||
                (this.DefaultType == EColumnDefaultValue.Length)||
                (this.DefaultType == EColumnDefaultValue.X) ||
                (this.DefaultType == EColumnDefaultValue.Y) ||
                (this.DefaultType == EColumnDefaultValue.Z)
               )
                return Value;
            // Null, empty or "NULL" input gives null, or an exception when the column is required.
            // DBNull is not tested here and falls through to the data-kind switch.
            if (Value == null || string.IsNullOrEmpty(Value.ToString()) || Value.ToString() == "NULL")
            {
                if (this.Required)
                {
                    throw new Exception("[MDBCOlumn]: Validate Value -> The Value are requered ");
                }
                return null;
            }

            switch (this.DataType)
            {
                case EColumnDataType.Char:
                    // Char is limited by the metadata Length, not by the DataColumn; for example,
                    // with Length 10 an 11-character value throws.
                    if (Value.ToString().Length > this.Length)
                        throw new Exception("[MDBColumn]: Validate Value -> The Value are more long");
                    result = Value.ToString();
                    break;
                case EColumnDataType.Memo:
                    // Memo is limited by the DataColumn's MaxLength, and only when that is
                    // positive, so an unlimited (-1) column accepts any length.
                    if (Value.ToString().Length > this.Real_Length && this.Real_Length > 0)
                        throw new Exception("[MDBColumn]: Validate Value -> The Value are more long");
                    result = Value.ToString();
                    break;
                case EColumnDataType.Int:
                case EColumnDataType.Document:
                    int intVal;
                    // Integers parse with the current culture, so "12.0" is rejected rather than
                    // rounded.
                    if (int.TryParse(Value.ToString(), out intVal))
                        result = intVal;
                    else
                        throw new Exception("[MDBColumn]: Validate Value -> The Value are not integer");
                    break;
                case EColumnDataType.Float:
                    double doubleVal;
                    // Parsed with the thread's current culture, unlike Validate, which uses
                    // Application.CultureInfo.
                    if (double.TryParse(Value.ToString(), out doubleVal))
                        result = doubleVal;
                    else
                        throw new Exception("[MDBColumn]: Validate Value -> The Value are not float");
                    break;
                case EColumnDataType.DateTime:
                case EColumnDataType.Date:
                case EColumnDataType.Time:
                    if (Value is DateTime) result = Value;
                    if (string.IsNullOrEmpty(Value.ToString()))
                        return null;
                    // The date kinds are always parsed from the value's text, so a DateTime input
                    // goes through its string form before being returned.
                    result = DateTime.Parse(Value.ToString());
                    break;
                default:
                    result = Value;
                    break;
            }
            return result;
        }


        public override string ToString()
        {
            // Name is the DataColumn's Caption, so a column shows in lists under its logical name.
            return this.Name;
        }

        #endregion

        #region internal properties

        internal int SuperOrdinale
        {
            // Single sort key combining group and field order; for example, group 2, position 7
            // gives 207. The key stays in order only while positions are below 100: group 1
            // position 105 and group 2 position 5 both give 205.
            get { return (m_nGroupPosition * 100 + m_nPosition); }
        }

        #endregion
        public string GetLookupValue(object p_value)
        {
            // Columns without a lookup return their formatted display text, through
            // FormatOutputValue, as a string.
            if (this.Lookup == null)
            {
                return MDBUtilities.ToString(FormatOutputValue(p_value));
            }

            // An empty key is returned as it is, without querying the lookup.
            string key = MDBUtilities.ToStringNotNull(p_value);
            if (!key.HasValue())
                return key;

            // A TagBox stores its keys as one comma-separated string; leading and trailing commas
            // are trimmed before splitting, so ",3,7," yields the keys 3 and 7.
            if (this.VisualizationType == EColumnVisualizationType.TagBox)
            {
                // multiselect value
                List<object> keyslist = p_value.ToString().TrimStart(new[] { ',' }).TrimEnd(new[] { ',' }).Split(new[] { ',' }).Cast<object>().ToList();
                // The lookup query is wrapped as a subquery and filtered on the key column with an
                // IN list built by the application.
                string sql = String.Format("SELECT {0} FROM ({1}) AS q WHERE {2} in({3})",
                    m_Application.db.Vn(this.Lookup.ValueColumnName), this.Lookup.Query,
                               m_Application.db.Vn(this.Lookup.KeyColumnName),
                               m_Application.ValidateValueListObj(keyslist));

                // The matching display values are joined with commas in the order the database
                // returns them; keys with no match simply disappear.
                List<string> values = m_Application.db.GetData<string>(sql).ToList();
                
                return string.Join(",", values);
            }
            else
            {
                // A single key is matched with equality on the lookup's key column, and one value
                // is read.
                string sql = String.Format("SELECT {0} FROM ({1}) AS q WHERE {2} = {3}",
                    m_Application.db.Vn(this.Lookup.ValueColumnName), this.Lookup.Query,
                               m_Application.db.Vn(this.Lookup.KeyColumnName),
                               m_Application.db.Vv(key));
                
                return m_Application.db.GetDataSingle<string>(sql);
            }
        }
        /// <summary>
        /// Builds the comma-separated key string for a multiselect column from MDBMultiselect
        /// records, in the same shape GetLookupValue splits for TagBox columns.
        /// </summary>
        public string GetMultiselectValueToString(MDBDataRow row)
        {
            var key = row.Key;
            var list = new MDB_DBClassList<MDBMultiselect>(m_Application);
            // Records are filtered by this column's name, its table name and the row's key as
            // FromKey, and sorted by ToKey.
            list.Load_FromDB(new Load_FromDB_Params
            {
                Filtro = m_Application.Vn("NomeCampo") + "=" + m_Application.Vv(this.Name) + " and " +
                         m_Application.Vn("NomeTabella") + "=" + m_Application.Vv(this.Table.Name) + " and " +
                         m_Application.Vn("FromKey") + "=" + m_Application.Vv(key),
                         
                SortExpression = "ToKey"
            });
            // The ToKey values are joined with commas; a row with no records gives an empty
            // string.
            return string.Join(",", list.Select(t=>t.ToKey));
        }
    }
}
