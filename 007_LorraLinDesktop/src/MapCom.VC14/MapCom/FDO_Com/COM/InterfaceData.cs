/*
 * Declares the COM dispatch contract of the FeatureData layer collection. It covers adding,
 * removing and indexing MapComLayer entries, finding layers by source code, map and prcode,
 * looking up sources, and filtering into a new FeatureData. It also publishes a map with given
 * credentials, extent, output path and a list of invalid layers.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace FDO_Com
{
    [ComVisible(true)]
    [Guid("451E8CEF-26B2-4131-8C47-3C7FE5E24E49")]
    public interface IFeatureData
    {
        [DispId(1)]
        void AddLayer(MapComLayer layer);

        [DispId(2)]
        bool RemoveAt(int index);

        [DispId(3)]
        bool Remove(MapComLayer layer);

        [DispId(4)]
        void Clear();

        [DispId(5)]
        int GetLength();

        [DispId(6)]
        void RefreshViewOrder();

        [DispId(7)]
        MapComLayer GetLayer(int index);

        [DispId(8)]
        MapComLayer GetLayerFromCode(string code, string map, int prcode);

        /// <summary>
        /// This second GetLayer takes a MapComSource instead of an index; COM callers tell the two
        /// overloads apart only by DispId.
        /// </summary>
        [DispId(9)]
        MapComLayer GetLayer(MapComSource source, string map, int prcode);

        [DispId(10)]
        MapComSource GetSource(string code);


        [DispId(11)]
        FeatureData GetLayers(string code, string map);


        [DispId(12)]
        void PublishMap(string user, string password, double minX, double minY, double maxX, double maxY, string destPath, string mapName, string[] invalidLayers);
    }
}
