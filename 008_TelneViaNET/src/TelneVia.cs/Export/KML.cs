/*
 * Writes KML either piecewise or in a single call. In the piecewise path the caller concatenates
 * getHeader, then for each layer startFolder or start3DFolder, one exportRow per row and
 * endFolder, and finally getFooter. startFolder sets the per-folder state that createRowElement
 * reads: tooltip columns, column display names, geometry column, extrude flag and a fresh bounding
 * box. export instead builds a whole kml document with XElement from a map of layer name to rows.
 * Each row's WKT is parsed and its envelope is added to folderBBox, and writeCoordinates
 * reprojects every coordinate from the constructor's SRID to 4326.
 */
using Newtonsoft.Json;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using DotSpatial.Projections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
namespace TelneVia.Export
{
    public partial class KML
    {

        ProjectionInfo trg;
        ProjectionInfo src;
        Envelope folderBBox;
        List<string> tooltipColumns;
        WKTReader reader;
        Dictionary<string, string> columnsDescription;
        string geomColName;
        string styleBaseUrl;
        bool extrude;
        /// <summary>
        /// The target is always SRID 4326. An SRID with no PROJ4 definition makes the lookup return
        /// null or empty, and the constructor throws.
        /// </summary>
        public KML(string SRID)
        {

            this.trg = ProjectionInfo.FromProj4String(PROJ4_Defs.getBySRID("4326"));
            string prj = PROJ4_Defs.getBySRID(SRID);
            if (String.IsNullOrEmpty(prj))
                throw new Exception("Srid " + SRID + " non supportato");
            this.src = ProjectionInfo.FromProj4String(prj);
            this.reader = new WKTReader();
        }

        public string getHeader(string documentName = "export")
        {
            // Leaves Document open; getFooter closes both Document and kml.
            string kml = "<kml>\n\t\t\t\t\t  <Document>\n\t\t\t\t\t\t<name>" + documentName + "</name>\n\t\t\t\t\t\t<open>1</open>\n\t\t\t";
            return kml;


        }

        public string getFooter()
        {

            string kml = @"</Document></kml>";
            return kml;

        }



        /// <summary>
        /// The bounding box starts empty here, so it covers only this folder's rows. A null
        /// columnsDescription is replaced with an empty map, so getData can call ContainsKey
        /// without a null check.
        /// </summary>
        public string startFolder(string name, List<string> tooltipColumns = null, Dictionary<string, string> columnsDescription = null, string geomColName = "geometry")
        {
            this.folderBBox = new Envelope();

            this.tooltipColumns = tooltipColumns;
            this.columnsDescription = columnsDescription == null ? new Dictionary<string, string>() : columnsDescription;
            this.geomColName = geomColName;
            this.extrude = false;
            string folder = "<Folder><name>" + name + "</name>";
            return folder;

        }
        public string start3DFolder(string name, List<string> tooltipColumns = null, Dictionary<string, string> columnsDescription = null, string geomColName = "geometry")
        {
            // startFolder resets extrude to false, so the flag must be set after this call.
            string folder = startFolder(name, tooltipColumns, columnsDescription, geomColName);
            this.extrude = true;
            return folder;

        }

        public string endFolder()
        {
            string endFolder = "\n\t\t\t</Folder>\n\t\t\t";
            return endFolder;

        }

        /// <summary>
        /// Empty layers are skipped. startFolder runs only for its side effects and its returned
        /// string is discarded. The tooltip columns become every key of the layer's first row, so
        /// each placemark name joins all those values, and the geometry column falls back to
        /// "geometry".
        /// </summary>
        public string export(Dictionary<string, List<Dictionary<string, object>>> data)
        {
            XElement document = new XElement("Document",
                new XElement("name", "test"),
                new XElement("open", 1));
            foreach (var typeData in data)
            {
                if (typeData.Value.Count > 0)
                {
                    var folder = startFolder(typeData.Key, typeData.Value[0].Keys.ToList());
                    XElement fold = new XElement("Folder", new XElement("name", typeData.Key));
                    foreach (var row in typeData.Value)
                    {
                        fold.Add(createRowElement(row));
                    }
                    document.Add(fold);
                }
            }
            return new XElement("kml", document).ToString();
        }

        /// <summary>
        /// Needs startFolder first, because geomColName, folderBBox and columnsDescription come
        /// from it.
        /// </summary>
        public string exportRow(Dictionary<string, object> feature, string styleId = null)
        {

            return createRowElement(feature, styleId).ToString();
        }

        private XElement createRowElement(Dictionary<string, object> feature, string styleId = null)
        {
            // The row is not modified; getData skips the geometry column instead.
            var geom = reader.Read(feature[geomColName].ToString());
            // Grows in the source projection, before any reprojection.
            folderBBox.ExpandToInclude(geom.EnvelopeInternal);

            string tooltip = getTooltip(feature);
            var data = getData(feature);
            XElement pl = new XElement("Placemark",
                new XElement("name", tooltip),
                getKmlGeom(geom),
                data

                );
            if (!string.IsNullOrEmpty(styleId))
            {
                // Appended after ExtendedData, so styleUrl is the last child of the Placemark.
                pl.Add(new XElement("styleUrl", getStyleUrl(styleId)));
            }
            return pl;
        }
        private string getStyleUrl(string styleId)
        {
            // styleBaseUrl is null until setRemoteStyle is called, and concatenating null gives an
            // empty string, so "road" becomes "#road". With a base of "styles.kml" it becomes
            // "styles.kml#road".
            return styleBaseUrl + "#" + styleId;
        }

        private string getTooltip(Dictionary<string, object> feature)
        {
            // With no tooltip columns the name falls back to "id", then "Id", then the fixed
            // "Oggetto".
            if (tooltipColumns == null || tooltipColumns.Count == 0)
            {
                if (feature.ContainsKey("id"))
                    return feature["id"].ToString();
                if (feature.ContainsKey("Id"))
                    return feature["Id"].ToString();
                return "Oggetto";
            }
            List<string> fields = new List<string>();
            // Values follow the row's own key order, not the order of tooltipColumns. For example,
            // columns [name, code] and a row {code: 7, name: "A"} give "7, A".
            foreach (var item in feature)
            {
                if (tooltipColumns.Contains(item.Key))
                    fields.Add(item.Value.ToString());
            }
            return string.Join(", ", fields);
        }

        private XElement getData(Dictionary<string, object> feature)
        {
            var data = new XElement("ExtendedData");
            foreach (var item in feature)
            {
                if (item.Key == geomColName)
                    continue;
                var el = new XElement("Data",
                        new XAttribute("name", item.Key),
                        new XElement("value", item.Value
                        ));

                // A key such as "road_lookup" uses the description of "road" and shows it with " -
                // lookup" appended, while "road" itself shows the plain description. Columns
                // without a description get no displayName.
                if (columnsDescription.ContainsKey(item.Key.Replace("_lookup", "")))
                    if (item.Key.Contains("_lookup"))
                        el.Add(new XElement("displayName", columnsDescription[item.Key.Replace("_lookup", "")] + " - lookup"));
                    else
                        el.Add(new XElement("displayName", columnsDescription[item.Key.Replace("_lookup", "")]));
                data.Add(el);
            }
            return data;
        }

        private XElement writeCoordinates(Coordinate[] coords)
        {

            List<String> cc = new List<string>();
            foreach (Coordinate baseCoord in coords)
            {
                Coordinate c = transform(baseCoord);
                // A missing Z, stored as NaN in 2D input, is written as 0. The invariant culture
                // keeps a dot as the decimal separator in any locale, giving lines like
                // "12.5,45.1,0" separated by newlines.
                double z = Double.IsNaN(c.Z) ? 0 : c.Z;
                cc.Add(c.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + c.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + z.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return new XElement("coordinates", String.Join(Environment.NewLine, cc));
        }


        private Coordinate transform(Coordinate coord)
        {
            double[] points = { coord.X, coord.Y };
            double[] z = new double[1];

            Reproject.ReprojectPoints(points, z, src, trg, 0, 1);
            // The copy keeps Z and any other ordinates; only X and Y are replaced, so Z passes
            // through without reprojection.
            Coordinate result = coord.Copy();
            result.X = points[0];
            result.Y = points[1];
            return result;

        }

        public void setRemoteStyle(string v)
        {
            this.styleBaseUrl = v;
        }
    }
}
