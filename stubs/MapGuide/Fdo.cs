// Stand-in for FDO (OSGeo.FDO.*): the provider registry, connections to a data store (the folder Data/<DataStore> of the
// stand-in's folder, see Features.cs: opening fails when it is missing), the FDO exception, and the schema, geometry and
// XML writers the raster configuration is made with (the XML they write is the stand-in's own plain form).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace OSGeo.FDO.Common
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }
}

namespace OSGeo.FDO.Common.Io
{
    public class IoMemoryStream
    {
        internal readonly MemoryStream m_Stream = new MemoryStream();
        public long Length { get { return m_Stream.Length; } }
        public void Reset() { m_Stream.Position = 0; }
        public uint Read(byte[] buffer, uint count) { return (uint)m_Stream.Read(buffer, 0, (int)count); }
    }
}

namespace OSGeo.FDO.Common.Xml
{
    public class XmlWriter
    {
        internal readonly System.Xml.XmlWriter m_Writer;
        private readonly Io.IoMemoryStream m_Stream;
        public XmlWriter(Io.IoMemoryStream stream)
        {
            m_Stream = stream;
            m_Writer = System.Xml.XmlWriter.Create(stream.m_Stream, new System.Xml.XmlWriterSettings { Encoding = new UTF8Encoding(false) });
            m_Writer.WriteStartElement("fdo", "DataStore", "http://fdo.osgeo.org/schemas");
        }
        public void Close()
        {
            m_Writer.WriteEndElement();
            m_Writer.Flush();
        }
    }
}

namespace OSGeo.FDO.Xml
{
    public class XmlSpatialContextWriter
    {
        private readonly Common.Xml.XmlWriter m_Writer;
        public XmlSpatialContextWriter(Common.Xml.XmlWriter writer) { m_Writer = writer; }
        public string Name { get; set; }
        public byte[] Extent { get; set; }
        public void WriteSpatialContext()
        {
            m_Writer.m_Writer.WriteStartElement("SpatialContext");
            m_Writer.m_Writer.WriteElementString("Name", Name);
            m_Writer.m_Writer.WriteElementString("Extent", new WKTWriter().Write(new WKBReader().Read(Extent)));
            m_Writer.m_Writer.WriteEndElement();
        }
    }
}

namespace OSGeo.FDO.Geometry
{
    public enum GeometricType { GeometricType_Point = 1, GeometricType_Curve = 2, GeometricType_Surface = 4 }

    public interface IEnvelope { }
    public interface IGeometry { }

    internal class FgfEnvelope : IEnvelope { internal Envelope m_Env; }
    internal class FgfGeometry : IGeometry { internal NetTopologySuite.Geometries.Geometry m_Geom; }

    public class FgfGeometryFactory
    {
        private static readonly GeometryFactory s_Factory = new GeometryFactory();
        public IEnvelope CreateEnvelopeXY(double minX, double minY, double maxX, double maxY) { return new FgfEnvelope { m_Env = new Envelope(minX, maxX, minY, maxY) }; }
        public IGeometry CreateGeometry(IEnvelope envelope) { return new FgfGeometry { m_Geom = s_Factory.ToGeometry(((FgfEnvelope)envelope).m_Env) }; }
        public byte[] GetFgf(IGeometry geometry) { return new WKBWriter().Write(((FgfGeometry)geometry).m_Geom); }
    }
}

namespace OSGeo.FDO.Schema
{
    public enum DataType { DataType_String }

    public abstract class PropertyDefinition
    {
        public string Name { get; set; }
        public bool Nullable { get; set; }
        internal abstract string Describe();
    }

    public class DataPropertyDefinition : PropertyDefinition
    {
        public DataPropertyDefinition(string name, string description) { Name = name; }
        public DataType DataType { get; set; }
        public int Length { get; set; }
        internal override string Describe() { return DataType + "(" + Length + ")"; }
    }

    public class RasterPropertyDefinition : PropertyDefinition
    {
        public int DefaultImageXSize { get; set; }
        public int DefaultImageYSize { get; set; }
        public string SpatialContextAssociation { get; set; }
        internal override string Describe() { return "Raster " + DefaultImageXSize + "x" + DefaultImageYSize + " " + SpatialContextAssociation; }
    }

    public class PropertyDefinitionCollection : List<PropertyDefinition> { }
    public class DataPropertyDefinitionCollection : List<DataPropertyDefinition> { }

    public abstract class ClassDefinition
    {
        public string Name { get; set; }
        public PropertyDefinitionCollection Properties { get; } = new PropertyDefinitionCollection();
        public DataPropertyDefinitionCollection IdentityProperties { get; } = new DataPropertyDefinitionCollection();
    }

    public class FeatureClass : ClassDefinition { }

    public class ClassCollection : List<ClassDefinition> { }

    public class FeatureSchema
    {
        private readonly string m_Name;
        public FeatureSchema(string name, string description) { m_Name = name; }
        public ClassCollection Classes { get; } = new ClassCollection();
        public void WriteXml(Common.Xml.XmlWriter writer)
        {
            writer.m_Writer.WriteStartElement("Schema");
            writer.m_Writer.WriteAttributeString("name", m_Name);
            foreach (ClassDefinition cls in Classes)
            {
                writer.m_Writer.WriteStartElement("Class");
                writer.m_Writer.WriteAttributeString("name", cls.Name);
                foreach (PropertyDefinition p in cls.Properties)
                {
                    writer.m_Writer.WriteStartElement("Property");
                    writer.m_Writer.WriteAttributeString("name", p.Name);
                    writer.m_Writer.WriteAttributeString("identity", cls.IdentityProperties.Contains(p).ToString());
                    writer.m_Writer.WriteString(p.Describe());
                    writer.m_Writer.WriteEndElement();
                }
                writer.m_Writer.WriteEndElement();
            }
            writer.m_Writer.WriteEndElement();
        }
    }
}

namespace OSGeo.FDO.Connections
{
    public enum ConnectionState { ConnectionState_Closed, ConnectionState_Open }

    public class ConnectionPropertyDictionary
    {
        internal readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();
        public void SetProperty(string name, string value) { m_Values[name] = value; }
    }

    public interface IConnectionInfo
    {
        ConnectionPropertyDictionary ConnectionProperties { get; }
    }

    public interface IConnection
    {
        IConnectionInfo ConnectionInfo { get; }
        ConnectionState ConnectionState { get; }
        ConnectionState Open();
        void Close();
    }

    // A connection to a data store of the stand-in's folder.
    internal class DataStoreConnection : IConnection, IConnectionInfo
    {
        private readonly string m_Folder;
        internal DataStoreConnection(string folder) { m_Folder = folder; }
        public IConnectionInfo ConnectionInfo { get { return this; } }
        public ConnectionPropertyDictionary ConnectionProperties { get; } = new ConnectionPropertyDictionary();
        public ConnectionState ConnectionState { get; private set; } = ConnectionState.ConnectionState_Closed;

        public ConnectionState Open()
        {
            string store;
            ConnectionProperties.m_Values.TryGetValue("DataStore", out store);
            if (string.IsNullOrEmpty(store) || !Directory.Exists(Path.Combine(m_Folder, "Data", store)))
                throw new Common.Exception(string.Format("Data store '{0}' non trovato", store));
            return ConnectionState = ConnectionState.ConnectionState_Open;
        }

        public void Close() { ConnectionState = ConnectionState.ConnectionState_Closed; }
    }
}

namespace OSGeo.FDO.Connections.Capabilities
{
    // Present so that the namespace the code names in a using line exists.
    public enum ThreadCapability { ThreadCapability_SingleThreaded }
}

namespace OSGeo.FDO.Commands.Select
{
    // Present so that the namespace the code names in a using line exists.
    public enum OrderingOption { OrderingOption_Ascending }
}

namespace OSGeo.FDO.Expression
{
    // Present so that the namespace the code names in a using line exists.
    public enum ExpressionType { ExpressionType_Identifier }
}

namespace OSGeo.FDO.Filter
{
    // Present so that the namespace the code names in a using line exists.
    public enum SpatialOperations { SpatialOperations_Intersects = 2 }
}

namespace OSGeo.FDO.Spatial
{
    // Present so that the namespace the code names in a using line exists.
    public enum SpatialGeometryValidity { SpatialGeometryValidity_None }
}

namespace OSGeo.FDO.ClientServices
{
    using OSGeo.FDO.Connections;

    public class Provider
    {
        internal Provider(string name) { Name = name; }
        public string Name { get; }
    }

    public class ProviderCollection : List<Provider> { }

    public class ProviderRegistry
    {
        public ProviderCollection GetProviders()
        {
            ProviderCollection providers = new ProviderCollection();
            providers.AddRange(new[] { "OSGeo.SQLServerSpatial.4.2", "OSGeo.PostgreSQL.4.2", "OSGeo.SDF.4.2", "OSGeo.SHP.4.2", "Autodesk.Raster.4.2" }.Select(n => new Provider(n)));
            return providers;
        }
    }

    public class ProviderNameTokens
    {
        private readonly string[] m_Tokens;
        public ProviderNameTokens(string name) { m_Tokens = name.Split('.'); }
        public string GetLocalName() { return m_Tokens.Length > 1 ? m_Tokens[1] : m_Tokens[0]; }
    }

    public class ConnectionManager
    {
        // A connection to a data store of the stand-in's folder, for a provider of the registry.
        public IConnection CreateConnection(string providerName)
        {
            if (providerName == null || !new ProviderRegistry().GetProviders().Any(p => p.Name == providerName))
                throw new Common.Exception("Provider FDO non registrato: " + providerName);
            return new DataStoreConnection(Autodesk.Gis.Map.Platform.AcMapServiceFactory.Folder);
        }
    }

    public static class FeatureAccessManager
    {
        public static ProviderRegistry GetProviderRegistry() { return new ProviderRegistry(); }
        public static ConnectionManager GetConnectionManager() { return new ConnectionManager(); }
    }
}
