// Stand-in for AutoCAD Map's platform API (Autodesk.Gis.Map.Platform: AcMapMap, AcMapLayer, the map management service,
// the service factory and the Interop services) and MapGuide's map and layer base types (MgMapBase, MgLayerBase…).
// Maps live in memory, one set per drawing database; a layer reads its LayerDefinition from the resource service and
// selects its features from the feature service; feature edits wait in the layer until SaveFeatureChanges writes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Gis.Map.Platform;
using NetTopologySuite.IO;

namespace OSGeo.MapGuide
{
    public class MgService { }

    public class MgLayerGroup
    {
        public MgLayerGroup(string name) { Name = name; }
        public string Name { get; }
    }

    public class MgLayerGroupCollection
    {
        private readonly List<MgLayerGroup> m_Items = new List<MgLayerGroup>();
        public int GetCount() { return m_Items.Count; }
        public MgLayerGroup this[int index] { get { return m_Items[index]; } }
        public bool Contains(string name) { return m_Items.Any(g => g.Name == name); }
        public MgLayerGroup GetItem(string name) { return m_Items.FirstOrDefault(g => g.Name == name); }
        public void Add(MgLayerGroup group) { m_Items.Add(group); }
        public bool Remove(MgLayerGroup group) { return m_Items.Remove(group); }
    }

    public class MgLayerBase
    {
        protected MgResourceIdentifier m_LayerDefinition;
        protected string m_ClassName;
        protected string m_GeometryName;
        public string FeatureSourceId { get; protected set; }
        public string Name { get; protected set; }
        public MgLayerGroup Group { get; protected set; }
        public bool Selectable { get; protected set; }
        public bool Visible { get; set; }
        public string GetFeatureSourceId() { return FeatureSourceId; }
        public MgResourceIdentifier GetLayerDefinition() { return m_LayerDefinition; }
        public string GetFeatureClassName() { return m_ClassName; }
        public bool GetVisible() { return Visible; }
        public bool IsVisible() { return Visible; }
    }

    public class MgLayerCollection : IEnumerable<MgLayerBase>
    {
        private readonly List<MgLayerBase> m_Items = new List<MgLayerBase>();
        public int Count { get { return m_Items.Count; } }
        public int GetCount() { return m_Items.Count; }
        public MgLayerBase this[int index] { get { return m_Items[index]; } }
        public MgLayerBase GetItem(int index) { return m_Items[index]; }
        public void Add(MgLayerBase layer) { m_Items.Add(layer); }
        public bool Remove(MgLayerBase layer) { return m_Items.Remove(layer); }
        public IEnumerator<MgLayerBase> GetEnumerator() { return m_Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_Items.GetEnumerator(); }
    }

    public class MgReadOnlyLayerCollection : IEnumerable<MgLayerBase>
    {
        private readonly List<MgLayerBase> m_Items;
        internal MgReadOnlyLayerCollection(IEnumerable<MgLayerBase> items) { m_Items = items.ToList(); }
        public IEnumerator<MgLayerBase> GetEnumerator() { return m_Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_Items.GetEnumerator(); }
    }

    public class MgMapBase
    {
        private readonly MgLayerCollection m_Layers = new MgLayerCollection();
        private readonly MgLayerGroupCollection m_Groups = new MgLayerGroupCollection();
        protected MgMapBase(string name) { Name = name; }
        public string Name { get; }
        public string GetName() { return Name; }
        public MgLayerCollection GetLayers() { return m_Layers; }
        public MgLayerGroupCollection GetLayerGroups() { return m_Groups; }
    }

    // The features chosen on each layer.
    public class MgSelectionBase
    {
        internal readonly Dictionary<MgLayerBase, List<Dictionary<string, string>>> m_Features = new Dictionary<MgLayerBase, List<Dictionary<string, string>>>();
        public MgSelectionBase(MgMapBase map) { }
        public void AddFeatures(MgLayerBase layer, MgFeatureReader reader, int count)
        {
            if (!m_Features.ContainsKey(layer))
                m_Features[layer] = new List<Dictionary<string, string>>();
            for (int n = 0; (count == 0 || n < count) && reader.ReadNext(); n++)
                m_Features[layer].Add(reader.Current);
        }
        public MgReadOnlyLayerCollection GetLayers() { return new MgReadOnlyLayerCollection(m_Features.Keys); }
        public MgFeatureReader GetSelectedFeatures(MgLayerBase layer, string className, bool mappedOnly) { return new MgFeatureReader(m_Features[layer]); }
    }
}

namespace Autodesk.Gis.Map.Platform
{
    using OSGeo.MapGuide;

    public class AcMapResourceService : MgResourceService
    {
        internal AcMapResourceService(string folder) : base(folder) { }
    }

    public class AcMapFeatureService : MgFeatureService
    {
        internal AcMapFeatureService(string folder, MgResourceService resources) : base(folder, resources) { }

        // An FDO connection to the feature source's data store, opened.
        public OSGeo.FDO.Connections.IConnection GetFdoConnection(MgResourceIdentifier featureSourceId)
        {
            var connection = new OSGeo.FDO.Connections.DataStoreConnection(m_Folder);
            connection.ConnectionInfo.ConnectionProperties.SetProperty("DataStore", Path.GetFileName(DataStoreFolder(featureSourceId)));
            connection.Open();
            return connection;
        }
    }

    public static class AcMapServiceFactory
    {
        public enum ServiceType { ResourceService = MgServiceType.ResourceService, FeatureService = MgServiceType.FeatureService }

        // The stand-in's folder: resources under Library/, data stores under Data/.
        public static string Folder { get; set; } = Environment.GetEnvironmentVariable("MAPGUIDE_STANDIN_FOLDER") ?? Path.GetFullPath("MapGuide");

        public static MgService GetService(ServiceType type) { return GetService((int)type); }

        public static MgService GetService(int type)
        {
            AcMapResourceService resources = new AcMapResourceService(Folder);
            if (type == MgServiceType.ResourceService)
                return resources;
            if (type == MgServiceType.FeatureService)
                return new AcMapFeatureService(Folder, resources);
            throw new MgException("Servizio non disponibile: " + type);
        }
    }

    public class AcMapLayerGroup : MgLayerGroup
    {
        public AcMapLayerGroup(string name) : base(name) { }
    }

    public class FeatureInstanceModifiedEventArgs : EventArgs
    {
        private readonly AcMapLayer m_Layer;
        public FeatureInstanceModifiedEventArgs(AcMapLayer layer) { m_Layer = layer; }
        public AcMapLayer GetLayer() { return m_Layer; }
    }

    public class FeatureInstanceRemovedEventArgs : EventArgs
    {
        private readonly AcMapLayer m_Layer;
        public FeatureInstanceRemovedEventArgs(AcMapLayer layer) { m_Layer = layer; }
        public AcMapLayer GetLayer() { return m_Layer; }
    }

    public class AcMapMappingEventArgs : EventArgs
    {
        internal AcMapMappingEventArgs(AcMapMap map) { Map = map; }
        public AcMapMap Map { get; }
        public string Name { get { return Map.Name; } }
    }

    public class AcMapLayer : MgLayerBase
    {
        private readonly List<MgFeatureCommand> m_Pending = new List<MgFeatureCommand>();
        private readonly List<string> m_Locks = new List<string>();
        private AcMapLayer() { }

        private static AcMapFeatureService Features { get { return (AcMapFeatureService)AcMapServiceFactory.GetService(MgServiceType.FeatureService); } }

        // A layer of the LayerDefinition stored under layerId: its feature source, class and geometry.
        public static AcMapLayer Create(MgResourceIdentifier layerId, MgResourceService resources)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(resources.GetResourceContent(layerId).ToString());
            XmlNode def = doc.DocumentElement.FirstChild;
            AcMapLayer layer = new AcMapLayer { m_LayerDefinition = layerId, Selectable = true };
            layer.FeatureSourceId = def.SelectSingleNode("ResourceId").InnerText;
            layer.m_ClassName = def.SelectSingleNode("FeatureName").InnerText;
            layer.m_GeometryName = def.SelectSingleNode("Geometry").InnerText;
            layer.Name = layerId.ToString();
            return layer;
        }

        public bool IsLoaded { get { return true; } }
        public bool IsLayerReadOnly() { return false; }
        public void SetName(string name) { Name = name; }
        public void SetGroup(MgLayerGroup group) { Group = group; }
        public void SetVisible(bool visible) { Visible = visible; }
        public void SetSelectable(bool selectable) { Selectable = selectable; }
        public void SetOrder(int order) { }
        public string GetFeatureGeometryName() { return m_GeometryName; }
        public MgClassDefinition GetClassDefinition() { return Features.GetClassDefinition(new MgResourceIdentifier(FeatureSourceId), null, m_ClassName); }
        public MgFeatureReader SelectFeatures(MgFeatureQueryOptions options) { return Features.SelectFeatures(new MgResourceIdentifier(FeatureSourceId), m_ClassName, options); }
        public void ForceRefresh() { }
        public void ForceRefresh(MgBatchPropertyCollection features) { }

        // The envelope of the layer's geometries.
        public MgEnvelope GetExtents()
        {
            MgEnvelope extent = new MgEnvelope();
            MgFeatureReader reader = SelectFeatures(new MgFeatureQueryOptions());
            while (reader.ReadNext())
                if (!reader.IsNull(m_GeometryName))
                    extent.ExpandToInclude(new MgAgfReaderWriter().Read(reader.GetGeometry(m_GeometryName)).Envelope());
            return extent;
        }

        public void UpdateFeatures(MgFeatureCommandCollection commands)
        {
            foreach (MgFeatureCommand command in commands.m_Items)
            {
                if (command is MgLockFeatures)
                    m_Locks.Add(command.m_Filter);
                else if (command is MgUnlockFeatures)
                    m_Locks.Remove(command.m_Filter);
                else
                    m_Pending.Add(command);
            }
        }

        // Writes the waiting edits to the data store.
        public void SaveFeatureChanges(MgFeatureQueryOptions options)
        {
            if (m_Pending.Count == 0)
                return;
            FeatureClassFile file = Features.Open(new MgResourceIdentifier(FeatureSourceId), m_ClassName);
            foreach (MgFeatureCommand command in m_Pending)
                file.Apply(command);
            file.Save();
            m_Pending.Clear();
        }

        public void DiscardFeatureChanges() { m_Pending.Clear(); }

        public MgFeatureReader GetLockedFeatures()
        {
            FeatureClassFile file = Features.Open(new MgResourceIdentifier(FeatureSourceId), m_ClassName);
            return new MgFeatureReader(file.m_Rows.Where(r => m_Locks.Any(f => FeatureClassFile.Matches(f, r))));
        }

        public MgBatchPropertyCollection GetIdsOfEditSetFeatures()
        {
            MgBatchPropertyCollection ids = new MgBatchPropertyCollection();
            foreach (MgInsertFeatures insert in m_Pending.OfType<MgInsertFeatures>())
                ids.Add(insert.m_Values);
            return ids;
        }

        public MgFeatureReader GetFeatures(MgBatchPropertyCollection ids)
        {
            return new MgFeatureReader(ids.m_Items.Select(p => p.m_Items.ToDictionary(x => x.Name, x => x.Text)));
        }
    }

    public class AcMapMap : MgMapBase
    {
        private bool m_Synchronous = true;
        private string m_CoordinateSystemId = "";
        internal AcMapMap(string name) : base(name) { }

        public event EventHandler<FeatureInstanceModifiedEventArgs> FeatureInstanceModified;
        public event EventHandler<FeatureInstanceRemovedEventArgs> FeatureInstanceRemoved;

        public static AcMapMap GetCurrentMap() { return AcMapMapManagementService.GetInstance(HostApplicationServices.WorkingDatabase).m_Current; }
        public static void ForceScreenRefresh() { }

        public string GetCoordinateSystemId() { return m_CoordinateSystemId; }
        public void SetCoordinateSystemId(string code) { m_CoordinateSystemId = code; }
        public bool GetSynchronousLoading() { return m_Synchronous; }
        public void SetSynchronousLoading(bool synchronous) { m_Synchronous = synchronous; }
        public void ZoomToExtent(MgEnvelope extent) { }

        public MgEnvelope GetMapExtent()
        {
            MgEnvelope extent = new MgEnvelope();
            foreach (AcMapLayer layer in GetLayers().OfType<AcMapLayer>())
                extent.ExpandToInclude(layer.GetExtents());
            return extent;
        }

        public void AddLayersAsync(List<MgLayerBase> layers)
        {
            foreach (MgLayerBase layer in layers)
                GetLayers().Add(layer);
        }
    }

    public class AcMapMapCollection
    {
        private readonly List<AcMapMap> m_Items = new List<AcMapMap>();
        private readonly AcMapMapManagementService m_Service;
        internal AcMapMapCollection(AcMapMapManagementService service) { m_Service = service; }
        public int Count { get { return m_Items.Count; } }
        public int GetCount() { return m_Items.Count; }
        public MgMapBase this[int index] { get { return m_Items[index]; } }
        public bool Contains(string name) { return m_Items.Any(m => m.Name == name); }
        public MgMapBase GetItem(string name) { return m_Items.FirstOrDefault(m => m.Name == name); }

        public void Add(AcMapMap map)
        {
            m_Items.Add(map);
            m_Service.Raise(0, map);
        }

        public void Remove(MgMapBase map)
        {
            if (m_Items.Remove((AcMapMap)map))
            {
                if (m_Service.m_Current == map)
                    m_Service.m_Current = null;
                m_Service.Raise(2, (AcMapMap)map);
            }
        }
    }

    public class AcMapMapManagementService
    {
        private static readonly Dictionary<Database, AcMapMapManagementService> s_Instances = new Dictionary<Database, AcMapMapManagementService>();
        internal AcMapMap m_Current;
        private AcMapMapManagementService() { Maps = new AcMapMapCollection(this); }

        public static AcMapMapManagementService GetInstance(Database database)
        {
            if (database == null)
                throw new MgException("Nessun disegno aperto");
            if (!s_Instances.ContainsKey(database))
                s_Instances[database] = new AcMapMapManagementService();
            return s_Instances[database];
        }

        public event EventHandler<AcMapMappingEventArgs> MapAdded;
        public event EventHandler<AcMapMappingEventArgs> MapBecameCurrent;
        public event EventHandler<AcMapMappingEventArgs> MapRemoved;

        // 0 added, 1 became current, 2 removed.
        internal void Raise(int what, AcMapMap map)
        {
            EventHandler<AcMapMappingEventArgs> handler = what == 0 ? MapAdded : what == 1 ? MapBecameCurrent : MapRemoved;
            if (handler != null)
                handler(this, new AcMapMappingEventArgs(map));
        }

        public AcMapMapCollection Maps { get; }
        public AcMapMapCollection GetMaps() { return Maps; }
        public AcMapMap CreateNewMap(string name) { return new AcMapMap(name); }

        public void SetCurrentMap(AcMapMap map)
        {
            m_Current = map;
            Raise(1, map);
        }
    }
}

namespace Autodesk.Gis.Map.Platform.Interop
{
    using OSGeo.MapGuide;

    // Features stand in the drawing as entities: each feature put in a selection set gets a handle of its own.
    public static class AcMapFeatureEntityService
    {
        private static readonly Dictionary<long, KeyValuePair<AcMapLayer, Dictionary<string, string>>> s_Entities = new Dictionary<long, KeyValuePair<AcMapLayer, Dictionary<string, string>>>();
        internal static readonly HashSet<Dictionary<string, string>> s_Highlighted = new HashSet<Dictionary<string, string>>();

        public static void HighlightFeatures(MgSelectionBase selection) { s_Highlighted.UnionWith(selection.m_Features.Values.SelectMany(r => r)); }
        public static void UnhighlightFeatures(MgSelectionBase selection) { s_Highlighted.ExceptWith(selection.m_Features.Values.SelectMany(r => r)); }

        public static SelectionSet AddFeaturesToSelectionSet(SelectionSet set, MgSelectionBase selection)
        {
            List<ObjectId> ids = set == null ? new List<ObjectId>() : set.GetObjectIds().ToList();
            foreach (KeyValuePair<MgLayerBase, List<Dictionary<string, string>>> layer in selection.m_Features)
                foreach (Dictionary<string, string> row in layer.Value)
                {
                    long handle = 0x1000 + s_Entities.Count;
                    s_Entities[handle] = new KeyValuePair<AcMapLayer, Dictionary<string, string>>((AcMapLayer)layer.Key, row);
                    ids.Add(new ObjectId(new Handle(handle)));
                }
            return new SelectionSet(ids);
        }

        public static MgSelectionBase GetSelection(SelectionSet set)
        {
            MgSelectionBase selection = new MgSelectionBase(null);
            foreach (ObjectId id in set.GetObjectIds().Where(i => s_Entities.ContainsKey(i.Handle.Value)))
            {
                var entity = s_Entities[id.Handle.Value];
                selection.AddFeatures(entity.Key, new MgFeatureReader(new[] { entity.Value }), 1);
            }
            return selection;
        }

        public static AcMapLayer GetLayer(ObjectId id)
        {
            if (!s_Entities.ContainsKey(id.Handle.Value))
                throw new MgException("L'entità non è una feature");
            return s_Entities[id.Handle.Value].Key;
        }
    }

    public static class AcMapDisplayManagementService
    {
        public static void DisableGroupsViewDrawOrder() { }
    }
}
