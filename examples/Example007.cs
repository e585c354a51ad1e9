using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Gis.Map.Platform;
using FDO_Com;

// 007: LorraLin on the AutoCAD and MapGuide stand-ins, in <folder> (default: a temp folder):
// TestMapCom through the AutoCAD host runner, FDO_Com on a data store made here (connection, layers, a new feature,
// measures), FeatureData.PublishMap (MapServer files in <folder>/out) and ExportToMapGuide (package in <folder>/site).
static class Example007
{
    static readonly string[] Kinds = { "POZZETTI:BLK:Point:POINT (10 20)", "STRADE:PL:LineString:LINESTRING (0 0, 30 40)", "LOTTI:POL:Polygon:POLYGON ((0 0, 50 0, 50 50, 0 0))" };

    public static void Run(string[] args)
    {
        string dir = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "lorralin-example"));
        AcMapServiceFactory.Folder = dir;
        Directory.CreateDirectory(Path.Combine(dir, "Data", "GISDB"));
        HostRunner.Run(typeof(FDO_Com.FDO_Com).Assembly.Location, "TestMapCom", dir, Console.Out);
        Console.WriteLine();

        var com = new FDO_Com.FDO_Com();
        var data = new FeatureData();
        string err = "";
        Console.WriteLine("TryConnection: " + com.TryConnection("SQLServerSpatial", "127.0.0.1", "GISDB", "gis", "secret", ref err) + " " + err);
        com.Init(data, "SQLServerSpatial", "127.0.0.1", "GISDB", "gis", "secret");
        com.AddMap("Map1");
        com.SetMapReferenceSystem("Map1", "UTM84-32N");
        com.SetCurrentMap("Map1");
        foreach (string[] k in Kinds.Select(k => k.Split(':')))
        {
            File.WriteAllText(Path.Combine(dir, "Data", "GISDB", k[0] + ".txt"), "ID:String\tGEOM:Geometry\tNOME:String\n" + k[0][0] + "1\t" + k[3] + "\tprimo\n");
            var layer = new LorraLinLayer { sMap = "Map1", iPrCode = 1, sLabel = k[0], sFilter = "", iVisible = 2, bSelectable = true };
            layer.Source = new LorraLinSource { sCode = k[0], sGeomType = k[1], eProvider = EMDBProvider.fdoSpatial, sTableName = k[0], sIdField = "ID", sGeomField = "GEOM", sGroup = "Rete", sTooltipField = "NOME", bIsPublishable = true };
            layer.SetStyle(Style(k[2]));
            data.AddLayer(layer);
            Console.WriteLine("Connect " + k[0] + ": " + com.Connect(layer));
        }
        FeatureData current = com.GetCurrentLayers("Map1");
        Console.WriteLine("Layers of Map1: " + string.Join(", ", Enumerable.Range(0, current.GetLength()).Select(i => current.GetLayer(i).sLabel)));
        Console.WriteLine("InsertFeature: " + com.InsertFeature("LOTTI", "L2", new object[,] { { "ID", "L2" }, { "GEOM", "POLYGON ((100 100, 140 100, 140 130, 100 130, 100 100))" }, { "NOME", "nuovo" }, { null, null } }));
        Console.WriteLine("L2 area " + com.GetArea("LOTTI", "L2") + ", perimeter " + com.GetPerimeter("LOTTI", "L2") + ", WKT " + com.GetWKT("LOTTI", "L2"));
        Console.WriteLine("S1 length " + com.GetLength("STRADE", "S1") + ", width " + com.GetWidth("STRADE", "S1") + ", height " + com.GetHeight("STRADE", "S1"));

        data.PublishMap("gis", "secret", 0, 0, 200, 200, Path.Combine(dir, "out"), "Map1", null);
        Console.WriteLine("ExportToMapGuide: " + com.ExportToMapGuide(Path.Combine(dir, "site"), "admin", "admin", "Progetto", "FFFFFFFF", "UTM84-32N"));
        foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => f.Contains("out") || f.Contains("site")).OrderBy(f => f))
            Console.WriteLine("  " + f.Substring(dir.Length + 1));
    }

    // A LayerDefinition with one composite rule whose symbol suits the geometry context.
    static string Style(string context)
    {
        string path = context == "Point" ? "M -1.0,-1.0 h 2.0 l -1.0,2.0 z" : context == "LineString" ? "M 0.0,0.0 h 4.0" : "M 0.0,0.0 h 10.0 v 10.0 h -10.0 z";
        return "<LayerDefinition version=\"1.3.0\"><VectorLayerDefinition><ResourceId/><FeatureName/><Geometry/><VectorScaleRange><MaxScale>10000</MaxScale>"
            + "<CompositeTypeStyle><CompositeRule><LegendLabel>" + context + "</LegendLabel><CompositeSymbolization><SymbolInstance><SimpleSymbolDefinition><Name>SIMBOLO</Name>"
            + "<Graphics><Path><Geometry>" + path + "</Geometry><FillColor>%FILLCOLOR%</FillColor><LineColor>ff0000ff</LineColor><LineWeight>%LINEWEIGHT%</LineWeight></Path></Graphics>"
            + "<LineUsage><Repeat>4.0</Repeat></LineUsage><ParameterDefinition><Parameter><Identifier>FILLCOLOR</Identifier><DefaultValue>ff00ff00</DefaultValue></Parameter>"
            + "<Parameter><Identifier>LINEWEIGHT</Identifier><DefaultValue>2.0</DefaultValue></Parameter></ParameterDefinition></SimpleSymbolDefinition>"
            + "<GeometryContext>" + context + "</GeometryContext></SymbolInstance></CompositeSymbolization></CompositeRule></CompositeTypeStyle></VectorScaleRange></VectorLayerDefinition></LayerDefinition>";
    }
}
