// Stand-in for the shapefile writer classes of NetTopologySuite.IO.ShapeFile (ShapefileDataWriter, ShapefileWriter,
// DbaseFileWriter, DbaseFileHeader, DbaseFieldDescriptor, Shapefile.GetShapeType), which is not served as a package.
// Only the members TelneVia's Export/SHP.cs and Export/SHPWriter.cs call; the files are written by the served
// package NetTopologySuite.IO.Esri.Shapefile (.shp/.shx/.dbf).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;

namespace NetTopologySuite.IO
{
    /// <summary>Campo dBase: nome, tipo ('C','N','F','L','D'), lunghezza e decimali</summary>
    internal class DbaseFieldDescriptor
    {
        public string Name { get; set; }
        public char DbaseType { get; set; }
        public int Length { get; set; }
        public int DecimalCount { get; set; }

        internal DbfField ToDbfField()
        {
            switch (char.ToUpperInvariant(DbaseType))
            {
                case 'N':
                    if (DecimalCount > 0) return new DbfNumericDoubleField(Name, Length > 0 ? Length : 18, DecimalCount);
                    return Length > 10 ? (DbfField)new DbfNumericInt64Field(Name, Length) : new DbfNumericInt32Field(Name, Length > 0 ? Length : 10);
                case 'F':
                    return new DbfFloatField(Name, Length > 0 ? Length : 18, DecimalCount > 0 ? DecimalCount : 8);
                case 'L':
                    return new DbfLogicalField(Name, 1);
                case 'D':
                    return new DbfDateField(Name, 8);
                default:
                    return new DbfCharacterField(Name, Length > 0 ? Math.Min(Length, 254) : 254);
            }
        }
    }

    /// <summary>Intestazione dBase: campi e numero di record</summary>
    internal class DbaseFileHeader
    {
        public List<DbaseFieldDescriptor> Fields { get; } = new List<DbaseFieldDescriptor>();
        public int NumRecords { get; set; }
        public Encoding Encoding { get; set; } = Encoding.UTF8;
    }

    /// <summary>Tipo di shape con i codici ESRI di ShapeType</summary>
    internal enum ShapeGeometryType { NullShape = ShapeType.NullShape }

    internal static class Shapefile
    {
        /// <summary>Tipo di shape della geometria</summary>
        public static ShapeType GetShapeType(Geometry a_Geometry)
        {
            return NetTopologySuite.IO.Esri.Shapefile.GetShapeType(a_Geometry);
        }
    }

    /// <summary>Scrive le feature in uno shapefile con i campi dell'intestazione</summary>
    internal class ShapefileDataWriter
    {
        private readonly string m_sBasePath;

        public ShapefileDataWriter(string a_sFileName)
        {
            m_sBasePath = Path.ChangeExtension(a_sFileName, null);
        }

        public DbaseFileHeader Header { get; set; }

        public static DbaseFileHeader GetHeader(IFeature a_Feature, int a_nCount)
        {
            return GetHeader(a_Feature, a_nCount, Encoding.UTF8);
        }

        public static DbaseFileHeader GetHeader(IFeature a_Feature, int a_nCount, Encoding a_Encoding)
        {
            var l_header = new DbaseFileHeader { NumRecords = a_nCount, Encoding = a_Encoding };
            foreach (string l_name in a_Feature.Attributes.GetNames())
            {
                object l_v = a_Feature.Attributes[l_name];
                var l_f = new DbaseFieldDescriptor { Name = l_name };
                switch (l_v)
                {
                    case bool _: l_f.DbaseType = 'L'; l_f.Length = 1; break;
                    case DateTime _: l_f.DbaseType = 'D'; l_f.Length = 8; break;
                    case int _: case short _: case byte _: l_f.DbaseType = 'N'; l_f.Length = 10; break;
                    case long _: l_f.DbaseType = 'N'; l_f.Length = 18; break;
                    case double _: case float _: case decimal _: l_f.DbaseType = 'N'; l_f.Length = 18; l_f.DecimalCount = 8; break;
                    default: l_f.DbaseType = 'C'; l_f.Length = 254; break;
                }
                l_header.Fields.Add(l_f);
            }
            return l_header;
        }

        public static DbaseFileHeader GetHeader(DbaseFieldDescriptor[] a_Fields, int a_nCount)
        {
            var l_header = new DbaseFileHeader { NumRecords = a_nCount };
            l_header.Fields.AddRange(a_Fields);
            return l_header;
        }

        public void Write(IEnumerable<IFeature> a_Features)
        {
            List<IFeature> l_features = a_Features.ToList();
            if (l_features.Count == 0) return;
            DbaseFileHeader l_header = Header ?? GetHeader(l_features[0], l_features.Count);
            ShapefileOutput.Write(m_sBasePath, Shapefile.GetShapeType(l_features[0].Geometry), l_header, l_features);
        }
    }

    /// <summary>Scrittura effettiva con NetTopologySuite.IO.Esri.Shapefile</summary>
    internal static class ShapefileOutput
    {
        public static void Write(string a_sBasePath, ShapeType a_Type, DbaseFileHeader a_Header, IList<IFeature> a_Features)
        {
            // NetTopologySuite.IO.Esri.Shapefile non scrive il tipo NullShape: lo shapefile vuoto ha il tipo Point
            var l_options = new ShapefileWriterOptions(a_Type == ShapeType.NullShape ? ShapeType.Point : a_Type, a_Header.Fields.Select(f => f.ToDbfField()).ToArray())
            {
                Encoding = a_Header.Encoding ?? Encoding.UTF8
            };
            using (NetTopologySuite.IO.Esri.Shapefiles.Writers.ShapefileWriter l_writer = NetTopologySuite.IO.Esri.Shapefile.OpenWrite(a_sBasePath + ".shp", l_options))
            {
                foreach (IFeature l_f in a_Features)
                {
                    l_writer.Geometry = l_f.Geometry;
                    foreach (DbaseFieldDescriptor l_fd in a_Header.Fields)
                    {
                        object l_v = l_f.Attributes != null && l_f.Attributes.Exists(l_fd.Name) ? l_f.Attributes[l_fd.Name] : null;
                        l_writer.Fields[l_fd.Name].Value = ConvertValue(l_v, l_writer.Fields[l_fd.Name]);
                    }
                    l_writer.Write();
                }
            }
        }

        private static object ConvertValue(object a_Value, DbfField a_Field)
        {
            if (a_Value == null || a_Value == DBNull.Value) return null;
            switch (a_Field)
            {
                case DbfCharacterField _: return Convert.ToString(a_Value, System.Globalization.CultureInfo.InvariantCulture);
                case DbfLogicalField _: return Convert.ToBoolean(a_Value);
                case DbfDateField _: return Convert.ToDateTime(a_Value);
                case DbfNumericInt32Field _: return Convert.ToInt32(a_Value);
                case DbfNumericInt64Field _: return Convert.ToInt64(a_Value);
                case DbfFloatField _: return Convert.ToSingle(a_Value);
                default: return Convert.ToDouble(a_Value);
            }
        }
    }

    /// <summary>
    /// Geometrie di uno shapefile scritte una alla volta; con il DbaseFileWriter dello stesso nome forma le feature,
    /// scritte quando entrambi sono chiusi.
    /// </summary>
    internal class ShapefileWriter : IDisposable
    {
        internal readonly string BasePath;
        internal readonly ShapeType Type;
        internal readonly List<Geometry> Geometries = new List<Geometry>();
        internal bool Closed;

        public ShapefileWriter(string a_sFileName, ShapeType a_Type)
        {
            BasePath = Path.ChangeExtension(a_sFileName, null);
            Type = a_Type;
            PendingShapefile.Get(BasePath).Shp = this;
        }

        public ShapefileWriter(string a_sFileName, ShapeGeometryType a_Type) : this(a_sFileName, (ShapeType)a_Type) { }

        public void Write(Geometry a_Geometry) { Geometries.Add(a_Geometry); }

        public void Close()
        {
            if (Closed) return;
            Closed = true;
            PendingShapefile.Get(BasePath).TryFlush();
        }

        public void Dispose() { Close(); }
    }

    /// <summary>Record dBase scritti uno alla volta (vedi ShapefileWriter)</summary>
    internal class DbaseFileWriter : IDisposable
    {
        internal readonly string BasePath;
        internal DbaseFileHeader Header;
        internal readonly List<IList> Rows = new List<IList>();
        internal bool Closed;

        public DbaseFileWriter(string a_sFileName)
        {
            BasePath = Path.ChangeExtension(a_sFileName, null);
            PendingShapefile.Get(BasePath).Dbf = this;
        }

        public void Write(DbaseFileHeader a_Header) { Header = a_Header; }

        public void Write(IList a_Values) { Rows.Add(a_Values); }

        public void Close()
        {
            if (Closed) return;
            Closed = true;
            PendingShapefile.Get(BasePath).TryFlush();
        }

        public void Dispose() { Close(); }
    }

    internal class PendingShapefile
    {
        private static readonly Dictionary<string, PendingShapefile> s_Pending = new Dictionary<string, PendingShapefile>(StringComparer.OrdinalIgnoreCase);
        private readonly string m_sBasePath;
        internal ShapefileWriter Shp;
        internal DbaseFileWriter Dbf;

        private PendingShapefile(string a_sBasePath) { m_sBasePath = a_sBasePath; }

        internal static PendingShapefile Get(string a_sBasePath)
        {
            lock (s_Pending)
            {
                if (!s_Pending.TryGetValue(a_sBasePath, out PendingShapefile l_p))
                    s_Pending[a_sBasePath] = l_p = new PendingShapefile(a_sBasePath);
                return l_p;
            }
        }

        internal void TryFlush()
        {
            if (Shp == null || !Shp.Closed || (Dbf != null && !Dbf.Closed)) return;
            lock (s_Pending) s_Pending.Remove(m_sBasePath);
            DbaseFileHeader l_header = Dbf?.Header ?? new DbaseFileHeader();
            var l_features = new List<IFeature>();
            for (int i = 0; i < Shp.Geometries.Count; i++)
            {
                var l_attr = new AttributesTable();
                IList l_row = Dbf != null && i < Dbf.Rows.Count ? Dbf.Rows[i] : null;
                for (int c = 0; c < l_header.Fields.Count; c++)
                    l_attr.Add(l_header.Fields[c].Name, l_row != null && c < l_row.Count ? l_row[c] : null);
                l_features.Add(new Feature(Shp.Geometries[i], l_attr));
            }
            ShapefileOutput.Write(m_sBasePath, Shp.Type, l_header, l_features);
        }
    }
}
