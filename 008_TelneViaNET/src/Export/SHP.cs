/*
 * Turns tabular rows with a geometry column into shapefiles. QueryToShpAsync hands a whole query
 * export to SHPWriter. An SHP instance buffers rows in memory: start sets the SRID and the WKT
 * reader, writeRow turns each row into a feature, and end writes the .shp, .shx, .dbf and .prj
 * files. These three calls must run in that order. CoordinateTransformationFilter reprojects a
 * geometry's X/Y coordinates in place between two SRIDs, using the PROJ4 definitions looked up by
 * SRID.
 */
using System;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Timers;
using System.Collections;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using NetTopologySuite.Features;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelneVia.DbProviderModels;
using static TelneVia.MDBUtilities;

namespace TelneVia.Export
{
    public class SHP
    {
        List<Feature> features;
        string srid;
        WKTReader wktReader;

        #region public
        /// <summary>
        /// Creates a new SHPWriter for each call. p_sync chooses blocking or async database calls
        /// inside it, and the result is the number of rows it read.
        /// </summary>
        public async static Task<int> QueryToShpAsync(QueryToFile_Par p_par, bool p_sync)
        {
            var shpWriter = new SHPWriter();
            return await shpWriter.run(p_par, p_sync);
        }

        /// <summary>
        /// Writes two fixed point features tagged with SRID 4326 to test.shp, relative to the
        /// current directory. The attribute table header uses UTF-8.
        /// </summary>
        public static void test()
        {
            string nameAttr = "firstname";
            string surnameAttr = "lastname";

            WKTReader reader = new WKTReader(new GeometryFactory(new PrecisionModel(), 4326));

            AttributesTable attributes1 = new AttributesTable();
            attributes1.Add(nameAttr, "Paul");
            attributes1.Add(surnameAttr, "Atreides");

            Feature featureP1 = new Feature(reader.Read("POINT(42 12)"), attributes1);

            AttributesTable attributes2 = new AttributesTable();
            attributes2.Add(nameAttr, "Duncan");
            attributes2.Add(surnameAttr, "Idaho");

            Feature featureP2 = new Feature(reader.Read("POINT(43 12)"), attributes2);
            IList<Feature> features = new List<Feature>() { featureP1, featureP2 };
            ShapefileDataWriter writer = new ShapefileDataWriter("test.shp")
            {
                Header = ShapefileDataWriter.GetHeader(features[0], features.Count, Encoding.UTF8)
            };
            writer.Write(features);
        }

        /// <summary>
        /// Needs start and writeRow to have run first. With no buffered features it writes nothing
        /// and returns an empty list. Otherwise the DBF header comes from the first feature's
        /// attributes. For example, fileName "roads.shp" returns roads.shp, roads.shx, roads.dbf
        /// and roads.prj.
        /// </summary>
        public IEnumerable<string> end(string filePath, string fileName)
        {
            if (features.Count == 0)
            {
                return new List<string>();
            }
            ShapefileDataWriter writer = new ShapefileDataWriter(Path.Combine(filePath, fileName))
            {
                Header = ShapefileDataWriter.GetHeader(features[0], features.Count)
            };
            writer.Write(features);

            var fileNoExt = Path.GetFileNameWithoutExtension(fileName);
            var prjPath = Path.Combine(filePath, fileNoExt + ".prj");
            // This local hides the srid field. It holds the projection entry for the field's SRID,
            // and its ESRI WKT text becomes the .prj content.
            var srid = PROJ4_Defs.getPrjBySRID(this.srid);
            File.WriteAllText(prjPath, srid.esriWkt);
            return new string[] { fileNoExt + ".shp", fileNoExt + ".shx", fileNoExt + ".dbf", fileNoExt + ".prj" };
        }

        /// <summary>
        /// Resets the feature buffer, so calling start again discards rows already written. srid
        /// must parse as an integer, otherwise int.Parse throws before the reader exists.
        /// </summary>
        public void start(string srid)
        {
            features = new List<Feature>();
            this.srid = srid;
            var factory = new GeometryFactory(new PrecisionModel(), int.Parse(srid));
            wktReader = new WKTReader(factory);
        }

        /// <summary>
        /// Every column except the geometry column becomes a string attribute, and null values
        /// become empty strings. The geometry column must be present and hold WKT, because the
        /// reader bound to the SRID from start parses it.
        /// </summary>
        public void writeRow(Dictionary<string, object> row, string geomColName = "geometry")
        {
            AttributesTable attributes = new AttributesTable();
            foreach(var kvp in row)
            {
                if(kvp.Key == geomColName)
                {
                    continue;
                }
                attributes.Add(kvp.Key, kvp.Value?.ToString() ?? String.Empty);
            }
            // A missing geometry key throws KeyNotFoundException, and a null geometry value throws
            // on ToString.
            var geom = wktReader.Read(row[geomColName].ToString());
            features.Add(new Feature(geom, attributes));
        }

        #endregion
    }

    /// <summary>
    /// Meant for Geometry.Apply, which calls Filter once per coordinate. The source and target
    /// projections are resolved once, when the filter is constructed.
    /// </summary>
    public class CoordinateTransformationFilter: ICoordinateSequenceFilter
    {
        DotSpatial.Projections.ProjectionInfo trg;
        DotSpatial.Projections.ProjectionInfo src;
        public CoordinateTransformationFilter(string tableSrid, string targetSrid)
        {
            trg = DotSpatial.Projections.ProjectionInfo.FromProj4String(PROJ4_Defs.getBySRID(targetSrid));
            src = DotSpatial.Projections.ProjectionInfo.FromProj4String(PROJ4_Defs.getBySRID(tableSrid));
        }

        /// <summary>
        /// Always false, so every coordinate of the geometry is visited.
        /// </summary>
        public bool Done
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Reporting true makes the geometry treat its coordinates as changed after the filter
        /// runs.
        /// </summary>
        public bool GeometryChanged
        {
            get
            {
                return true;
            }
        }

        public void Filter(CoordinateSequence seq, int i)
        {

            var coord = seq.GetCoordinate(i);
            double[] points = { coord.X, coord.Y };
            // A NaN Z becomes 0 only for the reprojection call. Only X and Y are written back, so
            // the stored Z is left unchanged.
            double[] z = { (coord.Z.Equals(Double.NaN) ? 0.0 : coord.Z) };
            // Reprojects one point in place within the arrays: start index 0, count 1.
            DotSpatial.Projections.Reproject.ReprojectPoints(points, z, src, trg, 0, 1);
            seq.SetOrdinate(i, Ordinate.X, points[0]);
            seq.SetOrdinate(i, Ordinate.Y, points[1]);
        }

    }
}
