using System;
using System.Runtime.InteropServices;

// Interfacce COM di default di LorraLinLayer, LorraLinSource, ReferenceSystem(sArray) e SelectionFilterDefinitions,
// scritte dai metodi che le classi espongono.
namespace FDO_Com
{
    [ComVisible(true)]
    [Guid("E970A392-C142-4424-A3F5-5E1073DB813A")]
    public interface ILorraLinLayer
    {
        void Print();
        LorraLinSource GetSource();
        String GetMap();
        int GetPrCode();
        String GetLabel();
        String GetStyle();
        String GetFilter();
        int GetVisible();
        bool GetSelectable();
        int GetViewOrder();
        void SetSource(LorraLinSource newValue);
        void SetMap(String newValue);
        void SetPrCode(int newValue);
        void SetLabel(String newValue);
        void SetStyle(String newValue);
        void SetFilter(String newValue);
        void SetVisible(int newValue);
        void SetSelectable(bool newValue);
        void SetViewOrder(int newValue);
    }

    [ComVisible(true)]
    [Guid("DA81343A-0618-4EAD-BFCC-ECD14D3C89B0")]
    public interface ILorraLinSource
    {
        void Print();
        String GetCode();
        String GetGeomType();
        String GetProvider();
        int GetProviderEnum();
        String GetSource();
        String GetTableName();
        String GetGroup();
        String GetIdField();
        String GetGeomField();
        String GetTooltipField();
        String GetRotation();
        bool GetPublishable();
        bool GetEditable();
        void SetCode(String newValue);
        void SetGeomType(String newValue);
        void SetProvider(String newValue);
        void SetProviderEnum(int newValue);
        void SetSource(String newValue);
        void SetTableName(String newValue);
        void SetGroup(String newValue);
        void SetIdField(String newValue);
        void SetGeomField(String newValue);
        void SetTooltipField(String newValue);
        void SetRotation(String newValue);
        void SetPublishable(bool newValue);
        void SetEditable(bool newValue);
    }

    [ComVisible(true)]
    [Guid("65AA4387-B023-427B-9263-A8B608FF1939")]
    public interface IReferenceSystem
    {
        string GetCsCode();
        int GetEpsgCode();
        string GetAutoCADDescription();
        string GetMDBVDescription();
    }

    [ComVisible(true)]
    [Guid("32070DF2-CEA7-49BF-87D0-2BD8BDDB3585")]
    public interface IReferenceSystemsArray
    {
        ReferenceSystem Get(int idx);
        int GetCount();
    }

    [ComVisible(true)]
    [Guid("1845DF81-0769-4FD0-A393-7A0CE917152A")]
    public interface ISelectionFilterDefinitions
    {
        void Add(string geomType, bool allowSimpleLines, string[] layerNames, string[] blockNames);
        void Add(string geomType, string[] layerNames, string[] blockNames);
        void AddSpatial(LorraLinSource src);
        void AddPoint(string[] layerNames);
    }
}
