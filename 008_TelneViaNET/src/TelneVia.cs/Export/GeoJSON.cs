/*
 * Builds a GeoJSON FeatureCollection as text in pieces. startCollection returns the opening
 * fragment and records the geometry column name. Each exportRow call turns one row into a Feature
 * object and serializes it with Json.NET, and endCollection returns the closing brackets. Each row
 * carries its geometry as WKT, which NetTopologySuite parses and which is turned into nested
 * arrays of [x, y] pairs, reprojected with DotSpatial if reprojectData was called. None of these
 * methods emits commas between features, so the caller must join the row fragments itself.
 */
using Newtonsoft.Json;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using DotSpatial.Projections;
using System;
using System.Collections;
using System.Collections.Generic;
namespace TelneVia.Export
{
    public partial class GeoJSON
    {
        WKTReader reader;
        string geomColName;
        string srid;
        /// <summary>
        /// Stays false until reprojectData is called; getPoint checks it for every coordinate.
        /// </summary>
        bool reproject;
        ProjectionInfo trg;
        ProjectionInfo src;
        public GeoJSON()
        {
            this.reader = new WKTReader();
        }

        /// <summary>
        /// Call before exportRow. Once set, reproject stays true for the life of this instance, so
        /// every later point goes from srcSrid to trgSrid.
        /// </summary>
        internal void reprojectData(string srcSrid, string trgSrid)
        {
            this.trg= ProjectionInfo.FromProj4String(PROJ4_Defs.getBySRID(trgSrid));
            this.src = ProjectionInfo.FromProj4String(PROJ4_Defs.getBySRID(srcSrid));
            this.reproject = true;
        }


        /// <summary>
        /// Must run before exportRow: getFeature indexes the row with geomColName, which is null
        /// after the constructor alone, and a null dictionary key throws.
        /// </summary>
        public string startCollection(
            string geomColName = "geometry",
            string srid = null)
        {
            this.geomColName = geomColName;
            this.srid = srid;
            string head = "{\"type\": \"FeatureCollection\"," +
                    "\"features\": [";

            return head;
        }

        public string endCollection()
        {
            string foot = "]}";
            return foot;
        }

        public string exportRow(Dictionary<string, Object> row)
        {
            // Json.NET writes the Feature's public members geometry, properties and type. Line and
            // polygon coordinates are lazy iterators, so any reprojection runs during this call.
            return JsonConvert.SerializeObject( getFeature(row));
        }

        private Feature getFeature(Dictionary<string, Object> row)
        {
           // Throws KeyNotFoundException if the row has no geometry column.
           var geom = reader.Read(row[geomColName].ToString());
            // Removes the column from the caller's own dictionary, so the WKT text is not repeated
            // in properties; the row no longer holds it afterwards.
            row.Remove(geomColName);
            var feature = new Feature
            {
                properties = row,
                geometry = getGeoJSONGeom(geom)
            };
            return feature;
        }

        private IEnumerable<IEnumerable<Double[]>> getPolygon(Geometry geom)
        {
            // The cast throws if the WKT was not a polygon. The exterior ring goes first and the
            // holes follow, which is the ring order GeoJSON expects.
            Polygon polygon = (Polygon)geom;
            var result = new List<IEnumerable<Double[]>>() { getLine(polygon.ExteriorRing.Coordinates)};
            if (polygon.InteriorRings.Length > 0)
            {
                //qualche poligono ha dei buchi
                //vengono messi nella lista delle linee
                foreach (LineString interior in polygon.InteriorRings)
                {
                    result.Add(getLine(interior.Coordinates));
                }
            }

            return result;
        }

        private IEnumerable<Double[]> getLine(Coordinate[] coordinates)
        {
            // Iterator method: nothing is converted until the serializer enumerates it.
            foreach (Coordinate c in coordinates)
            {
              yield return  getPoint(c);
            }
        }

        private Double[] getPoint(Coordinate c)
        {
           
            if (reproject)
            {
                c = transform(c);
            }
            // Only X and Y are written; any Z value is dropped.
            return new double[] { c.X, c.Y };

        }
        private Coordinate transform(Coordinate coord)
        {
            // ReprojectPoints works on a flat x,y array plus a parallel z array. Start index 0 and
            // count 1 convert this single point, with a z of 0.
            double[] points = { coord.X, coord.Y };
            double[] z = new double[1];

            Reproject.ReprojectPoints(points, z, src, trg, 0, 1);
            return new Coordinate(points[0], points[1]);

        }

        public class Feature
        {
            public FGeometry geometry { get; set; }
            public Dictionary<string, object> properties { get; set; }
            /// <summary>
            /// A field, not a property, but Json.NET still writes it, so every feature has type
            /// "Feature".
            /// </summary>
            public string type = "Feature";
            public Feature() { }
        }

        /// <summary>
        /// The nested subclasses differ only in how deeply their coordinates array nests, from one
        /// point up to MultiPolygon's list of polygons of rings.
        /// </summary>
        public class FGeometry
        {
            public class Point : FGeometry
            {
                public double[] coordinates;
            }
            public class LineString : FGeometry
            {
                public IEnumerable<double[]> coordinates;
            }
            public class Polygon : FGeometry
            {
                public IEnumerable<IEnumerable<double[]>> coordinates;
            }
            public class MultiPoint : FGeometry
            {
                public IEnumerable<double[]> coordinates;
            }
            public class MultiLineString : FGeometry
            {
                public IEnumerable<IEnumerable<double[]>> coordinates;
            }
            public class MultiPolygon : FGeometry
            {
                public IEnumerable<IEnumerable<IEnumerable<double[]>>> coordinates;
            }

            public string type
            {
                // Taken from the runtime class, so an FGeometry.Polygon serializes with type
                // "Polygon", matching the GeoJSON geometry names.
                get => GetType().Name;
            }
            public FGeometry() { }

        }
    }
}
