namespace FDO_Com
{
    /// <summary>
    /// Tipo di geometria di un layer esportato verso MapServer; i valori coincidono con MgGeometryType Point/LineString/Polygon.
    /// </summary>
    public enum LayerType
    {
        POINT = 1,
        LINE = 2,
        POLYGON = 3
    }
}
