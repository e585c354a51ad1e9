/*
 * Bridges COM callers to AutoCAD Map 3D. It loads database, SDF/SHP and raster data into named
 * maps, then finds, highlights, locks, edits and measures single features by class code and key
 * value. Init must run first: it stores the provider and credentials and the FeatureData catalogue
 * that nearly every other method reads. A layer goes from a MapComLayer record to a
 * layer-definition XML written to the resource service, then to an AcMapLayer created from that
 * resource and placed in a map and group. Feature edits send lock, insert, update or delete
 * commands and save the changes inside a document lock and transaction. Map events reapply stored
 * coordinate systems, zoom to visible extents and undo changes on non-editable layers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Gis.Map.Platform;
using OSGeo.MapGuide;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DisplayManagementService = Autodesk.Gis.Map.Platform.Interop.AcMapDisplayManagementService;
using FeatureEntityService = Autodesk.Gis.Map.Platform.Interop.AcMapFeatureEntityService;
using MessageBox = System.Windows.Forms.MessageBox;

namespace FDO_Com
{
    /// <summary>
    /// ClassInterfaceType.None exposes only the IFDO_Com members to COM clients, not an
    /// automatically generated class interface, so the public surface is whatever that interface
    /// declares.
    /// </summary>
    [ComVisible(true)]
    [Guid("387E288F-2CAD-41ad-9225-8F0ED35F3808")]
    [ClassInterface(ClassInterfaceType.None)]
    public class FDO_Com : IFDO_Com
    {
        /// <summary>
        /// Layer and source catalogue handed over by Init; lookups by class code, map name or
        /// definition id all go through it, so those calls need Init to have run.
        /// </summary>
        private FeatureData m_featureData;
        /// <summary>
        /// Provider of the main database as set by Init; the main-source paths in Connect,
        /// SetLayerVisible, SetLayerXML and GetResourceAndProvider use it to choose the FDO schema
        /// name.
        /// </summary>
        private ESpatialProvider m_cProvider;
        /// <summary>
        /// Main database settings kept by Init; CreateConnection retests these whenever the feature
        /// source resource already exists, and ExportToMapGuide reuses the user and password when
        /// they are non-empty.
        /// </summary>
        private string m_cService;
        private string m_cDbName;
        private string m_cUser;
        private string m_cPassword;
        /// <summary>
        /// Set by ExportToMapGuide; until then GetBasicLayout and GetFlexibleLayout return an empty
        /// string.
        /// </summary>
        private Exporter m_exporter;
        /// <summary>
        /// When true the feature-change handlers leave pending edits alone; when false they discard
        /// edits on layers whose source is not editable.
        /// </summary>
        private bool m_bEditMode;
        /// <summary>
        /// Map name to coordinate-system code, filled by SetMapReferenceSystem and read by
        /// MapChanged; Init swaps in an empty table.
        /// </summary>
        private Hashtable m_lsRefSystems = new Hashtable();

        /// <summary>
        /// XPath that matches a VectorLayerDefinition element at any depth; the Filter child name
        /// below is appended to it to reach the layer filter.
        /// </summary>
        private static string sLayerDefaultPath = "descendant::*[name(.) ='VectorLayerDefinition']";
        private static string sFilterFieldName = "Filter";

        /// <summary>
        /// Hooks the map-management events of the working database: MapAdded attaches
        /// feature-change handlers to each new map, MapBecameCurrent reapplies a stored coordinate
        /// system and zooms, MapRemoved drops that map's records from the catalogue.
        /// </summary>
        public FDO_Com()
        {
            MapService.MapAdded += MapAdded;
            MapService.MapBecameCurrent += MapChanged;
            MapService.MapRemoved += service_MapRemoved;
        }

        public static AcMapMapManagementService MapService
        {
            // Looked up anew on each access from the database that is working at that moment, so
            // it follows document switches instead of holding one service.
            get { return AcMapMapManagementService.GetInstance(HostApplicationServices.WorkingDatabase); }
        }

        private static AcMapResourceService ResourceService
        {
            // Resolved from the service factory on each access; it holds the feature-source and
            // layer-definition XML this class writes, reads and deletes.
            get { return AcMapServiceFactory.GetService(MgServiceType.ResourceService) as AcMapResourceService; }
        }

        private static AcMapFeatureService FeatureService
        {
            // Feature service used for schemas, class definitions, direct feature queries and FDO
            // connections of stored sources.
            get { return AcMapServiceFactory.GetService(MgServiceType.FeatureService) as AcMapFeatureService; }
        }

        private Editor ed
        {
            // Editor of the active drawing, used for command-line messages and selection prompts;
            // it requires an open active document.
            get { return AcadApp.DocumentManager.MdiActiveDocument.Editor; }
        }

        /// <summary>
        /// Class code of the last single-object pick in SelectObjects, kept so the next single pick
        /// can unhighlight it.
        /// </summary>
        private string lastSelClass { get; set; }

        /// <summary>
        /// Key of the last single-object pick, paired with lastSelClass.
        /// </summary>
        private string lastSelKey { get; set; }

        private static string EscapeFilterValue(string value)
        {
            // Doubles each single quote so the key can sit inside a quoted filter literal: O'Neil
            // becomes O''Neil, giving ID = 'O''Neil'. Null passes through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Registers the AutoCAD command TestMapCom, which only prints a message confirming the
        /// assembly is loaded.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("TestMapCom")]
        public void Check()
        {
            ed.WriteMessage(" - MapCom caricato.");
        }

        /// <summary>
        /// Returns -1 when the server connection fails or the current map has no layers, 0 once the
        /// map has been sent. The exporter gets the current map's name, extent, the coordinate
        /// system resolved from refSystem, the background colour and the map's layer records.
        /// </summary>
        public int ExportToMapGuide(string serverUrl, string serverUser, string serverPass, string exportName, string bgColor, string refSystem)
        {
            m_exporter = new Exporter();
            if (!m_exporter.SetupConnection(serverUrl, serverUser, serverPass))
                return -1;

            // The credentials stored by Init take precedence when non-empty; otherwise the server
            // credentials are reused for the data connection.
            string user = m_cUser.Length > 0 ? m_cUser : serverUser;
            string password = m_cPassword.Length > 0 ? m_cPassword : serverPass;
            m_exporter.SetExportLocation(exportName);
            // The data connection resource is created before the layer check, so even when -1 is
            // returned for an empty map, m_exporter is left set up.
            m_exporter.CreateResourceConnection(m_cService, m_cDbName, user, password);

            AcMapMap map = AcMapMap.GetCurrentMap();
            if (map.GetLayers().Count == 0)
                return -1;

            // The extent's lower-left corner gives the minimum X and Y and the upper-right corner
            // the maximum, which is the order CreateMap receives them in.
            MgEnvelope extent = map.GetMapExtent();
            double minX = extent.GetLowerLeftCoordinate().GetX();
            double maxX = extent.GetUpperRightCoordinate().GetX();
            double minY = extent.GetLowerLeftCoordinate().GetY();
            double maxY = extent.GetUpperRightCoordinate().GetY();
            string coordSys = m_exporter.GetCoordSys(refSystem);
            m_exporter.CreateMap(map.Name, coordSys, minX, maxX, minY, maxY, bgColor, m_featureData.GetLayersByMap(map.Name), ResourceService);
            return 0;
        }

        public string GetBasicLayout(string msg)
        {
            // Empty result is the signal for "no export prepared" or "no layout produced".
            string layout = "";
            if (m_exporter != null)
            {
                layout = m_exporter.CreateBasicLayout();
                // The layout is echoed to the command line only when both it and msg are
                // non-empty.
                if (layout.Length > 0 && msg.Length > 0)
                    ed.WriteMessage(" {0}\n{1}\n", msg, layout);
            }
            return layout;
        }

        /// <summary>
        /// Same contract as GetBasicLayout, with expTemplate passed to the exporter to shape the
        /// layout.
        /// </summary>
        public string GetFlexibleLayout(string expTemplate, string msg)
        {
            string layout = "";
            if (m_exporter != null)
            {
                layout = m_exporter.CreateFlexibleLayout(expTemplate);
                if (layout.Length > 0 && msg.Length > 0)
                    ed.WriteMessage(" {0}\n{1}\n", msg, layout);
            }
            return layout;
        }

        /// <summary>
        /// Overload that discards the error text.
        /// </summary>
        public bool TryConnection(ESpatialProvider provider, string service, string dbName, string user, string password)
        {
            string errMsg = "";
            return TryConnection(provider, service, dbName, user, password, ref errMsg);
        }

        public bool TryConnection(string provider, string service, string dbName, string user, string password, ref string errMsg)
        {
            // The provider name is mapped to the enum by Utility.GetProviderEnum before the real
            // test.
            return TryConnection(Utility.GetProviderEnum(provider), service, dbName, user, password, ref errMsg);
        }

        /// <summary>
        /// Tests settings by opening and closing a throwaway FDO connection. True only when Open
        /// reports the Open state; only FDO exceptions become errMsg and false, any other exception
        /// reaches the caller.
        /// </summary>
        public bool TryConnection(ESpatialProvider provider, string service, string dbName, string user, string password, ref string errMsg)
        {
            bool opened = false;
            try
            {
                OSGeo.FDO.Connections.IConnection connection = OSGeo.FDO.ClientServices.FeatureAccessManager.GetConnectionManager().CreateConnection(Utility.GetProvider(provider));
                OSGeo.FDO.Connections.IConnectionInfo info = connection.ConnectionInfo;
                // Settings go in as the FDO connection properties Service, DataStore, Username and
                // Password.
                info.ConnectionProperties.SetProperty("Service", service);
                info.ConnectionProperties.SetProperty("DataStore", dbName);
                info.ConnectionProperties.SetProperty("Username", user);
                info.ConnectionProperties.SetProperty("Password", password);
                // The returned state is compared instead of relying on Open not throwing, so a
                // state other than Open counts as failure.
                opened = connection.Open() == OSGeo.FDO.Connections.ConnectionState.ConnectionState_Open;
                connection.Close();
            }
            catch (OSGeo.FDO.Common.Exception ex)
            {
                errMsg = string.Format("Impossibile aprire la connessione FDO: {0}\n", ex.Message);
                opened = false;
            }
            return opened;
        }

        /// <summary>
        /// Turns an ADO-style connection string into FDO settings. Any occurrence of PostgreSQL
        /// selects the Server/Database/Uid/Pwd keys, anything else is read with the SQL Server keys
        /// Data Source/Initial Catalog/User Id/Password. Example: "Server=h;Database=d;Uid=u;Pwd=p"
        /// with PostgreSQL elsewhere in the string gives service h, dbName d, user u, password p.
        /// </summary>
        private MgResourceIdentifier CreateCustomConnection(string source, out ESpatialProvider provider)
        {
            provider = source.Contains("PostgreSQL") ? ESpatialProvider.PostgreSQL : ESpatialProvider.SQLServer;
            string service = string.Empty;
            string dbName = string.Empty;
            string user = string.Empty;
            string password = string.Empty;
            // Parts are matched case-sensitively at their start, so a part with a leading space or
            // different casing is not recognised and its setting stays empty; a later duplicate
            // key overwrites an earlier one.
            string[] parts = source.Split(new char[] { ';' });
            if (provider == ESpatialProvider.PostgreSQL)
            {
                foreach (string part in parts)
                {
                    if (part.StartsWith("Server"))
                        service = part.Replace("Server=", "");
                    else if (part.StartsWith("Database"))
                        dbName = part.Replace("Database=", "");
                    else if (part.StartsWith("Uid"))
                        user = part.Replace("Uid=", "");
                    else if (part.StartsWith("Pwd"))
                        password = part.Replace("Pwd=", "");
                }
            }
            else
            {
                foreach (string part in parts)
                {
                    if (part.StartsWith("Data Source"))
                        service = part.Replace("Data Source=", "");
                    else if (part.StartsWith("Initial Catalog"))
                        dbName = part.Replace("Initial Catalog=", "");
                    else if (part.StartsWith("User Id"))
                        user = part.Replace("User Id=", "");
                    else if (part.StartsWith("Password"))
                        password = part.Replace("Password=", "");
                }
            }
            // The parsed settings go through the same test-then-register path as the main
            // database.
            return CreateConnection(provider, service, dbName, user, password);
        }

        /// <summary>
        /// Returns the feature-source id derived from the database name when a connection works,
        /// null otherwise.
        /// </summary>
        private MgResourceIdentifier CreateConnection(ESpatialProvider provider, string sService, string sDbName, string sUser, string sPassword)
        {
            // The resource id depends only on the database name, so two connections to databases
            // of the same name share one resource.
            MgResourceIdentifier sourceId = Utility.GetSourceID(sDbName);
            if (ResourceService.ResourceExists(sourceId))
            {
                // An existing resource is reused only after a test with the settings stored by
                // Init succeeds.
                if (TryConnection(m_cProvider, m_cService, m_cDbName, m_cUser, m_cPassword))
                    return sourceId;
                return null;
            }
            // For a new resource the given settings are tested first, so a connection that cannot
            // open never leaves a definition behind.
            if (!TryConnection(provider, sService, sDbName, sUser, sPassword))
                return null;

            // The connection definition XML built by Utility.GetConnectionDef becomes the resource
            // content; the byte source is disposed after SetResource has consumed its reader.
            byte[] bytes = Utility.StringToBytes(Utility.GetConnectionDef(provider, sService, sUser, sPassword, sDbName));
            MgByteSource byteSource = new MgByteSource(bytes, bytes.Length);
            ResourceService.SetResource(sourceId, byteSource.GetReader(), null);
            byteSource.Dispose();
            return sourceId;
        }

        /// <summary>
        /// Purges internally created layers, then closes and deletes the feature sources found in
        /// the library root.
        /// </summary>
        public void CloseConnection()
        {
            PurgeResources();
            // Depth 1 limits the enumeration to the root folder and its direct children, and only
            // resources of type FeatureSource are listed.
            MgByteReader reader = ResourceService.EnumerateResources(new MgResourceIdentifier("Library://"), 1, "FeatureSource");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(reader.ToString());
            MgResourceIdentifier resourceId = null;
            // The enumeration result is XML whose ResourceId elements hold the identifiers to
            // close and delete.
            XmlNodeList nodes = doc.SelectNodes("//ResourceId");
            for (int index = 0; index < nodes.Count; index++)
            {
                resourceId = new MgResourceIdentifier(nodes[index].InnerXml);
                FeatureService.GetFdoConnection(resourceId).Close();
                try
                {
                    // The first deletion that throws ends the loop, so later sources stay in
                    // place.
                    ResourceService.DeleteResource(resourceId);
                }
                catch
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the named layer group of the map, creating it when missing.
        /// </summary>
        private static MgLayerGroup GetGroup(MgMapBase map, string groupName)
        {
            MgLayerGroupCollection groups = map.GetLayerGroups();
            if (string.IsNullOrEmpty(groupName))
                groupName = string.Format("Group {0}", groups.GetCount() + 1);
            if (!groups.Contains(groupName))
                groups.Add(new AcMapLayerGroup(groupName));
            return groups.GetItem(groupName);
        }

        /// <summary>
        /// Adds a raster layer for className of the given feature source to the layer's map. The
        /// definition is generated or taken from the record's style XML, then the layer is added
        /// hidden and not selectable; if that fails, the definition written here is deleted again.
        /// </summary>
        public void AddRasterToMap(MgResourceIdentifier featureSourceId, MapComLayer layer, string className)
        {
            // The raster class is looked up in the feature source's first schema.
            string schemaName = FeatureService.GetSchemas(featureSourceId).GetItem(0);
            AcMapMapCollection maps = MapService.GetMaps();
            // A missing map is reported and nothing is written.
            if (!maps.Contains(layer.sMap))
            {
                ed.WriteMessage("Errore AddRasterToMap: mappa {0} non presente.\n", layer.sMap);
                return;
            }
            AcMapMap map = (AcMapMap)maps.GetItem(layer.sMap);
            string layerXml = null;
            // Utility.ObtainLayerIdentifier gives the definition id for the record; the same id is
            // later used to find, refresh and delete this layer.
            MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(layer);
            if (layer.sStyle.Length == 0)
            {
                // An empty style gives a generated raster definition whose feature name is
                // "schema:class".
                layerXml = GraphicUtilities.CreateRasterLayerDefinitionXml(featureSourceId, schemaName + ":" + className);
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(layer.sStyle);
                // Only the first ResourceId and FeatureName elements are rewritten; a style
                // lacking them throws here, outside the try, and the exception reaches the caller.
                doc.GetElementsByTagName("ResourceId")[0].InnerText = featureSourceId.ToString();
                doc.GetElementsByTagName("FeatureName")[0].InnerText = schemaName + ":" + className;
                layerXml = doc.OuterXml.ToString();
            }
            byte[] bytes = Utility.StringToBytes(layerXml);
            MgByteReader reader = new MgByteSource(bytes, bytes.Length).GetReader();
            ResourceService.SetResource(layerId, reader, null);
            reader.Dispose();
            try
            {
                // The layer is built from the definition just stored, so SetResource must come
                // first.
                AcMapLayer mapLayer = AcMapLayer.Create(layerId, ResourceService);
                MgLayerGroup group = GetGroup(map, layer.Source.sGroup);
                mapLayer.SetName(layer.sLabel);
                mapLayer.SetGroup(group);
                MgLayerCollection mapLayers = map.GetLayers();
                // Raster layers are added hidden whatever the record's iVisible says.
                mapLayer.Visible = false;
                bool synchronous = map.GetSynchronousLoading();
                // Loading is switched to synchronous only around the Add, and the map's previous
                // mode is restored right after.
                map.SetSynchronousLoading(true);
                mapLayers.Add(mapLayer);
                map.SetSynchronousLoading(synchronous);
                mapLayer.SetSelectable(false);
            }
            catch (Exception ex)
            {
                // On failure the definition is removed so no layer resource is left without a map
                // layer.
                ResourceService.DeleteResource(layerId);
                ed.WriteMessage("Eccezione AddRasterToMap: {0}\n", ex.Message);
            }
        }

        /// <summary>
        /// Builds a default layer definition for a record that has no style XML.
        /// </summary>
        private string CreateNewLayerStyle(MapComLayer mcLayer, MgResourceIdentifier resourceId, string schemaName, string className)
        {
            MapComSource source = mcLayer.GetSource();
            // An empty geometry field name on the source is filled from the class definition's
            // default geometry property before the definition is generated.
            if (source.sGeomField == null || source.sGeomField == "")
            {
                MgClassDefinition classDefinition = FeatureService.GetClassDefinition(resourceId, schemaName, className);
                source.sGeomField = classDefinition.DefaultGeometryPropertyName;
            }
            // The definition carries the layer's own id, the source and class, the geometry type
            // from Utility.GetGeomType, the geometry field and the rotation setting of the source.
            return GraphicUtilities.CreateLayerDefinitionXml(FeatureService, Utility.ObtainLayerIdentifier(mcLayer).ToString(), resourceId, schemaName, className, Utility.GetGeomType(source.sGeomType), source.sGeomField, source.sRotation);
        }

        /// <summary>
        /// Returns the definition XML for a database layer: generated when the record has no style,
        /// otherwise the stored style retargeted to this source.
        /// </summary>
        private string GetLayerStyle(MapComLayer mcLayer, ESpatialProvider provider, MgResourceIdentifier resourceId)
        {
            // The schema name depends only on the provider, through Utility.GetFDOSchema.
            string schemaName = Utility.GetFDOSchema(provider);
            string tableName = mcLayer.GetSource().GetTableName();
            if (mcLayer.GetStyle().Length == 0)
                return CreateNewLayerStyle(mcLayer, resourceId, schemaName, tableName);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(mcLayer.GetStyle());
            doc.GetElementsByTagName("ResourceId")[0].InnerText = resourceId.ToString();
            // Feature names take the form "schema:table"; schema S and table ROADS give "S:ROADS".
            doc.GetElementsByTagName("FeatureName")[0].InnerText = schemaName + ":" + tableName;
            return doc.OuterXml.ToString();
        }

        /// <summary>
        /// Returns the feature-source id and provider for a database layer; a failure yields (null,
        /// Unknown).
        /// </summary>
        private (MgResourceIdentifier, ESpatialProvider) GetResourceAndProvider(MapComLayer mcLayer)
        {
            // Layers not flagged as external databases use the main source from Init.
            if (mcLayer.Source.eProvider != EMDBProvider.fdoExternalDB)
                return (Utility.GetSourceID(m_cDbName), m_cProvider);
            try
            {
                ESpatialProvider provider;
                // External layers build or reuse a connection from the connection string of their
                // own source.
                MgResourceIdentifier resourceId = CreateCustomConnection(mcLayer.Source.GetSource(), out provider);
                if (resourceId == null)
                    return (null, ESpatialProvider.Unknown);
                return (resourceId, provider);
            }
            catch (Exception ex)
            {
                // Errors from parsing or connecting are reported on the command line and turned
                // into the failure pair.
                ed.WriteMessage("Errore nel setup della connessione: {0}\n", ex.Message);
                return (null, ESpatialProvider.Unknown);
            }
        }

        /// <summary>
        /// Adds one vector layer: stores its definition, then inside a document lock creates the
        /// map layer and sets name, filters, group, visibility, selectability and order before
        /// adding it. Only MgException is caught after the definition is written; it is reported
        /// and the definition deleted.
        /// </summary>
        public void AddToMap(MgResourceIdentifier featureSourceId, MapComLayer layer, string schemaName, string className)
        {
            AcMapMapCollection maps = MapService.GetMaps();
            // A missing map is reported and nothing is written.
            if (!maps.Contains(layer.sMap))
            {
                ed.WriteMessage("Errore AddToMap: mappa {0} non presente.\n", layer.sMap);
                return;
            }
            AcMapMap map = (AcMapMap)maps.GetItem(layer.sMap);
            // Geometry settings come from the catalogue source looked up by the layer's source
            // code.
            MapComSource source = m_featureData.GetSource(layer.Source.sCode);
            string layerXml = null;
            MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(layer);
            // An empty geometry field name is filled from the class definition, since both the
            // generated style and the SHP/SDF Geometry rewrite need it.
            if (string.IsNullOrEmpty(source.sGeomField))
            {
                MgClassDefinition classDefinition = FeatureService.GetClassDefinition(featureSourceId, schemaName, className);
                source.sGeomField = classDefinition.DefaultGeometryPropertyName;
            }
            if (layer.sStyle.Length == 0)
            {
                layerXml = GraphicUtilities.CreateLayerDefinitionXml(FeatureService, layerId.ToString(), featureSourceId, schemaName, className, Utility.GetGeomType(source.sGeomType), source.sGeomField, source.sRotation);
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(layer.sStyle);
                doc.GetElementsByTagName("ResourceId")[0].InnerText = featureSourceId.ToString();
                doc.GetElementsByTagName("FeatureName")[0].InnerText = schemaName + ":" + className;
                // For SHP and SDF sources the first Geometry element of the style is set to the
                // source's geometry field, keeping the style in step with the file's property
                // name.
                if (source.eProvider == EMDBProvider.fdoSHP || source.eProvider == EMDBProvider.fdoSDF)
                {
                    XmlNodeList geometryNodes = doc.GetElementsByTagName("Geometry");
                    if (geometryNodes.Count > 0)
                        geometryNodes[0].InnerText = source.sGeomField;
                }
                layerXml = doc.OuterXml.ToString();
            }
            // The definition must be stored before AcMapLayer.Create, which reads it by id.
            byte[] bytes = Utility.StringToBytes(layerXml);
            MgByteReader reader = new MgByteSource(bytes, bytes.Length).GetReader();
            ResourceService.SetResource(layerId, reader, null);
            reader.Dispose();
            try
            {
                // Creating and adding map layers changes the drawing, so they run under a document
                // lock.
                using (DocumentLock docLock = AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    AcMapLayer mapLayer = AcMapLayer.Create(layerId, ResourceService);
                    mapLayer.SetName(layer.sLabel);
                    // The filter already in the definition becomes the record's default filter
                    // before updateFilter merges the user filter in.
                    layer.sDefFilter = getFilter(mapLayer);
                    updateFilter(layer);
                    MgLayerGroup group = GetGroup(map, source.sGroup);
                    if (group != null)
                        mapLayer.SetGroup(group);
                    // iVisible uses the codes of GetLayerVisible, 2 visible and 1 hidden, so only
                    // values above 1 show the layer.
                    mapLayer.Visible = layer.iVisible > 1;
                    MgLayerCollection mapLayers = map.GetLayers();
                    if (mapLayers == null)
                        ed.WriteMessage("layers == null\n");
                    bool synchronous = map.GetSynchronousLoading();
                    // Synchronous loading is switched on only for the Add and then restored to the
                    // map's previous mode.
                    map.SetSynchronousLoading(true);
                    mapLayers.Add(mapLayer);
                    map.SetSynchronousLoading(synchronous);
                    mapLayer.SetSelectable(layer.bSelectable);
                    // A negative view order keeps the order the Add produced.
                    if (layer.iViewOrder > -1)
                        mapLayer.SetOrder(layer.iViewOrder);
                }
            }
            catch (MgException ex)
            {
                ed.WriteMessage("Eccezione 1 AddToMap: {0}\nSource: {1}\nTargetSite: {2}\nStackTrace: {3}\n", ex.Message, ex.Source.ToString(), ex.TargetSite.ToString(), ex.StackTrace.ToString());
                ed.WriteMessage("Risorsa {0}\n", layerId.ToString());
                try
                {
                    ResourceService.DeleteResource(layerId);
                }
                catch (MgException deleteEx)
                {
                    ed.WriteMessage("Eccezione 2 AddToMap: {0}\n", deleteEx.Message);
                    ed.WriteMessage("Risorsa {0}\n", layerId.ToString());
                }
            }
        }

        /// <summary>
        /// Removes a layer from its map and deletes its definition. Returns -1 for an unknown map,
        /// 1 when the collection refused the removal, otherwise 0; an exception is reported and 0
        /// returned.
        /// </summary>
        public int RemoveLayer(MapComLayer layer, bool save)
        {
            int result = 0;
            AcMapMapCollection maps = MapService.GetMaps();
            if (!maps.Contains(layer.sMap))
                return -1;
            MgMapBase map = maps.GetItem(layer.sMap);
            if (map == null)
                return -1;
            MgLayerCollection mapLayers = map.GetLayers();
            MgLayerBase mapLayer = null;
            try
            {
                // Nothing is done when no definition is stored for the record, and the result
                // stays 0.
                if (Utility.IsLayerDefined(ResourceService, layer))
                {
                    mapLayer = Utility.GetLayerById(layer);
                    // With save set, pending feature edits are written before removal; raster
                    // layers are skipped.
                    if (save && layer.Source.eProvider != EMDBProvider.fdoRaster)
                        ((AcMapLayer)mapLayer).SaveFeatureChanges(null);
                    if (mapLayers.Remove(mapLayer))
                        result = 0;
                    else
                        result = 1;
                    // The definition is deleted whether or not the collection removed the layer.
                    ResourceService.DeleteResource(Utility.ObtainLayerIdentifier(layer));
                }
            }
            catch (Exception ex)
            {
                result = 0;
                ed.WriteMessage("Rimozione layer fallita ({0})\n", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Prepares a session: removes internally created layers, empty groups and empty maps,
        /// clears stored reference systems, keeps the connection settings and registers the main
        /// source when a catalog name is given.
        /// </summary>
        public void Init(FeatureData featureData, string provider, string service, string catalog, string user, string password)
        {
            ESpatialProvider spatialProvider = Utility.GetProviderEnum(provider);
            // Purging runs before the new settings are stored, so it acts on layers created under
            // the previous settings.
            PurgeResources();
            m_lsRefSystems = new Hashtable();
            m_cProvider = spatialProvider;
            m_cService = service;
            m_cDbName = catalog;
            m_cUser = user;
            m_cPassword = password;
            // An empty or null catalog leaves the main source unregistered; database layers on it
            // will later fail the resource check.
            if (m_cDbName != null && m_cDbName.Length != 0)
                CreateConnection(m_cProvider, m_cService, m_cDbName, m_cUser, m_cPassword);
            m_featureData = featureData;
            // Draw order by groups is turned off through the display management service.
            DisplayManagementService.DisableGroupsViewDrawOrder();
        }

        /// <summary>
        /// Rewrites the layer's filter into its stored definition and refreshes the map layer;
        /// returns 0 even when the layer is not in any map.
        /// </summary>
        public int UpdateLayer(MapComLayer layer)
        {
            AcMapLayer mapLayer = Utility.GetLayerById(layer);
            if (mapLayer != null)
            {
                updateFilter(layer);
                mapLayer.ForceRefresh();
            }
            return 0;
        }

        /// <summary>
        /// Creates but does not add a map layer for a database record, so the list overload of
        /// Connect can add several at once.
        /// </summary>
        private AcMapLayer PrepareSpatialLayer(MapComLayer mcLayer, AcMapMap acMap)
        {
            MapComSource source = m_featureData.GetSource(mcLayer.Source.GetCode());
            MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(mcLayer);
            (MgResourceIdentifier sourceId, ESpatialProvider provider) = GetResourceAndProvider(mcLayer);
            // Returns null when the source is missing or a definition already exists for the
            // record, so an already connected layer is not duplicated.
            if (!ResourceService.ResourceExists(sourceId) || Utility.IsLayerDefined(ResourceService, mcLayer))
                return null;

            // The definition is stored before the layer is created from it, as in AddToMap.
            byte[] bytes = Utility.StringToBytes(GetLayerStyle(mcLayer, provider, sourceId));
            MgByteReader reader = new MgByteSource(bytes, bytes.Length).GetReader();
            ResourceService.SetResource(layerId, reader, null);
            reader.Dispose();
            AcMapLayer mapLayer = AcMapLayer.Create(layerId, ResourceService);
            mapLayer.SetName(mcLayer.sLabel);
            // The filter read back from the new definition becomes the default filter, then the
            // user filter is merged in.
            mcLayer.sDefFilter = getFilter(mapLayer);
            updateFilter(mcLayer);
            MgLayerGroup group = GetGroup(acMap, source.sGroup);
            if (group != null)
                mapLayer.SetGroup(group);
            // Same visibility rule as AddToMap: iVisible above 1 shows the layer.
            mapLayer.Visible = mcLayer.iVisible > 1;
            mapLayer.SetSelectable(mcLayer.bSelectable);
            if (mcLayer.iViewOrder > -1)
                mapLayer.SetOrder(mcLayer.iViewOrder);
            return mapLayer;
        }

        /// <summary>
        /// Return codes: 0 added, 1 adding threw, 2 already defined, 3 path missing.
        /// </summary>
        public int AddRasterLayer(MapComLayer mcLayer)
        {
            FileSystemInfo fileInfo = null;
            string name;
            // A dot anywhere in the path marks a file, and its name up to the first dot names the
            // resource: C:\img\tile.v1.tif gives "tile". Without a dot the path is a folder used
            // under its own name.
            if (mcLayer.Source.sSource.Contains("."))
            {
                fileInfo = new FileInfo(mcLayer.Source.sSource);
                name = fileInfo.Name.Split(new char[] { '.' })[0];
            }
            else
            {
                fileInfo = new DirectoryInfo(mcLayer.Source.sSource);
                name = fileInfo.Name;
            }
            if (!fileInfo.Exists)
                return 3;

            // The feature source and its configuration are written on every call, before the
            // already-defined check.
            MgResourceIdentifier sourceId = Utility.GetSourceID(name);
            byte[] definition = Utility.StringToBytes(Utility.GetRasterDefinition(fileInfo.FullName, name));
            MgByteSource byteSource = new MgByteSource(definition, definition.Length);
            ResourceService.SetResource(sourceId, byteSource.GetReader(), null);
            byte[] config = Utility.CreateRasterConfig(name);
            byteSource = new MgByteSource(config, config.Length);
            // The raster configuration is attached to the feature source as a Stream data item
            // named config.xml.
            ResourceService.SetResourceData(sourceId, "config.xml", "Stream", byteSource.GetReader());
            if (Utility.IsLayerDefined(ResourceService, mcLayer))
                return 2;
            try
            {
                // Exceptions from AddRasterToMap itself end up here and give code 1.
                AddRasterToMap(sourceId, mcLayer, name);
            }
            catch (Exception ex)
            {
                ed.WriteMessage("Problemi connettendo il raster\n\"{0}\"\nCausa:\n{1}\n", mcLayer.Source.sSource, ex.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Same return codes as AddRasterLayer, for SHP and SDF files.
        /// </summary>
        public int AddSdfShpLayer(MapComLayer mcLayer, EMDBProvider mdbProvider)
        {
            if (Utility.IsLayerDefined(ResourceService, mcLayer))
                return 2;
            FileInfo fileInfo = new FileInfo(mcLayer.Source.sSource);
            if (!fileInfo.Exists)
                return 3;

            // The file name up to its first dot names both the feature source and the feature
            // class, so layers on the same file share one source.
            string name = fileInfo.Name.Split(new char[] { '.' })[0];
            MgResourceIdentifier sourceId = Utility.GetSourceID(name);
            // The source definition is written only when absent; an existing one is kept with its
            // original settings.
            if (!ResourceService.ResourceExists(sourceId))
            {
                byte[] bytes = Utility.StringToBytes(Utility.GetResourceDefinition(mdbProvider, mcLayer.Source.sSource, mcLayer.bSelectable));
                MgByteSource byteSource = new MgByteSource(bytes, bytes.Length);
                ResourceService.SetResource(sourceId, byteSource.GetReader(), null);
                byteSource.Dispose();
            }
            if (Utility.IsLayerDefined(ResourceService, mcLayer))
                return 2;
            try
            {
                string schemaName;
                // SDF classes are looked up in the schema "Schema" and SHP classes in "Default".
                if (mcLayer.Source.eProvider == EMDBProvider.fdoSDF)
                    schemaName = "Schema";
                else
                    schemaName = "Default";
                AddToMap(sourceId, mcLayer, schemaName, name);
            }
            catch (Exception ex)
            {
                ed.WriteMessage("Problemi connettendo il file\n\"{0}\"\nCausa:\n{1}\n", mcLayer.Source.sSource, ex.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Connects a batch that must belong to the first layer's map. Database layers are prepared
        /// and added together with AddLayersAsync; raster and file layers are added one by one.
        /// Results hold one code per handled layer, in order; layers of other providers add no
        /// entry.
        /// </summary>
        public List<int> Connect(List<MapComLayer> layers)
        {
            List<int> results = new List<int>();
            if (layers.Count == 0)
                return results;

            AcMapMapCollection maps = MapService.GetMaps();
            // Only the first layer's map is checked, and every layer of the batch is added to that
            // map.
            if (!maps.Contains(layers[0].sMap))
            {
                ed.WriteMessage("Errore AddToMap: mappa {0} non presente.\n", layers[0].sMap);
                results.Add(-1);
                return results;
            }
            AcMapMap map = (AcMapMap)maps.GetItem(layers[0].GetMap());
            List<MgLayerBase> spatialLayers = new List<MgLayerBase>();
            try
            {
                foreach (MapComLayer layer in layers)
                {
                    EMDBProvider provider = layer.Source.eProvider;
                    // Database layers record 0 when prepared and -1 when skipped.
                    if (provider == EMDBProvider.fdoSpatial || provider == EMDBProvider.fdoExternalDB)
                    {
                        AcMapLayer mapLayer = PrepareSpatialLayer(layer, map);
                        if (mapLayer != null)
                        {
                            results.Add(0);
                            spatialLayers.Add(mapLayer);
                        }
                        else
                        {
                            results.Add(-1);
                        }
                    }
                    else if (provider == EMDBProvider.fdoRaster)
                    {
                        // Raster and file layers record the codes of their own methods.
                        results.Add(AddRasterLayer(layer));
                    }
                    else if (provider == EMDBProvider.fdoSDF || provider == EMDBProvider.fdoSHP)
                    {
                        results.Add(AddSdfShpLayer(layer, provider));
                    }
                }
            }
            catch (MgException ex)
            {
                // An MgException during preparation appends -1 and returns the codes gathered so
                // far; nothing is added asynchronously.
                ed.WriteMessage(ex.Message);
                results.Add(-1);
                return results;
            }
            // With no prepared database layer a trailing -1 is appended, even when raster or file
            // layers were added.
            if (spatialLayers.Count == 0)
            {
                results.Add(-1);
                return results;
            }
            try
            {
                // All prepared database layers go into the map in one asynchronous call.
                map.AddLayersAsync(spatialLayers);
            }
            catch (MgException ex)
            {
                ed.WriteMessage("Errore: " + ex.Message + "\n");
                // If the asynchronous add fails, the whole result is replaced by a single -2.
                return new List<int> { -2 };
            }
            catch (Exception ex)
            {
                ed.WriteMessage("Errore: " + ex.Message + "\n");
                return new List<int> { -2 };
            }
            return results;
        }

        /// <summary>
        /// Connects one layer. Return codes: 0 done, 1 source or add failure, 2 already defined, 4
        /// provider not handled, 5 null layer; raster and file layers return the codes of
        /// AddRasterLayer or AddSdfShpLayer.
        /// </summary>
        public int Connect(MapComLayer layer)
        {
            int result = 0;
            if (layer == null)
            {
                result = 5;
            }
            else if (layer.Source.eProvider == EMDBProvider.fdoSpatial || layer.Source.eProvider == EMDBProvider.fdoExternalDB)
            {
                MgResourceIdentifier sourceId = null;
                ESpatialProvider provider;
                // External databases get a connection from their own connection string; failure to
                // build it returns 1.
                if (layer.Source.eProvider == EMDBProvider.fdoExternalDB)
                {
                    try
                    {
                        sourceId = CreateCustomConnection(layer.Source.sSource, out provider);
                        if (sourceId == null)
                            return 1;
                    }
                    catch (Exception ex)
                    {
                        ed.WriteMessage("Errore nel setup della connessione: {0}\n", ex.Message);
                        return 1;
                    }
                }
                else
                {
                    provider = m_cProvider;
                    sourceId = Utility.GetSourceID(m_cDbName);
                }
                // The source must exist in the resource service before a layer can be defined on
                // it.
                if (!ResourceService.ResourceExists(sourceId))
                    return 1;
                if (Utility.IsLayerDefined(ResourceService, layer))
                    return 2;
                try
                {
                    // The class is the table name in the FDO schema of the chosen provider.
                    AddToMap(sourceId, layer, Utility.GetFDOSchema(provider), layer.Source.sTableName);
                }
                catch (Exception ex)
                {
                    ed.WriteMessage("Problemi connettendo layer {0} ({1})\n", layer.Source.sCode, ex.Message);
                    return 1;
                }
            }
            else if (layer.Source.eProvider == EMDBProvider.fdoRaster)
            {
                result = AddRasterLayer(layer);
            }
            else if (layer.Source.eProvider == EMDBProvider.fdoSDF || layer.Source.eProvider == EMDBProvider.fdoSHP)
            {
                result = AddSdfShpLayer(layer, layer.Source.eProvider);
            }
            else
            {
                ed.WriteMessage("Provider {0} non gestito\n", layer.Source.eProvider.ToString());
                result = 4;
            }
            return result;
        }

        /// <summary>
        /// Wraps RemoveLayer, mapping an exception to -1.
        /// </summary>
        public int Disconnect(MapComLayer layer, bool save)
        {
            int result = 0;
            try
            {
                result = RemoveLayer(layer, save);
            }
            catch (Exception)
            {
                result = -1;
            }
            // Only positive codes, meaning the collection refused the removal, are reported on the
            // command line.
            if (result > 0)
                ed.WriteMessage("Remove: {0} retCode = {1}\n", layer.Source.sCode, result.ToString());
            return result;
        }

        /// <summary>
        /// Removes layers whose feature source Utility.IsInternalID accepts, deleting their
        /// definitions, then drops groups that no remaining layer uses and maps left with no
        /// layers.
        /// </summary>
        private void PurgeResources()
        {
            try
            {
                AcMapMapCollection maps = MapService.GetMaps();
                // Maps, layers and groups are walked from the end so removals do not shift the
                // indexes still to visit.
                for (int mapIndex = maps.GetCount() - 1; mapIndex >= 0; mapIndex--)
                {
                    AcMapMap map = (AcMapMap)maps[mapIndex];
                    MgLayerCollection mapLayers = map.GetLayers();
                    int layerCount = mapLayers.GetCount();
                    HashSet<string> usedGroups = new HashSet<string>();
                    for (int layerIndex = layerCount - 1; layerIndex >= 0; layerIndex--)
                    {
                        MgLayerBase mapLayer = mapLayers[layerIndex];
                        if (Utility.IsInternalID(mapLayer.FeatureSourceId))
                        {
                            mapLayers.Remove(mapLayer);
                            ResourceService.DeleteResource(mapLayer.GetLayerDefinition());
                        }
                        else
                        {
                            // Groups of the layers that stay are recorded so those groups are
                            // kept.
                            usedGroups.Add(mapLayer.Group.Name);
                        }
                    }
                    MgLayerGroupCollection groups = map.GetLayerGroups();
                    for (int groupIndex = groups.GetCount() - 1; groupIndex >= 0; groupIndex--)
                    {
                        if (!usedGroups.Contains(groups[groupIndex].Name))
                            groups.Remove(groups[groupIndex]);
                    }
                    // A map emptied by the purge is removed from the collection.
                    if (map.GetLayers().Count == 0)
                        maps.Remove(map);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the purge midway and is printed.
                ed.WriteMessage(ex.Message + "\n");
            }
        }

        /// <summary>
        /// Only sets the flag read by the feature-change handlers; returns 0.
        /// </summary>
        public int SetEditingMode(bool bEnable)
        {
            m_bEditMode = bEnable;
            return 0;
        }

        /// <summary>
        /// Runs when a map becomes current: applies its stored coordinate system, then zooms to the
        /// union of the extents of its visible layers. Errors appear in a message box.
        /// </summary>
        private void MapChanged(object sender, AcMapMappingEventArgs args)
        {
            try
            {
                // Only maps recorded by SetMapReferenceSystem get a coordinate system applied.
                if (m_lsRefSystems.ContainsKey(args.Map.Name))
                {
                    string refSystem = (string)m_lsRefSystems[args.Map.Name];
                    ApplyMapReferenceSystem(args.Map, refSystem);
                }
                if (args.Map.GetLayers().GetCount() > 0)
                {
                    MgEnvelope extent = new MgEnvelope();
                    foreach (MgLayerBase mapLayer in args.Map.GetLayers())
                    {
                        if (mapLayer.IsVisible())
                        {
                            // Each visible layer is read as an AcMapLayer to get its extents.
                            MgEnvelope layerExtent = (mapLayer as AcMapLayer).GetExtents();
                            // Extents of zero height, such as a single point, are left out of the
                            // union.
                            if (layerExtent.Height > 0d)
                                extent.ExpandToInclude(layerExtent);
                        }
                    }
                    // When no extent was added the envelope stays null and the view is not
                    // changed.
                    if (!extent.IsNull())
                        args.Map.ZoomToExtent(extent);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// New maps start with asynchronous loading and get the handlers that undo changes on
        /// non-editable layers.
        /// </summary>
        private void MapAdded(object sender, AcMapMappingEventArgs args)
        {
            args.Map.SetSynchronousLoading(false);
            args.Map.FeatureInstanceModified += currentMap_FeatureInstanceModified;
            args.Map.FeatureInstanceRemoved += currentMap_FeatureInstanceRemoved;
        }

        private void currentMap_FeatureInstanceRemoved(object sender, FeatureInstanceRemovedEventArgs args)
        {
            // In editing mode every change is kept.
            if (m_bEditMode)
                return;
            AcMapLayer mapLayer = args.GetLayer();
            MgResourceIdentifier layerId = mapLayer.GetLayerDefinition();
            // The record is found by definition id, and changes on layers whose source is not
            // editable are discarded, restoring the features.
            if (!m_featureData.GetLayerByResourceID(layerId.ToString()).Source.bIsEditable)
                mapLayer.DiscardFeatureChanges();
        }

        private void currentMap_FeatureInstanceModified(object sender, FeatureInstanceModifiedEventArgs args)
        {
            // Same rule as the removal handler, applied to modified features.
            if (m_bEditMode)
                return;
            AcMapLayer mapLayer = args.GetLayer();
            MgResourceIdentifier layerId = mapLayer.GetLayerDefinition();
            if (!m_featureData.GetLayerByResourceID(layerId.ToString()).Source.bIsEditable)
                mapLayer.DiscardFeatureChanges();
        }

        private void service_MapRemoved(object sender, AcMapMappingEventArgs args)
        {
            // Before Init there is no catalogue and nothing to remove.
            if (m_featureData == null)
                return;
            // Every record of the removed map is dropped, so later lookups for that map find
            // nothing.
            foreach (MapComLayer layer in m_featureData.GetLayersByMap(args.Name))
                m_featureData.Remove(layer);
        }

        /// <summary>
        /// Returns a new FeatureData with the catalogue records whose map name matches exactly.
        /// </summary>
        public FeatureData GetCurrentLayers(string mapName)
        {
            FeatureData layers = new FeatureData();
            for (int index = 0; index < m_featureData.GetLength(); index++)
            {
                MapComLayer layer = m_featureData.GetLayer(index);
                if (layer.sMap == mapName)
                    layers.AddLayer(layer);
            }
            return layers;
        }

        /// <summary>
        /// Creates the map only when absent; true also when it already existed, false only when the
        /// platform throws.
        /// </summary>
        public bool AddMap(string mapName)
        {
            try
            {
                AcMapMapCollection maps = MapService.GetMaps();
                if (!maps.Contains(mapName))
                    maps.Add(MapService.CreateNewMap(mapName));
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removing an absent map also counts as success; false only when the platform throws.
        /// </summary>
        public bool RemoveMap(string mapName)
        {
            try
            {
                AcMapMapCollection maps = MapService.GetMaps();
                if (maps.Contains(mapName))
                    maps.Remove(maps.GetItem(mapName));
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exact name lookup in the map collection.
        /// </summary>
        public bool MapExists(string mapName)
        {
            return MapService.GetMaps().Contains(mapName);
        }

        /// <summary>
        /// Returns an empty string when there is no current map or reading it throws.
        /// </summary>
        public string GetCurrentMap()
        {
            string mapName = "";
            try
            {
                mapName = AcMapMap.GetCurrentMap().Name;
            }
            catch (Exception)
            {
            }
            return mapName;
        }

        /// <summary>
        /// Unknown names and platform errors are ignored without notice.
        /// </summary>
        public void SetCurrentMap(string mapName)
        {
            try
            {
                AcMapMapCollection maps = MapService.GetMaps();
                if (maps.Contains(mapName))
                    MapService.SetCurrentMap(maps.GetItem(mapName) as AcMapMap);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True only when a layer of the record's map leads back, through its definition id, to
        /// this very record object.
        /// </summary>
        public bool IsLayerActive(MapComLayer layer)
        {
            if (layer == null)
                return false;
            AcMapMapCollection maps = MapService.GetMaps();
            if (!maps.Contains(layer.sMap))
                return false;
            MgMapBase map = maps.GetItem(layer.sMap);
            if (map == null)
                return false;
            MgLayerCollection mapLayers = map.GetLayers();
            for (int index = 0; index < mapLayers.Count; index++)
            {
                string resourceId = mapLayers[index].GetLayerDefinition().ToString();
                // Both sides are cast to object, so reference identity is compared: an equal but
                // separate record does not match.
                if ((object)m_featureData.GetLayerByResourceID(resourceId) == (object)layer)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 1 as soon as a layer of the class on the current map holds a feature with the
        /// key and a non-null geometry; 0 otherwise, and also after an error shown in a message
        /// box.
        /// </summary>
        public int CheckFeatureExistence(string sClass, string sKey)
        {
            try
            {
                AcMapMap map = AcMapMap.GetCurrentMap();
                // A null result means the class has no layers on this map, and 0 is returned.
                FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                if (layers != null)
                {
                    for (int index = 0; index < layers.GetLength(); index++)
                    {
                        MapComLayer layer = layers.GetLayer(index);
                        AcMapLayer mapLayer = Utility.GetLayerById(layer);
                        if (mapLayer != null)
                        {
                            // Id field ID and key A'1 give the filter ID = 'A''1'.
                            string filter = layer.Source.sIdField + " = '" + EscapeFilterValue(sKey) + "'";
                            MgFeatureQueryOptions options = new MgFeatureQueryOptions();
                            options.SetFilter(filter);
                            // The query is sent to the layer's feature source through the feature
                            // service, by class name.
                            MgFeatureReader reader = FeatureService.SelectFeatures(new MgResourceIdentifier(mapLayer.FeatureSourceId), mapLayer.GetFeatureClassName(), options);
                            while (reader.ReadNext())
                            {
                                string geometryName = mapLayer.GetFeatureGeometryName();
                                if (!reader.IsNull(geometryName))
                                    return 1;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Checks the first num keys of one class and writes back into sKeys the ids of features
        /// whose geometry is null or cannot be read as AGF, packed from index 0. Returns their
        /// count, or -1 when the class has no layer record.
        /// </summary>
        public int CheckFeatures(string sClass, int num, ref string[] sKeys)
        {
            int count = 0;
            if (num < 1)
                count = -2;
            try
            {
                AcMapMap map = AcMapMap.GetCurrentMap();
                // Only the first layer of the class on the current map is queried.
                MapComLayer layer = m_featureData.GetLayers(sClass, map.Name).GetLayer(0);
                if (layer == null)
                    return -1;
                string idField = layer.Source.sIdField;
                AcMapLayer mapLayer = Utility.GetLayerById(layer);
                // Empty keys are left out of the IN list: keys A, "" and B give ID in ('A', 'B').
                string filter = idField + " in (";
                bool first = true;
                for (int index = 0; index < num; index++)
                {
                    if (sKeys[index].Length > 0)
                    {
                        if (first)
                            first = false;
                        else
                            filter += ", ";
                        filter = filter + "'" + EscapeFilterValue(sKeys[index]) + "'";
                    }
                }
                filter += ")";
                MgFeatureQueryOptions options = new MgFeatureQueryOptions();
                options.SetFilter(filter);
                MgFeatureReader reader = FeatureService.SelectFeatures(new MgResourceIdentifier(mapLayer.FeatureSourceId), mapLayer.GetFeatureClassName(), options);
                while (reader.ReadNext())
                {
                    string geometryName = mapLayer.GetFeatureGeometryName();
                    bool valid = true;
                    // A null geometry marks the feature as invalid without trying to parse it.
                    if (reader.IsNull(geometryName))
                        valid = false;
                    if (valid)
                    {
                        MgAgfReaderWriter agfReaderWriter = new MgAgfReaderWriter();
                        MgByteReader geometryBytes = reader.GetGeometry(geometryName);
                        try
                        {
                            // A null result from the AGF reader counts as invalid, like a parse
                            // exception.
                            if (agfReaderWriter.Read(geometryBytes) == null)
                                valid = false;
                        }
                        catch (Exception)
                        {
                            valid = false;
                        }
                    }
                    if (!valid)
                    {
                        // The invalid ids overwrite sKeys from the start, so the array is reused
                        // as output.
                        sKeys[count] = reader.GetString(idField);
                        count++;
                    }
                }
                // Entries after the last reported id are cleared, so the caller sees only the
                // reported ids.
                for (int index = count; index < num; index++)
                    sKeys[index] = "";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            return count;
        }

        /// <summary>
        /// Highlights the key's feature on each loaded layer of the class on the current map,
        /// gathers them in one selection set, makes it the implied selection and refreshes the
        /// screen.
        /// </summary>
        public void HighlightFeature(string sClass, string sKey)
        {
            try
            {
                AcMapMap map = AcMapMap.GetCurrentMap();
                FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                SelectionSet selectionSet = null;
                for (int index = 0; index < layers.GetLength(); index++)
                {
                    MapComLayer layer = layers.GetLayer(index);
                    AcMapLayer mapLayer = Utility.GetLayerById(layer);
                    if (mapLayer != null)
                    {
                        // A fresh selection per layer holds at most one feature, since 1 is passed
                        // as the limit.
                        MgSelectionBase selection = new MgSelectionBase(map);
                        string filter = string.Format("{0} = '{1}'", layer.Source.sIdField, EscapeFilterValue(sKey));
                        MgFeatureQueryOptions options = new MgFeatureQueryOptions();
                        options.SetFilter(filter);
                        MgFeatureReader reader = mapLayer.SelectFeatures(options);
                        selection.AddFeatures(mapLayer, reader, 1);
                        FeatureEntityService.HighlightFeatures(selection);
                        // The set starts as null and each layer's features are merged into it.
                        selectionSet = FeatureEntityService.AddFeaturesToSelectionSet(selectionSet, selection);
                    }
                }
                // Making the set the implied selection lets the next AutoCAD command act on the
                // highlighted objects.
                ed.SetImpliedSelection(selectionSet);
                AcMapMap.ForceScreenRefresh();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Highlights all given keys on each loaded layer of the class without changing the implied
        /// selection, then refreshes the screen.
        /// </summary>
        public void HighlightFeatures(string sClass, string[] asKeys)
        {
            try
            {
                AcMapMap map = AcMapMap.GetCurrentMap();
                FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                string keyList = string.Empty;
                foreach (string key in asKeys)
                {
                    // A separator goes before every key after the first: keys A and B give 'A',
                    // 'B'.
                    if (!string.IsNullOrEmpty(keyList))
                        keyList += ", ";
                    keyList += string.Format("'{0}'", EscapeFilterValue(key));
                }
                for (int index = 0; index < layers.GetLength(); index++)
                {
                    MapComLayer layer = layers.GetLayer(index);
                    AcMapLayer mapLayer = Utility.GetLayerById(layer);
                    if (mapLayer != null)
                    {
                        MgSelectionBase selection = new MgSelectionBase(map);
                        string filter = string.Format("{0} IN ({1})", layer.Source.sIdField, keyList);
                        MgFeatureQueryOptions options = new MgFeatureQueryOptions();
                        options.SetFilter(filter);
                        MgFeatureReader reader = mapLayer.SelectFeatures(options);
                        // Up to asKeys.Length features per layer are added, one per requested key.
                        selection.AddFeatures(mapLayer, reader, asKeys.Length);
                        FeatureEntityService.HighlightFeatures(selection);
                    }
                }
                AcMapMap.ForceScreenRefresh();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Inverse of HighlightFeature for one key; returns at once when class or key is empty, as
        /// before any single pick has been stored.
        /// </summary>
        public void UnhighlightFeature(string sClass, string sKey)
        {
            if (string.IsNullOrEmpty(sClass) || string.IsNullOrEmpty(sKey))
                return;
            try
            {
                AcMapMap map = AcMapMap.GetCurrentMap();
                FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                for (int index = 0; index < layers.GetLength(); index++)
                {
                    MapComLayer layer = layers.GetLayer(index);
                    AcMapLayer mapLayer = Utility.GetLayerById(layer);
                    if (mapLayer != null)
                    {
                        MgSelectionBase selection = new MgSelectionBase(map);
                        string filter = string.Format("{0} = '{1}'", layer.Source.sIdField, EscapeFilterValue(sKey));
                        MgFeatureQueryOptions options = new MgFeatureQueryOptions();
                        options.SetFilter(filter);
                        MgFeatureReader reader = mapLayer.SelectFeatures(options);
                        selection.AddFeatures(mapLayer, reader, 1);
                        FeatureEntityService.UnhighlightFeatures(selection);
                    }
                }
                AcMapMap.ForceScreenRefresh();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Prompts for objects, optionally only one and optionally through a type filter. Fills
        /// handleValues with the picked entity handles and, per catalogue class, sClasses and sKeys
        /// with the distinct ids of the selected features. Returns ids plus handles, -1 on error or
        /// exception, -2 on cancel, 0 for other prompt outcomes.
        /// </summary>
        public int SelectObjects(ref long[] handleValues, ref string[] sClasses, ref string[,] sKeys, string promptMessage, bool askSingle, SelectionFilterDefinitions filters)
        {
            try
            {
                using (AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    // Clearing the implied selection first makes the prompt start from an empty
                    // selection.
                    ed.SetImpliedSelection(new ObjectId[0]);
                    PromptSelectionOptions options = new PromptSelectionOptions();
                    options.SingleOnly = askSingle;
                    options.MessageForAdding = promptMessage;
                    PromptSelectionResult result = null;
                    // With no filter definitions any object can be picked.
                    if (filters.Count == 0)
                    {
                        result = ed.GetSelection(options);
                    }
                    else
                    {
                        SelectionFilter selectionFilter = new SelectionFilter(filters.GetTypedValue());
                        result = ed.GetSelection(options, selectionFilter);
                    }
                    // In single mode the previous pick is unhighlighted whatever the prompt
                    // outcome.
                    if (askSingle)
                        UnhighlightFeature(lastSelClass, lastSelKey);

                    if (result.Status == PromptStatus.OK)
                    {
                        SelectionSet selectionSet = result.Value;
                        // The drawing selection is turned into a feature selection grouped by map
                        // layer.
                        MgSelectionBase selection = FeatureEntityService.GetSelection(selectionSet);
                        List<long> handles = new List<long>();
                        foreach (ObjectId objectId in selectionSet.GetObjectIds())
                            handles.Add(objectId.Handle.Value);
                        handleValues = handles.ToArray();

                        MgReadOnlyLayerCollection selectedLayers = selection.GetLayers();
                        int count = 0;
                        if (selectedLayers != null)
                        {
                            MgFeatureReader reader = null;
                            Dictionary<string, HashSet<string>> keysByClass = new Dictionary<string, HashSet<string>>();
                            int maxKeys = 0;
                            foreach (MgLayerBase mapLayer in selectedLayers)
                            {
                                MgResourceIdentifier layerId = mapLayer.GetLayerDefinition();
                                MapComLayer layer = m_featureData.GetLayerByResourceID(layerId.ToString());
                                // Only database layers known to the catalogue give keys; SHP, SDF
                                // and raster layers are skipped.
                                if (layer == null || layer.Source.eProvider == EMDBProvider.fdoSHP || layer.Source.eProvider == EMDBProvider.fdoSDF || layer.Source.eProvider == EMDBProvider.fdoRaster)
                                    continue;

                                // When spatial-layer filters are present, a layer counts only if
                                // its source code is listed with the same geometry type.
                                if (filters.m_SpatialLayers.Count > 0)
                                {
                                    string geomType = layer.Source.sGeomType;
                                    if (!filters.m_SpatialLayers.ContainsKey(layer.Source.sCode))
                                        continue;
                                    MapComSource filterSource = filters.m_SpatialLayers[layer.Source.sCode];
                                    if (filterSource == null || filterSource.sGeomType != geomType)
                                        continue;
                                }
                                string classCode = layer.Source.sCode;
                                if (!keysByClass.ContainsKey(classCode))
                                    keysByClass.Add(classCode, new HashSet<string>());
                                reader = selection.GetSelectedFeatures(mapLayer, mapLayer.GetFeatureClassName(), false);
                                // A set per class drops repeated ids, so a feature picked twice is
                                // counted once.
                                while (reader.ReadNext())
                                    keysByClass[classCode].Add(reader.GetString(layer.Source.sIdField));
                                // maxKeys sizes the second dimension of sKeys: class A with 3 ids
                                // and class B with 1 give a 2x3 array whose B row ends with two
                                // null cells.
                                if (keysByClass[classCode].Count > maxKeys)
                                    maxKeys = keysByClass[classCode].Count;
                            }
                            if (keysByClass.Count > 0)
                            {
                                sClasses = keysByClass.Keys.ToArray();
                                // In single mode the first class and its first key are kept for
                                // the next call's unhighlight.
                                if (askSingle)
                                    lastSelClass = sClasses[0];
                                sKeys = new string[keysByClass.Count, maxKeys];
                                int classIndex = 0;
                                foreach (string classCode in keysByClass.Keys)
                                {
                                    HashSet<string> keys;
                                    if (keysByClass.TryGetValue(classCode, out keys))
                                    {
                                        int keyIndex = 0;
                                        foreach (string key in keys)
                                        {
                                            sKeys[classIndex, keyIndex] = key;
                                            keyIndex++;
                                        }
                                        classIndex++;
                                    }
                                }
                                if (askSingle)
                                    lastSelKey = sKeys[0, 0];
                            }
                            if (reader != null)
                                reader.Dispose();
                            // Total number of ids across all classes.
                            count = keysByClass.Aggregate(0, (total, entry) => total + entry.Value.Count);
                        }
                        // The returned count adds the number of handles to the number of ids.
                        count += handles.Count;
                        return count;
                    }
                    if (result.Status == PromptStatus.Error)
                        return -1;
                    if (result.Status == PromptStatus.Cancel)
                        return -2;
                }
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Locks the key's feature on the layers of the class in the current map and returns
        /// through selObj the handle of the first drawing entity showing it. Returns 0 when an
        /// entity was found, -1 when a layer is not in the map, on error, or when no entity was
        /// found.
        /// </summary>
        public int FeatureCheckout(string sClass, string sKey, out long selObj)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            DocumentLock docLock = doc.LockDocument();
            int result = 0;
            selObj = 0L;
            using (docLock)
            {
                using (db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        AcMapMap map = AcMapMap.GetCurrentMap();
                        MgFeatureCommandCollection commands = new MgFeatureCommandCollection();
                        FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                        for (int index = 0; index < layers.GetLength(); index++)
                        {
                            MapComLayer layer = layers.GetLayer(index);
                            string filter = string.Format("{0} = '{1}'", layer.Source.sIdField, EscapeFilterValue(sKey));
                            AcMapLayer mapLayer = Utility.GetLayerById(layer);
                            // A class layer missing from the map ends the call with -1.
                            if (mapLayer == null)
                            {
                                selObj = 0L;
                                return -1;
                            }
                            MgLockFeatures lockFeatures = new MgLockFeatures(mapLayer.GetFeatureClassName(), filter);
                            commands.Add(lockFeatures);
                            // The lock is sent through the layer's UpdateFeatures with the command
                            // collection built so far.
                            mapLayer.UpdateFeatures(commands);
                            MgFeatureQueryOptions options = new MgFeatureQueryOptions();
                            options.SetFilter(filter);
                            MgFeatureReader reader = mapLayer.SelectFeatures(options);
                            MgSelectionBase selection = new MgSelectionBase(map);
                            // The locked features are read back and turned into a drawing
                            // selection to get an entity handle.
                            selection.AddFeatures(mapLayer, reader, 0);
                            SelectionSet selectionSet = FeatureEntityService.AddFeaturesToSelectionSet(null, selection);
                            // The loop stops at the first layer whose selection yields an entity.
                            if (selectionSet.Count > 0)
                            {
                                ObjectId objectId = selectionSet.GetObjectIds()[0];
                                selObj = objectId.Handle.Value;
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        selObj = 0L;
                        return -1;
                    }
                }
            }
            // A zero handle means nothing was found and becomes -1.
            if (selObj == 0L)
                result = -1;
            return result;
        }

        /// <summary>
        /// Sends an unlock command for the key to each layer of the class in the current map inside
        /// one transaction; any exception aborts it and returns -1, otherwise 0.
        /// </summary>
        public int FeatureUndoCheckout(string sClass, string sKey)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (doc.LockDocument())
            {
                Transaction transaction = db.TransactionManager.StartTransaction();
                using (transaction)
                {
                    try
                    {
                        AcMapMap map = AcMapMap.GetCurrentMap();
                        FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                        for (int index = 0; index < layers.GetLength(); index++)
                        {
                            MapComLayer layer = layers.GetLayer(index);
                            string filter = string.Format("{0} = '{1}'", layer.Source.sIdField, EscapeFilterValue(sKey));
                            MgFeatureCommandCollection commands = new MgFeatureCommandCollection();
                            AcMapLayer mapLayer = Utility.GetLayerById(layer);
                            MgUnlockFeatures unlockFeatures = new MgUnlockFeatures(mapLayer.GetFeatureClassName(), filter);
                            commands.Add(unlockFeatures);
                            mapLayer.UpdateFeatures(commands);
                        }
                        // The commit runs only after every layer accepted its unlock.
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Abort();
                        return -1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Saves pending edits matching the key on each visible layer of the class. Returns 0, or
        /// -1 after printing the error and aborting the transaction.
        /// </summary>
        public int FeatureCommit(string sClass, string sKey)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            DocumentLock docLock = doc.LockDocument();
            bool saved = false;
            using (docLock)
            {
                Transaction transaction = db.TransactionManager.StartTransaction();
                using (transaction)
                {
                    try
                    {
                        AcMapMap map = AcMapMap.GetCurrentMap();
                        FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                        for (int index = 0; index < layers.GetLength(); index++)
                        {
                            MapComLayer layer = layers.GetLayer(index);
                            AcMapLayer mapLayer = Utility.GetLayerById(layer);
                            // Hidden layers are skipped, so their edits stay pending.
                            if (mapLayer.GetVisible())
                            {
                                string filter = string.Format("{0} = '{1}'", layer.Source.sIdField, EscapeFilterValue(sKey));
                                MgFeatureQueryOptions options = new MgFeatureQueryOptions();
                                options.SetFilter(filter);
                                // The key filter limits the save to the edits of this feature.
                                mapLayer.SaveFeatureChanges(options);
                                saved = true;
                            }
                        }
                        // When no layer was visible, the exception asks the user to show at least
                        // one layer and leads to -1.
                        if (!saved)
                            throw new Exception(" - Rendere visibile almeno un layer per salvare l'oggetto!");
                    }
                    catch (Exception ex)
                    {
                        ed.WriteMessage("FeatureCommit {0}\n", ex.Message);
                        transaction.Abort();
                        return -1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns 1 when the key is among the locked features of a visible layer of the class on
        /// the current map, 0 when not, -1 on error.
        /// </summary>
        public int IsFeatureCheckedOut(string sClass, string sKey)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (doc.LockDocument())
            {
                using (db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        AcMapMap map = AcMapMap.GetCurrentMap();
                        FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                        if (layers != null)
                        {
                            for (int index = 0; index < layers.GetLength(); index++)
                            {
                                MapComLayer layer = layers.GetLayer(index);
                                AcMapLayer mapLayer = Utility.GetLayerById(layer);
                                if (mapLayer != null && mapLayer.GetVisible())
                                {
                                    MgFeatureReader reader = mapLayer.GetLockedFeatures();
                                    while (reader.ReadNext())
                                    {
                                        // Ids are compared as exact, case-sensitive strings.
                                        if (reader.GetString(layer.Source.sIdField) == sKey)
                                            return 1;
                                    }
                                }
                            }
                        }
                        return 0;
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
            }
        }

        /// <summary>
        /// Turns the name/value rows of sValues into typed properties using the class definition of
        /// the first layer, then inserts or updates the feature with the key, saves it and
        /// refreshes all layers of the class. Returns 1 when the class has no layer on the current
        /// map, 0 otherwise; exceptions reach the caller.
        /// </summary>
        private int UpsertFeature(string FDO_Class, string FDO_KEY, object[,] sValues, bool bModeInsert)
        {
            FeatureData layers = m_featureData.GetLayers(FDO_Class, AcMapMap.GetCurrentMap().Name);
            if (layers == null || layers.GetLength() == 0)
                return 1;

            MapComLayer layer = layers.GetLayer(0);
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (doc.LockDocument())
            {
                Transaction transaction = db.TransactionManager.StartTransaction();
                using (transaction)
                {
                    AcMapLayer mapLayer = Utility.GetLayerById(layer);
                    string className = mapLayer.GetFeatureClassName();
                    MgFeatureCommandCollection commands = new MgFeatureCommandCollection();
                    MgPropertyCollection properties = new MgPropertyCollection();
                    MgPropertyDefinitionCollection definitions = mapLayer.GetClassDefinition().GetProperties();
                    // Each row holds the property name in column 0 and the value in column 1; a
                    // null value skips the row, DBNull writes an explicit null. A row {"HEIGHT",
                    // 3.5} on a Double property gives a double property HEIGHT of 3.5.
                    for (int row = sValues.GetLowerBound(0); row <= sValues.GetUpperBound(0); row++)
                    {
                        object value = sValues[row, 1];
                        if (value == null)
                            continue;

                        string name = (string)sValues[row, 0];
                        // The name must match a property of the class definition.
                        MgPropertyDefinition definition = definitions.GetItem(name);
                        MgNullableProperty property = null;
                        bool isNull = value is DBNull;
                        // Geometry arrives as WKT text and is stored as AGF bytes, under the
                        // source's geometry field name rather than the row's name.
                        if (definition.PropertyType == MgFeaturePropertyType.GeometricProperty)
                        {
                            if (isNull)
                            {
                                property = new MgGeometryProperty(layer.Source.sGeomField, null);
                                property.SetNull(true);
                            }
                            else
                            {
                                MgGeometry geometry = new MgWktReaderWriter().Read((string)value);
                                MgAgfReaderWriter agfReaderWriter = new MgAgfReaderWriter();
                                property = new MgGeometryProperty(layer.Source.sGeomField, agfReaderWriter.Write(geometry));
                            }
                        }
                        else if (definition.PropertyType == MgFeaturePropertyType.DataProperty)
                        {
                            // Values are unboxed with direct casts, so each must already have the
                            // exact type of its column: an Int32 column needs a boxed int, not a
                            // long or a string.
                            switch (((MgDataPropertyDefinition)definition).DataType)
                            {
                                case MgPropertyType.Boolean:
                                    if (isNull)
                                    {
                                        property = new MgBooleanProperty(name, false);
                                        // Null properties are built with a placeholder value and
                                        // then flagged null.
                                        property.SetNull(true);
                                    }
                                    else
                                    {
                                        property = new MgBooleanProperty(name, (bool)value);
                                    }
                                    break;
                                case MgPropertyType.Double:
                                    if (isNull)
                                    {
                                        property = new MgDoubleProperty(name, 0d);
                                        property.SetNull(true);
                                    }
                                    else
                                    {
                                        property = new MgDoubleProperty(name, (double)value);
                                    }
                                    break;
                                case MgPropertyType.Int16:
                                    if (isNull)
                                    {
                                        property = new MgInt16Property(name, 0);
                                        property.SetNull(true);
                                    }
                                    else
                                    {
                                        property = new MgInt16Property(name, (short)value);
                                    }
                                    break;
                                case MgPropertyType.Int32:
                                    if (isNull)
                                    {
                                        property = new MgInt32Property(name, 0);
                                        property.SetNull(true);
                                    }
                                    else
                                    {
                                        property = new MgInt32Property(name, (int)value);
                                    }
                                    break;
                                case MgPropertyType.Int64:
                                    if (isNull)
                                    {
                                        property = new MgInt64Property(name, 0L);
                                        property.SetNull(true);
                                    }
                                    else
                                    {
                                        property = new MgInt64Property(name, (long)value);
                                    }
                                    break;
                                case MgPropertyType.Single:
                                    if (isNull)
                                    {
                                        property = new MgSingleProperty(name, 0f);
                                        property.SetNull(true);
                                    }
                                    else
                                    {
                                        property = new MgSingleProperty(name, (float)value);
                                    }
                                    break;
                                case MgPropertyType.String:
                                    if (isNull)
                                    {
                                        property = new MgStringProperty(name, "");
                                        property.SetNull(true);
                                    }
                                    else
                                    {
                                        property = new MgStringProperty(name, (string)value);
                                    }
                                    break;
                                // Other data types, and property kinds that are neither geometry
                                // nor data, give no property, so the row is dropped.
                                default:
                                    break;
                            }
                        }
                        if (property != null)
                            properties.Add(property);
                    }

                    // The key filter also goes into the save options, limiting SaveFeatureChanges
                    // to this feature; for updates it selects which features change.
                    string filter = string.Format("{0} = '{1}'", layer.Source.sIdField, EscapeFilterValue(FDO_KEY));
                    MgFeatureCommand command;
                    if (bModeInsert)
                        command = new MgInsertFeatures(className, properties);
                    else
                        command = new MgUpdateFeatures(className, properties, filter);
                    commands.Add(command);
                    mapLayer.UpdateFeatures(commands);
                    MgFeatureQueryOptions options = new MgFeatureQueryOptions();
                    options.SetFilter(filter);
                    mapLayer.SaveFeatureChanges(options);
                    // The drawing transaction is committed only after the feature save succeeded.
                    transaction.Commit();
                    // All layers of the class are refreshed, since several may show the same data.
                    for (int index = 0; index < layers.GetLength(); index++)
                        Utility.GetLayerById(layers.GetLayer(index)).ForceRefresh();
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns UpsertFeature's code, or 2 after printing the exception.
        /// </summary>
        public int InsertFeature(string FDO_Class, string FDO_KEY, object[,] sValues)
        {
            int result = 1;
            try
            {
                result = UpsertFeature(FDO_Class, FDO_KEY, sValues, true);
            }
            catch (Exception ex)
            {
                ed.WriteMessage("InsertFeature: {0}\n", ex.Message);
                return 2;
            }
            return result;
        }

        /// <summary>
        /// Update counterpart of InsertFeature with the same return codes.
        /// </summary>
        public int UpdateFeature(string FDO_Class, string FDO_KEY, object[,] sValues)
        {
            int result = 1;
            try
            {
                result = UpsertFeature(FDO_Class, FDO_KEY, sValues, false);
            }
            catch (Exception ex)
            {
                ed.WriteMessage("UpdateFeature: {0}\n", ex.Message);
                return 2;
            }
            return result;
        }

        /// <summary>
        /// Deletes the features matching the key through the first layer of the class, saves,
        /// commits and refreshes every layer of the class. Returns 1 when the class has no layer on
        /// the current map or on error, 0 otherwise.
        /// </summary>
        public int RemoveFeature(string FDO_Class, string FDO_KEY)
        {
            FeatureData layers = m_featureData.GetLayers(FDO_Class, AcMapMap.GetCurrentMap().Name);
            if (layers.GetLength() == 0)
                return 1;

            MapComLayer layer = layers.GetLayer(0);
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (doc.LockDocument())
            {
                Transaction transaction = db.TransactionManager.StartTransaction();
                using (transaction)
                {
                    try
                    {
                        AcMapLayer mapLayer = Utility.GetLayerById(layer);
                        string className = mapLayer.GetFeatureClassName();
                        MgFeatureCommandCollection commands = new MgFeatureCommandCollection();
                        string filter = string.Format("{0} = '{1}'", layer.Source.sIdField, EscapeFilterValue(FDO_KEY));
                        MgDeleteFeatures deleteFeatures = new MgDeleteFeatures(className, filter);
                        commands.Add(deleteFeatures);
                        // The delete is applied to the layer and then saved with the same key
                        // filter.
                        mapLayer.UpdateFeatures(commands);
                        MgFeatureQueryOptions options = new MgFeatureQueryOptions();
                        options.SetFilter(filter);
                        mapLayer.SaveFeatureChanges(options);
                        transaction.Commit();
                        for (int index = 0; index < layers.GetLength(); index++)
                            Utility.GetLayerById(layers.GetLayer(index)).ForceRefresh();
                    }
                    catch (Exception ex)
                    {
                        ed.WriteMessage("RemoveFeature: {0}\n", ex.Message);
                        return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Looks for a feature inside a square of half-side coeff around (x, y). On a hit, sClass
        /// and sKey receive the class code and the id of the first feature read and true is
        /// returned; sKey is cleared on entry.
        /// </summary>
        public bool GetClosestFeature(long hndl, double x, double y, double coeff, ref string sClass, ref string sKey)
        {
            AcMapMap map = AcMapMap.GetCurrentMap();
            FeatureData layers = new FeatureData();
            sKey = "";
            // Without a class, the layer comes from the drawing entity whose handle is hndl; an
            // unknown handle returns false.
            if (sClass == null || sClass == "")
            {
                try
                {
                    Handle handle = new Handle(hndl);
                    AcMapLayer mapLayer = FeatureEntityService.GetLayer(AcadApp.DocumentManager.MdiActiveDocument.Database.GetObjectId(false, handle, 0));
                    layers.AddLayer(m_featureData.GetLayerByResourceID(mapLayer.GetLayerDefinition().ToString()));
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                // With a class, all of its layers on the current map are searched in order.
                layers = m_featureData.GetLayers(sClass, map.GetName());
            }
            if (layers == null)
                return false;
            // Only the first layer's provider is checked; raster classes return false.
            if (layers.GetLayer(0).Source.eProvider == EMDBProvider.fdoRaster)
                return false;

            MgGeometryFactory factory = new MgGeometryFactory();
            MgCoordinateCollection coordinates = new MgCoordinateCollection();
            // The corners run clockwise from lower-left: x=10, y=20, coeff=2 give (8,18), (8,22),
            // (12,22), (12,18).
            coordinates.Add(factory.CreateCoordinateXY(x - coeff, y - coeff));
            coordinates.Add(factory.CreateCoordinateXY(x - coeff, y + coeff));
            coordinates.Add(factory.CreateCoordinateXY(x + coeff, y + coeff));
            coordinates.Add(factory.CreateCoordinateXY(x + coeff, y - coeff));
            MgGeometry searchArea = factory.CreatePolygon(factory.CreateLinearRing(coordinates), null);
            for (int index = 0; index < layers.GetLength(); index++)
            {
                MapComLayer layer = layers.GetLayer(index);
                AcMapLayer mapLayer = Utility.GetLayerById(layer);
                MgFeatureQueryOptions options = new MgFeatureQueryOptions();
                // The spatial filter uses the source's geometry field and the Intersects test.
                options.SetSpatialFilter(layer.Source.sGeomField, searchArea, MgFeatureSpatialOperations.Intersects);
                MgFeatureReader reader = mapLayer.SelectFeatures(options);
                if (reader.ReadNext())
                {
                    sClass = layer.Source.sCode;
                    sKey = reader.GetString(layer.Source.sIdField);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the Filter element of the layer's stored definition in parentheses, so "TYPE =
        /// 1" becomes "( TYPE = 1 )"; an empty string when there is none or on error.
        /// </summary>
        private string getFilter(AcMapLayer mLayer)
        {
            string resourceId = mLayer.GetLayerDefinition().ToString();
            // The record is needed only to name the layer in the error message.
            MapComLayer layer = m_featureData.GetLayerByResourceID(resourceId);
            try
            {
                MgByteReader content = ResourceService.GetResourceContent(mLayer.GetLayerDefinition());
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(content.ToString());
                XmlNode filterNode = doc.SelectSingleNode(sLayerDefaultPath + "/" + sFilterFieldName);
                if (filterNode != null)
                    return string.Format("( {0} )", filterNode.InnerText);
            }
            catch (Exception ex)
            {
                ed.WriteMessage("Errore processando il filtro del layer {0}_{1} ({2}).\n", layer.Source.sCode, layer.iPrCode, ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Combines the record's default and user filters and writes the result into the layer's
        /// stored definition, then refreshes the map layer. Default "( A = 1 )" and user "B = 2"
        /// give "( A = 1 ) AND ( B = 2 )", stored wrapped once more as "( ( A = 1 ) AND ( B = 2 )
        /// )".
        /// </summary>
        private void updateFilter(MapComLayer layer)
        {
            // && binds tighter than ||, so this reads: not a main-database spatial layer, or both
            // filters empty.
            if (layer.Source.eProvider != EMDBProvider.fdoSpatial || layer.sDefFilter.Length == 0 && layer.sFilter.Length == 0)
                return;

            string filter = layer.sDefFilter;
            if (filter.Length > 0 && layer.sFilter.Length > 0)
                filter += " AND ";
            if (layer.sFilter.Length > 0)
                filter += string.Format("( {0} )", layer.sFilter);

            // Without a stored definition nothing is written.
            if (Utility.IsLayerDefined(ResourceService, layer))
            {
                try
                {
                    MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(layer);
                    MgByteReader content = ResourceService.GetResourceContent(layerId);
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(content.ToString());
                        XmlNode layerNode = doc.SelectSingleNode(sLayerDefaultPath);
                        XmlNode filterNode = layerNode.SelectSingleNode(sFilterFieldName);
                        // A definition without a Filter element gets one appended to its
                        // VectorLayerDefinition node.
                        if (filterNode == null)
                        {
                            filterNode = doc.CreateNode(XmlNodeType.Element, "Filter", null);
                            filterNode.InnerText = string.Format("( {0} )", filter);
                            layerNode.AppendChild(filterNode);
                        }
                        else
                        {
                            filterNode.InnerText = string.Format("( {0} )", filter);
                        }
                        byte[] bytes = Utility.StringToBytes(doc.OuterXml.ToString());
                        content = new MgByteSource(bytes, bytes.Length).GetReader();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    // If the XML step failed, content still holds the reader returned by
                    // GetResourceContent, and that reader is written back.
                    ResourceService.SetResource(layerId, content, null);
                    AcMapLayer mapLayer = Utility.GetLayerById(layer);
                    if (mapLayer != null)
                        mapLayer.ForceRefresh();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Lists the property names of the class definition of the first layer of the class on the
        /// current map and returns their count.
        /// </summary>
        public int GetSchema(string sClass, out string[] sFields)
        {
            AcMapMap map = AcMapMap.GetCurrentMap();
            MgPropertyDefinitionCollection definitions = Utility.GetLayerById(m_featureData.GetLayers(sClass, map.Name).GetLayer(0)).GetClassDefinition().GetProperties();
            sFields = new string[definitions.Count];
            for (int index = 0; index < definitions.Count; index++)
                sFields[index] = definitions[index].Name;
            return sFields.GetLength(0);
        }

        /// <summary>
        /// Shows or hides a layer. Returns -1 for a null layer or a failed removal, -2 for an
        /// unknown map, 0 otherwise.
        /// </summary>
        public int SetLayerVisible(MapComLayer layer, bool visibility)
        {
            if (layer == null)
                return -1;

            MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(layer);
            MgMapBase map = MapService.GetMaps().GetItem(layer.sMap);
            if (map == null)
                return -2;

            MgLayerCollection mapLayers = map.GetLayers();
            AcMapLayer mapLayer = null;
            bool found = false;
            for (int index = 0; index < mapLayers.Count; index++)
            {
                // found guards the later use of mapLayer, which ends on the last item when nothing
                // matched.
                mapLayer = mapLayers.GetItem(index) as AcMapLayer;
                if (mapLayer.GetLayerDefinition().ToString() == layerId.ToString())
                {
                    found = true;
                    break;
                }
            }
            if (visibility)
            {
                if (found)
                {
                    using (AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        mapLayer.SetVisible(true);
                        mapLayer.ForceRefresh();
                    }
                }
                else if (Utility.IsLayerDefined(ResourceService, layer))
                {
                    // A layer with a definition but not in the map is added against the main
                    // source and the table of its own source.
                    AddToMap(Utility.GetSourceID(m_cDbName), layer, Utility.GetFDOSchema(m_cProvider), layer.Source.sTableName);
                }
            }
            else if (found)
            {
                try
                {
                    // Hiding removes the layer from the map while its stored definition stays, so
                    // a later show can add it again.
                    mapLayers.Remove(mapLayer);
                    return 0;
                }
                catch
                {
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns 2 when the layer is in its map and visible, 1 when present but hidden, 0 when
        /// not in the map, -1 for a null layer, unknown map or error; these are the codes stored in
        /// iVisible.
        /// </summary>
        public int GetLayerVisible(MapComLayer layer)
        {
            if (layer == null)
                return -1;

            MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(layer);
            try
            {
                AcMapMapCollection maps = MapService.GetMaps();
                if (!maps.Contains(layer.sMap))
                    return -1;
                MgLayerCollection mapLayers = maps.GetItem(layer.sMap).GetLayers();
                MgLayerBase mapLayer = null;
                for (int index = 0; index < mapLayers.Count; index++)
                {
                    mapLayer = mapLayers.GetItem(index);
                    if (mapLayer.GetLayerDefinition().ToString() == layerId.ToString())
                        return mapLayer.GetVisible() ? 2 : 1;
                }
            }
            catch
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Updates the record's label and the catalogue, then renames the matching map layer.
        /// Returns 0 renamed, -1 not in the map, -2 for null layer, unknown map or error; the
        /// record keeps the new label in every non-null case.
        /// </summary>
        public int SetLayerName(MapComLayer layer, string layerName)
        {
            if (layer == null)
                return -2;

            layer.sLabel = layerName;
            m_featureData.UpdateLayer(layer);
            MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(layer);
            try
            {
                AcMapMapCollection maps = MapService.GetMaps();
                if (!maps.Contains(layer.sMap))
                    return -2;
                MgLayerCollection mapLayers = maps.GetItem(layer.sMap).GetLayers();
                AcMapLayer mapLayer = null;
                for (int index = 0; index < mapLayers.Count; index++)
                {
                    mapLayer = (AcMapLayer)mapLayers.GetItem(index);
                    if (mapLayer.GetLayerDefinition().ToString() == layerId.ToString())
                    {
                        mapLayer.SetName(layerName);
                        return 0;
                    }
                }
            }
            catch
            {
                return -2;
            }
            return -1;
        }

        /// <summary>
        /// Returns the map layer's display name when it is in the map, otherwise the record's
        /// label; a null record gives the marker "&lt;null_layer&gt;".
        /// </summary>
        public string GetLayerName(MapComLayer layer)
        {
            if (layer == null)
                return "<null_layer>";

            MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(layer);
            string name = layer.sLabel;
            try
            {
                AcMapMapCollection maps = MapService.GetMaps();
                if (!maps.Contains(layer.sMap))
                    return name;
                MgLayerCollection mapLayers = maps.GetItem(layer.sMap).GetLayers();
                for (int index = 0; index < mapLayers.Count; index++)
                {
                    if (mapLayers.GetItem(index).GetLayerDefinition().ToString() == layerId.ToString())
                    {
                        name = mapLayers.GetItem(index).Name;
                        break;
                    }
                }
            }
            catch
            {
            }
            return name;
        }

        /// <summary>
        /// Same pattern as SetLayerName: the record and catalogue are updated first, then the
        /// matching map layer; same return codes.
        /// </summary>
        public int SetLayerSelectable(MapComLayer layer, bool selectable)
        {
            if (layer == null)
                return -2;

            layer.bSelectable = selectable;
            m_featureData.UpdateLayer(layer);
            MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(layer);
            try
            {
                AcMapMapCollection maps = MapService.GetMaps();
                if (!maps.Contains(layer.sMap))
                    return -2;
                MgLayerCollection mapLayers = maps.GetItem(layer.sMap).GetLayers();
                AcMapLayer mapLayer = null;
                for (int index = 0; index < mapLayers.Count; index++)
                {
                    mapLayer = (AcMapLayer)mapLayers.GetItem(index);
                    if (mapLayer.GetLayerDefinition().ToString() == layerId.ToString())
                    {
                        mapLayer.SetSelectable(selectable);
                        return 0;
                    }
                }
            }
            catch
            {
                return -2;
            }
            return -1;
        }

        /// <summary>
        /// Prefers the live Selectable flag of the map layer and falls back to the record's value.
        /// </summary>
        public bool GetLayerSelectable(MapComLayer layer)
        {
            if (layer == null)
                return false;

            MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(layer);
            bool selectable = layer.bSelectable;
            try
            {
                AcMapMapCollection maps = MapService.GetMaps();
                if (!maps.Contains(layer.sMap))
                    return selectable;
                MgLayerCollection mapLayers = maps.GetItem(layer.sMap).GetLayers();
                for (int index = 0; index < mapLayers.Count; index++)
                {
                    if (mapLayers.GetItem(index).GetLayerDefinition().ToString() == layerId.ToString())
                    {
                        selectable = mapLayers.GetItem(index).Selectable;
                        break;
                    }
                }
            }
            catch
            {
            }
            return selectable;
        }

        /// <summary>
        /// Stores new style XML on the record and rewrites the stored definition with the main
        /// source and "schema:table" feature name. Returns 0 on success, -1 for an unknown map or
        /// missing definition, -2 for a null layer or failed write, -3 for XML that does not parse.
        /// </summary>
        public int SetLayerXML(MapComLayer layer, string styleXML)
        {
            if (layer == null)
                return -2;

            // The record keeps the new style even when a later step fails.
            layer.sStyle = styleXML;
            m_featureData.UpdateLayer(layer);
            try
            {
                AcMapMapCollection maps = MapService.GetMaps();
                if (!maps.Contains(layer.sMap))
                    return -1;
                maps.GetItem(layer.sMap).GetLayers();
            }
            catch
            {
                return -1;
            }

            MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(layer);
            if (!ResourceService.ResourceExists(layerId))
                return -1;

            MapComSource source = layer.Source;
            // An empty style is replaced by a generated definition for the main source.
            if (styleXML.Length == 0)
                styleXML = GraphicUtilities.CreateLayerDefinitionXml(FeatureService, layerId.ToString(), Utility.GetSourceID(m_cDbName), Utility.GetFDOSchema(m_cProvider), source.sTableName, Utility.GetGeomType(source.sGeomType), source.sGeomField, source.sRotation);

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(styleXML);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return -3;
            }
            // Source and feature name always target the main database, whatever provider the
            // layer's own source uses.
            string featureName = Utility.GetFDOSchema(m_cProvider) + ":" + source.sTableName;
            doc.GetElementsByTagName("ResourceId")[0].InnerText = Utility.GetSourceID(m_cDbName).ToString();
            doc.GetElementsByTagName("FeatureName")[0].InnerText = featureName;
            string layerXml = doc.OuterXml.ToString();
            try
            {
                byte[] bytes = Utility.StringToBytes(layerXml);
                MgByteReader reader = new MgByteSource(bytes, bytes.Length).GetReader();
                ResourceService.SetResource(layerId, reader, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return -2;
            }
            return 0;
        }

        /// <summary>
        /// Returns the stored definition passed through Utility.GetNormalizedLayerXML with the user
        /// filter and the Filter element name, or the record's style when no definition is stored.
        /// </summary>
        public string GetLayerXML(MapComLayer layer)
        {
            MgResourceIdentifier layerId = Utility.ObtainLayerIdentifier(layer);
            if (ResourceService.ResourceExists(layerId))
                return Utility.GetNormalizedLayerXML(ResourceService.GetResourceContent(layerId).ToString(), layer.sFilter, sFilterFieldName);
            return layer.sStyle;
        }

        /// <summary>
        /// Collects the distinct ids of all features on the layers of the class in the current map,
        /// in first-seen order, into sKeys and returns their count; -1 on error, leaving sKeys
        /// unchanged.
        /// </summary>
        public int GetLayerFeatures(string sClass, ref string[] sKeys)
        {
            List<string> keys = new List<string>();
            try
            {
                AcMapMap map = AcMapMap.GetCurrentMap();
                FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                for (int index = 0; index < layers.GetLength(); index++)
                {
                    MapComLayer layer = layers.GetLayer(index);
                    // An empty query options object selects every feature of the layer.
                    MgFeatureReader reader = Utility.GetLayerById(layer).SelectFeatures(new MgFeatureQueryOptions());
                    while (reader.ReadNext())
                    {
                        string key = reader.GetString(layer.Source.sIdField);
                        // Ids present on several layers are kept once.
                        if (!keys.Contains(key))
                            keys.Add(key);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return -1;
            }
            int count = keys.Count;
            string[] result = new string[count];
            for (int index = 0; index < count; index++)
                result[index] = keys[index];
            sKeys = result;
            return count;
        }

        /// <summary>
        /// Returns the ids of the features in the layer's edit set and their count; 0 for a layer
        /// not loaded, read-only or raster, -1 when it is not in the map, -2 on error. sKeys is
        /// replaced only on success.
        /// </summary>
        public int GetCheckedOutFeatures(MapComLayer @record, ref string[] sKeys)
        {
            AcMapLayer mapLayer = Utility.GetLayerById(@record);
            if (mapLayer == null)
                return -1;
            if (!mapLayer.IsLoaded || mapLayer.IsLayerReadOnly())
                return 0;
            if (@record.Source.eProvider == EMDBProvider.fdoRaster)
                return 0;

            int count;
            try
            {
                MgBatchPropertyCollection ids = mapLayer.GetIdsOfEditSetFeatures();
                MgFeatureReader reader = mapLayer.GetFeatures(ids);
                count = 0;
                List<string> keys = new List<string>();
                while (reader.ReadNext())
                {
                    count++;
                    keys.Add(reader.GetString(@record.Source.sIdField));
                }
                sKeys = keys.ToArray();
            }
            catch (Exception ex)
            {
                MessageBox.Show(mapLayer.Name + "\n" + ex.Message);
                count = -2;
            }
            return count;
        }

        /// <summary>
        /// Compares live state with the record: style XML after normalising, dropping newlines and
        /// upper-casing, display name, visibility code, and whether the view order differs from the
        /// default. Styles differing only in letter case or line breaks count as unchanged.
        /// </summary>
        public bool CheckStyleChanged(MapComLayer layer)
        {
            if (layer == null)
                return false;

            bool changed = false;
            string currentXml = null;
            try
            {
                string layerXml = GetLayerXML(layer);
                string storedXml = Utility.GetNormalizedLayerXML(layer.sStyle, layer.sFilter, sFilterFieldName);
                currentXml = layerXml;
                string normalizedCurrent = layerXml.Replace("\n", "").ToUpper();
                storedXml = storedXml.Replace("\n", "").ToUpper();
                string currentName = GetLayerName(layer);
                string storedName = layer.sLabel;
                int currentVisible = GetLayerVisible(layer);
                int storedVisible = layer.iVisible;
                int defaultOrder = layer.iDefViewOrder;
                int viewOrder = layer.iViewOrder;
                bool styleChanged = normalizedCurrent != storedXml;
                bool nameChanged = currentName != storedName;
                bool visibleChanged = currentVisible != storedVisible;
                // The order test compares the record's own two fields, not the map.
                bool orderChanged = defaultOrder != viewOrder;
                changed = styleChanged | nameChanged | visibleChanged | orderChanged;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("CheckStyleChanged(): {0}", ex.Message));
                return false;
            }
            try
            {
                // A change is reported only if the live XML parses; otherwise a warning is shown
                // and false returned.
                if (changed && !string.IsNullOrEmpty(currentXml))
                    new XmlDocument().LoadXml(currentXml);
            }
            catch (XmlException ex)
            {
                MessageBox.Show(string.Format("Errore nell'XML di definizione dello stile per il layer:\"{0}\" ({1})\n", GetLayerName(layer), ex.Message), "Attenzione");
                return false;
            }
            return changed;
        }

        /// <summary>
        /// True when the name is used by a layer of the map or by a catalogue record of that map.
        /// </summary>
        public bool CheckName(string mapName, string layerName)
        {
            AcMapMapCollection maps = MapService.GetMaps();
            try
            {
                // An unknown map throws here and only the catalogue check remains.
                foreach (MgLayerBase mapLayer in maps.GetItem(mapName).GetLayers())
                {
                    if (mapLayer.Name == layerName)
                        return true;
                }
            }
            catch (Exception)
            {
            }
            foreach (MapComLayer layer in m_featureData.GetLayersByMap(mapName))
            {
                if (layer.sLabel == layerName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Copies live style, name, visibility code and selectability into the record and
        /// catalogue; returns 0.
        /// </summary>
        public int SaveLayerState(MapComLayer layer)
        {
            if (layer != null)
            {
                layer.sStyle = GetLayerXML(layer);
                layer.sLabel = GetLayerName(layer);
                // Codes from GetLayerVisible are stored as they are, so a layer not in the map
                // saves 0.
                layer.iVisible = GetLayerVisible(layer);
                layer.bSelectable = GetLayerSelectable(layer);
                m_featureData.UpdateLayer(layer);
            }
            return 0;
        }

        /// <summary>
        /// Refreshes the loaded layers of the class and then the screen; returns 0 even after an
        /// error, which is printed.
        /// </summary>
        public int RefreshFeatures(string sClass, string[] sKeys)
        {
            try
            {
                AcMapMap map = AcMapMap.GetCurrentMap();
                FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                for (int index = 0; index < layers.GetLength(); index++)
                {
                    MapComLayer layer = layers.GetLayer(index);
                    AcMapLayer mapLayer = Utility.GetLayerById(layer);
                    if (mapLayer != null)
                    {
                        // Visible layers with keys get a refresh limited to those features; the
                        // others are refreshed as a whole.
                        if (sKeys != null && mapLayer.Visible)
                        {
                            MgBatchPropertyCollection batch = new MgBatchPropertyCollection();
                            for (int keyIndex = 0; keyIndex < sKeys.Length; keyIndex++)
                            {
                                MgPropertyCollection properties = new MgPropertyCollection();
                                // Each key becomes one property collection holding the id field as
                                // a string, so keys K1 and K2 give two batch entries.
                                properties.Add(new MgStringProperty(layer.Source.sIdField, sKeys[keyIndex]));
                                batch.Add(properties);
                            }
                            mapLayer.ForceRefresh(batch);
                        }
                        else
                        {
                            mapLayer.ForceRefresh();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ed.WriteMessage("RefreshFeatures: {0}\n", ex.Message);
            }
            AcMapMap.ForceScreenRefresh();
            return 0;
        }

        /// <summary>
        /// Discards pending edits on each loaded layer of the class; the screen is refreshed only
        /// if at least one layer was reverted. Returns 0.
        /// </summary>
        public int RevertClassChanges(string sClass)
        {
            bool reverted = false;
            try
            {
                AcMapMap map = AcMapMap.GetCurrentMap();
                FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                for (int index = 0; index < layers.GetLength(); index++)
                {
                    AcMapLayer mapLayer = Utility.GetLayerById(layers.GetLayer(index));
                    if (mapLayer != null)
                    {
                        mapLayer.DiscardFeatureChanges();
                        reverted = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ed.WriteMessage("RevertFeatureChanges: {0}\n", ex.Message);
            }
            if (reverted)
                AcMapMap.ForceScreenRefresh();
            return 0;
        }

        /// <summary>
        /// Finds the first map layer with the given display name and returns its catalogue record
        /// through the definition id; null when the map or label is unknown.
        /// </summary>
        public MapComLayer GetLayerFromLabel(string sMap, string sLabel)
        {
            AcMapMap map = MapService.Maps.GetItem(sMap) as AcMapMap;
            if (map == null)
                return null;

            MgLayerCollection mapLayers = map.GetLayers();
            for (int index = 0; index < mapLayers.Count; index++)
            {
                if (mapLayers[index].Name == sLabel)
                {
                    MgResourceIdentifier layerId = mapLayers[index].GetLayerDefinition();
                    if (layerId == null)
                        return null;
                    return m_featureData.GetLayerByResourceID(layerId.ToString());
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the key's geometry from the main feature source, through a class layer whose
        /// record is visible (iVisible 2), or else the first hidden one (1). Returns null when no
        /// layer qualifies, the feature is absent, the AGF cannot be read, or any step throws. The
        /// caller disposes the result.
        /// </summary>
        private MgGeometry RetrieveGeometryFromRepository(string sClass, string sKey)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            MgGeometry geometry = null;
            MapComLayer layer = null;
            using (doc.LockDocument())
            {
                using (db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        AcMapMap map = AcMapMap.GetCurrentMap();
                        FeatureData layers = m_featureData.GetLayers(sClass, map.Name);
                        // An empty class returns null at once.
                        if (layers.GetLength() == 0)
                            return geometry;

                        MapComLayer hiddenLayer = null;
                        for (int index = 0; index < layers.GetLength(); index++)
                        {
                            MapComLayer candidate = layers.GetLayer(index);
                            if (candidate.iVisible == 2)
                            {
                                layer = candidate;
                                break;
                            }
                            if (hiddenLayer == null && candidate.iVisible == 1)
                                hiddenLayer = candidate;
                        }
                        if (layer == null)
                            layer = hiddenLayer;
                        if (layer == null)
                            return null;

                        MgFeatureQueryOptions options = new MgFeatureQueryOptions();
                        // The id field comes from the catalogue source of the class code, not from
                        // the chosen layer.
                        MapComSource source = m_featureData.GetSource(sClass);
                        AcMapLayer mapLayer = Utility.GetLayerById(layer);
                        string filter = source.sIdField + "='" + EscapeFilterValue(sKey) + "'";
                        options.SetFilter(filter);
                        // The query goes to the main source named after m_cDbName, using the
                        // chosen layer's feature class name.
                        MgFeatureReader reader = FeatureService.SelectFeatures(Utility.GetSourceID(m_cDbName), mapLayer.GetFeatureClassName(), options);
                        if (reader.ReadNext())
                        {
                            // Only the first matching feature is used.
                            MgByteReader geometryBytes = reader.GetGeometry(layer.GetSource().GetGeomField());
                            MgAgfReaderWriter agfReaderWriter = new MgAgfReaderWriter();
                            try
                            {
                                geometry = agfReaderWriter.Read(geometryBytes);
                            }
                            catch (Exception)
                            {
                                geometry = null;
                            }
                            geometryBytes.Dispose();
                            agfReaderWriter.Dispose();
                        }
                        reader.Close();
                        reader.Dispose();
                        options.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return geometry;
        }

        /// <summary>
        /// Envelope height of the key's geometry; -1 when the geometry cannot be read. The geometry
        /// is disposed after use, as in the other measures.
        /// </summary>
        public double GetHeight(string sClass, string sKey)
        {
            double height = -1d;
            MgGeometry geometry = RetrieveGeometryFromRepository(sClass, sKey);
            if (geometry != null)
            {
                try
                {
                    height = geometry.Envelope().Height;
                }
                catch (Exception)
                {
                }
                geometry.Dispose();
            }
            return height;
        }

        /// <summary>
        /// Envelope width, -1 when unavailable.
        /// </summary>
        public double GetWidth(string sClass, string sKey)
        {
            double width = -1d;
            MgGeometry geometry = RetrieveGeometryFromRepository(sClass, sKey);
            if (geometry != null)
            {
                try
                {
                    width = geometry.Envelope().Width;
                }
                catch (Exception)
                {
                }
                geometry.Dispose();
            }
            return width;
        }

        /// <summary>
        /// Envelope depth, -1 when unavailable.
        /// </summary>
        public double GetDepth(string sClass, string sKey)
        {
            double depth = -1d;
            MgGeometry geometry = RetrieveGeometryFromRepository(sClass, sKey);
            if (geometry != null)
            {
                try
                {
                    depth = geometry.Envelope().Depth;
                }
                catch (Exception)
                {
                }
                geometry.Dispose();
            }
            return depth;
        }

        /// <summary>
        /// Area of the geometry; -1 signals failure, which a real area never gives.
        /// </summary>
        public double GetArea(string sClass, string sKey)
        {
            double area = -1d;
            MgGeometry geometry = RetrieveGeometryFromRepository(sClass, sKey);
            if (geometry != null)
            {
                try
                {
                    area = geometry.GetArea();
                }
                catch (Exception)
                {
                }
                geometry.Dispose();
            }
            return area;
        }

        /// <summary>
        /// Length of the geometry, -1 when unavailable.
        /// </summary>
        public double GetLength(string sClass, string sKey)
        {
            double length = -1d;
            MgGeometry geometry = RetrieveGeometryFromRepository(sClass, sKey);
            if (geometry != null)
            {
                try
                {
                    length = geometry.GetLength();
                }
                catch (Exception)
                {
                }
                geometry.Dispose();
            }
            return length;
        }

        /// <summary>
        /// Computed with GetLength like GetLength above; -1 when unavailable.
        /// </summary>
        public double GetPerimeter(string sClass, string sKey)
        {
            double perimeter = -1d;
            MgGeometry geometry = RetrieveGeometryFromRepository(sClass, sKey);
            if (geometry != null)
            {
                try
                {
                    perimeter = geometry.GetLength();
                }
                catch (Exception)
                {
                }
                geometry.Dispose();
            }
            return perimeter;
        }

        /// <summary>
        /// Writes the envelope's lower-left to lX, lY and upper-right to tX, tY. True only when
        /// they were set; otherwise the refs keep their values.
        /// </summary>
        public bool GetEnvelope(ref double lX, ref double lY, ref double tX, ref double tY, string sClass, string sKey)
        {
            bool found = false;
            MgGeometry geometry = RetrieveGeometryFromRepository(sClass, sKey);
            if (geometry != null)
            {
                try
                {
                    MgEnvelope envelope = geometry.Envelope();
                    lX = envelope.LowerLeftCoordinate.X;
                    lY = envelope.LowerLeftCoordinate.Y;
                    tX = envelope.UpperRightCoordinate.X;
                    tY = envelope.UpperRightCoordinate.Y;
                    found = true;
                }
                catch
                {
                }
                geometry.Dispose();
            }
            return found;
        }

        /// <summary>
        /// WKT text of the geometry; an empty string when there is no geometry or writing fails.
        /// </summary>
        public string GetWKT(string sClass, string sKey)
        {
            string wkt = "";
            MgGeometry geometry = RetrieveGeometryFromRepository(sClass, sKey);
            if (geometry != null)
            {
                try
                {
                    wkt = new MgWktReaderWriter().Write(geometry);
                }
                catch (Exception)
                {
                }
                geometry.Dispose();
            }
            return wkt;
        }

        /// <summary>
        /// Finds the coordinate-system getter by reflection, trying GetCoordinateSystem first and
        /// then GetCoordinateSystemId, so map types exposing either one work. True for a non-null
        /// object or a non-empty id; false otherwise or on error.
        /// </summary>
        public static bool MapHasCoordinateSystem(AcMapMap map)
        {
            try
            {
                Type mapType = map.GetType();
                MethodInfo method = mapType.GetMethod("GetCoordinateSystem");
                if (method != null)
                    return method.Invoke(map, null) != null;
                method = mapType.GetMethod("GetCoordinateSystemId");
                if (method != null)
                    return ((string)method.Invoke(map, null)).Length > 0;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Same reflection lookup: returns the EPSG code of the coordinate system object, or of one
        /// created from the id, and 0 when none is found or any step throws.
        /// </summary>
        public static int GetMapEpsg(AcMapMap map)
        {
            try
            {
                Type mapType = map.GetType();
                MethodInfo method = mapType.GetMethod("GetCoordinateSystem");
                if (method != null)
                    return ((MgCoordinateSystem)method.Invoke(map, null)).EpsgCode;
                method = mapType.GetMethod("GetCoordinateSystemId");
                if (method != null)
                {
                    string code = (string)method.Invoke(map, null);
                    MgCoordinateSystem coordinateSystem = new MgCoordinateSystemFactory().CreateFromCode(code);
                    if (coordinateSystem != null)
                        return coordinateSystem.EpsgCode;
                }
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Lists every coordinate system of the dictionary with its code, EPSG number and
        /// description. The display text is "EPSG - code" when an EPSG number is known, so 32632
        /// and code CODE give "32632 - CODE", otherwise the code alone. An error midway returns
        /// what was gathered so far.
        /// </summary>
        public ReferenceSystemsArray GetReferenceSystems()
        {
            ReferenceSystemsArray referenceSystems = new ReferenceSystemsArray();
            try
            {
                MgCoordinateSystemFactory factory = new MgCoordinateSystemFactory();
                MgCoordinateSystemDictionary dictionary = factory.GetCatalog().GetCoordinateSystemDictionary();
                MgCoordinateSystemEnum systemEnum = dictionary.GetEnum();
                int size = dictionary.GetSize();
                // All names are fetched in one NextName call sized to the dictionary.
                MgStringCollection names = systemEnum.NextName(size);
                for (int index = 0; index < size; index++)
                {
                    ReferenceSystem referenceSystem = new ReferenceSystem();
                    MgCoordinateSystem coordinateSystem = factory.CreateFromCode(names.GetItem(index));
                    referenceSystem.sCsCode = coordinateSystem.CsCode;
                    referenceSystem.iEpsgCode = coordinateSystem.EpsgCode;
                    referenceSystem.sAutoCADDescription = coordinateSystem.Description;
                    if (coordinateSystem.EpsgCode > 0)
                        referenceSystem.sMDBVDescription = string.Format("{0} - {1}", coordinateSystem.EpsgCode, coordinateSystem.CsCode);
                    else
                        referenceSystem.sMDBVDescription = coordinateSystem.CsCode;
                    referenceSystems.Add(referenceSystem);
                }
                return referenceSystems;
            }
            catch (Exception)
            {
                return referenceSystems;
            }
        }

        /// <summary>
        /// Only records the code for the map; MapChanged applies it the next time that map becomes
        /// current.
        /// </summary>
        public void SetMapReferenceSystem(string map, string refSystem)
        {
            m_lsRefSystems[map] = refSystem;
        }

        /// <summary>
        /// Resolves the code in the dictionary, then sets it through SetCoordinateSystem or, when
        /// that method is absent, SetCoordinateSystemId, both found by reflection.
        /// </summary>
        private void ApplyMapReferenceSystem(AcMapMap map, string refSystem)
        {
            MgCoordinateSystem coordinateSystem = new MgCoordinateSystemFactory().GetCatalog().GetCoordinateSystemDictionary().GetCoordinateSystem(refSystem);
            if (coordinateSystem != null)
            {
                try
                {
                    Type mapType = map.GetType();
                    MethodInfo method = mapType.GetMethod("SetCoordinateSystem");
                    if (method != null)
                    {
                        method.Invoke(map, new object[] { coordinateSystem });
                        return;
                    }
                    method = mapType.GetMethod("SetCoordinateSystemId");
                    if (method != null)
                    {
                        method.Invoke(map, new object[] { coordinateSystem.CsCode });
                        return;
                    }
                }
                catch
                {
                }
                // Reached when neither setter exists or the call threw; a null system from the
                // dictionary skips the attempt and the message.
                ed.WriteMessage("MapCom: Couldn't apply selected CoordinateSystem for map {0}\n", map.Name);
            }
        }
    }
}
