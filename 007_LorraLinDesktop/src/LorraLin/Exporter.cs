using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Gis.Map.Platform;
using Autodesk.MapGuide.Studio.Site;
using OSGeo.FDO.Commands.Select;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace FDO_Com
{
    /// <summary>
    /// This is the class that describes MapGuide exporter
    /// </summary>
    public class Exporter
    {
        #region Security
        SiteManager siteManager = SiteManager.GetInstance();
        private SiteConnection siteConnection;
        /// <summary>
        /// Taken once, when the type is first used, so messages always go to the editor of the
        /// document that was active at that moment.
        /// </summary>
        private static Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
        #endregion

        #region Private Members
        //Constants
        private const string g_libraryName = "Library";

        //Members
        private string m_projectName = null;//Project out folder
        public bool m_mapExported = false;
        #endregion

        #region Private Properties
        /// <summary>
        /// True once SetExportLocation has been given a non-null name. CreateMap refuses to run
        /// until then.
        /// </summary>
        private bool m_exporterInited
        {
            get { return m_projectName != null; }
        }

        /// <summary>
        /// Indicates the MapGuide folder where all the resources relating to this project are placed 
        /// </summary>
        private string m_projectFolder
        {
            get { return string.Format("{0}://{1}", g_libraryName, m_projectName); }
        }
        
        /// <summary>
        /// Indicates the folder where the connection resource was placed
        /// </summary>
        private string m_resConnName
        {
            get { return string.Format("{0}/Data/{1}", m_projectFolder, "DataConnection"); }
        }

        /// <summary>
        /// Indicates the folder where the exported layer definitions are placed.
        /// </summary>
        private string m_layerPath
        {
            get { return string.Format("{0}/Layers", m_projectFolder); }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Build the name of a layer starting on its source and program code.
        /// </summary>
        /// <param name="layer">The layer for which build the name.</param>
        /// <returns>The formatted string or "&lt;null_layer&gt;" if the layer parameter is null.</returns>    
        private string getLayerName(LorraLinLayer layer)
        {
            // Null is turned into a placeholder name instead of throwing.
            if (layer == null) 
            {
                return "<null_layer>";
            }
            // With sMap "Base", source code "STR" and iPrCode 3 this gives "Base/STR_3". The slash
            // makes the map name a sub-folder when the name is used in a resource path. The same
            // text is the MapLayer name, the legend label and the key CreateMap uses to decide
            // what to delete.
            return string.Format("{0}/{1}_{2}", layer.sMap, layer.Source.sCode, layer.iPrCode);
        }
        
        /// <summary>
        /// Build the resource identifier for a layer by appending its name to the fixed resource path.
        /// </summary>
        /// <param name="layer">The layer for which build the identifier.</param>
        /// <returns>The formatted string or "&lt;null_layer&gt;" if the layer parameter is null.</returns>
        private string getLayerId(LorraLinLayer layer)
        {
            if (layer == null) 
            {
                return "<null_layer>";
            }
            return string.Format("{0}/{1}/{2}",  m_layerPath, layer.Source.sGroup ,getLayerName(layer));
        }

        /// <summary>
        /// Build the resource identifier relative to the specified map name
        /// </summary>
        /// <param name="mapName">mapName The map name for which build the identifier.</param>
        /// <returns>The formatted string.</returns> 
        private string getMapId(string mapName)
        {
            return string.Format("{0}/Maps/{1}", m_projectFolder, mapName);
        }

        /// <summary>
        /// Transform a coordinate system code to its WKT equivalent
        /// </summary>
        /// <param name="refSystem">The code of the coordinate system.</param>
        /// <returns>The WKT definition of the coordinate system.</returns>     
        public string GetCoordSys(string refSystem)
        {
            // Needs a successful SetupConnection first, otherwise siteConnection is still null.
            return siteConnection.CsConvertCoordinateSystemCodeToWkt(refSystem);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Connect to a MapGuide Server
        /// </summary>
        /// <param name="url">Indicates the url of the requested MapGuide server</param>
        /// <param name="usr">Login's username</param>
        /// <param name="pwrd">Login's password</param>
        /// <returns>true if connect was successful, otherwise false</returns>
        public bool SetupConnection(string url, string usr, string pwrd)
        {
            ConnectionStatus connectionStatus;
            // A null connection means failure. connectionStatus is filled in either way, so it can
            // be reported below.
            siteConnection = siteManager.CreateConnection(url, usr, pwrd, out connectionStatus);
            if (siteConnection == null)
            {
                ed.WriteMessage("Unable to connect: {0}\n", connectionStatus.ToString());
                return false;
            }
            ed.WriteMessage("Successfully connected!\n");
            ed.WriteMessage("Status = {0}\n", connectionStatus.ToString());
            return true;
        }

        /// <summary>
        /// Setup the project information where saving infos for exporting features
        /// </summary>
        /// <param name="projectName">Indicates the name for the MapGuide project</param>
        public void SetExportLocation(string projectName)
        {
            m_projectName = projectName;           
        }
                 
        /// <summary>
        /// Create the resource storing connection information
        /// </summary>
        /// <param name="a_sService">Indicates the server where is stored MapGuide server</param>
        /// <param name="a_sDataStore">Indicates the datastore name where is stored MapGuide server</param>
        /// <param name="a_sUser">Indicates the username for the database</param>
        /// <param name="a_sPassword">Indicates the password for the username</param>
        public void CreateResourceConnection(string a_sService, string a_sDataStore, string a_sUser, string a_sPassword)
        {
            try
            {
                    // Only the info object is built here. The resource is written by Save at the
                    // end, and it replaces whatever is stored at that path.
                    FeatureSourceInfo fsourceInfo = siteConnection.NewFeatureSourceInfo(m_resConnName);
                    XmlDocument doc = new XmlDocument();
                    // A fresh document is built each time, so an existing connection's parameters
                    // are replaced rather than merged. Provider must come before the Parameter
                    // elements.
                    doc.LoadXml("<FeatureSource xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                    "xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xsi:noNamespaceSchemaLocation=\"FeatureSource-1.0.0.xsd\">" +
                    "</FeatureSource>");

                    XmlNode root = doc.GetElementsByTagName("FeatureSource")[0];
                    XmlNode  newnode = doc.CreateNode(XmlNodeType.Element, "Provider", null);
                    newnode.InnerText = "OSGeo.SQLServerSpatial";
                    root.AppendChild(newnode);

                    newnode = doc.CreateNode(XmlNodeType.Element, "Parameter", null);
                    XmlNode newnode2 = doc.CreateNode(XmlNodeType.Element, "Name", null);
                    newnode2.InnerText = "Username";
                    newnode.AppendChild(newnode2);
                    newnode2 = doc.CreateNode(XmlNodeType.Element, "Value", null); //XML element value
                    // InnerText escapes XML special characters, so user names and passwords that
                    // contain them survive.
                    newnode2.InnerText = a_sUser;
                    newnode.AppendChild(newnode2);
                    root.AppendChild(newnode);

                    newnode = doc.CreateNode(XmlNodeType.Element, "Parameter", null);
                    newnode2 = doc.CreateNode(XmlNodeType.Element, "Name", null);
                    newnode2.InnerText = "Password";
                    newnode.AppendChild(newnode2);
                    newnode2 = doc.CreateNode(XmlNodeType.Element, "Value", null);
                    newnode2.InnerText = a_sPassword;
                    newnode.AppendChild(newnode2);
                    root.AppendChild(newnode);

                    newnode = doc.CreateNode(XmlNodeType.Element, "Parameter", null);
                    newnode2 = doc.CreateNode(XmlNodeType.Element, "Name", null);
                    newnode2.InnerText = "Service";
                    newnode.AppendChild(newnode2);
                    newnode2 = doc.CreateNode(XmlNodeType.Element, "Value", null);
                    newnode2.InnerText = a_sService;
                    newnode.AppendChild(newnode2);
                    root.AppendChild(newnode);

                    newnode = doc.CreateNode(XmlNodeType.Element, "Parameter", null);
                    newnode2 = doc.CreateNode(XmlNodeType.Element, "Name", null);
                    newnode2.InnerText = "DataStore";
                    newnode.AppendChild(newnode2);
                    newnode2 = doc.CreateNode(XmlNodeType.Element, "Value", null);
                    newnode2.InnerText = a_sDataStore;
                    newnode.AppendChild(newnode2);
                    root.AppendChild(newnode);

                    // The bytes are written without a byte order mark. Closing the stream after
                    // Save is the caller's job here.
                    byte[] documentByteArray = Encoding.UTF8.GetBytes(doc.OuterXml);
                    Stream byteStream = new MemoryStream(documentByteArray, 0, documentByteArray.Length);
                    fsourceInfo.Save(byteStream);
                    byteStream.Close();
                    ed.WriteMessage(" [] Connessione a server MapGuide creata.\n");
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and swallowed. The method returns normally, so
                // callers cannot tell whether the resource was saved.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Create a resource definition based on a given layer
        /// </summary>
        /// <param name="rs">Indicates the active MapGuide resource service</param>
        /// <param name="layer">Indicates the layer</param>
        private void CreateLayer(OSGeo.MapGuide.MgResourceService rs, LorraLinLayer layer)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                string layerId = getLayerId(layer);
                LayerInfo layerInfo = siteConnection.NewLayerInfo(layerId);
                ResourceInfo resInfo = siteConnection.NewResourceInfo(layerId, ResourceType.Layer);
                // An existing layer resource is reused so its current content is the base.
                // Otherwise the definition is copied from the resource service, using the
                // identifier Utility builds for this layer.
                if (resInfo.Exists)
                {
                    Stream resStream = new MemoryStream();
                    resInfo.Open(resStream);
                    StreamReader reader = new StreamReader(resStream);
                    doc.LoadXml(reader.ReadToEnd());
                    reader.Close();
                }
                else
                {
                    string layerDef = rs.GetResourceContent(Utility.ObtainLayerIdentifier(layer)).ToString();
                    doc.LoadXml(layerDef); //prende la definizione dalla FDEmanager esterna.
                }
                // Repoints the first ResourceId in the definition at this project's connection. If
                // there is none, the null dereference is caught below and the layer is not saved.
                XmlNode xn = doc.GetElementsByTagName("ResourceId")[0];
                xn.InnerText = m_resConnName + ".FeatureSource";

                //se la featureclass ha le colonne in formato Geodatabase il filtro viene costruito male
                //quindi viene sostituito con quello giusto all'interno del temp layerDefinition e rip
                XmlNodeList defList = doc.GetElementsByTagName("VectorLayerDefinition");
                if (defList != null && defList.Count > 0)
                {
                    // Looks only at a direct, un-namespaced Filter child of the first
                    // VectorLayerDefinition.
                    xn = defList[0].SelectSingleNode("Filter");
                    if (xn == null)
                    {
                        // An empty filter adds no element. A null sFilter throws here.
                        if (layer.sFilter.Length > 0)
                        {
                            xn = doc.CreateNode(XmlNodeType.Element, "Filter", null);
                            xn.InnerText = layer.sFilter;
                            XmlNode child = defList[0].SelectSingleNode("VectorScaleRange");
                            // Inserting before VectorScaleRange keeps the element order the layer
                            // schema expects. When there is no VectorScaleRange, the child is null
                            // and InsertBefore appends at the end.
                            defList[0].InsertBefore(xn, child);
                        }
                    }
                    else
                    {
                        // An existing Filter is always overwritten, so an empty sFilter clears it.
                        xn.InnerText = layer.sFilter;
                    }
                }

                //se il campo da usare come tooltip è specificato e il layer definition esiste allora setto il tooltip
                if ((layer.Source.sTooltipField.Length > 0) && (defList != null && defList.Count > 0))
                {
                    xn = defList[0].SelectSingleNode("ToolTip");
                    if (xn == null)
                    {
                        xn = doc.CreateNode(XmlNodeType.Element, "ToolTip", null);
                        xn.InnerText = layer.Source.sTooltipField;
                        XmlNode child = defList[0].SelectSingleNode("VectorScaleRange");
                        defList[0].InsertBefore(xn, child);
                    }
                    else
                    {
                        xn.InnerText = layer.Source.sTooltipField;
                    }
                }
                string content = doc.OuterXml.ToString();
                byte[] documentByteArray = Encoding.UTF8.GetBytes(content);
                Stream byteStream = new MemoryStream(documentByteArray, 0, documentByteArray.Length);
                layerInfo.Save(byteStream);
                byteStream.Close();
                ed.WriteMessage(" [] Layer {0} pubblicato.\n", getLayerName(layer));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }             

        /// <summary>
        /// Get the node if it is existing else create a new node and return it
        /// </summary>
        /// <param name="doc">Indicates the XmlDocument where the child node is</param>
        /// <param name="father">Therents node</param>
        /// <param name="childName">Name of the child node</param>
        /// <returns></returns>
        private XmlNode GetNode(XmlDocument doc, XmlNode father, string childName)
        {
            // An existing child is reused, and a new one is appended last. On a fresh document,
            // the order of the GetNode calls therefore decides the order of the elements.
            XmlNode child = father.SelectSingleNode(childName);
            if (child == null)
            {
                child = doc.CreateNode(XmlNodeType.Element, childName, null);
                father.AppendChild(child);
            }
            return child;
        }

        /// <summary>
        /// Creates the actial map definition based on a series of given parameters
        /// </summary>
        /// <param name="mapName">Indicates the name for the MapGuide map</param>
        /// <param name="coordSys">Indicates the coordinate system of the map</param>
        /// <param name="minX">Indicates the minimun X coordinate of map's extents</param>
        /// <param name="maxX">Indicates the maximum X coordinate of map's extents</param>
        /// <param name="minY">Indicates the minimum Y coordinate of map's extents</param>
        /// <param name="maxY">Indicates the maximum Y coordinate of map's extents</param>
        /// <param name="bgColor">Indicates the backround's color of the map in the format AARRGGBB</param>
        /// <param name="layers">Represents the layers to be added to the map</param>
        /// <param name="rs">The resource service</param>
        public bool CreateMap(string mapName, string coordSys, double minX, double maxX, double minY, double maxY, string bgColor, List<LorraLinLayer> layers, OSGeo.MapGuide.MgResourceService rs)
        {
            // Returns without touching the server when no project name has been set.
            if (!m_exporterInited)
            {
                return false;
            }

            try
            {
                string mapId = getMapId(mapName);                
                ResourceInfo resInfo = siteConnection.NewResourceInfo(mapId, ResourceType.Map);
                MapInfo mapInfo = siteConnection.NewMapInfo(mapId);

                XmlDocument doc = new XmlDocument();
                // When the map already exists, its document is edited in place, so other top-level
                // settings it holds are kept.
                bool appendExisting = resInfo.Exists;
                if (appendExisting)
                {
                    Stream resStream = new MemoryStream();
                    resInfo.Open(resStream);
                    StreamReader reader = new StreamReader(resStream);
                    doc.LoadXml(reader.ReadToEnd());
                    reader.Close();
                }
                else
                {
                    doc.LoadXml("<MapDefinition xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                                "xsi:noNamespaceSchemaLocation=\"MapDefinition-2.3.0.xsd\" version=\"2.3.0\">" +
                                "</MapDefinition>");
                }
                XmlNode root = doc.GetElementsByTagName("MapDefinition")[0];
                XmlNode child = GetNode(doc, root, "Name");
                child.InnerText = mapName;

                // These elements are requested in schema order (Name, CoordinateSystem, Extents,
                // BackgroundColor) so that a new document comes out valid.
                child = GetNode(doc, root, "CoordinateSystem");
                child.InnerText = coordSys;

                child = GetNode(doc, root, "Extents");
                XmlNode child2 = GetNode(doc, child, "MinX");
                // InvariantCulture keeps a dot as the decimal separator on every locale, e.g. 12.5
                // rather than "12,5".
                child2.InnerText = minX.ToString(System.Globalization.CultureInfo.InvariantCulture);
                child2 = GetNode(doc, child, "MaxX");
                child2.InnerText = maxX.ToString(System.Globalization.CultureInfo.InvariantCulture);
                child2 = GetNode(doc, child, "MinY");
                child2.InnerText = minY.ToString(System.Globalization.CultureInfo.InvariantCulture);
                child2 = GetNode(doc, child, "MaxY");
                child2.InnerText = maxY.ToString(System.Globalization.CultureInfo.InvariantCulture);

                child = GetNode(doc, root, "BackgroundColor");
                child.InnerText = bgColor;

                List<string> addedGroups = new List<string>();

                // Keyed by MapLayer name. Hashtable.Add throws on a repeated name, which ends the
                // export through the catch below and returns false.
                Hashtable presentLayers = new Hashtable();//contains old layers to be removed from resource service
                if (appendExisting)
                {
                    //mapDef già presente: rimuovo MapLayer e MapLayerGroup già presenti per evitare duplicati uguali ma riferiti a sorgenti differenti
                    XmlNodeList nodList = doc.SelectNodes("//MapLayer");
                    for (int i = 0; i < nodList.Count; ++i)
                    {
                        presentLayers.Add(nodList.Item(i).SelectSingleNode("Name").InnerText, nodList.Item(i));
                        nodList.Item(i).ParentNode.RemoveChild(nodList.Item(i));
                    }
                    nodList = doc.SelectNodes("//MapLayerGroup");
                    for (int i = 0; i < nodList.Count; ++i)
                    {
                        nodList.Item(i).ParentNode.RemoveChild(nodList.Item(i));
                    }
                }

                for (int i = 0; i < layers.Count; ++i)
                {
                    LorraLinLayer layer = layers[i];
                    // Only layers that are shown on the map (iVisible 2 or higher), have a source
                    // code and come from a publishable source are exported.
                    if ((layer.iVisible >= 2) && 
                        (layer.Source.sCode.Length != 0) && (layer.Source.bIsPublishable)) 
                    {
                        // A layer that is exported again is taken off the delete list, so its
                        // resource is kept.
                        presentLayers.Remove(getLayerName(layer));
                        // CreateLayer swallows its own errors, so the MapLayer entry below is
                        // added even if saving the layer definition failed.
                        CreateLayer(rs, layer);

                        // Groups are kept unique, in the order they are first met.
                        if (!addedGroups.Contains(layer.Source.sGroup))
                        {
                            addedGroups.Add(layer.Source.sGroup);
                        }
                        child = doc.CreateNode(XmlNodeType.Element, "MapLayer", null); //XML element name
                        child2 = doc.CreateNode(XmlNodeType.Element, "Name", null);
                        child2.InnerText = getLayerName(layer);
                        child.AppendChild(child2);

                        child2 = doc.CreateNode(XmlNodeType.Element, "ResourceId", null);
                        // Must match the path CreateLayer saved to, plus the resource type suffix.
                        child2.InnerText = getLayerId(layer) + ".LayerDefinition";
                        child.AppendChild(child2);

                        child2 = doc.CreateNode(XmlNodeType.Element, "Selectable", null);
                        child2.InnerText = "true";
                        child.AppendChild(child2);

                        child2 = doc.CreateNode(XmlNodeType.Element, "ShowInLegend", null);
                        child2.InnerText = "true";
                        child.AppendChild(child2);

                        child2 = doc.CreateNode(XmlNodeType.Element, "LegendLabel", null);
                        child2.InnerText = getLayerName(layer);
                        child.AppendChild(child2);

                        child2 = doc.CreateNode(XmlNodeType.Element, "ExpandInLegend", null);
                        child2.InnerText = "true";
                        child.AppendChild(child2);

                        child2 = doc.CreateNode(XmlNodeType.Element, "Visible", null);
                        child2.InnerText = "true";
                        child.AppendChild(child2);

                        child2 = doc.CreateNode(XmlNodeType.Element, "Group", null);
                        child2.InnerText = layer.Source.sGroup;
                        child.AppendChild(child2);

                        root.AppendChild(child);
                    }
                }
                //eliminazione delle risorse non + in uso
                foreach(DictionaryEntry de in presentLayers)
                {
                    string layerDef = ((XmlNode)de.Value).SelectSingleNode("ResourceId").InnerText;
                    //controllo che siano risorse generate da FDO manager
                    if (layerDef.Contains(m_layerPath))
                    {
                        ResourceInfo delRes = siteConnection.NewResourceInfo(layerDef);
                        if (delRes.Exists)
                        {
                            delRes.Delete();
                            ed.WriteMessage(" [] Risorsa {0} rimossa.\n", layerDef);
                        }
                    }
                }

                // Groups are appended after all layers. Each group is written once no matter how
                // many layers use it.
                for (int i = 0; i < addedGroups.Count; ++i)
                {
                    child = doc.CreateNode(XmlNodeType.Element, "MapLayerGroup", null);
                    child2 = doc.CreateNode(XmlNodeType.Element, "Name", null);
                    child2.InnerText = addedGroups[i];
                    child.AppendChild(child2);

                    child2 = doc.CreateNode(XmlNodeType.Element, "Visible", null);
                    child2.InnerText = "true";
                    child.AppendChild(child2);

                    child2 = doc.CreateNode(XmlNodeType.Element, "ShowInLegend", null);
                    child2.InnerText = "true";
                    child.AppendChild(child2);

                    child2 = doc.CreateNode(XmlNodeType.Element, "ExpandInLegend", null);
                    child2.InnerText = "true";
                    child.AppendChild(child2);

                    child2 = doc.CreateNode(XmlNodeType.Element, "LegendLabel", null);
                    child2.InnerText = addedGroups[i];
                    child.AppendChild(child2);

                    // An empty Group element places the group at the top level of the legend.
                    child2 = doc.CreateNode(XmlNodeType.Element, "Group", null);
                    child.AppendChild(child2);

                    root.AppendChild(child);
                }

                byte[] documentByteArray = Encoding.UTF8.GetBytes(doc.OuterXml);
                Stream byteStream = new MemoryStream(documentByteArray, 0, documentByteArray.Length);
                mapInfo.Save(byteStream);
                byteStream.Close();
                // Set only after the map has been saved.
                m_mapExported = true;
                ed.WriteMessage(" [] Mappa creata.\n");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates a basic layout for the current map
        /// </summary>
        public string CreateBasicLayout()
        {
            string QUERYBASE = "";
            string mapName = AcMapMap.GetCurrentMap().Name; 
            string webLayoutId = string.Format("{0}/{1}", m_projectFolder, mapName);
            try
            {
                StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream("LorraLin.Exporter.resources.WebLayout.xml"));
                string content = sr.ReadToEnd();
                sr.Close();
                // The embedded template is a format string: {0} is the project name and {1} the
                // map id. Any literal brace in it must be doubled, otherwise this throws
                // FormatException.
                string resultStr = String.Format(content, m_projectName, getMapId(mapName));
                byte[] documentByteArray = Encoding.UTF8.GetBytes(resultStr);
                Stream byteStream = new MemoryStream(documentByteArray, 0, documentByteArray.Length);
                siteConnection.NewWebLayoutInfo(webLayoutId).Save(byteStream);
                byteStream.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // An empty string signals failure. Success returns the viewer URL.
                return "";
            }

            // The viewer URL ends with a newline and always asks for the "it" locale.
            QUERYBASE += string.Format("{0}/mapviewerajax/?WEBLAYOUT={1}.WebLayout&LOCALE=it\n",
                                        siteConnection.SiteUrl, webLayoutId);
            return QUERYBASE;
        }

        /// <summary>
        /// Creates a flexible layout for the exported map
        /// </summary>
        /// <param name="template">Indicates the Fusion template used to render the map</param>
        public string CreateFlexibleLayout(string template)
        {
            try
            {
                List<string> maps = new List<string>();
                OSGeo.MapGuide.MgByteReader btr = ((OSGeo.MapGuide.MgResourceService)Autodesk.Gis.Map.Platform.AcMapServiceFactory.GetService((int)OSGeo.MapGuide.MgServiceType.ResourceService)).EnumerateResources(new OSGeo.MapGuide.MgResourceIdentifier("Library://"), 1, "Folder");
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(btr.ToString());
                
                XmlNodeList nodeList = doc.SelectNodes("//ResourceId");

                for (int i = 0; i < nodeList.Count; ++i)
                {
                    string folderPath = nodeList[i].InnerText;
                    folderPath = folderPath.Replace("Library://", "");
                    if (folderPath.EndsWith("/"))
                    {
                        folderPath = folderPath.Remove(folderPath.Length - 1);
                    }
                    if (folderPath.Length > 0)
                    {
                        maps.Add(folderPath);
                    }
                }
                StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream("LorraLin.Exporter.resources.ApplicationDefinition.xml"));
                string content = sr.ReadToEnd();
                sr.Close();

                XmlDocument doc2 = new XmlDocument();
                doc2.LoadXml(content);

                // The template name picks the folder under fusion/templates/mapguide, and the
                // returned URL uses the same path.
                doc2.GetElementsByTagName("TemplateUrl")[0].InnerXml = "fusion/templates/mapguide/" + template.ToString() + "/index.html";

                XmlAttribute maidAttr = doc2.CreateAttribute("id");
                XmlNode mapsSetNode = doc2.GetElementsByTagName("MapSet")[0];
                XmlNode mapGroupNode = mapsSetNode.SelectSingleNode("MapGroup");
                // With no folders found, maps[0] throws, and the method returns an empty string.
                maidAttr.Value = maps[0];
                mapGroupNode.Attributes.Append(maidAttr);
                mapGroupNode.SelectSingleNode("//ResourceId").InnerXml = getMapId(maps[0]) + ".MapDefinition";

                for (int i = 1; i < maps.Count; ++i)
                {
                    // The clone copies the first group. Its id is expected to be the first
                    // attribute, which is then overwritten.
                    XmlNode newMapGroupNode = mapGroupNode.Clone();
                    newMapGroupNode.Attributes[0].Value = maps[i];
                    newMapGroupNode.SelectSingleNode("//ResourceId").InnerXml = getMapId(maps[i]) + ".MapDefinition";
                    mapsSetNode.AppendChild(newMapGroupNode);
                }
                // The map widget always starts on the current map, whichever groups were added.
                doc2.SelectSingleNode("//WidgetSet/MapWidget/MapId").InnerXml = Autodesk.Gis.Map.Platform.AcMapMap.GetCurrentMap().Name;
                
                byte[] documentByteArray = Encoding.UTF8.GetBytes(doc2.OuterXml);
                Stream byteStream = new MemoryStream(documentByteArray, 0, documentByteArray.Length);
                // Saved at the project folder path. The returned URL names this same resource.
                siteConnection.NewApplicationDefinitionInfo(m_projectFolder).Save(byteStream);
                byteStream.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return "";
            }
            return string.Format("{0}/fusion/templates/mapguide/{1}/index.html?ApplicationDefinition={2}%3a%2f%2f{3}.ApplicationDefinition",
                siteConnection.SiteUrl, template.ToString (), g_libraryName, m_projectName);
        }
        #endregion
    }
}
