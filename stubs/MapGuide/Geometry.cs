// Stand-in for MapGuide's geometry API (OSGeo.MapGuide MgGeometry, MgGeometryFactory, MgAgfReaderWriter, MgWktReaderWriter,
// MgEnvelope, MgCoordinate…): geometries are NetTopologySuite geometries, measures are computed by it, and the binary
// form passed through MgByteReader is WKB. Arc segments keep their three points and measure as the chord polyline.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace OSGeo.MapGuide
{
    public static class MgGeometryType
    {
        public const int Point = 1;
        public const int LineString = 2;
        public const int Polygon = 3;
        public const int MultiPoint = 4;
        public const int MultiLineString = 5;
        public const int MultiPolygon = 6;
        public const int MultiGeometry = 7;
        public const int CurveString = 10;
    }

    public class MgCoordinate
    {
        internal readonly Coordinate m_C;
        internal MgCoordinate(Coordinate c) { m_C = c; }
        public double X { get { return m_C.X; } }
        public double Y { get { return m_C.Y; } }
        public double GetX() { return m_C.X; }
        public double GetY() { return m_C.Y; }
    }

    public class MgCoordinateCollection
    {
        internal readonly List<MgCoordinate> m_Items = new List<MgCoordinate>();
        public int Count { get { return m_Items.Count; } }
        public void Add(MgCoordinate c) { m_Items.Add(c); }
    }

    public class MgCoordinateIterator
    {
        private readonly IList<Coordinate> m_Coords;
        private int m_Pos = -1;
        internal MgCoordinateIterator(IList<Coordinate> coords) { m_Coords = coords; }
        public bool MoveNext() { return ++m_Pos < m_Coords.Count; }
        public MgCoordinate GetCurrent() { return new MgCoordinate(m_Coords[m_Pos]); }
    }

    public class MgCurveSegment
    {
        internal readonly Coordinate[] m_Points;
        internal MgCurveSegment(params Coordinate[] points) { m_Points = points; }
    }

    public class MgCurveSegmentCollection
    {
        internal readonly List<MgCurveSegment> m_Items = new List<MgCurveSegment>();
        public void Add(MgCurveSegment s) { m_Items.Add(s); }
    }

    public class MgEnvelope
    {
        private Envelope m_Env;
        public MgEnvelope() { m_Env = new Envelope(); }
        public MgEnvelope(double x1, double y1, double x2, double y2) { m_Env = new Envelope(x1, x2, y1, y2); }
        internal MgEnvelope(Envelope env) { m_Env = env; }
        public double Width { get { return m_Env.Width; } }
        public double Height { get { return m_Env.Height; } }
        public double Depth { get { return 0d; } }
        public MgCoordinate LowerLeftCoordinate { get { return new MgCoordinate(new Coordinate(m_Env.MinX, m_Env.MinY)); } }
        public MgCoordinate UpperRightCoordinate { get { return new MgCoordinate(new Coordinate(m_Env.MaxX, m_Env.MaxY)); } }
        public MgCoordinate GetLowerLeftCoordinate() { return LowerLeftCoordinate; }
        public MgCoordinate GetUpperRightCoordinate() { return UpperRightCoordinate; }
        public void ExpandToInclude(MgEnvelope other) { m_Env.ExpandToInclude(other.m_Env); }
        public bool IsNull() { return m_Env.IsNull; }
    }

    public class MgGeometry : IDisposable
    {
        internal readonly Geometry m_Geom;
        internal MgGeometry(Geometry geom) { m_Geom = geom; }

        internal static MgGeometry Wrap(Geometry g)
        {
            return g is LineString ? new MgLineString(g) : g is Polygon ? new MgPolygon(g) : new MgGeometry(g);
        }

        public virtual int GetGeometryType()
        {
            switch (m_Geom.OgcGeometryType)
            {
                case OgcGeometryType.Point: return MgGeometryType.Point;
                case OgcGeometryType.LineString: return MgGeometryType.LineString;
                case OgcGeometryType.Polygon: return MgGeometryType.Polygon;
                case OgcGeometryType.MultiPoint: return MgGeometryType.MultiPoint;
                case OgcGeometryType.MultiLineString: return MgGeometryType.MultiLineString;
                case OgcGeometryType.MultiPolygon: return MgGeometryType.MultiPolygon;
                default: return MgGeometryType.MultiGeometry;
            }
        }
        public MgEnvelope Envelope() { return new MgEnvelope(m_Geom.EnvelopeInternal.Copy()); }
        public double GetArea() { return m_Geom.Area; }
        public double GetLength() { return m_Geom.Length; }
        public void Dispose() { }
    }

    public class MgLineString : MgGeometry
    {
        internal MgLineString(Geometry g) : base(g) { }
        public MgCoordinateIterator GetCoordinates() { return new MgCoordinateIterator(m_Geom.Coordinates); }
    }

    public class MgLinearRing : MgLineString
    {
        internal MgLinearRing(Geometry g) : base(g) { }
    }

    public class MgPolygon : MgGeometry
    {
        internal MgPolygon(Geometry g) : base(g) { }
    }

    public class MgCurveString : MgGeometry
    {
        internal MgCurveString(Geometry chord) : base(chord) { }
        public override int GetGeometryType() { return MgGeometryType.CurveString; }
    }

    public class MgGeometryFactory
    {
        private static readonly GeometryFactory s_Factory = new GeometryFactory();
        public MgCoordinate CreateCoordinateXY(double x, double y) { return new MgCoordinate(new Coordinate(x, y)); }
        public MgCurveSegment CreateArcSegment(MgCoordinate start, MgCoordinate end, MgCoordinate control) { return new MgCurveSegment(start.m_C, control.m_C, end.m_C); }
        public MgCurveString CreateCurveString(MgCurveSegmentCollection segments)
        {
            return new MgCurveString(s_Factory.CreateLineString(segments.m_Items.SelectMany(s => s.m_Points).ToArray()));
        }
        public MgLineString CreateLineString(MgCoordinateCollection coords)
        {
            return new MgLineString(s_Factory.CreateLineString(coords.m_Items.Select(c => c.m_C).ToArray()));
        }
        // The ring is closed when its last point is not its first.
        public MgLinearRing CreateLinearRing(MgCoordinateCollection coords)
        {
            List<Coordinate> points = coords.m_Items.Select(c => c.m_C).ToList();
            if (points.Count > 0 && !points[0].Equals2D(points[points.Count - 1]))
                points.Add(points[0]);
            return new MgLinearRing(s_Factory.CreateLinearRing(points.ToArray()));
        }
        public MgPolygon CreatePolygon(MgLinearRing outer, object inner)
        {
            return new MgPolygon(s_Factory.CreatePolygon((LinearRing)outer.m_Geom));
        }
    }

    public class MgWktReaderWriter : IDisposable
    {
        public MgGeometry Read(string wkt) { return MgGeometry.Wrap(new WKTReader().Read(wkt)); }
        public string Write(MgGeometry geometry) { return new WKTWriter().Write(geometry.m_Geom); }
        public void Dispose() { }
    }

    public class MgAgfReaderWriter : IDisposable
    {
        public MgGeometry Read(MgByteReader reader) { return MgGeometry.Wrap(new WKBReader().Read(reader.m_Bytes)); }
        public MgByteReader Write(MgGeometry geometry) { return new MgByteReader(new WKBWriter().Write(geometry.m_Geom)); }
        public void Dispose() { }
    }

    public class MgColor
    {
        // The colour as the code gives it: hexadecimal AARRGGBB.
        public MgColor(string color)
        {
            Convert.ToUInt32(color, 16);
            Color = color.ToUpperInvariant();
        }
        public string Color { get; }
    }
}
