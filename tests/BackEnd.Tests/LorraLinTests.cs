using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Gis.Map.Platform;
using FDO_Com;
using Xunit;

// The CAD host stand-ins keep the active drawing in a static: tests that start the host runner must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    // 007 LorraLin on the AutoCAD and MapGuide stand-ins: each test makes its data store and layer definitions in a temp folder.
    public class LorraLinTests : IDisposable
    {
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "lorralin-" + Guid.NewGuid().ToString("N"));
        readonly StringWriter m_Out = new StringWriter();
        readonly FeatureData m_Data;
        readonly FDO_Com.FDO_Com m_Com;

        public LorraLinTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            AcMapServiceFactory.Folder = m_Dir;
            Directory.CreateDirectory(Path.Combine(m_Dir, "Data", "DB"));
            Assert.True(HostRunner.Run(typeof(FeatureData).Assembly.Location, "TestMapCom", m_Dir, m_Out));
            m_Data = new FeatureData();
            m_Com = new FDO_Com.FDO_Com();
            m_Com.Init(m_Data, "SQLServerSpatial", "db.local", "DB", "u", "p");
            m_Com.AddMap("M");
            m_Com.SetMapReferenceSystem("M", "ETRS89.UTM-32N");
            m_Com.SetCurrentMap("M");
            Add("PT", "BLK", "POINT (1 2)", "Point", "M 0,0 h 2 v 2 z");
            Add("LN", "PL", "LINESTRING (0 0, 3 4)", "LineString", "M 0,0 h 5");
            Add("AR", "POL", "POLYGON ((0 0, 4 0, 4 3, 0 0))", "Polygon", "M 0,0 h 1 v 1 z");
        }

        void Add(string code, string geomType, string wkt, string context, string path)
        {
            File.WriteAllText(Path.Combine(m_Dir, "Data", "DB", code + ".txt"), "K:String\tG:Geometry\n" + code + "\t" + wkt + "\n");
            var layer = new LorraLinLayer { sMap = "M", iPrCode = 1, sLabel = "L_" + code, sFilter = "", iVisible = 2 };
            layer.Source = new LorraLinSource { sCode = code, sGeomType = geomType, eProvider = EMDBProvider.fdoSpatial, sTableName = code, sIdField = "K", sGeomField = "G", sGroup = "G1", sTooltipField = "K", bIsPublishable = true };
            layer.SetStyle($"<LayerDefinition><VectorLayerDefinition><ResourceId/><FeatureName/><Geometry/><VectorScaleRange><CompositeTypeStyle><CompositeRule><LegendLabel>{code} rule</LegendLabel>"
                + $"<CompositeSymbolization><SymbolInstance><SimpleSymbolDefinition><Name>S_{code}</Name><Graphics><Path><Geometry>{path}</Geometry><FillColor>ff112233</FillColor><LineColor>ff445566</LineColor></Path></Graphics>"
                + $"<LineUsage><Repeat>5</Repeat></LineUsage><ParameterDefinition><Parameter><Identifier>W</Identifier></Parameter></ParameterDefinition></SimpleSymbolDefinition><GeometryContext>{context}</GeometryContext></SymbolInstance></CompositeSymbolization></CompositeRule></CompositeTypeStyle></VectorScaleRange></VectorLayerDefinition></LayerDefinition>");
            m_Data.AddLayer(layer);
            Assert.Equal(0, m_Com.Connect(layer));
        }

        public void Dispose() { Directory.Delete(m_Dir, true); }

        string Read(params string[] path) => File.ReadAllText(Path.Combine(m_Dir, Path.Combine(path)));

        [Fact]
        public void PublishMapWritesMapServerFiles()
        {
            m_Data.PublishMap("u", "p", 0, 0, 10, 10, Path.Combine(m_Dir, "out"), "M", null);
            string map = Read("out", "M", "M.map");
            Assert.Contains("\"init=epsg:25832\"", map);
            Assert.True(map.IndexOf("INCLUDE \"dbo_AR.layer\"") < map.IndexOf("INCLUDE \"dbo_PT.layer\""));
            Assert.Contains("TYPE POINT", Read("out", "M", "dbo_PT.layer"));
            string line = Read("out", "M", "dbo_LN.layer");
            Assert.Contains("TYPE LINE", line);
            Assert.Contains("CONNECTION \"Server=db.local; uid=u; pwd=p; database=DB;", line);
            Assert.Contains("NAME 'LN rule'", line);
            Assert.Contains("COLOR 68 85 102", line);
            Assert.Contains("OUTLINECOLOR 68 85 102", Read("out", "M", "dbo_AR.layer"));
            Assert.Contains("NAME \"P_dbo_PT_S_PT_0\"", Read("out", "M", "symbols.sym"));
            Assert.Contains("fill:#112233;", Read("out", "M", "P_dbo_PT_S_PT_0.svg"));
            // under a decimal-comma locale the files are the same
            Thread.CurrentThread.CurrentCulture = new CultureInfo("it-IT");
            m_Data.PublishMap("u", "p", 0, 0, 10, 10, Path.Combine(m_Dir, "it"), "M", null);
            Assert.Equal(Read("out", "M", "symbols.sym"), Read("it", "M", "symbols.sym"));
        }

        [Fact]
        public void PublishMapReportsALayerWithoutDefinition()
        {
            File.Delete(Path.Combine(m_Dir, "Library", "IXRARIX_M_LN_1.LayerDefinition"));
            m_Data.PublishMap("u", "p", 0, 0, 10, 10, Path.Combine(m_Dir, "out"), "M", new[] { "PT" });
            Assert.Contains(" - ERRORE AGGIUNTA LAYER: Risorsa non trovata: Library://IXRARIX_M_LN_1.LayerDefinition", m_Out.ToString());
            Assert.Equal(new[] { "dbo_AR.layer" }, Array.ConvertAll(Directory.GetFiles(Path.Combine(m_Dir, "out", "M"), "*.layer"), Path.GetFileName));
        }

        [Fact]
        public void FdoComAddsAndMeasuresFeaturesAndExportsToMapGuide()
        {
            Assert.Contains(" - MapCom caricato.", m_Out.ToString());
            Assert.Equal("L_LN", m_Com.GetLayerFromLabel("M", "L_LN").sLabel);
            Assert.Equal(3, m_Com.GetCurrentLayers("M").GetLength());
            Assert.Equal(0, m_Com.InsertFeature("AR", "A2", new object[,] { { "K", "A2" }, { "G", "POLYGON ((0 0, 2 0, 2 5, 0 5, 0 0))" }, { null, null } }));
            Assert.Equal(10d, m_Com.GetArea("AR", "A2"));
            Assert.Equal(14d, m_Com.GetPerimeter("AR", "A2"));
            Assert.Equal(0, m_Com.InsertFeature("AR", "A3", new object[,] { { "K", "A3" }, { "G", "POLYGON ((0 0, 1 0, 1 1, 0 1, 0 0))" } }));
            Assert.Equal(1d, m_Com.GetArea("AR", "A3"));
            Assert.Equal(5d, m_Com.GetLength("LN", "LN"));
            // layer state calls find their map layer: name, selectable, visibility, saved state
            var pt = m_Com.GetLayerFromLabel("M", "L_PT");
            var mapLayers = FDO_Com.FDO_Com.MapService.GetMaps().GetItem("M").GetLayers();
            Assert.Equal(2, m_Com.GetLayerVisible(pt));
            Assert.Equal(new[] { 0, 0 }, new[] { m_Com.SetLayerName(pt, "Punti"), m_Com.SetLayerSelectable(pt, false) });
            pt.sLabel = "x";
            pt.bSelectable = true;
            Assert.Equal("Punti", m_Com.GetLayerName(pt));
            Assert.False(m_Com.GetLayerSelectable(pt));
            Assert.Equal(0, m_Com.SetLayerVisible(pt, false));
            Assert.Equal(new[] { 0, 2 }, new[] { m_Com.GetLayerVisible(pt), mapLayers.Count });
            Assert.Equal(0, m_Com.SetLayerVisible(pt, true));
            Assert.Equal(new[] { 2, 3 }, new[] { m_Com.GetLayerVisible(pt), mapLayers.Count });
            Assert.Equal(0, m_Com.SaveLayerState(pt));
            Assert.Equal(2, pt.iVisible);
            var ln = m_Com.GetLayerFromLabel("M", "L_LN");
            ln.SetViewOrder(1);
            Assert.False(m_Com.CheckStyleChanged(ln));
            Assert.Equal(0, m_Com.ExportToMapGuide(Path.Combine(m_Dir, "site"), "admin", "pw", "P", "FFFFFFFF", "ETRS89.UTM-32N"));
            string mapDef = Read("site", "Library", "P", "Maps", "M.MapDefinition");
            Assert.Contains("<ResourceId>Library://P/Layers/G1/M/LN_1.LayerDefinition</ResourceId>", mapDef);
            Assert.Contains("ETRS89 / UTM zone 32N", mapDef);
            Assert.Contains("<ResourceId>Library://P/Data/DataConnection.FeatureSource</ResourceId>", Read("site", "Library", "P", "Layers", "G1", "M", "LN_1.LayerDefinition"));
        }
    }
}
