// Stand-in for MapGuide's feature service (OSGeo.MapGuide MgFeatureService, readers, properties, feature commands,
// class definitions). A feature source names a data store (its DataStore parameter); the data store is the folder
// <folder>/Data/<DataStore> of the stand-in, and each feature class is a text file <class>.txt there: a header line of
// NAME:Type fields (String, Int16, Int32, Int64, Single, Double, Boolean, Geometry) and one line per feature, fields
// split by tabs, geometries as WKT, an empty field for null. Filters are the simple ones the code writes:
// "F = 'v'" and "F in ('a', 'b')" joined by AND, in brackets or not.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using NetTopologySuite.IO;

namespace OSGeo.MapGuide
{
    public static class MgFeaturePropertyType
    {
        public const int DataProperty = 100;
        public const int GeometricProperty = 102;
    }

    public static class MgPropertyType
    {
        public const int Boolean = 1;
        public const int Single = 4;
        public const int Double = 5;
        public const int Int16 = 6;
        public const int Int32 = 7;
        public const int Int64 = 8;
        public const int String = 9;
        internal static readonly string[] Names = { null, "Boolean", null, null, "Single", "Double", "Int16", "Int32", "Int64", "String" };
    }

    public static class MgFeatureSpatialOperations
    {
        public const int Intersects = 2;
    }

    public class MgStringCollection
    {
        internal readonly List<string> m_Items;
        internal MgStringCollection(IEnumerable<string> items) { m_Items = items.ToList(); }
        public string GetItem(int index) { return m_Items[index]; }
    }

    public class MgPropertyDefinition
    {
        public string Name { get; internal set; }
        public int PropertyType { get; internal set; }
    }

    public class MgDataPropertyDefinition : MgPropertyDefinition
    {
        public int DataType { get; internal set; }
    }

    public class MgPropertyDefinitionCollection
    {
        internal readonly List<MgPropertyDefinition> m_Items = new List<MgPropertyDefinition>();
        public int Count { get { return m_Items.Count; } }
        public MgPropertyDefinition this[int index] { get { return m_Items[index]; } }
        public MgPropertyDefinition GetItem(string name)
        {
            MgPropertyDefinition found = m_Items.FirstOrDefault(p => p.Name == name);
            if (found == null)
                throw new MgException("Proprietà non trovata: " + name);
            return found;
        }
    }

    public class MgClassDefinition
    {
        private readonly MgPropertyDefinitionCollection m_Properties = new MgPropertyDefinitionCollection();
        internal MgClassDefinition(string header)
        {
            foreach (string field in header.Split('\t'))
            {
                string[] parts = field.Split(':');
                if (parts[1] == "Geometry")
                    m_Properties.m_Items.Add(new MgPropertyDefinition { Name = parts[0], PropertyType = MgFeaturePropertyType.GeometricProperty });
                else
                    m_Properties.m_Items.Add(new MgDataPropertyDefinition { Name = parts[0], PropertyType = MgFeaturePropertyType.DataProperty, DataType = Array.IndexOf(MgPropertyType.Names, parts[1]) });
            }
        }
        public string DefaultGeometryPropertyName
        {
            get { return m_Properties.m_Items.Where(p => p.PropertyType == MgFeaturePropertyType.GeometricProperty).Select(p => p.Name).FirstOrDefault() ?? ""; }
        }
        public MgPropertyDefinitionCollection GetProperties() { return m_Properties; }
    }

    public class MgProperty
    {
        public string Name { get; }
        internal object m_Value;
        protected MgProperty(string name, object value) { Name = name; m_Value = value; }
        // The field as stored in the class file.
        internal virtual string Text { get { return m_Value == null ? "" : Convert.ToString(m_Value, System.Globalization.CultureInfo.InvariantCulture); } }
    }

    public class MgNullableProperty : MgProperty
    {
        protected MgNullableProperty(string name, object value) : base(name, value) { }
        public void SetNull(bool isNull) { if (isNull) m_Value = null; }
    }

    public class MgGeometryProperty : MgNullableProperty
    {
        public MgGeometryProperty(string name, MgByteReader value) : base(name, value) { }
        internal override string Text { get { return m_Value == null ? "" : new WKTWriter().Write(new WKBReader().Read(((MgByteReader)m_Value).m_Bytes)); } }
    }

    public class MgBooleanProperty : MgNullableProperty { public MgBooleanProperty(string name, bool value) : base(name, value) { } }
    public class MgDoubleProperty : MgNullableProperty { public MgDoubleProperty(string name, double value) : base(name, value) { } }
    public class MgSingleProperty : MgNullableProperty { public MgSingleProperty(string name, float value) : base(name, value) { } }
    public class MgInt16Property : MgNullableProperty { public MgInt16Property(string name, short value) : base(name, value) { } }
    public class MgInt32Property : MgNullableProperty { public MgInt32Property(string name, int value) : base(name, value) { } }
    public class MgInt64Property : MgNullableProperty { public MgInt64Property(string name, long value) : base(name, value) { } }
    public class MgStringProperty : MgNullableProperty { public MgStringProperty(string name, string value) : base(name, value) { } }

    public class MgPropertyCollection
    {
        internal readonly List<MgProperty> m_Items = new List<MgProperty>();
        public void Add(MgProperty property) { m_Items.Add(property); }
    }

    public class MgBatchPropertyCollection
    {
        internal readonly List<MgPropertyCollection> m_Items = new List<MgPropertyCollection>();
        public void Add(MgPropertyCollection properties) { m_Items.Add(properties); }
    }

    public class MgFeatureCommand
    {
        internal readonly string m_ClassName;
        internal readonly string m_Filter;
        protected MgFeatureCommand(string className, string filter) { m_ClassName = className; m_Filter = filter; }
    }

    public class MgInsertFeatures : MgFeatureCommand
    {
        internal readonly MgPropertyCollection m_Values;
        public MgInsertFeatures(string className, MgPropertyCollection values) : base(className, null) { m_Values = values; }
    }

    public class MgUpdateFeatures : MgFeatureCommand
    {
        internal readonly MgPropertyCollection m_Values;
        public MgUpdateFeatures(string className, MgPropertyCollection values, string filter) : base(className, filter) { m_Values = values; }
    }

    public class MgDeleteFeatures : MgFeatureCommand { public MgDeleteFeatures(string className, string filter) : base(className, filter) { } }
    public class MgLockFeatures : MgFeatureCommand { public MgLockFeatures(string className, string filter) : base(className, filter) { } }
    public class MgUnlockFeatures : MgFeatureCommand { public MgUnlockFeatures(string className, string filter) : base(className, filter) { } }

    public class MgFeatureCommandCollection
    {
        internal readonly List<MgFeatureCommand> m_Items = new List<MgFeatureCommand>();
        public void Add(MgFeatureCommand command) { m_Items.Add(command); }
    }

    public class MgFeatureQueryOptions : IDisposable
    {
        internal string m_Filter;
        internal string m_SpatialProperty;
        internal MgGeometry m_SpatialGeometry;
        public void SetFilter(string filter) { m_Filter = filter; }
        public void SetSpatialFilter(string property, MgGeometry geometry, int operation) { m_SpatialProperty = property; m_SpatialGeometry = geometry; }
        public void Dispose() { }
    }

    public class MgFeatureReader : IDisposable
    {
        private readonly List<Dictionary<string, string>> m_Rows;
        private int m_Pos = -1;
        internal MgFeatureReader(IEnumerable<Dictionary<string, string>> rows) { m_Rows = rows.ToList(); }
        internal Dictionary<string, string> Current { get { return m_Rows[m_Pos]; } }
        public bool ReadNext() { return ++m_Pos < m_Rows.Count; }
        public bool IsNull(string name) { return string.IsNullOrEmpty(Current[name]); }
        public string GetString(string name) { return Current[name]; }
        public MgByteReader GetGeometry(string name)
        {
            return IsNull(name) ? null : new MgByteReader(new WKBWriter().Write(new WKTReader().Read(Current[name])));
        }
        public void Close() { }
        public void Dispose() { }
    }

    // One feature class file of a data store.
    internal class FeatureClassFile
    {
        internal readonly string m_Path;
        internal readonly string m_Header;
        internal readonly string[] m_Fields;
        internal readonly List<Dictionary<string, string>> m_Rows = new List<Dictionary<string, string>>();

        internal FeatureClassFile(string dataStoreFolder, string className)
        {
            m_Path = Path.Combine(dataStoreFolder, className.Substring(className.IndexOf(':') + 1) + ".txt");
            if (!File.Exists(m_Path))
                throw new MgException("Classe di feature non trovata: " + className);
            string[] lines = File.ReadAllLines(m_Path);
            m_Header = lines[0];
            m_Fields = m_Header.Split('\t').Select(f => f.Split(':')[0]).ToArray();
            foreach (string line in lines.Skip(1).Where(l => l.Length > 0))
            {
                string[] values = line.Split('\t');
                m_Rows.Add(m_Fields.Select((f, i) => new { f, v = i < values.Length ? values[i] : "" }).ToDictionary(x => x.f, x => x.v));
            }
        }

        internal MgClassDefinition Definition { get { return new MgClassDefinition(m_Header); } }

        internal IEnumerable<Dictionary<string, string>> Select(MgFeatureQueryOptions options)
        {
            IEnumerable<Dictionary<string, string>> rows = m_Rows.Where(r => Matches(options == null ? null : options.m_Filter, r));
            if (options != null && options.m_SpatialGeometry != null)
                rows = rows.Where(r => r[options.m_SpatialProperty].Length > 0 && new WKTReader().Read(r[options.m_SpatialProperty]).Intersects(options.m_SpatialGeometry.m_Geom));
            return rows.ToList();
        }

        internal void Apply(MgFeatureCommand command)
        {
            if (command is MgInsertFeatures)
            {
                Dictionary<string, string> row = m_Fields.ToDictionary(f => f, f => "");
                foreach (MgProperty p in ((MgInsertFeatures)command).m_Values.m_Items)
                    row[p.Name] = p.Text;
                m_Rows.Add(row);
            }
            else if (command is MgUpdateFeatures)
            {
                foreach (Dictionary<string, string> row in m_Rows.Where(r => Matches(command.m_Filter, r)))
                    foreach (MgProperty p in ((MgUpdateFeatures)command).m_Values.m_Items)
                        row[p.Name] = p.Text;
            }
            else if (command is MgDeleteFeatures)
            {
                m_Rows.RemoveAll(r => Matches(command.m_Filter, r));
            }
        }

        internal void Save()
        {
            StringBuilder text = new StringBuilder(m_Header).Append('\n');
            foreach (Dictionary<string, string> row in m_Rows)
                text.Append(string.Join("\t", m_Fields.Select(f => row[f]))).Append('\n');
            File.WriteAllText(m_Path, text.ToString());
        }

        // True when the row satisfies every "F = 'v'" / "F in (...)" term of the filter.
        internal static bool Matches(string filter, Dictionary<string, string> row)
        {
            if (string.IsNullOrWhiteSpace(filter))
                return true;
            foreach (string term in Regex.Split(filter, @"\s+AND\s+", RegexOptions.IgnoreCase))
            {
                string t = term.Trim().Trim('(', ')', ' ');
                Match m = Regex.Match(t, @"^""?(\w+)""?\s*(=|in)\s*\(?(.*?)\)?$", RegexOptions.IgnoreCase);
                if (!m.Success || !row.ContainsKey(m.Groups[1].Value))
                    throw new MgException("Filtro non gestito: " + term);
                List<string> values = Regex.Matches(m.Groups[3].Value, @"'((?:[^']|'')*)'|([-\w.]+)").Cast<Match>()
                    .Select(v => v.Groups[1].Success ? v.Groups[1].Value.Replace("''", "'") : v.Groups[2].Value).ToList();
                if (!values.Contains(row[m.Groups[1].Value]))
                    return false;
            }
            return true;
        }
    }

    public class MgFeatureService : MgService
    {
        protected readonly string m_Folder;
        protected readonly MgResourceService m_Resources;
        protected MgFeatureService(string folder, MgResourceService resources) { m_Folder = folder; m_Resources = resources; }

        // The folder of the feature source's data store.
        internal string DataStoreFolder(MgResourceIdentifier featureSourceId)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(m_Resources.GetResourceContent(featureSourceId).ToString());
            XmlNode store = doc.SelectSingleNode("//Parameter[Name='DataStore']/Value");
            if (store == null)
                throw new MgException("La sorgente " + featureSourceId + " non ha un DataStore");
            return Path.Combine(m_Folder, "Data", store.InnerText);
        }

        internal FeatureClassFile Open(MgResourceIdentifier featureSourceId, string className)
        {
            return new FeatureClassFile(DataStoreFolder(featureSourceId), className);
        }

        public MgClassDefinition GetClassDefinition(MgResourceIdentifier resource, string schemaName, string className)
        {
            return Open(resource, className).Definition;
        }

        public MgStringCollection GetSchemas(MgResourceIdentifier resource)
        {
            DataStoreFolder(resource);
            return new MgStringCollection(new[] { "Default" });
        }

        public MgFeatureReader SelectFeatures(MgResourceIdentifier resource, string className, MgFeatureQueryOptions options)
        {
            return new MgFeatureReader(Open(resource, className).Select(options));
        }
    }
}
