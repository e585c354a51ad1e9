using System;

namespace TelneVia.DbProviderModels
{
    /// <summary>
    /// Column description; EVTAFENDataType derives the application type from DataType unless
    /// CustomDataType overrides it.
    /// </summary>
    public class ColumnProperty
    {
        /// <summary>
        /// Nome del Campo
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// Dimensione del campo
        /// </summary>
        public int ColumnSize { get; set; }
        /// <summary>
        /// Tipo di Dato esteso.
        /// Se vuoto, viene calcolato in base al DataType de .Net
        /// </summary>
        public Type DataType { get; set; }
        public EColumnDataType? CustomDataType { get; set; } = null;
        /// <summary>
        /// SRID di un campo geometry
        /// </summary>
        public string SRID { get; set; }
        /// <summary>
        /// Tipo di dato EVTAFEN
        /// </summary>
        public EColumnDataType EVTAFENDataType
        {
            get
            {
                // An explicit CustomDataType always wins over the .NET type mapping below.
                if (this.CustomDataType.HasValue)
                {
                    return this.CustomDataType.GetValueOrDefault();
                }

                // DataType must be set when CustomDataType is null. Matching is by substring of
                // the lowercased full name, so nullable wrappers also match:
                // "System.Nullable`1[[System.Int32...]]" contains "int32" and maps to Int.
                string typeName = this.DataType.FullName.ToLower();

                if (typeName.Contains("string"))
                {
                    return EColumnDataType.Char;
                }
                if (typeName.Contains("int16") || typeName.Contains("int32") || typeName.Contains("int64"))
                {
                    return EColumnDataType.Int;
                }
                if (typeName.Contains("datetime"))
                {
                    return EColumnDataType.DateTime;
                }
                if (typeName.Contains("bool"))
                {
                    return EColumnDataType.Boolean;
                }
                if (typeName.Contains("timespan"))
                {
                    return EColumnDataType.Time;
                }
                // Single and double both map to Float; decimal, byte and other types fall through
                // to Unrecognized.
                if (typeName.Contains("single"))
                {
                    return EColumnDataType.Float;
                }
                if (typeName.Contains("double"))
                {
                    return EColumnDataType.Float;
                }
                return EColumnDataType.Unrecognized;
            }
        }

        /// <summary>
        /// Indica se il será un campo da usare come chiave nella view storica
        /// </summary>
        public bool ForceKeyStorico { get; set; }
    }
}
