using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.EditorInput;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Gis.Map.Platform;
using Autodesk.AutoCAD.Geometry;

#region Attributes class

namespace FDO_Com
{
    /// <summary>
    /// COM clients find the class by this GUID. Changing it breaks existing registrations.
    /// </summary>
    [Guid("3DDBDD31-EFC4-4DE8-9DC6-583455D137F8")]
    [ClassInterface(ClassInterfaceType.None)]
    // This ComDefaultInterface is specified because the ComVisible
    //  ClassInterface.AutoDispatch interface is a dispatch only interface. 
    //  ComDefaultInterfaces are necessary for script based languages such as Visual Basic 6.
    [ComDefaultInterface(typeof(ILorraLinLayer))]
    [ComVisible(true)]
    public class LorraLinLayer : ILorraLinLayer
    {
        public LorraLinSource Source;	// Collegamento alla sorgente.
        public String sMap;			// Mappa a cui appartiene il record.
        public int iPrCode;			// Progressivo del layer.
        public String sLabel;		// Etichetta descrittiva
        public String sStyle;		// Stile di visualizzazione rapida
        public String sFilter;		// Filtro sui dati della sorgente.
        /// <summary>
        /// Exporter.CreateMap publishes only layers whose value is 2 or higher.
        /// </summary>
        public int iVisible;		// Livello di visibilità; 0= not visible, 1=solo disegno, 2=anche mappa, 3=disegno 4=mappa e disegno
        public bool bSelectable;	// Il layer si può selezionare
        public int iViewOrder;		// Ordinamento per visualizzazione

        #region ILorraLinLayer methods
        public void Print()
        {
        }

        public LorraLinSource GetSource()
        {
            return Source;
        }

        public String GetMap()
        {
            return sMap;
        }

        public int GetPrCode()
        {
            return iPrCode;
        }

        public String GetLabel()
        {
            return sLabel;
        }

        public String GetStyle()
        {
            return sStyle;
        }

        public String GetFilter()
        {
            return sFilter;
        }

        public int GetVisible()
        {
            return iVisible;
        }

        public bool GetSelectable()
        {
            return bSelectable;
        }

        public int GetViewOrder()
        {
            return iViewOrder;
        }

        public void SetSource(LorraLinSource newValue)
        {
            Source = newValue;
        }

        public void SetMap(String newValue)
        {
            sMap = newValue;
        }

	    public void SetPrCode( int newValue)
	    {
		    iPrCode = newValue;
	    }

	    public void SetLabel( String newValue)
	    {
		    sLabel = newValue;
	    }

	    public void SetStyle( String newValue)
	    {
            // Null and empty both store an empty string, so sStyle is never null after this call.
            if (String.IsNullOrEmpty(newValue))
            {
                sStyle = "";
            }
            else
            {
                //se nel XML lo stile è < RenderingStyle xsi:type="PointRendering> e < VectorLayerDefinition> hanno < Geometry> specificati allora li allinea con la sorgente del progetto FDO manager
                XmlDocument doc = new XmlDocument();
                // A non-empty style must be well-formed XML. Otherwise LoadXml throws XmlException
                // to the caller.
                doc.LoadXml(newValue);
                XmlNode checkNode = doc.SelectSingleNode("//VectorLayerDefinition/Geometry");
                if (checkNode != null)
                {
                    // Source must already be set whenever the style has a Geometry node, otherwise
                    // this dereferences null. Call SetSource before SetStyle.
                    checkNode.InnerText = Source.sGeomField;
                    sStyle = doc.OuterXml.ToString();
                }
                else
                {
                    sStyle = newValue;
                }
            }
	    }
        public void SetFilter(String newValue)
	    {
		    sFilter = newValue;
	    }

	    public void SetVisible(int newValue)
	    {
		    iVisible = newValue;
	    }

	    public void SetSelectable(bool newValue)
	    {
		    bSelectable = newValue;
	    }

	    public void SetViewOrder(int newValue)
	    {
            // Also records the value as the default order. RefreshViewOrder writes iViewOrder
            // directly and leaves the default unchanged.
            iDefViewOrder = iViewOrder = newValue;
	    }
	    #endregion

        public string sDefFilter = "";//filtro di default, l'originale a cui si ripristina dopo una ricerca
        /// <summary>
        /// -1 means SetViewOrder has not been called.
        /// </summary>
        public int iDefViewOrder = -1;//ViewOrder di default
    }
}

namespace FDO_Com
{
    [Guid("28B9EB3E-2D2C-44E9-84AA-3E11B26F0030")]
    [ClassInterface(ClassInterfaceType.None)]
    // This ComDefaultInterface is specified because the ComVisible
    //  ClassInterface.AutoDispatch interface is a dispatch only interface. 
    //  ComDefaultInterfaces are necessary for script based languages such as Visual Basic 6.
    [ComDefaultInterface(typeof(ILorraLinSource))]
    [ComVisible(true)]
    public class LorraLinSource : ILorraLinSource
    {
        public String sCode;			// Codice identificativo
        public String sGeomType;		// Tipologia di geometria
        public EMDBProvider eProvider;	// Provider OleDb per l'accesso alla sorgente dati
        public String sSource;			// Stringa di connessione o percorso di accesso a MapGuide Server
        public String sTableName;		// Tabella o Feature Class contenente i dati
        public String sGroup;			// Gruppo del LayerDefinition
        public String sIdField;			// Campo chiave
        public String sGeomField;		// Campo contenente la geometria
        public String sTooltipField;    // Campo contenente la stringa da inserire nel tooltip in rapporto all'oggetto grafico di layerdef (se non specificata prende Id del FeatureClass)
        public String sRotation;		// Campo contenente la rotazione delle entity di tipo BLOCK
        public bool bIsPublishable;		// Indica se la sorgente viene pubblicata
        public bool bIsEditable;        // Indica se la sorgente è editabile dalla tavola come accade solo per la sorgente SDF aciveTable

        #region ILorraLinSource Methods
        public void Print()
        {
        }

        public String GetCode()
        {
            return sCode;
        }

        public String GetGeomType()
        {
            return sGeomType;
        }

        public String GetProvider()
	    {
		    return string.Empty;
	    }

        public int GetProviderEnum()
        {
            return (int)eProvider;
        }

        public String GetSource()
        {
            return sSource;
        }

        public String GetTableName()
        {
            return sTableName;
        }

        public String GetGroup()
        {
            return sGroup;
        }

        public String GetIdField()
        {
            return sIdField;
        }

        public String GetGeomField()
        {
            return sGeomField;
        }

        public String GetTooltipField()
        {
            return sTooltipField;
        }

        public String GetRotation()
        {
            return sRotation;
        }

        public bool GetPublishable()
        {
            return bIsPublishable;
        }

        public bool GetEditable()
        {
            return bIsEditable;
        }

        public void SetCode(String newValue)
        {
            sCode = newValue;
        }

        public void SetGeomType(String newValue)
        {
            sGeomType = newValue;
        }

        public void SetProvider(String newValue)
	    {
	    }

        public void SetProviderEnum(int newValue)
        {
            // Any int is accepted. A value with no matching EMDBProvider member is stored as it
            // is.
            eProvider = (EMDBProvider)newValue;
        }

        public void SetSource(String newValue)
        {
            sSource = newValue;
        }

        public void SetTableName(String newValue)
        {
            sTableName = newValue;
        }

        public void SetGroup(String newValue)
        {
            // Aggiunge la sottocartella agli oggetti in libreria per suddividere tutti i vari progetti
            sGroup = newValue;    // Gruppo dinamico 
        }

        public void SetIdField(String newValue)
        {
            sIdField = newValue;
        }

        public void SetGeomField(String newValue)
        {
             sGeomField = newValue;
        }

        public void SetTooltipField(String newValue)
        {
            sTooltipField = newValue;
        }

        public void SetRotation(String newValue)
        {
            sRotation = newValue;
        }

        public void SetPublishable(bool newValue)
        {
            bIsPublishable = newValue;
        }

        public void SetEditable(bool newValue)
        {
            bIsEditable = newValue;
        }
        #endregion
    }
}

namespace FDO_Com
{
    [Guid("24E4AA8A-5D96-4b9b-AF2B-73ABC2BA3BBA")]
    [ClassInterface(ClassInterfaceType.None)]
    // This ComDefaultInterface is specified because the ComVisible
    //  ClassInterface.AutoDispatch interface is a dispatch only interface. 
    //  ComDefaultInterfaces are necessary for script based languages such as Visual Basic 6.
    [ComDefaultInterface(typeof(IFeatureData))]
    [ComVisible(true)]
    public class FeatureData : IFeatureData
    {
        #region FeatureData Methods
        public void Clear()
        {
            // Empties both collections, so sources go together with their layers.
            m_Sources.Clear();
            m_Layers.Clear();
        }

        public bool RemoveAt(int index)
        {
            try
            {
                // An index out of range gives false instead of an exception. The layer's source
                // stays in m_Sources.
                m_Layers.RemoveAt(index);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool Remove(LorraLinLayer layer)
        {
            for (int c = 0; c < m_Layers.Count; ++c)
            {
                // Compares references, so an equal but separate layer object is not removed.
                if (layer == m_Layers[c])
                {
                    m_Layers.RemoveAt(c);
                    return true;
                }
            }
            return false;
        }

        public int GetLength()
        {
            return m_Layers.Count;
        }
        #endregion

        #region Layer update
        /// <summary>
        /// Aggiorna la query di selezione di un layer già presente in octData 
        /// </summary>
        /// <param name="layer">Layer da aggiornare</param>
        public void UpdateLayer(LorraLinLayer layer)
        {
            for (int l = 0; l < m_Layers.Count; ++l)
            {
                if (m_Layers[l] == layer)
                {
                    m_Layers[l] = layer;
                    break;
                }
            }
        }
        #endregion

        #region FeatureData Methods (continue)
        public void AddLayer(LorraLinLayer layer)
        {
            if (layer == null)
            {
                return;
            }
            LorraLinSource src = layer.Source;
            // Sources are keyed by code. If another source with the same code is already stored,
            // that one is kept, while the layer still refers to its own Source object.
            if (!m_Sources.Contains(src.sCode))
            {
                m_Sources.Add(src);
            }
            LorraLinLayerKey lKey;
            lKey.code = src.GetCode();
            lKey.map = layer.GetMap();
            lKey.prog = layer.GetPrCode();
            // Layers are unique by source code, map and progressive number. A repeated key is
            // ignored silently, because Add would otherwise throw. Every insert sorts the list
            // again.
            if (!m_Layers.Contains(lKey))
            {
                m_Layers.Add(layer);
                m_Layers.Sort(CompareLorraLinLayers);
            }
        }

        public LorraLinSource GetSource(string code)
        {
            // Throws KeyNotFoundException for an unknown code. GetLayerFromCode checks first and
            // returns null instead.
            return m_Sources[code];
        }

        public LorraLinLayer GetLayer(LorraLinSource source, string map, int prcode)
        {
            LorraLinLayerKey lKey;
            lKey.code = source.GetCode();
            lKey.map = map;
            lKey.prog = prcode;
            if (m_Layers.Contains(lKey))
            {
                return m_Layers[lKey];
            }

            return null;
        }

        public LorraLinLayer GetLayerFromCode(string code, string map, int prcode)
        {
            if (m_Sources.Contains(code))
            {
                return GetLayer(m_Sources[code], map, prcode);
            }
            return null;
        }

        public FeatureData GetLayers(string code, string map)
        {
            if (m_Sources.Contains(code))
            {
                // The result is a new collection that holds the same layer objects, not copies.
                FeatureData _fData = new FeatureData();
                LorraLinSource src = m_Sources[code];
                foreach (LorraLinLayer layer in m_Layers)
                {
                    // Matches the source by reference, so a layer whose Source is a different
                    // object with the same code is left out.
                    if ((layer.Source == src) && (layer.sMap == map))
                    {
                        _fData.AddLayer(layer);
                    }
                }
                return _fData;
            }
            return null;
        }

        public LorraLinLayer GetLayerByResourceID(string ResourceID)
        {
            for (int i = 0; i < m_Layers.Count; ++i)
            {
                // Linear scan comparing the string form of each layer's identifier. The first
                // match wins.
                if (Utility.ObtainLayerIdentifier(m_Layers[i]).ToString() == ResourceID)
                {
                    return m_Layers[i];
                }
            }
            return null;
        }

        public List<LorraLinLayer> GetLayersByMap(string map)
        {
            // A new list is returned, so removing items from it leaves m_Layers unchanged.
            List<LorraLinLayer> mapLayers = new List<LorraLinLayer>();
            for (int i = 0; i < m_Layers.Count; ++i)
            {
                if (m_Layers[i].sMap == map)
                {
                    mapLayers.Add(m_Layers[i]);
                }
            }

            return mapLayers;
        }

        public LorraLinLayer GetLayer(int index)
        {
            // Only the upper bound is checked. A negative index reaches the indexer and throws.
            if (index < m_Layers.Count)
            {
                return m_Layers[index];
            }
            return null;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Assegna un valore dipendente dall'ordine di visualizzazione e dal tipo di oggetto di ogni layer inserito in m_Layers
        /// </summary>
        /// <param name="layer">layer di cui calcolare l'ordine di visualizzazione</param>
        /// <returns>Ordine di visualizzazione</returns>
        private int AssignValue(LorraLinLayer layer)
        {
            //la mappa sortisce l'effetto di rendere il valore del ViewOrder indipendente dalla mappa stessa
            String map = layer.sMap;
            // Map "AB" gives 65+66=131, then 1310000. With iViewOrder 5 this becomes 1310005, then
            // 13100050, and a "PL" source adds 2 for 13100052. Layers therefore sort by map first,
            // then by view order, then by geometry kind. Maps whose characters add up to the same
            // sum (e.g. "AB" and "BA") share one band.
            int mapValue = 0;
            for (int c = 0; c < map.Length; ++c)
            {
                mapValue += map[c];
            }
            //questo valore viene assunto da ogni singola sorgente, la quale non viene smistata per mappa
            mapValue *= 10000;
            // View orders from 0 to 9999 stay inside their map's band of 10000.
            mapValue += layer.iViewOrder;
            mapValue *= 10;
            //assegnamento dipendente dall'ordine di visualizzazione
            if (layer.Source.sGeomType == "BLK")
            {
                // The last digit orders geometry kinds within one view order: BLK 1, PL 2,
                // polygons 3, everything else 4.
                mapValue += 1;
            }
            else if (layer.Source.sGeomType == "PL")
            {
                mapValue += 2;
            }
            else if (Utility.IsGeomPolyg(layer.Source))
            {
                mapValue += 3;
            }
            else
            {
                mapValue += 4;
            }

            return mapValue;
        }

        /// <summary>
        /// Effettua il confronto tra l'ordine di visualizzazione di due layer
        /// </summary>
        /// <param name="x">primo layer da confrontare</param>
        /// <param name="y">secondo layer da confrontare</param>
        /// <returns> ret &lt; 0 := x viene prima di y, ret &gt; 0 := x viene dopo di y, ret=0 non cambia</returns>
        private int CompareLorraLinLayers(LorraLinLayer x, LorraLinLayer y)
        {
            // Ascending by AssignValue, so the lowest value comes first.
            int _ret = AssignValue(x) - AssignValue(y);

            return _ret;
        }

        /// <summary>
        /// Rinfresca i valori di ViewOrder nel FeatureData facendo upload sui dati attualmente presenti in Map
        /// </summary>
        public void RefreshViewOrder()
        {
            AcMapMapCollection maps = FDO_Com.MapService.GetMaps();
            for (int m = 0; m < maps.Count; ++m)
            {
                // Each layer's position in the map's layer collection becomes its view order. A
                // layer found in several maps keeps the position from the last map scanned.
                OSGeo.MapGuide.MgLayerCollection layers = maps[m].GetLayers();
                for (int l = 0; l < layers.Count; ++l)
                {
                    LorraLinLayer actLayer = GetLayerByResourceID(layers[l].GetLayerDefinition().ToString());
                    if (actLayer != null)
                    {
                        actLayer.iViewOrder = l;
                    }
                }
            }

            // Sorted again because the view orders above have changed.
            m_Layers.Sort(CompareLorraLinLayers);
        }
        #endregion

        #region Publishing features
        private MapServerExporter m_MapServerExporter = new MapServerExporter();

        #region Collection classes
        public class LorraLinLayersCollection : KeyedCollection<LorraLinLayerKey, LorraLinLayer>
        {
            #region Overriden functions
            /// <summary>
            /// The key is read from Source, so every stored layer must have a non-null Source.
            /// </summary>
            protected override LorraLinLayerKey GetKeyForItem(LorraLinLayer item)
            {
                LorraLinLayerKey key;
                key.code = item.Source.GetCode();
                key.map = item.sMap;
                key.prog = item.iPrCode;
                return key;
            }
            #endregion
            /// <summary>
            /// Implementazione di ordinamento. Sort built-in ordina in ordine crescente e non permette di ordinare in ordine addizionale
            /// </summary>
            /// <param name="comparison">elementi da confrontare</param>
            public void Sort(System.Comparison<LorraLinLayer> comparison)
            {
                ((List<LorraLinLayer>)this.Items).Sort(comparison);
            }
        }

        public class LorraLinSourcesCollection : KeyedCollection<String, LorraLinSource>
        {
            #region Overriden functions
            protected override String GetKeyForItem(LorraLinSource item)
            {
                return item.sCode;
            }
            #endregion
        }

        private LorraLinSourcesCollection m_Sources = new LorraLinSourcesCollection();   // Lista delle sorgenti dati
        private LorraLinLayersCollection m_Layers = new LorraLinLayersCollection();      // Pool dei layers
        /// <summary>
        /// Struct equality compares all fields by value, so two keys with the same code, map and
        /// number find the same layer.
        /// </summary>
        public struct LorraLinLayerKey
        {
            public string map;
            public string code;
            public int prog;
        }
        #endregion

        /// <summary>
        /// Populates a MapGuide Map according to the specified layer allocation
        /// </summary>
        /// <param name="user">Username for logging into the MapGuide server</param>
        /// <param name="password">Password for logging into the MapGuide server</param>
        /// <param name="minX">X minimum of map's extents</param>
        /// <param name="minY">Y minimum of map's extents</param>
        /// <param name="maxX">X maximum of map's extents</param>
        /// <param name="maxY">Y maximum of map's extents</param>
        /// <param name="projectPath">Represent the outhpath for server publishing</param>
        /// <param name="mapName">Indicates the map name</param>
        /// <param name="invalidLayers">List of invalid layers</param>
        public void PublishMap(string user, string password, double minX, double minY, double maxX, double maxY, string projectPath, string mapName, string[] invalidLayers)
        {
            List<LorraLinLayer> layersByMap = GetLayersByMap(mapName);

            // invalidLayers holds source codes. Every layer of the map whose source code is listed
            // is left out of the publication.
            if (invalidLayers != null) //se sono stati trovati errori
            {
                List<string> tempInvalidLayer = new List<string>();
                foreach (string str in invalidLayers)
                {
                    //evito di copiare layer replicati (senza doppioni)
                    if (!tempInvalidLayer.Contains(str))
                    {
                        tempInvalidLayer.Add(str);
                    }
                }
                //ricerco i layer errati di ogni mappa da togliere in alto nel main
                for (int i = layersByMap.Count - 1; i >= 0; i--)
                {
                    //tolgo i layer invalidi dall'OctopusData
                    if (tempInvalidLayer.Contains(layersByMap[i].Source.sCode))
                    {
                        layersByMap.RemoveAt(i);
                    }
                }
            }

            m_MapServerExporter.MSExporter(user, password, minX, minY, maxX, maxY, projectPath,
                mapName, layersByMap);
        }
        #endregion
    }
}
#endregion
