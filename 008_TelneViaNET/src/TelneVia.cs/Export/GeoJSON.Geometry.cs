using System.Linq;
using NetTopologySuite.Geometries;

namespace TelneVia.Export
{
    public partial class GeoJSON
    {
        /// <summary>Geometria NTS convertita nella geometria GeoJSON (coordinate riproiettate se richiesto)</summary>
        private FGeometry getGeoJSONGeom(Geometry geom)
        {
            switch (geom)
            {
                case Point p:
                    return new FGeometry.Point { coordinates = getPoint(p.Coordinate) };
                case LineString l:
                    return new FGeometry.LineString { coordinates = getLine(l.Coordinates).ToList() };
                case Polygon pg:
                    return new FGeometry.Polygon { coordinates = getPolygon(pg).Select(r => r.ToList()).ToList() };
                case MultiPoint mp:
                    return new FGeometry.MultiPoint { coordinates = mp.Coordinates.Select(getPoint).ToList() };
                case MultiLineString ml:
                    return new FGeometry.MultiLineString { coordinates = ml.Geometries.Select(g => getLine(g.Coordinates).ToList()).ToList() };
                case MultiPolygon mpg:
                    return new FGeometry.MultiPolygon { coordinates = mpg.Geometries.Select(g => getPolygon(g).Select(r => r.ToList()).ToList()).ToList() };
                default:
                    throw new MDBException(this, "geometry type '" + geom.GeometryType + "' not supported by the GeoJSON export.");
            }
        }
    }
}
