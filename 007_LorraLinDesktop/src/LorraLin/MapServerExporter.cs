/*
 * Exports the visible FDO layers of a named AutoCAD Map map as MapServer text: a map file, a
 * shared symbol set, one include file per layer and one SVG file per point symbol. MSExporter
 * samples each layer's geometry kind from its first feature that has a geometry, reads its feature
 * source and layer definition, and collects them in layers before calling BuildMapFile.
 * BuildMapFile writes the map sections, then per layer runs ParseLayer, BuildVectorLayer and
 * BuildSymbol, which share the writer fields and read layertype, so both must be set first. Helper
 * walkers split SVG-style path strings at command letters.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using acdbMgd = Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using OSGeo.MapGuide.Schema.LayerDefinition;
using OSGeo.MapGuide;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Gis.Map.Platform;
using FeatureSourceType = OSGeo.MapGuide.Schema.FeatureSource.FeatureSourceType;
using NameValuePairType = OSGeo.MapGuide.Schema.FeatureSource.NameValuePairType;
using Path = OSGeo.MapGuide.Schema.LayerDefinition.Path;

namespace FDO_Com
{
    using System.Windows.Forms;
    using acadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
	
    
    /// <summary>
    /// All export state lives in instance fields. BuildMapFile is public, but it reads layers, map
    /// and the credential fields, which only MSExporter sets; calling it directly on a fresh
    /// instance fails inside its own catch, because layers is still null there.
    /// </summary>
    public class MapServerExporter
  {
		

        #region Variables

        /// <summary>
        /// Captured when the instance is constructed, so every message goes to the editor of the
        /// document that was active at that moment, not at call time.
        /// </summary>
        Editor ed = acadApp.DocumentManager.MdiActiveDocument.Editor;

        /// <summary>
        /// One entry per exportable layer, in the order of the layerDefinitions argument. Item1 is
        /// the LayerType value as an int, Item2 the deserialized feature source, Item3 the inner
        /// layer definition and Item4 the caller's layer description.
        /// </summary>
        List<Tuple<int, FeatureSourceType, BaseLayerDefinitionType, LorraLinLayer>> layers;

        /// <summary>
        /// Set by MSExporter from the map name; BuildProjSection, BuildWebSection and
        /// ParseConnectionParameters read it for the title and the EPSG code.
        /// </summary>
        AcMapMap map;

        /// <summary>
        /// Resource service used to fetch the XML content of feature source and layer definition
        /// resources, which are then deserialized into schema types.
        /// </summary>
        AcMapResourceService rs = Autodesk.Gis.Map.Platform.AcMapServiceFactory.GetService(AcMapServiceFactory.ServiceType.ResourceService) as AcMapResourceService;        

        /// <summary>
        /// Reset to 0 by MSExporter and post-incremented once per BuildSymbol call. It gives point
        /// SVG symbol names a numeric suffix, so two instances of one symbol on one layer get
        /// different file names, for example _0 and _1.
        /// </summary>
        int counter;

        /// <summary>
        /// File name of the symbol set, written into the MAP block by BuildNameSection;
        /// BuildMapFile assigns it before that call.
        /// </summary>
        string symbolnamefile;

        string mapnamefile;

        StreamWriter mapfile;

        StreamWriter symbolfile;

        StreamWriter layerfile;

        /// <summary>
        /// Shared geometry kind of the layer being processed. MSExporter first stores a raw
        /// MgGeometryType code here and then remaps it; BuildMapFile reloads it from the tuple
        /// before each layer, and BuildVectorLayer and BuildSimpleSymbol switch on it.
        /// </summary>
        int layertype;     

        /// <summary>
        /// Multiplier for scale values in SVG symbols and divisor for point sizes outside map
        /// units. For example, ScaleX "2" becomes an SVG scale of 20.
        /// </summary>
        const int factor = 10;

        string sUserName;

        string sUserPassword;

        // Hatch support
        static SerializableDictionary<string, Hatch> hatchTable =
            new SerializableDictionary<string, Hatch>();

        
        /// <summary>
        /// Clears the shared static table and adds a single ANSI31 entry whose two strings
        /// BuildPresetSymbol writes, one into the symbol set and one into the layer STYLE. Because
        /// the table is static, every exporter instance sees the result of the latest call.
        /// </summary>
        private static void initializeHatchTable(string filename)
        {
            hatchTable.Clear();
            // Right after Clear the key cannot be present, so the ANSI31 entry is added on every
            // call.
            if (!hatchTable.ContainsKey("ANSI31"))
                hatchTable.Add("ANSI31", new Hatch(
                                        "\t\t\tSYMBOL 'ANSI31'\n" +
                                        "\t\t\tANGLE 45\n" +
                                        "\t\t\tSIZE 10\n" +
                                        "\t\t\tWIDTH 1"
                                        , "\t\tNAME 'ANSI31'\n" +
                                        "\t\tTYPE HATCH\n"));
        }

		#endregion

		#region EXPORT

		#region INTERFACE
		/// <summary>
		/// Reads the layer's feature source resource as XML and deserializes it. Any failure here
		/// propagates to the try block in MSExporter, which drops that layer.
		/// </summary>
		FeatureSourceType GetConnectionParameters(MgLayerBase layer)
		{
			MgResourceIdentifier resID = new MgResourceIdentifier(layer.GetFeatureSourceId());
			StringReader input = new StringReader(rs.GetResourceContent(resID).ToString());
			XmlSerializer serializer = new XmlSerializer(typeof(FeatureSourceType));
			return (FeatureSourceType)serializer.Deserialize(input);

		}

		/// <summary>
		/// Deserializes the layer definition resource and returns its Item, which may be a vector,
		/// drawing or grid definition. ParseLayer tells these apart.
		/// </summary>
		BaseLayerDefinitionType GetLayerDefinition(MgLayerBase layer)
		{
			MgResourceIdentifier resID = layer.GetLayerDefinition();

			StringReader input = new StringReader(rs.GetResourceContent(resID).ToString());
			XmlSerializer serializer = new XmlSerializer(typeof(LayerDefinition));
			LayerDefinition ld = (LayerDefinition)serializer.Deserialize(input);
			// The wrapper itself is discarded; only the concrete definition is stored in the layer
			// tuple.
			return ld.Item;
		}

		#endregion

		/// <summary>
		/// Entry point for an export. It collects exportable layers, then writes every file through
		/// BuildMapFile under projectPath. The extent values go unchanged into the EXTENT line, and
		/// user and password end up in each layer's CONNECTION string.
		/// </summary>
		public void MSExporter(string user, string password, double minX, double minY, double maxX, double maxY, string projectPath, string mapName, List<LorraLinLayer> layerDefinitions)
		{
			CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// The invariant culture stays in force for the whole export, so doubles interpolated
			// into the text (EXTENT, SIZE, WIDTH, coordinates) and parsed with Double.Parse use a
			// dot as the decimal separator. The finally block restores the caller's culture even
			// when the export fails.
			System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
                AcMapMapCollection maps = FDO_Com.MapService.GetMaps();
                map = (AcMapMap)maps.GetItem(mapName);

                // With no map of that name the method ends without writing files or messages.
                if (map != null)
				{
                    // Restarting the counter per export makes the SVG symbol suffixes begin at 0
                    // on every run.
                    counter = 0;

                    // A fresh list on each call keeps repeated exports on one instance from
                    // accumulating layers.
                    layers = new List<Tuple<int, FeatureSourceType, BaseLayerDefinitionType, LorraLinLayer>>();                    

                    foreach (LorraLinLayer layerDef in layerDefinitions)
                    {
                        // Only layers with the fdoSpatial provider are considered; the others are
                        // skipped without a message.
                        if (layerDef.Source.eProvider == EMDBProvider.fdoSpatial) 
                        {
                            AcMapLayer layer = Utility.GetLayerById(layerDef);
                            
                            // Layers that cannot be found or are hidden are skipped.
                            if (layer != null && layer.Visible)
                            {
                                MgFeatureQueryOptions qo = new MgFeatureQueryOptions();
                                // Empty query options select every feature; the loop below only
                                // needs the first one that carries a geometry.
                                MgFeatureReader fr = layer.SelectFeatures(qo);
                                bool check = false;
                                MgResourceIdentifier resID = layer.GetLayerDefinition();
                                // Reading stops once one geometry has been decoded. If every
                                // feature lacks a geometry, check stays false and the layer is
                                // skipped.
                                while (fr.ReadNext() && !check)
                                {
                                    MgByteReader rdr = fr.GetGeometry(layerDef.GetSource().GetGeomField());
                                    MgAgfReaderWriter rw = new MgAgfReaderWriter();

                                    if (rdr != null)
                                    {
                                        MgGeometry mgGeom = rw.Read(rdr);
                                        // The raw geometry type of this sample feature decides the
                                        // type of the whole layer.
                                        layertype = mgGeom.GetGeometryType();
                                        check = true;
                                    }
                                }

                                if (check) 
                                {
                                    // Only the three multi-geometry codes are remapped to
                                    // LayerType values; any other code is stored unchanged in the
                                    // tuple.
                                    switch (layertype)
                                    {
                                        case MgGeometryType.MultiPoint: layertype = (int)LayerType.POINT; break;
                                        case MgGeometryType.MultiPolygon: layertype = (int)LayerType.POLYGON; break;
                                        case MgGeometryType.MultiLineString: layertype = (int)LayerType.LINE; break;
                                    }
                                    // A failure while reading the resources drops only this layer;
                                    // the loop goes on with the next one.
                                    try
                                    {
                                        FeatureSourceType feature_source = GetConnectionParameters(layer);
                                        BaseLayerDefinitionType blayer = GetLayerDefinition(layer);

                                        Tuple<int, FeatureSourceType, BaseLayerDefinitionType, LorraLinLayer> tLayer = new Tuple<int, FeatureSourceType, BaseLayerDefinitionType, LorraLinLayer>(layertype, feature_source, blayer, layerDef);
                                        layers.Add(tLayer);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The writers are instance fields, so they are non-null
                                        // here only if an earlier export on this instance opened
                                        // them.
                                        ed.WriteMessage(string.Format(" - ERRORE AGGIUNTA LAYER: {0}\nTRACE: \n{1}\n", ex.Message, ex.StackTrace));
                                        if (mapfile != null)
                                        {
                                            mapfile.Close();
                                        }
                                        if (layerfile != null)
                                        {
                                            layerfile.Close();
                                        }
                                        if (symbolfile != null)
                                        {
                                            symbolfile.Close();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Files are written only when at least one layer was collected; otherwise a
                    // message is shown and the project folder is left untouched.
                    if (layers.Count > 0)
                    {
                        // Hatch support
                        initializeHatchTable(projectPath + @"preset.xml");

                        // Set Username and Password 
                        sUserName = user;
                        // Stored in fields so that ParseConnectionParameters can put them into
                        // every layer's CONNECTION string.
                        sUserPassword = password;

                        // The fixed names are the symbol set file and the fallback base name for
                        // non-vector layers, such as "2_layer.map" for the third layer.
                        BuildMapFile(projectPath, mapName, "symbols.sym", "layer.map", minX, minY, maxX, maxY);
                    }
                    else
                        ed.WriteMessage("Nessun Layer da esportare\n");
                }
			}
			catch (Exception ex)
			{
                // Errors are only reported to the command line and are not rethrown, so callers
                // cannot tell that the export failed.
                ed.WriteMessage(ex.Message + "\n");
                ed.WriteMessage(ex.StackTrace + "\n");
                ed.WriteMessage(ex.Source + "\n");
			}
			finally
			{
				// Runs on every path, including early exits and exceptions.
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		void BuildGridLayer(GridLayerDefinitionType layer)
		{
		}

		void BuildDrawingLayer(DrawingLayerDefinitionType layer)
		{
		}

        /// <summary>
        /// Dispatches on the runtime type of the definition. Only the vector branch writes into the
        /// current layer file.
        /// </summary>
        void ParseLayer(string projectPath, BaseLayerDefinitionType baseLayerDefinitionType, FeatureSourceType feature, LorraLinLayer layerDef)
		{
			// VECTOR LAYER
			if (baseLayerDefinitionType is VectorLayerDefinitionType)
			{
                BuildVectorLayer(projectPath, (VectorLayerDefinitionType)baseLayerDefinitionType, feature, layerDef);
			}
			// DRAWING LAYER
			if (baseLayerDefinitionType is DrawingLayerDefinitionType)
			{
				BuildDrawingLayer((DrawingLayerDefinitionType)baseLayerDefinitionType);
			}
			// GRID LAYER
			if (baseLayerDefinitionType is GridLayerDefinitionType)
			{
				BuildGridLayer((GridLayerDefinitionType)baseLayerDefinitionType);
			}
		}

		/// <summary>
		/// Builds the data-source block of a LAYER. The DataStore and Service parameters supply the
		/// database and server; other parameter names are ignored, and a missing one leaves an
		/// empty value in the connection string.
		/// </summary>
		string ParseConnectionParameters(FeatureSourceType fst, string table, string field)
		{
			string lyr_conn = "";
			string database = "";
			string service = "";
            // A feature source with no parameters still produces a block, with empty server and
            // database.
            if (fst.Parameter != null)
			{
				foreach (NameValuePairType pair in fst.Parameter)
				{
					switch (pair.Name)
					{
						case "DataStore":
							{
								database = pair.Value;
								break;
							}
                        case "Service":
                            {
                                service = pair.Value;
                                break;
                            }
                    }
				}
			}

            lyr_conn += "\tCONNECTIONTYPE PLUGIN\n";
            // This line ends without a newline, so the CONNECTION text follows on the same line
            // after a tab.
            lyr_conn += "\tPLUGIN \"C:\\MapServer\\bin\\ms\\plugins\\mssql2008\\msplugin_mssql2008.dll\"";
            // The credentials from MSExporter are written in clear text into the connection
            // string.
            lyr_conn += "\tCONNECTION \"Server=" + service + "; uid=" + sUserName + "; pwd=" + sUserPassword + "; database=" + database + "; Integrated Security=false\"\n";

            string useSRID = "";
            // Find Map epsg
            if (FDO_Com.MapHasCoordinateSystem(map))
            {
                // With a map EPSG of 4326 this gives " USING srid=4326"; without a coordinate
                // system the DATA line carries no SRID clause.
                useSRID = " USING srid=" + FDO_Com.GetMapEpsg(map).ToString();                
            }       

            // For field "Geometry" and table "Roads" this writes DATA "Geometry FROM Roads  USING
            // srid=4326", with a double space because useSRID starts with one.
            lyr_conn += $"\tDATA \"{field} FROM {table} {useSRID}\"\n";
            lyr_conn += $"\tPROCESSING \"CLOSE_CONNECTION=DEFER\"\n";
            // No trailing newline; BuildVectorLayer writes the whole block with WriteLine, which
            // ends it.
            lyr_conn += $"\tPROCESSING \"MSSQL_READ_WKB=TRUE\"";

            return lyr_conn;
        }
        // Return a number from the string
        void GetTwoNumbers(string input, out double number1, out double number2)
        {
            // The pattern accepts an optional sign and digits with an optional decimal point, but
            // no exponent. "l-3.5,2" gives -3.5 and 2, and "M10-5" gives 10 and -5. If fewer than
            // two numbers are present, an empty match reaches Double.Parse and it throws a
            // FormatException.
            string pattern = $@"[-+]?([\d]*\.\d+|\d+)";
            Match m = Regex.Match(input, pattern);
            number1 = Double.Parse(m.Value, CultureInfo.InvariantCulture);
            number2 = Double.Parse(m.NextMatch().Value, CultureInfo.InvariantCulture);
        }

        // Return a number from the string
        void GetOneNumber(string input, out double number1)
        {
            // Only the first number is read, so "H12 3" gives 12; a segment with no digits throws
            // in Double.Parse.
            string pattern = $@"[-+]?([\d]*\.\d+|\d+)";
            Match m = Regex.Match(input, pattern);
            number1 = Double.Parse(m.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the seven numbers of an SVG arc in order: radii x and y, rotation, large-arc flag,
        /// sweep flag and end point x and y. "A 5,5 0 1 0 10,10" gives 5, 5, 0, 1, 0, 10, 10. Flags
        /// must be separated, since "10" would read as one number.
        /// </summary>
        void GetSevenNumbers(string input, out double number1, out double number2, out double number3, out double number4, out double number5, out double number6, out double number7)
        {
            string pattern = $@"[-+]?([\d]*\.\d+|\d+)";
            Match m = Regex.Match(input, pattern);
            number1 = Double.Parse(m.Value, CultureInfo.InvariantCulture);
            m = m.NextMatch();
            number2 = Double.Parse(m.Value, CultureInfo.InvariantCulture);
            m = m.NextMatch();
            number3 = Double.Parse(m.Value, CultureInfo.InvariantCulture);
            m = m.NextMatch();
            number4 = Double.Parse(m.Value, CultureInfo.InvariantCulture);
            m = m.NextMatch();
            number5 = Double.Parse(m.Value, CultureInfo.InvariantCulture);
            m = m.NextMatch();
            number6 = Double.Parse(m.Value, CultureInfo.InvariantCulture);
            m = m.NextMatch();
            number7 = Double.Parse(m.Value, CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Turns an SVG-style path string into MapServer POINTS lines, one "x y" line with two
        /// decimals per visited point and Y negated. "M0,2 L10,2 Z" yields 0.00 -2.00, then 10.00
        /// -2.00, then 0.00 -2.00. Each segment runs from a command letter to the next one.
        /// </summary>
        public string ParseGeometry(string geom)
        {
            int length = geom.Length;
            var start = 0;
            var end = 0;

            bool checkFirst = true;
            bool firstPoint = true;

            string res = "";
                       
            double first_x = 0;
            double first_y = 0;

            double temp_x = 0;
            double temp_y = 0;
            
            double prev_x = 0;
            double prev_y = 0;

            double numSingle;
            double numSingleY;

            // Curve commands such as C, Q, S and T are not delimiters, so their text stays inside
            // the preceding segment, and numbers past the ones that segment reads are ignored.
            char[] delimiters = new char[] { 'm', 'M', 'l', 'L', 'H', 'h', 'V', 'v', 'A', 'a', 'z', 'Z' };
            
            while (start < length)
            {
                checkFirst = true;
                // The search starts after the current letter so it finds the next command. If the
                // string does not start with a command letter, the first segment matches no case
                // and is skipped.
                end = geom.IndexOfAny(delimiters, start + 1);
                if (end == -1)
                {
                    end = length;
                }

                // Arc commands add no points in this conversion.
                switch (geom[start])
                {                    
                    case 'A': // Arc
                        break;
                    case 'a': // Arc
                        break;
                    case 'm': // Move a
                        //Move to (x+dx,y+dy)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out numSingle, out numSingleY);
                        }
                        break;
                    case 'M': // Move a
                        //Move to (x,y) 
                        {
                            // Every absolute move except the first is preceded by the pair -99
                            // -99, so sub-paths are separated in the output.
                            if (!string.IsNullOrEmpty(res))
                                res += "-99 -99 ";
                            GetTwoNumbers(geom.Substring(start, end - start), out numSingle, out numSingleY);
                            temp_x = numSingle;
                            temp_y = numSingleY;
                            first_x = temp_x;
                            first_y = temp_y;
                            // The F format follows the current culture, which MSExporter sets to
                            // invariant.
                            res += $"\t\t\t{temp_x:F} {(-temp_y):F}\n";
                            prev_x = temp_x;
                            prev_y = temp_y;
                        }
                        break;
                    case 'l': // Line a
                        //Draw a line from the current point to (x+dx,y+dy)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out temp_x, out temp_y);

                            if (firstPoint)
                            {
                                firstPoint = false;
                                first_x = temp_x;
                                first_y = temp_y;
                            }
                            // Relative line: with a previous point of (10,2), "l5,-1" moves to
                            // (15,1) and writes "15.00 -1.00".
                            temp_x = temp_x + prev_x;
                            temp_y = temp_y + prev_y;
                            res += $"\t\t\t{temp_x:F} {(-temp_y):F}\n";
                            prev_x = temp_x;
                            prev_y = temp_y;
                        }
                        break;
                    case 'L': // Line a
                        //Draw a line from the current point to (x,y)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out temp_x, out temp_y);

                            if (firstPoint)
                            {
                                firstPoint = false;
                                first_x = temp_x;
                                first_y = temp_y;
                            }
                            // Absolute line: the numbers are used as they are and become the new
                            // previous point.
                            res += $"\t\t\t{temp_x:F} {(-temp_y):F}\n";
                            prev_x = temp_x;
                            prev_y = temp_y;
                        }
                        break;
                    case 'H': // Horizontal line a
                        //Equivalent to L(x,y) = L(x,prev_y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingle);
                        }
                        break;
                    case 'h': // Horizontal line a
                        //Equivalent to L(x+dx,y) = L(x+dx,prev_y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingle);
                            temp_x = numSingle;
                            if (firstPoint)
                            {
                                firstPoint = false;
                                first_x = temp_x;                                
                            }
                            // Relative horizontal line: x advances from prev_x, and the output
                            // reuses the last temp_y.
                            temp_x = prev_x + temp_x;
                            res += $"\t\t\t{temp_x:F} {(-temp_y):F}\n";
                            prev_x = temp_x;
                        }
                        break;
                    case 'V': // Vertical line a
                        //Equivalent to L(x,y) = L(prev_x,y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingle);
                            temp_y = numSingle;
                            if (firstPoint)
                            {
                                firstPoint = false;
                                first_y = temp_y;
                                prev_y = temp_y;
                            }
                            else if (checkFirst)
                            {
                                temp_y = prev_y + temp_y;
                                prev_y = temp_y;
                            }
                            res += $"\t\t\t{temp_x:F} {(-temp_y):F}\n";
                        }
                        break;
                    case 'v': // Vertical line a
                        //Equivalent to L(x+dx,y+dy) = L(x+dx,prev_y+dy)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingle);
                            temp_y = numSingle;
                            if (firstPoint)
                            {
                                firstPoint = false;
                                first_y = temp_y;
                            }

                            
                            // Relative vertical line: dy is added to prev_y, and x stays at the
                            // last temp_x.
                            temp_y = prev_y + temp_y;
                            prev_y = temp_y;
                            res += $"\t\t\t{temp_x:F} {(-temp_y):F}\n";
                        }
                        break;
                    case 'Z': // Z
                        //Stop the curve and return to the first move point
                        {
                            // Closing returns both the current and the previous point to the
                            // stored first point and repeats it in the output.
                            temp_x = prev_x = first_x;
                            temp_y = prev_y = first_y;
                            res += $"\t\t\t{temp_x:F} {(-temp_y):F}\n";
                        }
                        break;
                    case 'z': // Z
                        //Stop the curve and return to the first move point
                        {
                            temp_x = prev_x = first_x;
                            temp_y = prev_y = first_y;
                            res += $"\t\t\t{temp_x:F} {(-temp_y):F}\n";
                        }
                        break;

                }

                // The next iteration starts at the command letter that ended this segment.
                start = end;
            }

            return res;
        }

        /// <summary>
        /// Reads a hexadecimal color string and returns its last three bytes as decimal numbers in
        /// written order. "FF336699" gives red 0x99, green 0x66 and blue 0x33, returned as "51 102
        /// 153"; the leading byte is dropped. More than eight hex digits throws an
        /// OverflowException.
        /// </summary>
        string ParseColor(string color)
		{
            // Eight-digit values whose first digit is 8 or higher come back negative, but the
            // masks below still take the right bytes.
            int specifiedColor = Convert.ToInt32(color, 16);

            int red = (specifiedColor & 0xFF);
            
            int green = ((specifiedColor & 0xFF00) / 0x100);
            
            int blue = ((specifiedColor & 0xFF0000) / 0x10000);

            // The order blue, green, red puts the bytes back in the order they appear in the
            // string.
            return $"{blue} {green} {red}";
        }

        /// <summary>
        /// Creates or empties mainPath/projName/ and writes the whole output there. The map file is
        /// named after the project, for example Roads/Roads.map. Sections come in a fixed order:
        /// header, MAP block with name and output format, projection, web, the layer includes in
        /// reverse, then the closing END.
        /// </summary>
        public void BuildMapFile(string mainPath, string projName, string symbolfile, string layerfile, double minX, double minY, double maxX, double maxY)
		{
            // Create project directory
            string projectPath = System.IO.Path.Combine(mainPath, projName) + System.IO.Path.DirectorySeparatorChar; 
			try
			{
				// Also used by BuildNameSection to derive the NAME written into the MAP block.
				mapnamefile = projName + ".map";
				// if the directory does not exists create it
				if (Directory.Exists(projectPath) == false)
				{
					Directory.CreateDirectory(projectPath);
				}
				else
				{
					// An existing project folder is emptied, files and subfolders alike, before
					// anything new is written, so any hand edits made in it are lost.
					DirectoryInfo CurDir = new DirectoryInfo(projectPath);
					// clean the folder erasing existing file
					foreach (FileInfo file in CurDir.GetFiles())
					{
						file.Delete();
					}


					foreach (DirectoryInfo subDir in CurDir.GetDirectories())
					{
						subDir.Delete(true);
					}
					ed.WriteMessage("Cartella {0} ripristinata.\n", projectPath);
				}

				// create the map file
				mapfile = new StreamWriter(projectPath + mapnamefile, false);
				//symbolfile
				this.symbolfile = new StreamWriter(projectPath + symbolfile, false);
				// The parameter symbolfile is a file name that hides the writer field of the same
				// name, which is why the field is reached through this; the name must be stored
				// before BuildNameSection writes the SYMBOLSET line.
				symbolnamefile = symbolfile;

				int count;
				count = 0;
			
				// The call order matters: BuildNameSection opens the MAP block and FooterComments
				// closes it.
				HeaderComments();                           
				BuildNameSection(projectPath + mapnamefile, minX, minY, maxX, maxY);
                BuildProjSection();
                BuildWebSection();

                // Opens the symbol set block; BuildPresetSymbol, BuildSVGHeader and
                // BuildSimpleSymbol add SYMBOL blocks inside it until the END line written after
                // the layer loop.
                this.symbolfile.WriteLine($"SYMBOLSET");
                mapfile.WriteLine($"\t# Start of layers include section");

                // build layers
                List<string> listOfIncludes = new List<string>();
                foreach (Tuple<int, FeatureSourceType, BaseLayerDefinitionType, LorraLinLayer> layer in layers)
                {
                    // Non-vector layers get a numbered name such as "0_layer.map". Vector layers
                    // are named after their feature name with ':' and ' ' turned into '_', so
                    // "Schema:Road Lines" becomes "Schema_Road_Lines.layer", and two layers with
                    // the same feature name share one file name.
                    string layerfile_name = $"{count}_{layerfile}";
                    
                    if (layer.Item3 is VectorLayerDefinitionType)
                    {
                        // the file name of the Included file will be the name of featuretable(featurename in layer def)
                        layerfile_name = ((VectorLayerDefinitionType)layer.Item3).FeatureName.Replace(":", "_").Replace(" ", "_") + ".layer";
                    }


                    // Opened with append false, so an existing file of that name is replaced.
                    this.layerfile = new StreamWriter(projectPath + layerfile_name, false);
                    // project layer count
                    if (count == 0)
                    {
                       
                        ed.WriteMessage("Layer file....: {0}\n", layerfile_name);
                    }
                    else
                    {
                        
                        ed.WriteMessage("                {0}\n", layerfile_name);
                    }
                   
                    // The downstream builders read the field, not the tuple, so it must be
                    // reloaded from Item1 before ParseLayer.
                    layertype = layer.Item1;
                    ParseLayer(projectPath, layer.Item3, layer.Item2, layer.Item4);
                    
                    // Includes are collected first and written after the loop so their order can
                    // be reversed.
                    listOfIncludes.Add($"\tINCLUDE \"{layerfile_name}\"");
                    
                    this.layerfile.Close();
                    count++;
                }

                // reverse the order of include due map files draw from begining 
                listOfIncludes.Reverse();

                // print include to mapfile
                foreach(string include in listOfIncludes)
                {
                    // For layers collected as A, B, C the map file lists the includes as C, B, A.
                    mapfile.WriteLine(include);
                }

                // Writes the END that closes the MAP block opened in BuildNameSection.
                FooterComments();
				this.symbolfile.WriteLine($"END #SYMBOLSET");
                this.symbolfile.Close();
                mapfile.Close();

                ed.WriteMessage($"Map File......: {projectPath + mapnamefile}\n");
            }
			catch (Exception ex)
			{
				// Files written before the failure stay on disk, and writers still open are not
				// closed here.
				ed.WriteMessage(string.Format(" - ECCEZIONE BuildMapFile(): {0}\nTRACE: \n{1}\n", ex.Message, ex.StackTrace));
			}
		}

		/// <summary>
		/// Writes the fixed comment lines that open the map file, before the MAP keyword.
		/// </summary>
		void HeaderComments()
		{
			mapfile.WriteLine("# Map file generated by : Contoso");
			mapfile.WriteLine("# Version 0.1");
			mapfile.WriteLine("# Edit this file to customize for your interface.");
			mapfile.WriteLine("# Not all sections are complete. See comments for details.");
			mapfile.WriteLine("# ");
		}

		/// <summary>
		/// Declares a single PNG output format drawn with AGG, in RGBA with transparency;
		/// BuildNameSection calls it, so it sits inside the MAP block.
		/// </summary>
		void BuildOutputSection()
		{
			mapfile.WriteLine("OUTPUTFORMAT");
			mapfile.WriteLine("\tNAME agg");
			mapfile.WriteLine("\tDRIVER AGG/PNG");
			mapfile.WriteLine("\tIMAGEMODE RGBA");
			mapfile.WriteLine("\tTRANSPARENT ON");
			mapfile.WriteLine("END");
		}

		/// <summary>
		/// Opens the MAP block, which stays open until FooterComments. The NAME is the map file
		/// name without its extension, for example "Roads" from ".../Roads/Roads.map".
		/// </summary>
		void BuildNameSection(string pathfile, double minX, double minY, double maxX, double maxY)
		{
			mapfile.WriteLine("MAP");


			string name = System.IO.Path.GetFileNameWithoutExtension(pathfile);
			mapfile.WriteLine("\tNAME \"" + name + "\"");


			mapfile.WriteLine("\tUNITS meters");
			mapfile.WriteLine("\tIMAGECOLOR 255 255 255");
			// The extent is interpolated with the current culture; outside MSExporter a culture
			// with a decimal comma would write commas here.
			mapfile.WriteLine($"\tEXTENT {minX} {minY} {maxX} {maxY}");
			mapfile.WriteLine($"\tSYMBOLSET \"{symbolnamefile}\"");
			BuildOutputSection();
			mapfile.WriteLine();

		}

		/// <summary>
		/// Writes the PROJECTION block. If the map has no coordinate system, the block is written
		/// empty.
		/// </summary>
		void BuildProjSection()
		{
			mapfile.WriteLine("# Start of projection definition");

			mapfile.WriteLine("PROJECTION");

			// WRITE PROJ SYNTAX
            if (FDO_Com.MapHasCoordinateSystem(map))
            {
                // Produces a line such as "init=epsg:4326" in quotes.
                mapfile.WriteLine("\t\"init=epsg:{0}\"", FDO_Com.GetMapEpsg(map));
            }
            

			mapfile.WriteLine("END");
			mapfile.WriteLine("");
		}

		/// <summary>
		/// Writes the WEB block with OWS, WMS and WFS metadata. The map name is the title for all
		/// three services, and the SRS lines appear only when the map has a coordinate system.
		/// </summary>
		void BuildWebSection()
		{
			mapfile.WriteLine("# Start of web interface definition");
			mapfile.WriteLine("WEB");
			mapfile.WriteLine("\t# On Windows systems, /tmp and /tmp/ms_tmp/ should be created at");
			mapfile.WriteLine("\t# the root of the drive where the .MAP file resides.");
			mapfile.WriteLine("\t#IMAGEPATH '/ms4w/tmp/ms_tmp/'");
			mapfile.WriteLine("\t#IMAGEURL '/ms_tmp/'");
			mapfile.WriteLine("");
			mapfile.WriteLine("\t# WMS server settings");
			mapfile.WriteLine("\tMETADATA");
            // A map name containing a single quote ends this quoted value early.
            mapfile.WriteLine("\t\t'ows_title' '" + map.Name + "'");

               mapfile.WriteLine("\t\t'ows_onlineresource' ''");


               // Find Map epsg
               if (FDO_Com.MapHasCoordinateSystem(map))
               {
                   mapfile.WriteLine("\t\t'ows_srs' 'EPSG:" + FDO_Com.GetMapEpsg(map).ToString() + "'");
               }
               mapfile.WriteLine("");
            mapfile.WriteLine("\t\twfs_enable_request \"*\"");
            mapfile.WriteLine("\t\twfs_title \"" + map.Name + "\"");

            mapfile.WriteLine("\t\twms_enable_request \"*\"");
            mapfile.WriteLine("\t\twms_title \"" + map.Name + "\"");

            if (FDO_Com.MapHasCoordinateSystem(map))
            {
                mapfile.WriteLine("\t\twfs_srs 'EPSG:" + FDO_Com.GetMapEpsg(map).ToString() + "'");
            }

            mapfile.WriteLine("\tEND");
            mapfile.WriteLine("\t#TEMPLATE 'fooOnlyForWMSGetFeatureInfo'");
			mapfile.WriteLine("END");

            mapfile.WriteLine("");
		}

		/// <summary>
		/// Converts one comparison from the layer filter syntax into a MapServer expression. Double
		/// quotes are removed from the field and single quotes from the value: "POP" &gt;= '100'
		/// becomes [POP] &gt;= 100. Input with none of the operators returns an empty string.
		/// </summary>
		string ConvertToken(string astring)
		{
			string res = "";
			// The order of the tests matters: "<=" and ">=" must be checked before "<" and ">",
			// and "=" last, because the two-character operators also contain those characters.
			if (astring.Contains("<="))
			{
				string[] afield = astring.Replace("<=", "<").Split('<');
				res = "[" + afield[0].Replace("\"", "").Trim() + "] <= " + afield[1].Replace("'", "").Trim();
			}
			else if (astring.Contains("<"))
			{
				string[] afield = astring.Split('<');
				res = "[" + afield[0].Replace("\"", "").Trim() + "] < " + afield[1].Replace("'", "").Trim();
			}
			else if (astring.Contains(">="))
			{
				string[] afield = astring.Replace(">=", ">").Split('>');
				res = "[" + afield[0].Replace("\"", "").Trim() + "] >= " + afield[1].Replace("'", "").Trim();
			}
			else if (astring.Contains(">"))
			{
				string[] afield = astring.Split('>');
				res = "[" + afield[0].Replace("\"", "").Trim() + "] > " + afield[1].Replace("'", "").Trim();
			}
			else if (astring.Contains("="))
			{
				string[] afield = astring.Split('=');
				// A quoted value turns the equality into a string comparison: NAME = 'Rome'
				// becomes '[NAME]' eq 'Rome', keeping the value's quotes.
				if (afield[1].Contains("'"))
				{
					res = "'[" + afield[0].Replace("\"", "").Trim() + "]' eq " + afield[1].Trim();
				}
				else
				{
					res = "[" + afield[0].Replace("\"", "").Trim() + "] = " + afield[1].Replace("'", "").Trim();
				}
			}
			return res;
		}

		/// <summary>
		/// Splits a filter on AND, converts each part with ConvertToken and joins them again. "A" =
		/// 1 AND "B" &gt; 2 becomes [A] = 1 AND [B] &gt; 2. Without AND, the whole filter goes to
		/// ConvertToken.
		/// </summary>
		string ConvertExpression(string astring)
		{
			string res = "";
			if (astring.Contains("AND"))
			{
				// The replacement is a case-sensitive substring match, so AND inside a field name
				// or value, such as LANDUSE, also splits the filter.
				string[] columns = astring.Replace("AND", "&").Split('&');
				Boolean first = true;
				foreach (string acolumn in columns)
				{
					if (!first)
						res += " AND ";
					else
						first = false;
					res += ConvertToken(acolumn);
				}
			}
			else
				res = ConvertToken(astring);
			return res;
		}

        /// <summary>
        /// Writes one LAYER block per scale range into the current layer file, with CLASS blocks
        /// built from the composite rules. A definition without scale ranges leaves the file empty.
        /// </summary>
        void BuildVectorLayer(string projectPath, VectorLayerDefinitionType layer, FeatureSourceType feature, LorraLinLayer layerDef)
		{
            // Without this check the foreach below would throw on a null array.
            if (layer.VectorScaleRange == null)
            {
                return;
            }

            foreach (VectorScaleRangeType vsr in layer.VectorScaleRange)
            {
                // Source code "SRC", project code 3 and feature name "Schema:Road Lines" give
                // "SRC_3_Schema_Road_Lines". Every scale range of the layer gets this same NAME.
                string subLayerName = $"{layerDef.Source.sCode}_{layerDef.iPrCode}_{ReplaceInvalidLayerName(layer.FeatureName)}";

                layerfile.WriteLine($"LAYER");
                layerfile.WriteLine($"\tNAME \"{subLayerName}\"");

                // A layertype value outside the three cases writes no TYPE line.
                switch (layertype)
				{
					case (int)LayerType.POINT:
						layerfile.WriteLine("\tTYPE POINT");
						break;
					case (int)LayerType.LINE:
						layerfile.WriteLine("\tTYPE LINE");
						layerfile.WriteLine($"\tOPACITY {80}");
						break;
					case (int)LayerType.POLYGON:
						layerfile.WriteLine("\tTYPE POLYGON");
						layerfile.WriteLine($"\tOPACITY {50}");
						break;
				}

                layerfile.WriteLine("\tMETADATA");
                layerfile.WriteLine($"\t\t'legendLabel' '{layerDef.sLabel}'");
                layerfile.WriteLine($"\t\t'gml_featureid' '{layerDef.Source.sIdField}'");
                layerfile.WriteLine($"\t\t'selectable' '{layerDef.bSelectable}'");
                layerfile.WriteLine($"\t\t'editable' 'false'");
                layerfile.WriteLine($"\t\t'expandInLegend' 'false'");
                layerfile.WriteLine($"\t\t'displayInLegend' 'true'");
                layerfile.WriteLine($"\tEND");

                layerfile.WriteLine("\tSTATUS ON");
				
                // The table is the part after the last ':', so "Schema:Roads" gives "Roads"; a
                // name with no colon is used whole.
                int positionValue = layer.FeatureName.LastIndexOf(':');
				
                string table = layer.FeatureName;
				
                if (positionValue != -1)
				    table = layer.FeatureName.Substring(positionValue + 1);

				// The geometry property name of the definition becomes the field in the DATA line.
				string Geom = layer.Geometry;
				
                // Builds the CONNECTION, DATA and PROCESSING lines from the feature source
                // parameters and the stored credentials.
                string f = ParseConnectionParameters(feature, table, Geom);
				
                layerfile.WriteLine(f);
				// GRUPPO valore vettoriale delle scale
				layerfile.WriteLine($"\tMINSCALEDENOM {vsr.MinScale.ToString()}");
                // MINSCALEDENOM is written for every range, MAXSCALEDENOM only when the definition
                // marks a maximum as specified.
                if (vsr.MaxScaleSpecified)
                    layerfile.WriteLine($"\tMAXSCALEDENOM {vsr.MaxScale.ToString()}");

                // Only composite styles produce classes; any other style type in the range is
                // passed over.
                foreach (var s in vsr.Items)
                {
                    
                    // process simbology only for composite styles
                    if (s is CompositeTypeStyle)
                    {
                        foreach (CompositeRule cr in ((CompositeTypeStyle)s).CompositeRule)
                        {
                            SymbolInstance[] symbols = cr.CompositeSymbolization.SymbolInstance;
                            // The CLASS header with its NAME and EXPRESSION is written once per
                            // rule, at the first symbol instance; each matching instance then adds
                            // its own STYLE through BuildSymbol.
                            bool check = true;

                            // scan every symbol instance and present a class for each
                            foreach (SymbolInstance symbol in symbols)
                            {
                                if (check)
                                {
                                    check = false;

                                    // set uint as meter
                                    if (symbol.SizeContext == DimensionContextType.MapUnits)
                                    {
                                        // Written at layer level, just before the CLASS, and
                                        // decided by the first symbol instance of each rule.
                                        layerfile.WriteLine("\tSIZEUNITS meters");
                                    }
                                    
                                    // A rule whose legend label is empty gets a name from the
                                    // table, for example 'C_Roads'.
                                    layerfile.WriteLine("\tCLASS");	// New class record
                                    // use cr.LegendLabel instead of layer.FeatureName
                                    if (cr.LegendLabel != "")
                                       layerfile.WriteLine($"\t\tNAME '{cr.LegendLabel}'");
                                    else
                                       layerfile.WriteLine($"\t\tNAME 'C_{table}'");
                                    
                                    // The expression is written in parentheses; a filter that
                                    // converts to nothing gives EXPRESSION ().
                                    if (cr.Filter != null)
                                    {
                                        string filter = "";

                                        filter = ConvertExpression(cr.Filter);
                                        
                                        layerfile.WriteLine($"\t\tEXPRESSION ({filter})");
                                    }
                                }

                                bool checkGeomContext = false;

                                // A symbol is built only when its geometry context matches the
                                // layer type, so a polygon-context symbol in a line layer adds no
                                // STYLE. Unspecified contexts are never built.
                                switch (symbol.GeometryContext)
                                {
                                    case GeometryContextType.Point:
                                        {
                                            if (layertype == (int)LayerType.POINT)
                                                checkGeomContext = true;
                                            else
                                                checkGeomContext = false;
                                            break;
                                        }
                                    case GeometryContextType.LineString:
                                        {
                                            if (layertype == (int)LayerType.LINE)
                                                checkGeomContext = true;
                                            else
                                                checkGeomContext = false;
                                            break;
                                        }
                                    case GeometryContextType.Polygon:
                                        {
                                            if (layertype == (int)LayerType.POLYGON)
                                                checkGeomContext = true;
                                            else
                                                checkGeomContext = false;
                                            break;
                                        }
                                    case GeometryContextType.Unspecified:
                                        {
                                            checkGeomContext = false;
                                            break;
                                        }
                                }

                                if (checkGeomContext)
                                {
                                    BuildSymbol(projectPath, symbol, layer.FeatureName);
                                }
                            }

                            // Closes the class of the current rule; a following rule starts a new
                            // CLASS.
                            layerfile.WriteLine("\tEND #CLASS");
                        }
                    }
                }
                // Closes the LAYER of this scale range; the next range starts a new LAYER with the
                // same name.
                layerfile.WriteLine("END #LAYER");
            }
		}

		/// <summary>
		/// The final END closes the MAP block opened in BuildNameSection.
		/// </summary>
		void FooterComments()
		{
			mapfile.WriteLine("");
			mapfile.WriteLine("END");
		}

        /// <summary>
        /// Builds a lookup of parameter values keyed as symbolName_parameterId. Defaults go in
        /// first, then overrides whose SymbolName equals this symbol replace them. For symbol
        /// "Dot", default FILLCOLOR "ff0000ff" overridden by "ff00ff00" gives {"Dot_FILLCOLOR":
        /// "ff00ff00"}. Callers look up "%FILLCOLOR%" by stripping the percent signs.
        /// </summary>
        Dictionary<string, string> GetParamTable(SimpleSymbolDefinition simple, SymbolInstance symbol)
        {
            Dictionary<string, string> paramTable = new Dictionary<string, string>();

            List<string> sym_params = new List<string>();

            // Without a parameter definition the table starts empty and can only hold overrides.
            if (simple.ParameterDefinition != null && simple.ParameterDefinition.Parameter != null)
            {
                foreach (Parameter p in simple.ParameterDefinition.Parameter)
                {
                    if (!paramTable.ContainsKey(simple.Name + p.Identifier))
                        paramTable[simple.Name + "_" + p.Identifier] = p.DefaultValue;
                }
            }

            // Overrides for other symbols of a compound symbol are ignored here; they are picked
            // up when that symbol's own table is built.
            if (symbol.ParameterOverrides != null && symbol.ParameterOverrides.Override != null)
            {
                foreach (Override o in symbol.ParameterOverrides.Override)
                {
                    if (o.SymbolName == simple.Name)
                        paramTable[simple.Name + "_" + o.ParameterIdentifier] = o.ParameterValue;
                }
            }
            return paramTable;
        }

        // Build the svg corresponding to the symbol
        string BuildSVGSymbol(SimpleSymbolDefinition simple, SymbolInstance symbol, string layername, out double x, out double y, out string rotation)
        {

            // Translation
            double offsetX = 1;

            // offsetX and offsetY are the horizontal and vertical scale of each path. They start
            // at 1, take ScaleX and ScaleY of the instance times factor when those are literal
            // numbers, and any ScaleX or ScaleY entry in the parameter table replaces both.
            double offsetY = 1;

            string scale_str = "";

            string stroke_color = "";

            string stroke_width = "";

            string fill_str = "";

            string res = "";

            rotation = "";

            x = 0;

            y = 0;

            // Returns SVG markup with one path or text element per graphic. Through the out
            // parameters it also returns the half-size translation of the last path, used to
            // center the symbol, and the rotation taken from the PointUsage angle parameter.
            MgGeometryFactory factory = new MgGeometryFactory();

            // Dictionary containing all the parameters of the geometry
            Dictionary<string, string> paramTable = GetParamTable(simple, symbol);

            // TEME SUPPORT ONLY PATH( path contain the vector object) + addition text
            foreach (GraphicBase g in simple.Graphics)
            {
                // Path and text graphics are converted; any other graphic type adds nothing to the
                // SVG.
                if (g is Path)
                {
                    // Create path geometry
                    Path p = (Path)g;
                    MgWktReaderWriter writer = new MgWktReaderWriter();

                    GetGeoPar(p.Geometry);

                    // Get geometry
                    string geom = p.Geometry;

                    // Both patterns match arcs written as "A rx,ry rotation large sweep x,y" with
                    // a space after A. The first matches sweep 0 and the second sweep 1. Arcs
                    // written in another layout are left unchanged.
                    String pattern = @"A (?<radii>[+-]?\d*[.\d]*,[+-]?\d*[.\d]*) (?<rotation>[+-]?\d*[.\d]*) (?<largearc>\d) 0 (?<endpoint>[+-]?\d*.\d*,[+-]?\d*[.\d]*)";
                    String pattern2 = @"A (?<radii>[+-]?\d*[.\d]*,[+-]?\d*[.\d]*) (?<rotation>[+-]?\d*[.\d]*) (?<largearc>\d) 1 (?<endpoint>[+-]?\d*.\d*,[+-]?\d*[.\d]*)";

                    // If any arc has sweep 0, every such arc gets sweep 1; otherwise arcs with
                    // sweep 1 get 0. "A 5,5 0 1 0 10,10" becomes "A 5,5 0 1 1 10,10".
                    if (Regex.Match(geom, pattern).Success)
                    {
                        geom = Regex.Replace(geom, pattern, "A ${radii} ${rotation} ${largearc} 1 ${endpoint}");
                    }
                    else
					{
                        geom = Regex.Replace(geom, pattern2, "A ${radii} ${rotation} ${largearc} 0 ${endpoint}");
                    }

                    // Compute translation

                    ComputeTranslation(geom, ref x, ref y);

                    // Reset for each path so that one path's scale does not carry over to the
                    // next.
                    offsetX = 1;
                    offsetY = 1;


                    if (!symbol.ScaleX.Contains("%"))
                    {
                        // A value containing '%' refers to a parameter and is resolved in the
                        // table loop below. A literal "1.5" gives 15.
                        offsetX = Double.Parse(symbol.ScaleX) * factor;
                    }

                    if (!symbol.ScaleY.Contains("%"))
                    {
                        offsetY = Double.Parse(symbol.ScaleY) * factor;
                    }


                    // manage scaling parameters
                    foreach (var pair in paramTable)
                    {
                        // Matching is by substring, so any key containing both ScaleX and the
                        // symbol name wins, and the last match in dictionary order is kept.
                        if (pair.Key.Contains("ScaleX") && pair.Key.Contains(simple.Name))
                        {
                            offsetX = Double.Parse(pair.Value) * factor;

                        }
                        if (pair.Key.Contains("ScaleY") && pair.Key.Contains(simple.Name))
                        {
                            offsetY = Double.Parse(pair.Value) * factor;
                        }
                    }


                    if (p.LineColor != null && !p.LineColor.Contains("%"))
                    {
                        // Only the last six hex digits are used, so "ff3366cc" gives
                        // "stroke:#3366cc;" and the alpha byte is dropped.
                        stroke_color = "stroke:#" + p.LineColor.Substring(p.LineColor.Length - 6) + ";";
                    }

                    if (p.LineWeight != null && !p.LineWeight.Contains("%"))
                    {
                        // The width is the weight times offsetX times factor: a weight of 0.5 with
                        // offsetX 20 gives 0.5 × 20 × 10 = 100.
                        stroke_width = "stroke-width:" + (Double.Parse(p.LineWeight) * offsetX * factor).ToString() + ";";
                    }

                    if (p.FillColor != null && !p.FillColor.Contains("%"))
                    {
                        fill_str = "fill:#" + p.FillColor.Substring(p.FillColor.Length - 6) + ";";
                    }

                    // The styles are recomputed for every table entry. With an empty table this
                    // loop does not run, so the values from above stay and a path with no fill
                    // color gets no fill rule at all.
                    foreach (var pair in paramTable)
                    {
                        if (simple.PointUsage != null && simple.PointUsage.Angle != null && pair.Key == simple.Name + "_" + simple.PointUsage.Angle.Replace("%", ""))
                        {
                            rotation = pair.Value;
                        }

                        // Set Stroke color
                        if (p.LineColor != null)
                        {
                            if (p.LineColor.Contains("%"))
                            {
                                if (pair.Key == simple.Name + "_" + p.LineColor.Replace("%", ""))
                                {
                                    stroke_color = "stroke:#" + pair.Value.Substring(pair.Value.Length - 6) + ";";
                                }
                            }
                            else
                            {
                                stroke_color = "stroke:#" + p.LineColor.Substring(p.LineColor.Length - 6) + ";";
                            }
                        }

                        // Set line width
                        if (p.LineWeight != null)
                        {
                            if (p.LineWeight.Contains("%"))
                            {
                                if (pair.Key == simple.Name + "_" + p.LineWeight.Replace("%", ""))
                                {
                                    // A zero or empty weight parameter falls back to a weight of
                                    // 1, giving offsetX × factor, for example 100 when offsetX is
                                    // 10.
                                    if (pair.Value == "0.0" || pair.Value == "0" || pair.Value == "")
                                    {
                                        stroke_width = "stroke-width:" + (1 * offsetX * factor).ToString() + ";";
                                    }
                                    else
                                    {
                                        stroke_width = "stroke-width:" + (Double.Parse(pair.Value) * offsetX * factor).ToString() + ";";
                                    }
                                }
                            }
                            else
                            {
                                // With a literal weight and a non-empty table, this replaces the
                                // width from above: offsetX 20 gives 200, and offsetX 1 or less
                                // gives 1.
                                if(offsetX > 1)
                                    stroke_width = "stroke-width:" + (offsetX * factor).ToString() + ";";
                                else
                                    stroke_width = "stroke-width:" + 1.ToString() + ";";
                            }
                        }

                        // Set fill style color
                        if (p.FillColor != null)
                        {
                            if (p.FillColor.Contains("%"))
                            {
                                if (pair.Key == simple.Name + "_" + p.FillColor.Replace("%", ""))
                                {
                                    fill_str = "fill:#" + pair.Value.Substring(pair.Value.Length - 6) + ";";
                                }
                            }
                            else
                            {
                                fill_str = "fill:#" + p.FillColor.Substring(p.FillColor.Length - 6) + ";";
                            }
                        }
                        else
						{
                            // "fill:none" is set only inside this loop, so it needs at least one
                            // table entry.
                            fill_str = "fill:none;";
                        }
                    }

                    // The negative Y scale flips the path vertically: offsetX 20 and offsetY 20
                    // give scale(20,-20).
                    scale_str = "scale(" + offsetX.ToString() + "," + (-offsetY).ToString() + ")";

                    res += "\t\t<path transform=\"" + scale_str + "\" style=\"" + fill_str + stroke_width + stroke_color + "\" d=\"" + geom + "\" />\n";

                    // ComputeTranslation returned a non-positive half size, so these become
                    // positive. A path 4 units wide gives x = -3, and with offsetX 10 the result
                    // is 30.
                    x = -x * offsetX;
                    y = -y * offsetY;

                }
                else if (g is Text)
                {
                    // A text graphic becomes a single centered text element whose style and
                    // content may come from parameters.
                    Text txt = (Text)g;
                    string stringOfStyles = "style=\"";
                    string content = "";
                    try
                    {
						// Literal values are appended once per table entry, so with three entries
						// a literal color appears three times. An empty table leaves the style
						// empty and the content blank.
						foreach (var pair in paramTable)
						{
							// Given the name of the symbol , get it value

							// Set Stroke color
							if (txt.TextColor != null)
							{
								if (txt.TextColor.Contains("%"))
								{
									if (pair.Key == (simple.Name) + "_" + txt.TextColor.Replace("%", ""))
									{
										stringOfStyles += " fill=#" + pair.Value.Substring(pair.Value.Length - 6) + ";";
									}
								}
								else
								{
									stringOfStyles += " fill=#" + txt.TextColor.Substring(txt.TextColor.Length - 6) + ";";
								}
							}




							// Set font size
							if (txt.Height != null)
							{
								if (txt.Height.Contains("%"))
								{
									if (pair.Key == (simple.Name) + "_" + txt.Height.Replace("%", ""))
									{
										stringOfStyles += " font-size=" + pair.Value + ";";
									}
								}
								else
								{
									stringOfStyles += " font-size=" + txt.Height + ";";
								}
							}



							// Set font family
							if (txt.FontName != null)
							{
								if (txt.FontName.Contains("%"))
								{
									if (pair.Key == (simple.Name) + "_" + txt.FontName.Replace("%", ""))
									{
										stringOfStyles += " font-family=" + pair.Value.Replace("'", "") + ";";
									}
								}
								else
								{
									stringOfStyles += " font-family=" + txt.FontName.Replace("'", "") + ";";
								}
							}

							// Set content
							if (txt.Content != null)
							{
								if (txt.Content.Contains("%"))
								{
									if (pair.Key == (simple.Name) + "_" + txt.Content.Replace("%", ""))
									{
										content = pair.Value.Replace("'", "");
									}
								}
								else
								{
									content = txt.Content.Replace("'", "");
								}
							}
						}
						// Reached only when the loop finishes without an exception; a failure
						// inside it skips this closing quote.
						stringOfStyles += "\"";
					}
                    catch (Exception e)
                    {
                        ed.WriteMessage(e.StackTrace + "\n");
                    }
					
                    // The text is centered horizontally on x 0 and placed at y 20.
                    res += "\t\t<text text-anchor=\"middle\" x=\"0\" y=\"20\" " + stringOfStyles + ">" + content + "</text>\n";
                    
                }
            }

            return res;
        }

        /// <summary>
        /// Writes a hatch pattern for an area symbol: a SYMBOL block in the symbol set and a STYLE
        /// in the layer file, both taken from the hatch table. A name missing from the table falls
        /// back to its first entry, so with only ANSI31 loaded every area pattern uses it.
        /// </summary>
        void BuildPresetSymbol(SimpleSymbolDefinition simple, SymbolInstance symbol, string layername)
        {

            string symDef = "";

            string styDef = "";

            // If the table is empty, both texts stay empty and only the bare SYMBOL and STYLE
            // frames are written.
            if (hatchTable.ContainsKey(simple.Name))
            {
                symDef = hatchTable[simple.Name].symbol;
                styDef = hatchTable[simple.Name].style;
            }
            else
            {
                // The first entry is the first one the dictionary enumerates.
                var first = hatchTable.GetEnumerator();
                if (first.MoveNext())
                {
                    Hatch h = first.Current.Value;
                    symDef = h.symbol;
                    styDef = h.style;
                }
            }

            Dictionary<string, string> paramTable = GetParamTable(simple, symbol);

            symbolfile.WriteLine($"\tSYMBOL");
            symbolfile.Write(symDef);
            symbolfile.WriteLine($"\tEND #SYMBOL");

            layerfile.WriteLine($"\t\tSTYLE");

            foreach (GraphicBase g in simple.Graphics)
            {
                if (g is Path)
                {
                    Path p = (Path)g;
                    // Only parameter colors ('%...%') that are present in the table produce a
                    // COLOR line; literal line colors add nothing here.
                    if (p.LineColor != null && p.LineColor.Contains("%"))
                    {
                        if (paramTable.Keys.Contains(simple.Name + "_" + p.LineColor.Replace("%", "")))
                            layerfile.WriteLine("\t\t\tCOLOR " + ParseColor(paramTable[simple.Name + "_" + p.LineColor.Replace("%", "")]));
                    }
                }
            }
            
            // The hatch's style text follows any COLOR lines, before the STYLE is closed.
            layerfile.WriteLine(styDef);
            layerfile.WriteLine($"\t\tEND #STYLE");
        }

        /// <summary>
        /// Opens a SYMBOL block in the symbol set and a STYLE in the layer file, and creates the
        /// SVG file the symbol references. Both blocks stay open, and the SVG writer must be
        /// finished by CompleteSVGSymbolFile or CompleteSVGTextFile, which write the closing lines
        /// and close it.
        /// </summary>
        StreamWriter BuildSVGHeader(string projectPath, string nameComplete )
        {
            symbolfile.WriteLine($"\tSYMBOL");
            layerfile.WriteLine($"\t\tSTYLE");
            // The SVG file sits next to the map file; an existing file of the same name is
            // replaced.
            StreamWriter svgfile = new StreamWriter(projectPath + nameComplete + ".svg", false);
            layerfile.WriteLine("\t\t\tSYMBOL \"" + nameComplete + "\"");
            symbolfile.WriteLine($"\t\tNAME \"{nameComplete}\"");
            symbolfile.WriteLine($"\t\tTYPE svg");
            symbolfile.WriteLine($"\t\tIMAGE \"{nameComplete + ".svg"}\"");
            symbolfile.WriteLine($"\t\tANCHORPOINT 0.5 0.5");
            return svgfile;
        }

        void CompleteSVGSymbolFile(StreamWriter svgfile, string sym, double x, double y, double scale, string rotation)
        {
            double parsedVal = 0;

            // The size comes from BuildSymbol, derived from the symbol's half width.
            layerfile.WriteLine("\t\t\tSIZE " + scale.ToString());

            // The view box is twice the translation in each direction, so x = 30 and y = 30 give
            // "0 0 60 60".
            svgfile.Write("<svg xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\" viewBox=\"0 0 " + (x * 2).ToString() + " " + (y * 2).ToString() + "\"");
            svgfile.WriteLine(" preserveAspectRatio=\"xMidYMid\">");

            // set a gruopr transformation to allow the gemotry to be a reference point to the middle
            svgfile.WriteLine("\t<g transform=\"translate(" + x.ToString() + "," + y.ToString() + ")\">");
            svgfile.Write(sym);
            svgfile.WriteLine("\t</g>");

            svgfile.WriteLine("</svg>");
            svgfile.Close();

            // A numeric rotation such as "45" is written as ANGLE 45; an empty or non-numeric
            // value is written as a commented-out line. TryParse uses the current culture.
            if (Double.TryParse(rotation, out parsedVal))
                layerfile.WriteLine("\t\tANGLE " + rotation);
            else
                layerfile.WriteLine("\t\t#ANGLE " + rotation);

            symbolfile.WriteLine($"\tEND #SYMBOL");
            layerfile.WriteLine($"\t\tEND #STYLE");
        }

        /// <summary>
        /// Finishes an SVG that holds only text. The STYLE SIZE and the view box width are derived
        /// from the font size and the length of the text, and the symbol and style blocks opened by
        /// BuildSVGHeader are closed.
        /// </summary>
        void CompleteSVGTextFile(StreamWriter svgfile, string sym, double x, double y)
        {
            int sizeTok = 100;

            // Without a font size no SIZE line is written, and the view box keeps the default
            // token length of 100, giving "-600 11 1200 11".
            if (sym.Contains("font-size="))
            {
                // Retrieve font-size
                String fontsizePattern = @"font-size=[-+]?([\d]*\.\d+|\d+)";
                Match m = Regex.Match(sym, fontsizePattern);
                String number = @"[-+]?([\d]*\.\d+|\d+)";

                m = Regex.Match(m.Value, number);

                // The font size is multiplied by 30: font-size=2.5 gives SIZE 75.
                layerfile.WriteLine($"\t\t\tSIZE {(Double.Parse(m.Value) * 30).ToString()}");

                // Retrieve the value between > <
                String valuePattern = @">(\w+)*<";

                m = Regex.Match(sym, valuePattern);


                // The two angle brackets are excluded from the length: ">Hello<" gives 5.
                sizeTok = m.Value.Length - 2;
            }
            
            // Each character is given 6 units, centered on 0: a length of 5 gives "-30 11 60 11".
            svgfile.Write("<svg xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\" viewBox=\"" + (-sizeTok * 6).ToString() + " 11 " + (sizeTok * 6 * 2).ToString() + " 11\"");
            svgfile.WriteLine(" preserveAspectRatio=\"xMidYMid\">");

            svgfile.Write(sym);

            svgfile.WriteLine("</svg>");
            svgfile.Close();

            symbolfile.WriteLine($"\tEND #SYMBOL");
            layerfile.WriteLine($"\t\tEND #STYLE");
        }

        /// <summary>
        /// Builds the style of one symbol instance. Point symbols become an SVG file and return
        /// early. Polygon symbols used as areas, whose names do not contain SOLID, first get a
        /// preset hatch. Every non-point symbol then gets a vector symbol for each simple
        /// definition through BuildSimpleSymbol.
        /// </summary>
        void BuildSymbol(string projectPath, SymbolInstance symbol, string layername)
        {
            StreamWriter svgfile = null;

            string symbolName = "";

            // Post-increment, so the first symbol of an export gets 0.
            int localCounter = counter++;

            string prefix = "";

            string rotation = "";

            // The prefix marks the geometry kind in generated names; an unspecified context gives
            // no prefix.
            switch (symbol.GeometryContext)
            {
                case GeometryContextType.Point:
                    prefix = "P_";
                    break;
                case GeometryContextType.LineString:
                    prefix = "L_";
                    break;
                case GeometryContextType.Polygon:
                    prefix = "A_";
                    break;
                case GeometryContextType.Unspecified:
                    break;
            }

            double sizeOfPoint = 0;

            // Point symbols are drawn as SVG images and never reach the vector symbol code at the
            // end.
            if (symbol.GeometryContext == GeometryContextType.Point)
            {
                double x = 0;
                double y = 0;
                string sym = "";
                if (symbol.Item is SimpleSymbolDefinition)
                {
                    SimpleSymbolDefinition simple = (SimpleSymbolDefinition)symbol.Item;
                    // Prefix "P_", layer "Schema:Wells", symbol "Dot" and counter 4 give
                    // "P_Schema_Wells_Dot_4"; colons and spaces become underscores.
                    symbolName = (prefix + layername + "_" + simple.Name + "_" + localCounter.ToString()).Replace(":", "_").Replace(" ", "_");
                    svgfile = BuildSVGHeader(projectPath, symbolName);
                    sym = BuildSVGSymbol(simple, symbol, layername, out x, out y, out rotation);

                }
                else if (symbol.Item is CompoundSymbolDefinition)
                {
                    CompoundSymbolDefinition comp = (CompoundSymbolDefinition)symbol.Item;
                    symbolName = (prefix + layername + "_" + comp.Name + "_" + localCounter.ToString()).Replace(":", "_").Replace(" ", "_");
                    svgfile = BuildSVGHeader(projectPath, symbolName);

                    x = 0;
                    y = 0;
                    // The parts of a compound symbol are written into one SVG. The translation is
                    // the largest found among the parts, and the rotation comes from the last
                    // part.
                    foreach (SimpleSymbol s in comp.SimpleSymbol)
                    {
                        if (s.Item is SimpleSymbolDefinition)
                        {
                            double x1 =0, y1 =0;
                            sym += BuildSVGSymbol((SimpleSymbolDefinition)s.Item, symbol, layername, out x1, out y1, out rotation) + "\n";
                            if (x1 > x)
                                x = x1;
                            if (y1 > y)
                                y = y1;
                        }
                    }
                }
                // A missing height falls back to the width, and a symbol with neither gets a 50 by
                // 50 box.
                if (y <= 0)
                    y = x;
                // With both still zero, the box is fixed at 50 by 50.
                if (x == 0 && y == 0)
				{
                    x = 50;
                    y = 50;
				}
                   
                
                // In map units the size is x/2400, otherwise x/factor: x = 30 gives 0.0125 or 3.
                if(symbol.SizeContext == DimensionContextType.MapUnits)
                {
                    sizeOfPoint = x/2400;
                }
                else
				{
                    sizeOfPoint = x/factor;
                }

                // The markup is checked by substring: it is treated as text-only when it contains
                // "text" and no "path", and otherwise finished as a drawn symbol.
                if (!(sym.Contains("text") && !sym.Contains("path")))
                {
                    CompleteSVGSymbolFile(svgfile, sym, x, y, sizeOfPoint, rotation);
                }
                else
                {
                    CompleteSVGTextFile(svgfile, sym, x, y);
                }
                return;
            }
            else if (symbol.GeometryContext == GeometryContextType.Polygon)
            {
                // Area hatches are added here, before the vector symbols below.
                string symbolg_name = "";

                if (symbol.Item is SimpleSymbolDefinition)
                {
                    SimpleSymbolDefinition simple = (SimpleSymbolDefinition)symbol.Item;
                    symbolg_name = simple.Name;
                    // A symbol whose name contains SOLID gets no hatch, only its vector symbol
                    // below.
                    if (symbol.UsageContext == UsageContextType.Area && !symbolg_name.Contains("SOLID"))
                    {
                        BuildPresetSymbol(simple, symbol, layername);
                    }
                }
                else if (symbol.Item is CompoundSymbolDefinition)
                {
                    CompoundSymbolDefinition comp = (CompoundSymbolDefinition)symbol.Item;
                    symbolg_name = comp.Name;

                    foreach (SimpleSymbol s in comp.SimpleSymbol)
                    {
                        if (s.Item is SimpleSymbolDefinition)
                        {
                            SimpleSymbolDefinition simple = (SimpleSymbolDefinition)s.Item;
                            if (symbol.UsageContext == UsageContextType.Area && !symbolg_name.Contains("SOLID"))
                            {
                                BuildPresetSymbol(simple, symbol, layername);
                            }
                        }
                    }
                }
            }

            // LineString, Polygon and Unspecified contexts all continue here.
            if (symbol.Item is SimpleSymbolDefinition)
            {
                SimpleSymbolDefinition simple = (SimpleSymbolDefinition)symbol.Item;
                BuildSimpleSymbol(simple, symbol, layername);
            }
            else if (symbol.Item is CompoundSymbolDefinition)
            {
                CompoundSymbolDefinition comp = (CompoundSymbolDefinition)symbol.Item;

                foreach (SimpleSymbol s in comp.SimpleSymbol)
                {
                    if (s.Item is SimpleSymbolDefinition)
                    {
                        SimpleSymbolDefinition simple = (SimpleSymbolDefinition)s.Item;
                        BuildSimpleSymbol(simple, symbol, layername);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a vector SYMBOL built from the points of the first path geometry, together with a
        /// STYLE carrying size or pattern, colors and width according to layertype. The symbol name
        /// has no counter suffix, so repeated instances of the same simple symbol on one layer
        /// produce SYMBOL blocks with the same NAME.
        /// </summary>
        void BuildSimpleSymbol(SimpleSymbolDefinition simple, SymbolInstance symbol, string layername)
        {
            string symbolName = "";

            // Translation
            double offsetX = 1;

            double offsetY = 1;

            MgGeometryFactory factory = new MgGeometryFactory();

            // Dictionary containing all the parameters of the geometry
            Dictionary<string, string> paramTable = GetParamTable(simple, symbol);

            string prefix = "";

            switch (symbol.GeometryContext)
            {
                case GeometryContextType.Point:
                    prefix = "P_";
                    break;
                case GeometryContextType.LineString:
                    prefix = "L_";
                    break;
                case GeometryContextType.Polygon:
                    prefix = "A_";
                    break;
                case GeometryContextType.Unspecified:
                    break;
            }

            symbolfile.WriteLine($"\tSYMBOL");
            // Names such as "L_Schema:Roads_Dash" keep colons and spaces, unlike the point SVG
            // names.
            symbolName = prefix + layername + "_" + simple.Name;
            symbolfile.WriteLine("\t\tNAME \"" + symbolName + "\"");


            layerfile.WriteLine($"\t\tSTYLE");

            // flagSize becomes false for point layers and unknown types, which makes the style
            // reference the symbol by name at the end. flagGeom lets only the first geometry's
            // points into the symbol.
            bool flagSize = true;
            bool flagGeom = true;

            // TEME SUPPORT ONLY PATH( path contain the vector object) + addition text
            foreach (GraphicBase g in simple.Graphics)
            {
                if (g is Path)
                {
                    {
                        Path p = (Path)g;
                        MgWktReaderWriter writer = new MgWktReaderWriter();

                        // GetListGeom returns one curve string per arc, followed by one line
                        // string of all visited points.
                        foreach (MgGeometry g2 in GetListGeom(p.Geometry))
                        {
                            offsetX = 1;
                            offsetY = 1;

                            // manage scaling parameters
                            foreach (var pair in paramTable)
                            {
                                // Unlike the SVG path, these scales are not multiplied by factor.
                                if (pair.Key.Contains("ScaleX") && pair.Key.Contains(simple.Name))
                                {
                                    offsetX = Double.Parse(pair.Value);

                                }
                                if (pair.Key.Contains("ScaleY") && pair.Key.Contains(simple.Name))
                                {
                                    offsetY = Double.Parse(pair.Value);
                                }
                            }


                            switch (layertype)
                            {
                                case (int)LayerType.POINT:
                                    {
                                        
                                        flagSize = false;

                                        if (flagGeom)
                                        {
                                            
                                            layerfile.Write("\t\t\tSIZE " + offsetX.ToString() + "\n");
                                        }

                                        break;
                                    }
                                case (int)LayerType.POLYGON:
                                    {
                                        if (symbol.UsageContext == UsageContextType.Line)
                                        {
                                            // Polygon symbols used along lines write a PATTERN per
                                            // geometry, using the LineUsage repeat as the end
                                            // value.
                                            layerfile.Write("\t\t\tPATTERN " + GetPatternFromGeometry(g2, offsetX, offsetY, Double.Parse(simple.LineUsage.Repeat)) + "END\n");
                                        }
                                        break;
                                    }
                                case (int)LayerType.LINE:
                                    {
                                        // Every geometry of a line symbol writes its own PATTERN
                                        // line.
                                        layerfile.Write("\t\t\tPATTERN " + GetPatternFromGeometry(g2, offsetX, offsetY, Double.Parse(simple.LineUsage.Repeat)) + "END\n");
                                        break;
                                    }
                                default:
                                    {
                                        flagSize = false;
                                        break;
                                    }
                            }
                        
                            // only the first geometry is written to the symbol
                            if (flagGeom)
                            {
                                // GetListGeom puts arc curve strings ahead of the line string, and
                                // ParseGeometry writes text only for line strings, so for a path
                                // that contains an arc nothing is written into the symbol.
                                flagGeom = false;
                                symbolfile.Write(ParseGeometry(g2));
                            }
                        }

                        // PROCESS EACH COLOR TIPE
                        foreach (var pair in paramTable)
                        {
                            // Colors are emitted per table entry. A literal color is written once
                            // for every entry, and an empty table writes no colors at all. Lines
                            // get COLOR, while polygons and points get OUTLINECOLOR for the
                            // stroke.
                            if (p.LineColor != null)
                            {
                                if (p.LineColor.Contains("%"))
                                {
                                    if (pair.Key == simple.Name + "_" + p.LineColor.Replace("%", ""))
                                    {
                                        switch (layertype)
                                        {
                                            case (int)LayerType.LINE:
                                                {
                                                    layerfile.WriteLine("\t\t\tCOLOR " + ParseColor(pair.Value));
                                                    break;
                                                }
                                            case (int)LayerType.POLYGON:
                                                {
                                                    layerfile.WriteLine("\t\t\tOUTLINECOLOR " + ParseColor(pair.Value));
                                                    break;
                                                }
                                            case (int)LayerType.POINT:
                                                {
                                                    layerfile.WriteLine("\t\t\tOUTLINECOLOR " + ParseColor(pair.Value));
                                                    break;
                                                }
                                        }
                                    }
                                }
                                else
                                {
                                    switch (layertype)
                                    {
                                        case (int)LayerType.LINE:
                                            {
                                                layerfile.WriteLine("\t\t\tCOLOR " + ParseColor(p.LineColor));
                                                break;
                                            }
                                        case (int)LayerType.POLYGON:
                                            {
                                                layerfile.WriteLine("\t\t\tOUTLINECOLOR " + ParseColor(p.LineColor));
                                                break;
                                            }
                                        case (int)LayerType.POINT:
                                            {
                                                layerfile.WriteLine("\t\t\tOUTLINECOLOR " + ParseColor(p.LineColor));
                                                break;
                                            }
                                    }
                                }

                            }

                            //colore filled
                            if (p.FillColor != null)
                            {
                                // The fill becomes COLOR for every layer type; point symbols are
                                // also marked FILLED in the symbol set.
                                if (p.FillColor.Contains("%"))
                                {
                                    if (pair.Key == simple.Name + "_" + p.FillColor.Replace("%", ""))
                                    {
                                        switch (layertype)
                                        {
                                            case (int)LayerType.LINE:
                                                {
                                                    layerfile.WriteLine("\t\t\tCOLOR " + ParseColor(pair.Value)); 
                                                    break;
                                                }
                                            case (int)LayerType.POLYGON:
                                                {
                                                    layerfile.WriteLine("\t\t\tCOLOR " + ParseColor(pair.Value));
                                                    
                                                    break;
                                                }
                                            case (int)LayerType.POINT:
                                                {
                                                    layerfile.WriteLine("\t\t\tCOLOR " + ParseColor(pair.Value));
                                                    
                                                    symbolfile.WriteLine("\t\tFILLED true");
                                                    break;
                                                }
                                        }
                                    }
                                }
                                else
                                {
                                    switch (layertype)
                                    {
                                        case (int)LayerType.LINE:
                                            {
                                                layerfile.WriteLine("\t\t\tCOLOR " + ParseColor(p.FillColor));
                                                break;
                                            }
                                        case (int)LayerType.POLYGON:
                                            {
                                                layerfile.WriteLine("\t\t\tCOLOR " + ParseColor(p.FillColor));
                                                break;
                                            }
                                        case (int)LayerType.POINT:
                                            {
                                                layerfile.WriteLine("\t\t\tCOLOR " + ParseColor(p.FillColor));
                                                symbolfile.WriteLine("\t\tFILLED true");
                                                break;
                                            }
                                    }

                                }
                            }

                            if (p.LineWeight != null)
                            {
                                if (p.LineWeight.Contains("%"))
                                {
                                    if (pair.Key == simple.Name + "_" + p.LineWeight.Replace("%", ""))
                                    {
                                        // Only a parameter weight produces WIDTH; a literal
                                        // LineWeight writes none. Zero or negative values become
                                        // WIDTH 1.
                                        if (Double.Parse(pair.Value) > 0)
                                        {
                                            if (symbol.SizeContext == DimensionContextType.MapUnits)
                                            {
                                                // In map units the value is divided by 1000 and
                                                // multiplied by 3.28, so 500 gives 1.64.
                                                layerfile.WriteLine("\t\t\tWIDTH " + (Double.Parse(pair.Value) / 1000 * 3.28).ToString());
                                            }
                                            else
                                            {
                                                layerfile.WriteLine("\t\t\tWIDTH " + pair.Value);
                                            }
                                        }
                                        else
                                        {
                                            layerfile.WriteLine("\t\t\tWIDTH 1");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }//path
            }

            // Only point layers and unknown types reference the symbol by name in the style.
            if (!flagSize)
            {
                layerfile.WriteLine(string.Format("\t\t\tSYMBOL \"{0}\"", symbolName));
            }

            symbolfile.WriteLine($"\tEND #SYMBOL");          
            layerfile.WriteLine($"\t\tEND #STYLE");
        }

        /// <summary>
        /// Derives a PATTERN dash list from the X coordinates of a line string, scaled by scale_x
        /// and by 5. X steps of [0,2,5,9] give " 10.00 35.00 ", and [0,2] with end 10 gives " 10.00
        /// 40.00 ". Y coordinates and scale_y do not enter the result.
        /// </summary>
        string GetPatternFromGeometry(MgGeometry comp, double scale_x, double scale_y, double end)
        {
            double first_scale = 5;

            string result = " ";

            // Any other geometry, such as an arc curve string, gives a single space, which leaves
            // PATTERN  END empty.
            if (!(comp is MgLineString))
                return result;

            MgCoordinateIterator itor = ((MgLineString)comp).GetCoordinates();

            List<MgCoordinate> points = new List<MgCoordinate>();

            while (itor.MoveNext())
            {
                points.Add(itor.GetCurrent());
            }

            int ind = 0;
            double x = 0;
            double y = 0;

            // The index advances by 2 inside the body and by 1 in the loop header, so each pass
            // consumes three points.
            for (; ind + 1 < points.Count; ind++)
            {
                x = (points[ind + 1].GetX() - points[ind].GetX()) * scale_x * first_scale;
                ind += 2;

                if (ind + 1 < points.Count)
                {
                    y = (points[ind + 1].GetX() - points[ind - 1].GetX()) * scale_x * first_scale;
                }
                else
                {
                    // Past the last point, the gap is measured to the end value instead of to a
                    // following point.
                    y = (end - points[ind - 1].GetX() * scale_x) * first_scale;
                }

                result += $"{x:F} {y:F} ";
            }
            return result;
        }

        /// <summary>
        /// Writes a vector symbol body: TYPE vector and one POINTS line per coordinate of a line
        /// string. Unlike the string version, Y is not negated. Other geometry types give an empty
        /// string.
        /// </summary>
        string ParseGeometry(MgGeometry comp)
        {
            string res = "";
            if (comp is MgLineString)
            {
                res += $"\t\tTYPE vector\n";
                res += $"\t\tPOINTS\n";
                MgCoordinateIterator itor = ((MgLineString)comp).GetCoordinates();
                while (itor.MoveNext())
                {
                    MgCoordinate coord = itor.GetCurrent();
                    res += $"\t\t\t{coord.GetX():F} {coord.GetY():F}\n";
                }
                res += $"\t\tEND # POINTS\n";
            }
            return res;
        }

        /// <summary>
        /// Walks an SVG-style path and returns one arc curve string per A or a command, followed by
        /// one line string through the current point after every command. "M0,0 L4,0 L4,3 Z" gives
        /// (0,0), (4,0), (4,3), (0,0). Both m and M are read as absolute moves.
        /// </summary>
        List<MgGeometry> GetListGeom(string geom)
        {
            int length = geom.Length;
            var start = 0;
            var end = 0;
            
            double numSingle = 0;
            double numSingleY = 0;

            double numXValue = 0;
            double numYValue = 0;

            double first_x = 0;
            double first_y = 0;

            double xr;
            double yr;
            double xphi;
            double bf;
            double zf;

            char[] delimiters = new char[] { 'm', 'M', 'l', 'L', 'H', 'h', 'V', 'v', 'A', 'a', 'z', 'Z' };

            MgGeometryFactory factory = new MgGeometryFactory();
            MgGeometry mgg;
            MgCoordinate c;
            MgCurveSegment c1;
            MgCurveSegmentCollection c2;

            List<MgGeometry> listG = new List<MgGeometry>();

            // One collection gathers the points of all sub-paths; the -99,-99 pairs separate them.
            MgCoordinateCollection coordinateCollection = new MgCoordinateCollection();

            while (start < length)
            {
                end = geom.IndexOfAny(delimiters, start + 1);
                if (end == -1)
                {
                    end = length;
                }
                switch (geom[start])
                {
                    case 'm': // Move a
                        //Move to (x,y), starting a new sub-path
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out numXValue, out numYValue);
                            first_x = numXValue;
                            first_y = numYValue;

                            // A move after points already exist adds -99,-99 first, so "M0,0 L1,0
                            // M5,5" gives (0,0), (1,0), (-99,-99), (5,5).
                            if (coordinateCollection.Count != 0)
                            {
                                c = factory.CreateCoordinateXY(-99.0, -99.0);
                                coordinateCollection.Add(c);
                            }
                            break;
                        }
                    case 'M': // Move a
                        //Move to (x,y)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out numXValue, out numYValue);
                            first_x = numXValue;
                            first_y = numYValue;

                            if (coordinateCollection.Count != 0)
                            {
                                c = factory.CreateCoordinateXY(-99.0, -99.0);
                                coordinateCollection.Add(c);
                            }
                            break;
                        }
                    case 'l': // Line a
                        //Draw a line from the current point to (x+dx, y+dy)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out numSingle, out numSingleY);
                            numXValue = numSingle + numXValue;
                            numYValue = numSingleY + numYValue;
                            break;
                        }
                    case 'L': // Line a
                        //Draw a line from the current point to (x,y)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out numSingle, out numSingleY);
                            numXValue = numSingle;
                            numYValue = numSingleY;
                            break;
                        }
                    case 'H': // Horizontal line a
                        //Equivalent to L(x,y) = L(x,prev_y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingle);
                            numXValue = numSingle;
                            break;
                        }
                    case 'h': // Horizontal line a
                        //Equivalent to L(x+dx,y) = L(x+dx,prev_y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingle);
                            numXValue = numSingle + numXValue;
                            break;
                        }
                    case 'V': // Vertical line a
                        //Equivalent to L(x,y) = L(prev_x,y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingleY);
                            numYValue = numSingleY;
                            break;
                        }
                    case 'v': // Vertical line a
                        //Equivalent to L(x,y+dy) = L(prev_x,prev_y+dy)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingleY);
                            numYValue = numSingleY + numYValue;
                            break;
                        }
                    case 'A': // Arc
                        //Draw an arc from the current point to (x,y)
                        {
                            // The arc is built from the current point, the end point and the radii
                            // pair as the third coordinate; the flags and the rotation do not
                            // enter it.
                            GetSevenNumbers(geom.Substring(start, end - start), out xr, out yr, out xphi, out bf, out zf, out numSingle, out numSingleY);

                            //Arc
                            c1 = factory.CreateArcSegment(factory.CreateCoordinateXY(numXValue, numYValue), factory.CreateCoordinateXY(numSingle, numSingleY), factory.CreateCoordinateXY(xr, yr));
                            c2 = new MgCurveSegmentCollection();
                            c2.Add(c1);

                            mgg = factory.CreateCurveString(c2);
                            listG.Add(mgg);
                            numXValue = numSingle;
                            numYValue = numSingleY;
                            break;
                        }
                    case 'a': // Arc
                        //Draw an arc from the current point to (x+dx,y+dy)
                        {
                            GetSevenNumbers(geom.Substring(start, end - start), out xr, out yr, out xphi, out bf, out zf, out numSingle, out numSingleY);

                            //Arc
                            c1 = factory.CreateArcSegment(factory.CreateCoordinateXY(numXValue, numYValue), factory.CreateCoordinateXY(numXValue + numSingle, numYValue + numSingleY), factory.CreateCoordinateXY(numXValue + xr, numYValue + yr));
                            // For the relative form, the end and the radii point are offset from
                            // the current point.
                            c2 = new MgCurveSegmentCollection();
                            c2.Add(c1);

                            mgg = factory.CreateCurveString(c2);
                            listG.Add(mgg);
                            numXValue = numSingle + numXValue;
                            numYValue = numSingleY + numYValue;
                            break;
                        }
                    case 'z': // Z
                        //Stop the curve and return to the first move point
                        {
                            numXValue = first_x;
                            numYValue = first_y;
                            break;
                        }
                    case 'Z': // Z
                        //Stop the curve and return to the first move point
                        {
                            numXValue = first_x;
                            numYValue = first_y;
                            break;
                        }
                }

                // Every command adds the current point, so arcs also add their end point to the
                // line string.
                c = factory.CreateCoordinateXY(numXValue, numYValue);

                coordinateCollection.Add(c);

                start = end;
            }

            // The line string always comes last in the list, after any arcs.
            mgg = factory.CreateLineString(coordinateCollection);
            listG.Add(mgg);

            return listG;
        }

        /// <summary>
        /// Computes a bounding box of the path and returns its negative half size times 1.5 through
        /// x and y. Because the bounds start at 0, the box always contains the origin: "M2,2 L6,2
        /// L6,4" spans 0..6 by 0..4 and gives x = -4.5, y = -3.
        /// </summary>
        void ComputeTranslation(string geom, ref double x, ref double y)
        {
            int length = geom.Length;
            var start = 0;
            var end = 0;

            double numXValue = 0;
            double numYValue = 0;

            double xr;
            double yr;
            double xphi;
            double bf;
            double zf;

            double temp_x = 0;
            double temp_y = 0;


            char[] delimiters = new char[] { 'm', 'M', 'l', 'L', 'H', 'h', 'V', 'v', 'A', 'a', 'z', 'Z' };
            // All bounds start at zero, not at the first point.
            double minX = 0;
            double minY = 0;
            double maxX = 0;
            double maxY = 0;


            // The half size is enlarged by this ratio to leave a margin around the symbol.
            double symbolRatio = 1.5;

            bool large = false;
            bool sweep = false;

            double currX = 0;
            double currY = 0;
            double mijX = 0;
            double mijY = 0;

            for (; start < length; start = end)
            {
                end = geom.IndexOfAny(delimiters, start + 1);
                if (end == -1)
                {
                    end = length;
                }
                switch (geom[start])
                {
                    case 'Z': // Z
                        //Stop the curve and return to the first move point
                        continue;
                    case 'z': // Z
                        //Stop the curve and return to the first move point
                        continue;
                    case 'm': // Move a
                        //Move to (x,y)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out temp_x, out temp_y);
                            UpdateBound(temp_x, temp_y, ref minX, ref minY, ref maxX, ref maxY);
                        }
                        continue;
                    case 'M': // Move a
                        //Move to (x,y)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out temp_x, out temp_y);
                            UpdateBound(temp_x, temp_y, ref minX, ref minY, ref maxX, ref maxY);
                        }
                        continue;
                    case 'l': // Line a
                        //Draw a line from the current point to (x+dx,y+dy)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out numXValue, out numYValue);
                            temp_x = numXValue + temp_x;
                            temp_y = numYValue + temp_y;
                            UpdateBound(temp_x, temp_y, ref minX, ref minY, ref maxX, ref maxY);
                        }
                        continue;
                    case 'L': // Line a
                        //Draw a line from the current point to (x,y)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out numXValue, out numYValue);
                            temp_x = numXValue;
                            temp_y = numYValue;
                            UpdateBound(temp_x, temp_y, ref minX, ref minY, ref maxX, ref maxY);
                        }
                        continue;
                    case 'H': // Horizontal line a
                        //Equivalent to L(x,y) = L(x,prev_y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numXValue);
                            temp_x = numXValue;
                            UpdateBound(temp_x, temp_y, ref minX, ref minY, ref maxX, ref maxY);
                        }
                        continue;
                    case 'h': // Horizontal line a
                        //Equivalent to L(x+dx,y) = L(x+dx,prev_y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numXValue);
                            temp_x = numXValue + temp_x;
                            UpdateBound(temp_x, temp_y, ref minX, ref minY, ref maxX, ref maxY);
                        }
                        continue;
                    case 'V': // Vertical line a
                        //Equivalent to L(x,y) = L(prev_x,y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numYValue);
                            temp_y = numYValue;
                            UpdateBound(temp_x, temp_y, ref minX, ref minY, ref maxX, ref maxY);
                        }
                        continue;
                    case 'v': // Vertical line a
                        //Equivalent to L(x,y+dy) = L(prev_x,prev_y + dy)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numYValue);
                            temp_y = numYValue + temp_y;
                            UpdateBound(temp_x, temp_y, ref minX, ref minY, ref maxX, ref maxY);
                        }
                        continue;
                    case 'A': // Arc
                        {
                            // Arcs add the bounding box of the elliptical arc itself, not just
                            // their end point.
                            GetSevenNumbers(geom.Substring(start, end - start), out xr, out yr, out xphi, out bf, out zf, out numXValue, out numYValue);

                            currX = 0;
                            currY = 0;
                            mijX = 0;
                            mijY = 0;

                            large = false;
                            sweep = false;
                            if (bf == 1)
                                large = true;

                            if (zf == 1)
                                sweep = true;


                            EllpArcBBox(temp_x, temp_y, xr, yr, xphi, large, sweep, numXValue, numYValue, out currX, out currY, out mijX, out mijY);


                            // The min and max corners of the arc box are merged into the running
                            // bounds.
                            UpdateBound(currX, currY, mijX, mijY, ref minX, ref minY, ref maxX, ref maxY);
                            temp_x = numXValue;
                            temp_y = numYValue;
                            continue;
                        }
                    case 'a': // Arc
                        //Draw an arc from the current point to (x+dx,y+dy)
                        {
                            GetSevenNumbers(geom.Substring(start, end - start), out xr, out yr, out xphi, out bf, out zf, out numXValue, out numYValue);

                            currX = 0;
                            currY = 0;
                            mijX = 0;
                            mijY = 0;

                            large = false;
                            sweep = false;
                            if (bf == 1)
                                large = true;

                            if (zf == 1)
                                sweep = true;

                            // For the relative form, the end point passed is the current point
                            // plus the offsets.
                            EllpArcBBox(temp_x, temp_y, xr, yr, xphi, large, sweep, temp_x + numXValue, temp_y + numYValue, out currX, out currY, out mijX, out mijY);

                            UpdateBound(currX, currY, mijX, mijY, ref minX, ref minY, ref maxX, ref maxY);
                            temp_x = numXValue + temp_x;
                            temp_y = numYValue + temp_y;
                            continue;
                        }
                }
            }

            // The incoming values are only lowered: x and y end at the smaller of their input and
            // minus half the box size.
            if (y > -((maxY - minY) / 2))
            {
                y = -((maxY - minY) / 2);
            }

            if (x > -((maxX - minX) / 2))
            {
                x = -((maxX - minX) / 2);
            }
            
            // Applied after clamping, so the half size of -2 becomes -3.
            x = x * symbolRatio;
            y = y * symbolRatio;

            
        }

        /// <summary>
        /// Widens the running box to include the point.
        /// </summary>
        void UpdateBound(double x, double y, ref double minx, ref double miny, ref double maxx, ref double maxy)
        {
            if (x > maxx)
                maxx = x;
            if (x < minx)
                minx = x;
            if (y > maxy)
                maxy = y;
            if (y < miny)
                miny = y;
        }

        /// <summary>
        /// Merges a box whose min corner is (x1,y1) and max corner is (x2,y2) into the running
        /// bounds.
        /// </summary>
        void UpdateBound(double x1, double y1, double x2, double y2, ref double minx, ref double miny, ref double maxx, ref double maxy)
        {
            if (x2 > maxx)
                maxx = x2;
            if (x1 < minx)
                minx = x1;
            if (y2 > maxy)
                maxy = y2;
            if (y1 < miny)
                miny = y1;
        }

        void GetGeoPar(string geom)
        {
            double mbbox_maxx = 0;
            double mbbox_maxy = 0;
            double mbbox_minx = 0;
            double mbbox_miny = 0;

            int length = geom.Length;
            var start = 0;
            var end = 0;

            double numSingle;
            double numSingleY;

            double numXValue = 0;
            double numYValue = 0;

            double first_x = 0;
            double first_y = 0;

            double xr;
            double yr;
            double xphi;
            double bf;
            double zf;
            double xe = 0;
            double ye = 0;


            char[] delimiters = new char[] { 'm', 'M', 'l', 'L', 'H', 'h', 'V', 'v', 'A', 'a', 'z', 'Z' };

            bool large = false;
            bool sweep = false;

            MgGeometryFactory factory = new MgGeometryFactory();
            MgGeometry mgg;
            MgCoordinate c;
            List<MgGeometry> listG = new List<MgGeometry>();

            MgCoordinateCollection coordinateCollection = new MgCoordinateCollection();

            while (start < length)
            {
                end = geom.IndexOfAny(delimiters, start + 1);
                if (end == -1)
                {
                    end = length;
                }
                switch (geom[start])
                {
                    case 'm': // Move a
                        //Move to (x,y)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out numSingle, out numSingleY);
                            numXValue = first_x = numSingle;
                            numYValue = first_y = numSingleY;
                            if (coordinateCollection.Count != 0)
                            {
                                c = factory.CreateCoordinateXY(-99.0, -99.0);
                                coordinateCollection.Add(c);
                            }
                            break;
                        }
                    case 'M':
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out numSingle, out numSingleY);
                            numXValue = first_x = numSingle;
                            numYValue = first_y = numSingleY;
                            if (coordinateCollection.Count != 0)
                            {
                                c = factory.CreateCoordinateXY(-99.0, -99.0);
                                coordinateCollection.Add(c);
                            }
                            break;
                        }
                    case 'l': // Line a
                        //Draw a line from the current point to (x+dx,y+dy)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out numSingle, out numSingleY);
                            numXValue = numSingle + numXValue;
                            numYValue = numSingleY + numYValue;
                            break;
                        }
                    case 'L': // Line a
                        //Draw a line from the current point to (x,y)
                        {
                            GetTwoNumbers(geom.Substring(start, end - start), out numSingle, out numSingleY);

                            numXValue = numSingle;
                            numYValue = numSingleY;
                            break;
                        }
                    case 'H': // Horizontal line a
                        //Equivalent to L(x,y) = L(x,prev_y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingle);
                            numXValue = numSingle;
                            break;
                        }
                    case 'h': // Horizontal line a
                        //Equivalent to L(x+dx,y) = L(x+dx,prev_y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingle);
                            numXValue = numSingle + numXValue;
                            break;
                        }
                    case 'V': // Vertical line a
                        //Equivalent to L(x,y) = L(prev_x,y)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingle);
                            numYValue = numSingle;
                            break;
                        }
                    case 'v': // Vertical line a
                        //Equivalent to L(x,y+dy) = L(prev_x,prev_y + dy)
                        {
                            GetOneNumber(geom.Substring(start, end - start), out numSingle);
                            numYValue = numSingle + numYValue;
                            break;
                        }
                    case 'A': // Arc
                        {
                            GetSevenNumbers(geom.Substring(start, end - start), out xr, out yr, out xphi, out bf, out zf, out numSingle, out numSingleY);
                            large = false;
                            sweep = false;
                            if (bf == 1)
                                large = true;

                            if (zf == 1)
                                sweep = true;

                            EllpArcBBox(numXValue, numYValue, xr, yr, xphi, large, sweep, numSingle, numSingleY, out xe, out ye, out mbbox_maxx, out mbbox_maxy);
                            numXValue = numSingle;
                            numYValue = numSingleY;
                            break;
                        }
                    case 'a': // Arc
                        //Draw an arc from the current point to (x+dx,y+dy)
                        {
                            GetSevenNumbers(geom.Substring(start, end - start), out xr, out yr, out xphi, out bf, out zf, out numSingle, out numSingleY);
                            large = false;
                            sweep = false;
                            if (bf == 1)
                                large = true;

                            if (zf == 1)
                                sweep = true;

                            EllpArcBBox(numXValue, numYValue, xr, yr, xphi, large, sweep, numSingle + numXValue, numSingleY + numYValue, out xe, out ye, out mbbox_maxx, out mbbox_maxy);
                            numXValue = numSingle + numXValue;
                            numYValue = numSingleY + numYValue;
                            break;
                        }
                    case 'z': // Z
                        //Stop the curve and return to the first move point
                        {
                            numXValue = first_x;
                            numYValue = first_y;
                            break;
                        }
                    case 'Z': // Z
                        //Stop the curve and return to the first move point
                        {
                            numXValue = first_x;
                            numYValue = first_y;
                            break;
                        }
                }

                c = factory.CreateCoordinateXY(numXValue, numYValue);
                coordinateCollection.Add(c);
                start = end;

                if (numXValue < mbbox_minx)
                    mbbox_minx = numXValue;

                if (numYValue < mbbox_miny)
                    mbbox_miny = numYValue;
            }

            MgGeometry mGfinal;

            mGfinal = factory.CreateLineString(coordinateCollection);
            
            var a = mGfinal.Envelope();          

            listG.Add(mGfinal);
        }


        // Compute Angle position of a point given gievn its cartesian coordinate
        private double getAngle(double bx, double by)
        {
            // By zero counts as negative. (1,0) gives 0, (0,1) gives π/2, (-1,0) gives π and
            // (0,-1) gives 3π/2.
            double dif = by > 0 ? 1 : -1;

            // The result is the angle in [0, 2π) measured from the positive X axis: acos of the
            // normalized x, signed by y, wrapped by the modulo. A zero vector yields NaN.
            double res = (2 * Math.PI + dif * Math.Acos(bx / Math.Sqrt(bx * bx + by * by))) % (2 * Math.PI);

            return res;
        }

        /// <summary>
        /// Computes the bounding box of an SVG elliptical arc from (x1,y1) to (x2,y2) with rotation
        /// phi in radians. It finds the ellipse center from the end points, computes the four
        /// extreme points of the full ellipse with their angles, and replaces each extreme that
        /// lies outside the arc's angular span with the matching end point bound.
        /// </summary>
        private void EllpArcBBox(double x1, double y1, double rx, double ry, double phi, bool largeArc, bool sweep, double x2, double y2, out double xmin, out double ymin, out double xmax, out double ymax)
        {
            // Only the size of the radii matters.
            if (rx < 0) rx *= -1;
            if (ry < 0) ry *= -1;

            // degenerate radii: the bbox is given by the end points
            if (rx == 0 || ry == 0)
            {
                xmin = (x1 < x2) ? x1 : x2;
                xmax = (x1 > x2) ? x1 : x2;

                ymin = (y1 < y2) ? y1 : y2;
                ymax = (y1 > y2) ? y1 : y2;
                return;
            }

            
            // Compute x1' and y1'
            double x1p = Math.Cos(phi) * (x1 - x2) / 2 + Math.Sin(phi) * (y1 - y2) / 2;
            // The half difference of the end points, rotated by -phi, which puts the problem in
            // the ellipse's own axes. er is the radicand of the center formula, and a negative
            // value means the radii are too small to reach both points.
            double y1p = (-Math.Sin(phi)) * (x1 - x2) / 2 + Math.Cos(phi) * (y1 - y2) / 2;

            // correctiong out of ellipse radius
            double er = (rx * rx * ry * ry - rx * rx * y1p * y1p - ry * ry * x1p * x1p) / (rx * rx * y1p * y1p + ry * ry * x1p * x1p);
              
            // Implementation of the algorithm https://www.w3.org/TR/SVG/implnote.html#ArcCorrectionOutOfRangeRadii
            // points and are scaled by  so that the transformed ellipse just barely reaches the points.
            // Then both radii are using the same scaling factor.
            double cxp = 0;
            double cyp = 0;
            
            // Radii too small: both are scaled with their ratio kept until the ellipse just
            // reaches the end points, and the center stays at their midpoint. With radius 1
            // between (0,0) and (4,0), er = -0.75, and the radii become 2.
            if (er < 0)
            {
                // After this, er is a sum of squares.
                double r = rx / ry;
                er = y1p * y1p + x1p * x1p / (r * r);

                if (er < 0)
                {                                                       //the point cannot be scaled to reach the target
                    //Draw a straight line segment from (x1 , y1) to (x2 , y2).
                    xmin = (x1 < x2) ? x1 : x2;
                    xmax = (x1 > x2) ? x1 : x2;

                    ymin = (y1 < y2) ? y1 : y2;
                    ymax = (y1 > y2) ? y1 : y2;
                    return;
                }

                ry = Math.Sqrt(er);
                rx = r * ry;

            }
            else
            {
                // Compute the center ( cx , cy ) = of the ellipse
                double coef = ((largeArc == sweep) ? -1 : 1) * Math.Sqrt(er);
                // The sign of the center offset is negative when the large-arc and sweep flags are
                // equal, and positive otherwise.
                cxp = coef * rx * y1p / ry;
                cyp = -coef * ry * x1p / rx;
            }
            
            // center position
            double cx = cxp * Math.Cos(phi) - cyp * Math.Sin(phi) + (x1 + x2) / 2;
            // The center is rotated back by phi and moved to the midpoint; in the radius 2 example
            // it lands at (2,0).
            double cy = cxp * Math.Sin(phi) + cyp * Math.Cos(phi) + (y1 + y2) / 2;


            // compute the angle of the bbox extreme points
            double theta_x_1 = 0;
            double theta_x_2 = 0;

            double theta_y_1 = 0;
            double theta_y_2 = 0;

            // CASO ROTAZIONE = O,90,180,270
                if (phi == 0 || phi == Math.PI)
                {
                    // Only an exact 0 or π reaches this branch: the extremes lie along the axes,
                    // at angles π, 0, 3π/2 and π/2.
                    xmin = cx - rx;
                    theta_x_1 = getAngle(-rx,0);

                    xmax = cx + rx;
                    theta_x_2 = getAngle(rx, 0);

                    ymin = cy - ry;
                    theta_y_1 = getAngle(0, -ry);

                    ymax = cy + ry;
                    theta_y_2 = getAngle(0, ry);
                }
                else if ( phi == (Math.PI / 2) || phi == ((3*Math.PI)/2) )
				{
                    // At an exact quarter turn the radii swap roles along X and Y.
                    xmin = cx - ry;
                    theta_x_1 = getAngle(-ry, 0);

                    xmax = cx + ry;
                    theta_x_2 = getAngle(ry, 0);

                    ymin = cy - rx;
                    theta_y_1 = getAngle(0, -rx);

                    ymax = cy + rx;
                    theta_y_2 = getAngle(0, rx);
                }
			else
			{
                // CASO GENERALE
                theta_x_1 = -Math.Atan((ry * Math.Tan(phi) / rx));    // x invariante
                // These are the parameters where the rotated ellipse's x reaches its extremes; the
                // two differ by π.
                theta_x_2 = Math.PI - Math.Atan((ry * Math.Tan(phi) / rx)); // x invariante

                xmin =  cx + rx * Math.Cos(theta_x_1) * Math.Cos(phi) - ry * Math.Sin(theta_x_1) * Math.Sin(phi);
                xmax = cx + rx * Math.Cos(theta_x_2) * Math.Cos(phi) - ry * Math.Sin(theta_x_2) * Math.Sin(phi);

                // The smaller value becomes xmin, and its angle moves with it.
                if (xmin > xmax)
				{
                    Swap(ref xmin, ref xmax);
                    Swap(ref theta_x_1, ref theta_x_2);
                }

                // The y of each x extreme is needed to express its angle with getAngle.
                double tempYx1 = cy + rx * Math.Cos(theta_x_1) * Math.Sin(phi) + ry * Math.Sin(theta_x_1) * Math.Cos(phi);
                double tempYx2 = cy + rx * Math.Cos(theta_x_2) * Math.Sin(phi) + ry * Math.Sin(theta_x_2) * Math.Cos(phi);

                // TRASFORM IN THE SVG COORDINATE
                theta_x_1 = getAngle(xmin - cx, tempYx1 - cy);
                // The parameters are replaced by the actual directions from the center, measured
                // in the same convention as the end point angles below.
                theta_x_2 = getAngle(xmax - cx, tempYx2 - cy);


                // y
                theta_y_1 = Math.Atan(ry / (Math.Tan(phi) * rx));   // Ocio qui la phi non è espressa in gradi ma in radianti
                // The same is done for the y extremes, swapping and re-measuring as for x.
                theta_y_2 = Math.Atan(ry / (Math.Tan(phi) * rx)) + Math.PI;

                ymin = cy + rx * Math.Cos(theta_y_1) * Math.Sin(phi) + ry * Math.Sin(theta_y_1) * Math.Cos(phi);
                ymax = cy + rx * Math.Cos(theta_y_2) * Math.Sin(phi) + ry * Math.Sin(theta_y_2) * Math.Cos(phi);


                if (ymin > ymax)
                {
                    Swap(ref ymin, ref ymax);
                    Swap(ref theta_y_1, ref theta_y_2);
                }

                double tempXy1 = cx + rx * ( Math.Cos(theta_y_1) * Math.Cos(phi) ) - ry * ( Math.Sin(theta_y_1) * Math.Sin(phi) );
                double tempXy2 = cx + rx * Math.Cos(theta_y_2) * Math.Cos(phi) - ry * Math.Sin(theta_y_2) * Math.Sin(phi);

                theta_y_1 = getAngle(tempXy1 - cx, ymin - cy);
                theta_y_2 = getAngle(tempXy2 - cx, ymax - cy);


                
            }

            // compute angles on the arc
            double theta_test_bef = getAngle(x1 - cx, y1 - cy);

            // Angles of both end points around the center, in the same convention as the extremes.
            double theta_test_aft = getAngle(x2 - cx, y2 - cy);

            // reverse angle since the direction is reversed
            if (!sweep) // if false rotate to counterclockwise and swap
                Swap(ref theta_test_bef, ref theta_test_aft);

            // With sweep false, swapping the end angles lets the span be read in one direction.
            bool iterated = false;

            // ordering since sweep != 0
            if (theta_test_bef > theta_test_aft)
            {
                // When the start angle exceeds the end angle, the span wraps through angle 0;
                // iterated marks that the arc covers the angles outside [bef, aft].
                Swap(ref theta_test_bef, ref theta_test_aft);
                iterated = true;
            }


            // Control if angle is contained between extreme values, if not update the corresponding value of the extreme point using x1,x2,y1 or y2


            if ((!iterated && (theta_test_bef > theta_x_1 || theta_test_aft < theta_x_1)) || (iterated && !(theta_test_bef > theta_x_1) && !(theta_test_aft < theta_x_1)))
            {
				// Reached when the leftmost ellipse point is not on the arc. For the radius 2
				// circle from (0,0) to (4,0) with sweep set, the span wraps, so the extremes at 0,
				// π and π/2 lie inside [0, π] and are replaced by end point bounds, while 3π/2
				// keeps ymin = -2. The box is 0..4 by -2..0.
				xmin = (x1 < x2) ? x1 : x2;
			}
			if ((!iterated && (theta_test_bef > theta_x_2 || theta_test_aft < theta_x_2)) || (iterated && !(theta_test_bef > theta_x_2) && !(theta_test_aft < theta_x_2)))
            {
				xmax = (x1 > x2) ? x1 : x2;
			}

			if ((!iterated && (theta_test_bef > theta_y_1 || theta_test_aft < theta_y_1)) || (iterated && !(theta_test_bef > theta_y_1) && !(theta_test_aft < theta_y_1)))
            {
				ymin = (y1 < y2) ? y1 : y2;
			}

			if ((!iterated && (theta_test_bef > theta_y_2 || theta_test_aft < theta_y_2 ) ) || (iterated && !(theta_test_bef > theta_y_2) && !(theta_test_aft < theta_y_2)))
            {
				ymax = (y1 > y2) ? y1 : y2;
			}
        }

        private void Swap<T>(ref T lhs, ref T rhs) { T temp; temp = lhs; lhs = rhs; rhs = temp; }

        /// <summary>
        /// Replaces each listed character with an underscore by splitting and joining: "Schema:Road
        /// Lines" gives "Schema_Road_Lines".
        /// </summary>
        private string ReplaceInvalidLayerName(string layerName)
        {
            // Each character is replaced separately, so runs multiply: "a & b" gives "a___b".
            char[] invalidChars = { '&', ' ', '#', '\\', '=', '/', '\'', ':' };
            return String.Join("_", layerName.Split(invalidChars));
        }

        #endregion
    }
}
