// Stand-in for MapGuide's coordinate system library (OSGeo.MapGuide MgCoordinateSystemFactory, catalog, dictionary):
// a catalog of a few coordinate systems with their EPSG codes, extents and WKT.
using System.Collections.Generic;
using System.Linq;

namespace OSGeo.MapGuide
{
    public class MgCoordinateSystem
    {
        internal MgCoordinateSystem(string code, int epsg, string description, double[] extent, string wkt)
        {
            CsCode = code; EpsgCode = epsg; Description = description; Wkt = wkt;
            MinX = extent[0]; MinY = extent[1]; MaxX = extent[2]; MaxY = extent[3];
        }
        public string CsCode { get; }
        public int EpsgCode { get; }
        public string Description { get; }
        public double MinX { get; }
        public double MinY { get; }
        public double MaxX { get; }
        public double MaxY { get; }
        internal string Wkt { get; }
    }

    public class MgCoordinateSystemEnum
    {
        private readonly List<string> m_Names;
        private int m_Pos;
        internal MgCoordinateSystemEnum(IEnumerable<string> names) { m_Names = names.ToList(); }
        public MgStringCollection NextName(int count)
        {
            MgStringCollection names = new MgStringCollection(m_Names.Skip(m_Pos).Take(count));
            m_Pos += names.m_Items.Count;
            return names;
        }
    }

    public class MgCoordinateSystemDictionary
    {
        private const string Wgs84 = "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";
        private const string Etrs89 = "GEOGCS[\"ETRS89\",DATUM[\"European_Terrestrial_Reference_System_1989\",SPHEROID[\"GRS 1980\",6378137,298.257222101]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";

        private static string Utm(string name, string geogcs, int meridian)
        {
            return "PROJCS[\"" + name + "\"," + geogcs + ",PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\"," + meridian
                + "],PARAMETER[\"scale_factor\",0.9996],PARAMETER[\"false_easting\",500000],PARAMETER[\"false_northing\",0],UNIT[\"metre\",1]]";
        }

        internal static readonly MgCoordinateSystem[] s_Catalog =
        {
            new MgCoordinateSystem("LL84", 4326, "WGS84 datum, Latitude-Longitude; Degrees", new[] { -180d, -90d, 180d, 90d }, Wgs84),
            new MgCoordinateSystem("UTM84-32N", 32632, "UTM with WGS84, Zone 32 North, Meter", new[] { 166021d, 0d, 833978d, 9329005d }, Utm("WGS 84 / UTM zone 32N", Wgs84, 9)),
            new MgCoordinateSystem("ETRS89.UTM-32N", 25832, "ETRS89 / UTM zone 32N, Meter", new[] { 166021d, 0d, 833978d, 9329005d }, Utm("ETRS89 / UTM zone 32N", Etrs89, 9)),
            new MgCoordinateSystem("UTM84-33N", 32633, "UTM with WGS84, Zone 33 North, Meter", new[] { 166021d, 0d, 833978d, 9329005d }, Utm("WGS 84 / UTM zone 33N", Wgs84, 15)),
        };

        public int GetSize() { return s_Catalog.Length; }
        public MgCoordinateSystemEnum GetEnum() { return new MgCoordinateSystemEnum(s_Catalog.Select(c => c.CsCode)); }
        public MgCoordinateSystem GetCoordinateSystem(string code)
        {
            MgCoordinateSystem cs = s_Catalog.FirstOrDefault(c => c.CsCode == code);
            if (cs == null)
                throw new MgException("Sistema di coordinate sconosciuto: " + code);
            return cs;
        }
    }

    public class MgCoordinateSystemCatalog
    {
        public MgCoordinateSystemDictionary GetCoordinateSystemDictionary() { return new MgCoordinateSystemDictionary(); }
    }

    public class MgCoordinateSystemFactory
    {
        public MgCoordinateSystemCatalog GetCatalog() { return new MgCoordinateSystemCatalog(); }
        public MgCoordinateSystem CreateFromCode(string code) { return new MgCoordinateSystemDictionary().GetCoordinateSystem(code); }
    }
}
