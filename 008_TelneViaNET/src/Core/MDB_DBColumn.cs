using System;

namespace TelneVia
{
    /// <summary>
    /// Attributo che marca una proprieta' di una classe MDB_DBClass come colonna della tabella.
    /// Usato anche con il nome EVTAFEN_DBColumn (alias nel csproj).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class MDB_DBColumn : Attribute
    {
        /// <summary>Dimensione del campo (0 = non indicata)</summary>
        public int Size { get; set; }

        /// <summary>Il campo accetta valori nulli</summary>
        public bool AllowNull { get; set; } = true;

        /// <summary>Tipo di dato particolare (es. geometria)</summary>
        public MDB_DBColumn_CustomType CustomDataType { get; set; } = MDB_DBColumn_CustomType.NotSet;

        /// <summary>Nome del campo nel DB, se diverso dal nome della proprieta'</summary>
        public string Name { get; set; }

        /// <summary>Valore di default del campo</summary>
        public string DefaultValue { get; set; }

        /// <summary>Se vero il default e' NULL</summary>
        public bool NullDefaultValue { get; set; }

        public MDB_DBColumn()
        {
        }
    }
}
