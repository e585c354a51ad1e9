/*
 * Supporting types for the bridge between maps and FDO feature sources: an XML-serializable
 * dictionary, selection filter definitions that compile into AutoCAD DXF selection filters, and a
 * helper class. Utility maps geometry codes and provider names between the app's strings, the
 * ESpatialProvider enum and the installed FDO provider registry. It builds MapGuide resource
 * identifiers under a fixed library and prefix, serializes feature source definitions to XML,
 * builds raster configuration bytes, and strips source-specific parts from layer definition XML.
 * SelectionFilterDefinition relies on Utility.GetGeomType, so the codes there and the switch in
 * GetTypedValue must stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Gis.Map.Platform;
using OSGeo.FDO.ClientServices;
using OSGeo.FDO.Common.Io;
using OSGeo.FDO.Geometry;
using OSGeo.FDO.Schema;
using OSGeo.MapGuide;
using OSGeo.MapGuide.Schema.FeatureSource;

namespace FDO_Com
{
    /// <summary>
    /// A Dictionary that XmlSerializer can read and write. Each entry becomes an item element
    /// holding a key element and a value element, each serialized with its own XmlSerializer for
    /// TKey and TValue.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, IXmlSerializable
    {

        ///#region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // No schema is supplied; serialization relies only on ReadXml and WriteXml.
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // The emptiness flag must be read before Read moves past the start tag. An empty
            // element such as <dictionary/> has no end tag, so returning here avoids reading past
            // it.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            // Loops item by item until the container's end tag. The reader must sit on an item
            // element each time, or ReadStartElement throws.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add throws on a duplicate key, so a document that repeats a key fails to load
                // instead of keeping one entry.
                this.Add(key, value);

                reader.ReadEndElement();
                // MoveToContent skips whitespace between items so the loop test sees either the
                // next item or the end tag.
                reader.MoveToContent();
            }
            // Consumes the container's end tag, leaving the reader just after the dictionary
            // element.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the items; the container element's start and end are written by the
        /// serializer that calls this. Items appear in the dictionary's key enumeration order.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

        ///#endregion
    }

    /// <summary>
    /// Holds a style string and a symbol string; the constructor only stores both.
    /// </summary>
    public class Hatch
    {
        public string style;
        public string symbol;

        public Hatch(string style, string symbol)
        {
            this.style = style;
            this.symbol = symbol;
        }
    }

    /// <summary>
    /// COM-visible list of filter definitions, exposed only through ISelectionFilterDefinitions
    /// because ClassInterfaceType.None generates no class interface. Entries come from the Add
    /// overloads, AddSpatial and AddPoint, and GetTypedValue compiles them all into one selection
    /// filter.
    /// </summary>
    [ComVisible(true)]
    [Guid("38592452-C56E-4569-84B4-EF8E3CAF8991")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SelectionFilterDefinitions : List<SelectionFilterDefinition>, ISelectionFilterDefinitions
    {
        public bool m_bContainsSpatial = true;
        /// <summary>
        /// Spatial sources keyed by sCode; only AddSpatial fills this.
        /// </summary>
        public Dictionary<string, MapComSource> m_SpatialLayers = new Dictionary<string,MapComSource>();

        public SelectionFilterDefinitions() : base()
        {
            
        }

        /// <summary>
        /// A null array yields an empty list; otherwise elements are appended in array order.
        /// </summary>
        public SelectionFilterDefinitions(SelectionFilterDefinition[] src) : base()
        {
            if (null == src)
                return;
            for (int i=0; i<src.Length; ++i)
                base.Add(src[i]);
        }

        public void Add(string geomType, bool allowSimpleLines, string[] layerNames, string[] blockNames)
        {
            base.Add(new SelectionFilterDefinition(geomType, allowSimpleLines, layerNames, blockNames));
        }

        /// <summary>
        /// Shorthand that keeps simple LINE entities out of polyline filters.
        /// </summary>
        public void Add(string geomType, string[] layerNames, string[] blockNames)
        {
            this.Add(geomType, false, layerNames, blockNames);
        }

        /// <summary>
        /// The dictionary entry is added first, so a second source with the same sCode throws there
        /// and the list is left unchanged.
        /// </summary>
        public void AddSpatial(MapComSource src)
        {
            m_SpatialLayers.Add(src.sCode, src);
            base.Add(new SelectionFilterDefinition(src));
        }

        public void AddPoint(string[] layerNames)
        {
            // _POINT maps to geometry type -1, which GetTypedValue turns into plain POINT
            // entities, not block inserts.
            base.Add(new SelectionFilterDefinition("_POINT", false, layerNames, null));
        }

        /// <summary>
        /// Builds a DXF filter of the form &lt;or, one &lt;and ... and&gt; group per definition,
        /// optional MAPBULKFEATURE, or&gt;. In each group the entity type comes from m_geomType,
        /// and names are joined with commas into one LayerName value and one BlockName value.
        /// Returns null for an empty list, and an empty array when no definition produced any
        /// entries.
        /// </summary>
        public TypedValue[] GetTypedValue()
        {
            if (0 == this.Count)
                return null;
            //_POINT, LINE+LWPOLYLINE+POLYLINE, POLYLINE+LWPOLYLINE, INSERT, POLYLINE+MPOLYLINE"
            bool bCheckSpatial = false;
            List<TypedValue> complete = new List<TypedValue>();
            // Example: Add("PL", new[]{"A","B"}, null) gives <or, <and, Start=LWPOLYLINE,POLYLINE,
            // LayerName=A,B, and>, or>. Adding Add("MPG", null, null) appends <and,
            // Start=MPOLYGON, and>, then Start=MAPBULKFEATURE before or>, because that definition
            // has no names.
            foreach (SelectionFilterDefinition filter in this)
            {
                List<TypedValue> part = new List<TypedValue>();
                bool bSpatialConstraints = false;
                string sLayers = "";
                string sBlocks = "";
                foreach (string sName in filter.m_layerNames)
                {
                    if (sLayers.Length > 0)
                        sLayers += ",";
                    sLayers += sName;
                }
                foreach (string sName in filter.m_blockNames)
                {
                    if (sBlocks.Length > 0)
                        sBlocks += ",";
                    sBlocks += sName;
                }
                // A definition with no names restricts only by geometry, as one built by
                // AddSpatial does; this marks it as a spatial constraint.
                if (0 == (sLayers.Length + sBlocks.Length))
                    bSpatialConstraints = true;

                if (-1 == filter.m_geomType)
                {
                    part.Add(new TypedValue((int)DxfCode.Start, "POINT"));
                }
                else if (1 == filter.m_geomType)
                {//Point Block
                    part.Add(new TypedValue((int)DxfCode.Start, "INSERT"));
                }
                else if (2 == filter.m_geomType)
                {
                    part.Add(new TypedValue((int)DxfCode.Start, filter.m_allowSimpleLines ? "LINE,LWPOLYLINE,POLYLINE" : "LWPOLYLINE,POLYLINE"));
                }
                else if (4 == filter.m_geomType)
                {//Polygon
                    part.Add(new TypedValue((int)DxfCode.Start, "MPOLYGON"));
                }
                else
                {//Unknown -- missed Spatial geometry
                    // Unknown type 0 adds no Start entry and cancels the spatial flag, so such a
                    // definition contributes only its names, or nothing at all.
                    bSpatialConstraints = false;
                }
                if (sLayers.Length > 0)
                    part.Add(new TypedValue((int)DxfCode.LayerName, sLayers));
                if (sBlocks.Length > 0)
                    part.Add(new TypedValue((int)DxfCode.BlockName, sBlocks));
                // A definition that produced nothing is skipped entirely rather than emitting an
                // empty <and group.
                if (part.Count > 0)
                {
                    part.Insert(0, new TypedValue((int)DxfCode.Operator, "<and"));
                    complete.AddRange(part);
                    complete.Add(new TypedValue((int)DxfCode.Operator, "and>"));
                }
                bCheckSpatial |= bSpatialConstraints;
            }
            // MAPBULKFEATURE is added outside any and-group, so it matches whatever the layer or
            // block names are.
            if (bCheckSpatial)
            {//add OR for bulk features
                complete.Add(new TypedValue((int)DxfCode.Start, "MAPBULKFEATURE"));
            }
            if (complete.Count > 0)
            {
                complete.Insert(0, new TypedValue((int)DxfCode.Operator, "<or"));
                complete.Add(new TypedValue((int)DxfCode.Operator, "or>"));
            }
            return complete.ToArray();
        }
    }

    /// <summary>
    /// One filter entry. It holds a geometry number from Utility.GetGeomType, layer and block name
    /// lists (never null, possibly empty), an optional spatial source, and whether simple LINE
    /// entities count as polylines.
    /// </summary>
    public class SelectionFilterDefinition
    {
        public int m_geomType;
        public List<string> m_layerNames = new List<string>();
        public List<string> m_blockNames = new List<string>();
        public MapComSource m_spatialSource;
        public bool m_allowSimpleLines;

        public SelectionFilterDefinition(string geomType, bool allowSimpleLines, string[] layerNames, string[] blockNames)
        {
            // Unrecognised codes become 0, which GetTypedValue treats as no geometry constraint.
            m_geomType = Utility.GetGeomType(geomType);
            m_allowSimpleLines = allowSimpleLines;
            // Null name arrays leave the lists empty. Names are copied into this object's own
            // lists, so later changes to the caller's array have no effect here.
            if (null != layerNames)
            {
                foreach (string sName in layerNames)
                    m_layerNames.Add(sName);
            }
            if (null != blockNames)
            {
                foreach (string sName in blockNames)
                    m_blockNames.Add(sName);
            }
        }

        /// <summary>
        /// A spatial definition keeps empty name lists and m_allowSimpleLines false, which makes
        /// GetTypedValue treat it as a spatial constraint.
        /// </summary>
        public SelectionFilterDefinition(MapComSource source)
        {
            m_spatialSource = source;
            m_geomType = Utility.GetGeomType(source.GetGeomType());
        }
    }

    /// <summary>
    /// Holds only constants and static helpers and keeps no state between calls.
    /// </summary>
    class Utility
    {
        public const string m_SqlServerSchema = "dbo";
        public const string m_PostGISSchema = "public";

        /// <summary>
        /// Returns the default database schema name for SQL Server or PostgreSQL, and an empty
        /// string for every other provider.
        /// </summary>
        public static string GetFDOSchema(ESpatialProvider provider)
        {
            string schema = string.Empty;
            switch (provider)
            {
                case ESpatialProvider.SQLServer:
                    schema = m_SqlServerSchema;
                    break;
                case ESpatialProvider.PostgreSQL:
                    schema = m_PostGISSchema;
                    break;
            }
            return schema;
        }

        public const string m_DefaultLibrary = "Library";
        public const string m_DefaultPrefix = "IXRARIX";
        public const string m_MDBVPolygon = "POL";
        public const string m_MDBVMPolygon = "MPG";
        public const string m_MDBVPolygonTop = "PG";
        public const string m_MDBVPolyline = "PL";
        public const string m_MDBVPoint = "BLK";
        public const string m_MDBVInternalPoint = "_POINT";

        /// <summary>
        /// Collapses the app's geometry codes into the numbers GetTypedValue switches on: _POINT
        /// gives -1, BLK gives 1, PL gives 2, the three polygon codes give 4, and anything else,
        /// null included, gives 0.
        /// </summary>
        public static int GetGeomType(string geomType)
        {
            switch (geomType)
            {
                case Utility.m_MDBVInternalPoint:
                    return -1;
                case Utility.m_MDBVPoint:
                    return 1;
                case Utility.m_MDBVPolyline:
                    return 2;
                case Utility.m_MDBVPolygon:
                case Utility.m_MDBVMPolygon:
                case Utility.m_MDBVPolygonTop:
                    return 4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the two database provider names. Anything else, including
        /// the SHP, SDF and Raster names GetProvider uses, maps to Unknown.
        /// </summary>
        public static ESpatialProvider GetProviderEnum(string sProvider)
        {
            if ("SQLServerSpatial" == sProvider)
            {
                return ESpatialProvider.SQLServer;
            }
            else if ("PostgreSQL" == sProvider)
            {
                return ESpatialProvider.PostgreSQL;
            }
            return ESpatialProvider.Unknown;
        }

        /// <summary>
        /// Maps the enum to a provider local name, then scans the installed FDO provider registry
        /// for a provider whose local-name token equals it, returning that full registered name.
        /// Returns null when nothing matches; GetResourceDefinition checks for this.
        /// </summary>
        public static string GetProvider(ESpatialProvider providerType)
        {
            string provider = string.Empty;
            switch (providerType)
            {
                case ESpatialProvider.SQLServer:
                    provider = "SQLServerSpatial";
                    break;
                case ESpatialProvider.PostgreSQL:
                    provider = "PostgreSQL";
                    break;
                case ESpatialProvider.Raster:
                    provider = "Raster";
                    break;
                case ESpatialProvider.SDF:
                    provider = "SDF";
                    break;
                case ESpatialProvider.SHP:
                    provider = "SHP";
                    break;
            }
            foreach (Provider p in FeatureAccessManager.GetProviderRegistry().GetProviders())
            {
                if (new ProviderNameTokens(p.Name).GetLocalName() == provider)
                    return p.Name;
            }
            return null;
        }

        public static MgResourceIdentifier GetSourceID(string name)
        {
            return new MgResourceIdentifier(string.Format("{0}://{1}_{2}.{3}", m_DefaultLibrary, m_DefaultPrefix, name.ToLower(), "FeatureSource"));
        }

        /// <summary>
        /// True for any identifier under the shared prefix, so layer definitions from
        /// ObtainLayerIdentifier match too, not only feature sources.
        /// </summary>
        public static bool IsInternalID(string featureSourceId)
        {
            return featureSourceId.StartsWith(string.Format("{0}://{1}", m_DefaultLibrary, m_DefaultPrefix));
        }

        public static MgResourceIdentifier ObtainLayerIdentifier(MapComLayer layer)
        {
            if (layer == null)
                return null;
            return new MgResourceIdentifier(string.Format("{0}://{1}_{2}_{3}_{4}.{5}", Utility.m_DefaultLibrary, Utility.m_DefaultPrefix, layer.sMap, layer.Source.sCode, layer.iPrCode, "LayerDefinition"));
        }

        public static bool IsLayerDefined(MgResourceService rs, MapComLayer layer)
        {
            if (null == layer)
                return false;
            return rs.ResourceExists(ObtainLayerIdentifier(layer));
        }

        /// <summary>
        /// Looks the map up by name in the platform map collection and returns null when that map
        /// is not present. Otherwise it searches the map's layers for the identifier
        /// ObtainLayerIdentifier computes for this layer.
        /// </summary>
        public static AcMapLayer GetLayerById(MapComLayer layer)
        {
            AcMapMapCollection maps = FDO_Com.MapService.GetMaps();
            if (!maps.Contains(layer.sMap))
                return null;
            return GetLayerById(maps.GetItem(layer.sMap).GetLayers(), ObtainLayerIdentifier(layer));
        }

        /// <summary>
        /// Matches by reference or by identical string form, because separate MgResourceIdentifier
        /// objects for the same resource are different instances. Returns the first match cast to
        /// AcMapLayer, or null.
        /// </summary>
        public static AcMapLayer GetLayerById(MgLayerCollection layers, MgResourceIdentifier layerId)
        {
            for (int i = 0; i < layers.Count; i++)
            {
                MgResourceIdentifier layerDefinition = layers.GetItem(i).GetLayerDefinition();
                if (layerDefinition == layerId
                    || (layerDefinition != null && layerId != null && layerDefinition.ToString() == layerId.ToString()))
                    return layers.GetItem(i) as AcMapLayer;
            }
            return null;
        }

        /// <summary>
        /// Serializes a FeatureSource definition holding the resolved provider name and the
        /// Password, Service, Username and DataStore parameters. If serialization throws, the
        /// message is shown in a message box and an empty string is returned.
        /// </summary>
        public static string GetConnectionDef(ESpatialProvider provider, string service, string user, string password, string datastore)
        {
            FeatureSourceType feat_source = new FeatureSourceType();
            feat_source.Provider = (Utility.GetProvider(provider));
            NameValuePairType np;
            List<NameValuePairType> list = new List<NameValuePairType>();
            np = new NameValuePairType(); np.Name = "Password"; np.Value = password; list.Add(np);
            np = new NameValuePairType(); np.Name = "Service"; np.Value = service; list.Add(np);
            np = new NameValuePairType(); np.Name = "Username"; np.Value = user; list.Add(np);
            np = new NameValuePairType(); np.Name = "DataStore"; np.Value = datastore; list.Add(np);
            feat_source.Parameter = list.ToArray();
            string ret = "";
            try
            {
                using (StringWriter writer = new StringWriter())
                {
                    XmlSerializer xmlser = new XmlSerializer(feat_source.GetType());
                    xmlser.Serialize(writer, feat_source);
                    ret = writer.ToString();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// For SHP, DefaultFileLocation is set to name; for SDF, File is set to name and ReadOnly
        /// to True or False. Returns null if the required provider is not registered. Any other
        /// type serializes a definition with no provider and no parameters.
        /// </summary>
        public static string GetResourceDefinition(EMDBProvider type, string name, bool readOnly)
        {
            string ret;
            FeatureSourceType feat_source = new FeatureSourceType();
            NameValuePairType np;
            List<NameValuePairType> list = new List<NameValuePairType>();
            if (type == EMDBProvider.fdoSHP)
            {
                string provider = Utility.GetProvider(ESpatialProvider.SHP);
                if (null == provider)
                    return null;
                feat_source.Provider = provider;
                np = new NameValuePairType();
                np.Name = "DefaultFileLocation";
                np.Value = name;
                list.Add(np);
                feat_source.Parameter = list.ToArray();
            }
            else if (type == EMDBProvider.fdoSDF)
            {
                string provider = Utility.GetProvider(ESpatialProvider.SDF);
                if (null == provider)
                    return null;
                feat_source.Provider = provider;
                np = new NameValuePairType();
                np.Name = "File";
                np.Value = name;
                list.Add(np);
                np = new NameValuePairType();
                np.Name = "ReadOnly";
                np.Value = readOnly.ToString();
                list.Add(np);
                feat_source.Parameter = list.ToArray();
            }
            using (StringWriter writer = new StringWriter())
            {
                XmlSerializer xmlser = new XmlSerializer(feat_source.GetType());
                xmlser.Serialize(writer, feat_source);
                ret = writer.ToString();
            }
            return ret;
        }

        public static string GetRasterDefinition(string fullName, string name)
        {
            FeatureSourceType type = new FeatureSourceType();
            type.Provider = Utility.GetProvider(ESpatialProvider.Raster);
            NameValuePairType np = new NameValuePairType();
            np.Name = "DefaultRasterFileLocation";
            np.Value = fullName;
            type.Parameter = new NameValuePairType[] { np };
            type.ConfigurationDocument = "config://"+name;
            type.LongTransaction = "";
            using (StringWriter writer = new StringWriter())
            {
                XmlSerializer xmlser = new XmlSerializer(type.GetType());
                xmlser.Serialize(writer, type);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Builds a raster feature class. It has a non-null string identity Id of length 256 and a
        /// non-null raster property Image with a default size of 256 by 256, tied to the given
        /// spatial context name. Id is added to both the property list and the identity list.
        /// </summary>
        static ClassDefinition CreateRasterClass(string className, string spatialContextAssociation)
        {
            ClassDefinition rasterClass = new FeatureClass();
            rasterClass.Name = className;
            DataPropertyDefinition idProp = new DataPropertyDefinition("Id", "");
            idProp.DataType = OSGeo.FDO.Schema.DataType.DataType_String;
            idProp.Length = 256;
            idProp.Nullable = false;
            RasterPropertyDefinition rasterProp = new RasterPropertyDefinition();
            rasterProp.Name = "Image";
            rasterProp.DefaultImageXSize = 256;
            rasterProp.DefaultImageYSize = 256;
            rasterProp.Nullable = false;
            rasterProp.SpatialContextAssociation = spatialContextAssociation;
            DataPropertyDefinitionCollection idProps = rasterClass.IdentityProperties;
            PropertyDefinitionCollection props = rasterClass.Properties;
            // set schemas
            props.Add(idProp);
            idProps.Add(idProp);
            props.Add(rasterProp);
            return rasterClass;
        }

        /// <summary>
        /// Writes an FDO XML configuration document into memory. First comes a spatial context
        /// named by the LL coordinate system's code, whose extent is that system's full bounds.
        /// Then comes a schema Raster holding one class named FileName, bound to the LL context.
        /// Returns null if building or writing the schema throws.
        /// </summary>
        public static byte[] CreateRasterConfig(string FileName)
        {
            string csCode = "LL";
            MgCoordinateSystem cord = new MgCoordinateSystemFactory().CreateFromCode(csCode);
            IoMemoryStream ms = new IoMemoryStream();
            OSGeo.FDO.Common.Xml.XmlWriter writer = new OSGeo.FDO.Common.Xml.XmlWriter(ms);
            OSGeo.FDO.Xml.XmlSpatialContextWriter ctxWriter = new OSGeo.FDO.Xml.XmlSpatialContextWriter(writer)
            { Name = cord.CsCode };
            MgEnvelope env = new MgEnvelope(cord.MinX, cord.MinY, cord.MaxX, cord.MaxY);
            FgfGeometryFactory gf = new FgfGeometryFactory();
            // The extent is passed to the spatial context writer as FGF bytes built from the
            // coordinate system's corner coordinates.
            IEnvelope geomExtents = gf.CreateEnvelopeXY(env.LowerLeftCoordinate.X, env.LowerLeftCoordinate.Y, env.UpperRightCoordinate.X, env.UpperRightCoordinate.Y);
            IGeometry geom = gf.CreateGeometry(geomExtents);
            byte[] geomData = gf.GetFgf(geom);
            ctxWriter.Extent = geomData;
            ctxWriter.WriteSpatialContext();
            byte[] a_buffer = null;
            try
            {
                FeatureSchema schema = new FeatureSchema("Raster", "");
                ClassDefinition cls = CreateRasterClass(FileName, csCode);
                schema.Classes.Add(cls);
                // Write the schema out to the writer.
                schema.WriteXml(writer);
            }
            catch (System.Exception)
            {
                return null;
            }
            // The writer is closed before the stream is read, so the written XML is complete in
            // the stream.
            writer.Close();

            // Rewinds, copies the whole stream into the array, then rewinds again so the stream is
            // back at its start.
            ms.Reset();
            a_buffer = new byte[ms.Length];
            ms.Read(a_buffer, (uint)a_buffer.Length);
            ms.Reset();
            return a_buffer;
        }

        /// <summary>
        /// Returns the UTF-8 bytes of the string, with no byte order mark, by encoding to UTF-16
        /// and converting.
        /// </summary>
        public static byte[] StringToBytes(string buffer)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(buffer);
            return Encoding.Convert(Encoding.Unicode, Encoding.UTF8, bytes);
        }

        /// <summary>
        /// Blanks the first ResourceId and the first FeatureName so the result no longer names a
        /// particular source, then strips the custom filter. Returns an empty string for empty
        /// input, unparsable XML, or a document missing either element; the failed lookup is
        /// caught.
        /// </summary>
        public static string GetNormalizedLayerXML(string layerXML, string sCustomFilter, string sFilterFieldName)
        {
            if (layerXML == "")
                return "";
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(layerXML);
                doc.GetElementsByTagName("ResourceId")[0].InnerText = "";
                doc.GetElementsByTagName("FeatureName")[0].InnerText = "";
            }
            catch
            {
                return "";
            }

            XmlNode vldNode = doc.SelectSingleNode("LayerDefinition/VectorLayerDefinition");
            if (vldNode != null && sCustomFilter != null && sCustomFilter != "")
            {
                // sFilterFieldName is evaluated as an XPath relative to VectorLayerDefinition.
                XmlNode filterNode = vldNode.SelectSingleNode(sFilterFieldName);
                if (filterNode != null)
                {
                    string sFilter = filterNode.InnerText;
                    string value = " AND ( " + sCustomFilter + " )";
                    // Example: the filter A=1 AND ( B=2 ) with custom filter B=2 becomes A=1. If
                    // the text lacks that exact AND wrapper, the whole filter element is removed
                    // instead.
                    if (sFilter.Contains(value))
                    {
                        filterNode.InnerText = sFilter.Replace(value, "");
                    }
                    else
                    {
                        vldNode.RemoveChild(filterNode);
                    }
                }
            }
            return doc.OuterXml.ToString();
        }


        /// <summary>
        /// True for the three polygon codes POL, MPG and PG, the same set that GetGeomType maps to
        /// 4.
        /// </summary>
        public static bool IsGeomPolyg(MapComSource src)
        {
            return (src.sGeomType == Utility.m_MDBVPolygon
                || src.sGeomType == Utility.m_MDBVMPolygon
            || src.sGeomType == Utility.m_MDBVPolygonTop);
        }

        /// <summary>
        /// Gets the FDO connection for the resource from the feature service and compares its state
        /// with Closed. Any other state, such as open, counts as not closed.
        /// </summary>
        public static bool IsConnClosed(AcMapFeatureService fs, MgResourceIdentifier resId)
        {
            return fs.GetFdoConnection(resId).ConnectionState == OSGeo.FDO.Connections.ConnectionState.ConnectionState_Closed;
        }
        public static bool IsConnClosed(AcMapFeatureService fs, string resId)
        {
            return IsConnClosed(fs, new MgResourceIdentifier(resId));
        }
    }

    /// <summary>
    /// Storage kinds; GetResourceDefinition builds definitions only for fdoSHP and fdoSDF.
    /// </summary>
    public enum EMDBProvider
    {
        fdoNone = 0,
        fdoSpatial = 1,
        fdoSHP = 2,
        fdoSDF = 3,
        fdoRaster = 4,
        fdoExternalDB = 5,
    }
    /// <summary>
    /// Provider kinds that GetProvider resolves to registry names. Only SQLServer and PostgreSQL
    /// come back from GetProviderEnum and have a schema name in GetFDOSchema.
    /// </summary>
    public enum ESpatialProvider
    {
        Unknown = 0,
        SQLServer = 1,
        SHP = 2,
        SDF = 3,
        Raster = 4,
        PostgreSQL = 5
    }
}
