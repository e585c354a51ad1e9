using System.Linq;
using System.Xml.Linq;
using NetTopologySuite.Geometries;

namespace TelneVia.Export
{
    public partial class KML
    {
        /// <summary>Geometria NTS convertita nell'elemento KML (coordinate riproiettate in WGS84)</summary>
        private XElement getKmlGeom(Geometry geom)
        {
            switch (geom)
            {
                case Point p:
                    return new XElement("Point", writeCoordinates(new[] { p.Coordinate }));
                case LinearRing r:
                    return new XElement("LinearRing", writeCoordinates(r.Coordinates));
                case LineString l:
                    return new XElement("LineString", writeCoordinates(l.Coordinates));
                case Polygon pg:
                    return new XElement("Polygon",
                        new XElement("outerBoundaryIs", new XElement("LinearRing", writeCoordinates(pg.ExteriorRing.Coordinates))),
                        pg.InteriorRings.Select(h => new XElement("innerBoundaryIs", new XElement("LinearRing", writeCoordinates(h.Coordinates)))));
                case GeometryCollection gc:
                    return new XElement("MultiGeometry", gc.Geometries.Select(getKmlGeom));
                default:
                    throw new MDBException(this, "geometry type '" + geom.GeometryType + "' not supported by the KML export.");
            }
        }
    }
}
