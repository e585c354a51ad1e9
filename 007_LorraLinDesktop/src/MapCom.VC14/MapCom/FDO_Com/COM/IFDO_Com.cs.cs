/*
 * Declares the COM dispatch contract that a COM client uses to drive map layers and features. The
 * client initializes it with a FeatureData set and connection parameters, then connects and
 * disconnects layers. It reads and writes a layer's name, style XML, visibility and selectability,
 * queries feature geometry measures, selects objects, checks features out and commits them, and
 * exports. Only signatures are shown here, so the meaning of each int result is set by the
 * implementing class.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;


namespace FDO_Com
{
    /// <summary>
    /// The fixed Guid is the interface identity registered for COM. Late-bound callers invoke
    /// members by DispId number, so changing the Guid or renumbering any DispId below breaks
    /// clients bound to the old values.
    /// </summary>
    [ComVisible(true)]
    [Guid("4BF9388E-E683-41b7-A1DB-6545C84825AB")]
    public interface IFDO_Com
    {
        /// <summary>
        /// Init takes the FeatureData collection together with provider, service, datastore, user
        /// and password strings. This is the same parameter set that Utility.GetConnectionDef
        /// serializes.
        /// </summary>
        [DispId(1)]
        void Init(FeatureData featureData, string provider, string service, string datastore, string user, string password);

        [DispId(2)]
        MapComLayer GetLayerFromLabel(string sMap, string sLabel);

        [DispId(3)]
        int Connect(MapComLayer layer);

        [DispId(4)]
        int Disconnect(MapComLayer layer, bool save);

        [DispId(5)]
        void CloseConnection();

        [DispId(6)]
        bool AddMap(string mapName);

        [DispId(7)]
        string GetLayerName(MapComLayer layer);

        [DispId(8)]
        int SetLayerName(MapComLayer layer, String layerName);

        [DispId(9)]
        string GetLayerXML(MapComLayer layer);

        [DispId(10)]
        int SetLayerXML(MapComLayer layer, string styleXML);

        [DispId(11)]
        int GetLayerVisible(MapComLayer layer);

        [DispId(12)]
        int SetLayerVisible(MapComLayer layer, bool visibility);

        /// <summary>
        /// sKeys is passed by reference so the implementation can replace the caller's array with a
        /// new array of keys.
        /// </summary>
        [DispId(13)]
        int GetLayerFeatures(string sClass, ref string[] sKeys);

        /// <summary>
        /// errMsg is by reference so a message can come back alongside the bool result.
        /// </summary>
        [DispId(14)]
        bool TryConnection(string provider, string service,
            string dbName, string user, string password, ref string errMsg);

        [DispId(15)]
        int GetCheckedOutFeatures(MapComLayer record, ref string[] sKeys);

        [DispId(16)]
        bool CheckStyleChanged(MapComLayer layer);

        /// <summary>
        /// hndl is a 64-bit value, and the class and key of the matched feature come back through
        /// the two ref strings.
        /// </summary>
        [DispId(17)]
        bool GetClosestFeature(Int64 hndl, double x, double y, double coeff, ref string sClass, ref string sKey);

        [DispId(18)]
        bool CheckName(string mapName, string layerName);

        [DispId(19)]
        int SaveLayerState(MapComLayer layer);

        [DispId(20)]
        int CheckFeatureExistence(string sClass, string sKey);

        [DispId(21)]
        int CheckFeatures(string sClass, int num, ref string[] sKeys);

        [DispId(22)]
        void HighlightFeature(string sClass, string sKey);

        [DispId(23)]
        void UnhighlightFeature(string sClass, string sKey);

        [DispId(24)]
        double GetHeight(string sClass, string sKey);

        [DispId(25)]
        double GetWidth(string sClass, string sKey);

        [DispId(26)]
        double GetDepth(string sClass, string sKey);

        [DispId(27)]
        double GetArea(string sClass, string sKey);

        [DispId(28)]
        double GetLength(string sClass, string sKey);

        [DispId(29)]
        double GetPerimeter(string sClass, string sKey);

        [DispId(30)]
        bool GetEnvelope(ref double lX, ref double lY, ref double tX, ref double tY, string sClass, string sKey);

        [DispId(31)]
        string GetWKT(string sClass, string sKey);

        /// <summary>
        /// With out, the caller need not supply an array; the implementation must assign sFields
        /// before returning.
        /// </summary>
        [DispId(32)]
        int GetSchema(string sClass, out string[] sFields);

        [DispId(33)]
        FeatureData GetCurrentLayers(string mapName);

        /// <summary>
        /// sKeys is two-dimensional and returned by reference. filters is a
        /// SelectionFilterDefinitions list, whose GetTypedValue can compile it into an AutoCAD DXF
        /// selection filter.
        /// </summary>
        [DispId(34)]
        int SelectObjects(ref long[] handleValues, ref string[] sClasses, ref string[,] sKeys, string promptMessage, bool askSingle, SelectionFilterDefinitions filters);

        [DispId(35)]
        bool MapExists(string mapName);

        [DispId(36)]
        bool IsLayerActive(MapComLayer layer);

        /// <summary>
        /// selObj is an out value, assigned by the implementation and never read from the caller.
        /// </summary>
        [DispId(37)]
        int FeatureCheckout(string sClass, string sKey, out Int64 selObj);

        [DispId(38)]
        int FeatureUndoCheckout(string sClass, string sKey);

        [DispId(39)]
        int FeatureCommit(string sClass, string sKey);

        [DispId(40)]
        bool RemoveMap(string mapName);

        [DispId(41)]
        string GetCurrentMap();

        [DispId(42)]
        void SetCurrentMap(string mapName);

        [DispId(43)]
        ReferenceSystemsArray GetReferenceSystems();

        [DispId(44)]
        int ExportToMapGuide(string serverUrl, string serverUser, string serverPass, string exportName, string bgColor, string refSystem);

        [DispId(45)]
        string GetBasicLayout(string msg);

        [DispId(46)]
        string GetFlexibleLayout(string expTemplate, string msg);

        [DispId(47)]
        int RefreshFeatures(string sClass, string[] sKeys);

        [DispId(48)]
        int IsFeatureCheckedOut(string sClass, string sKey);

        [DispId(49)]
        void SetMapReferenceSystem(string map, string refSystem);

        [DispId(50)]
        int InsertFeature(string FDO_Class, string FDO_KEY, object[,] sValues);

        [DispId(51)]
        int UpdateFeature(string FDO_Class, string FDO_KEY, object[,] sValues);

        [DispId(52)]
        int RemoveFeature(string FDO_Class, string FDO_KEY);

        [DispId(53)]
        bool GetLayerSelectable(MapComLayer layer);

        [DispId(54)]
        int SetLayerSelectable(MapComLayer layer, bool Selectable);

        [DispId(55)]
        int RevertClassChanges(string FDO_Class);

        [DispId(56)]
        int UpdateLayer(MapComLayer layer);

        [DispId(57)]
        int SetEditingMode(bool bEnable);

        /// <summary>
        /// This second Connect works on lists of layers and results instead of one layer and one
        /// int. COM has no overloading, so it is reached through its own DispId.
        /// </summary>
        [DispId(58)]
        List<int> Connect(List<MapComLayer> layers);
    }
}
