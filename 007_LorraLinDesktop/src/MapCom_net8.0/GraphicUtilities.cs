/*
 * Builds MapGuide layer definition XML for new layers. CreateLayerDefinitionXml takes the next
 * colour from GetColor and hands it, with the FDO geometric type, to MakeDefaultStyle, which
 * dispatches to a per-geometry builder that wraps one or more DefaultRuleFor* composite styles in
 * a single scale range; the result is wrapped in a LayerDefinition and serialized with
 * XmlSerializer. CreateRasterLayerDefinitionXml builds a grid layer definition the same way but
 * without styles. The colour counters are static fields shared by every call, so a new vector
 * layer's colour depends on how many layers were created before it.
 */
using OSGeo.MapGuide;
using System.Xml;

namespace FDO_Com
{
    /// <summary>
    /// Holds only static members; its only state is the three colour counters that GetColor reads
    /// and advances, shared by all callers.
    /// </summary>
    class GraphicUtilities
    {
        /// <summary>
        /// Returns the serialized layer definition as a string; geometricType is compared against
        /// the integer values of the FDO GeometricType enum, and rotationField, when not null,
        /// becomes the point symbol's rotation value.
        /// </summary>
        public static string CreateLayerDefinitionXml(MgFeatureService FeatureService, string layerDefName, MgResourceIdentifier featureSourceId, string schemaName, string className, int geometricType, string geometryName, string rotationField)
        {
            // GetColor runs first and advances its counter on every call, so two layers of the
            // same geometric type created one after another get different colours.
            OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType layerDef = MakeDefaultStyle(geometricType, new MgColor(GetColor(geometricType)), rotationField);
            layerDef.ResourceId = featureSourceId.ToString();
            // The feature name is the schema and class joined by a colon, for example schema
            // "Default" and class "Parcels" give "Default:Parcels".
            layerDef.FeatureName = schemaName + ":" + className;
            layerDef.Geometry = geometryName;
            OSGeo.MapGuide.Schema.LayerDefinition.LayerDefinition ldfLayerDefinition = new OSGeo.MapGuide.Schema.LayerDefinition.LayerDefinition();
            ldfLayerDefinition.Item = layerDef;
            // The version string is written into the root element; the vector layer uses "1.3.0"
            // while the raster builder below writes "1.0.0".
            ldfLayerDefinition.version = "1.3.0";

            // A StringWriter reports UTF-16 as its encoding, so the XML declaration in the
            // returned string names utf-16; the using block disposes the writer after ToString has
            // copied the text.
            using (System.IO.StringWriter sw = new System.IO.StringWriter())
            {
                System.Xml.Serialization.XmlSerializer xsl = new System.Xml.Serialization.XmlSerializer(ldfLayerDefinition.GetType());
                xsl.Serialize(sw, ldfLayerDefinition);

                return sw.ToString();
            }
        }

        /// <summary>
        /// Unlike the vector builder, featureName is used exactly as passed, with no schema prefix
        /// added, and no colour counter is touched.
        /// </summary>
        public static string CreateRasterLayerDefinitionXml(MgResourceIdentifier featureSourceId, string featureName)
        {
            OSGeo.MapGuide.Schema.LayerDefinition.LayerDefinition layerDefinition = new OSGeo.MapGuide.Schema.LayerDefinition.LayerDefinition();
            OSGeo.MapGuide.Schema.LayerDefinition.GridLayerDefinitionType ldf_GridLayerDefinition = new OSGeo.MapGuide.Schema.LayerDefinition.GridLayerDefinitionType();

            layerDefinition.Item = ldf_GridLayerDefinition;
            layerDefinition.version = "1.0.0";

            ldf_GridLayerDefinition.ResourceId = featureSourceId.ToString();
            ldf_GridLayerDefinition.FeatureName = featureName;
            // The raster geometry property name is fixed to "Image" rather than taken from a
            // parameter.
            ldf_GridLayerDefinition.Geometry = "Image";

            // Each array is attached to its parent before its single element is created; this
            // works because the parent holds a reference to the same array, so later assignments
            // show up in the serialized tree.
            OSGeo.MapGuide.Schema.LayerDefinition.GridScaleRangeType[] gridScaleRangeTypeArray = new OSGeo.MapGuide.Schema.LayerDefinition.GridScaleRangeType[1];
            ldf_GridLayerDefinition.GridScaleRange = gridScaleRangeTypeArray;
            gridScaleRangeTypeArray[0] = new OSGeo.MapGuide.Schema.LayerDefinition.GridScaleRangeType();

            gridScaleRangeTypeArray[0].ColorStyle = new OSGeo.MapGuide.Schema.LayerDefinition.GridColorStyleType();
            OSGeo.MapGuide.Schema.LayerDefinition.GridColorRuleType[] kuleArray = new OSGeo.MapGuide.Schema.LayerDefinition.GridColorRuleType[1];
            gridScaleRangeTypeArray[0].ColorStyle.ColorRule = kuleArray;
            kuleArray[0] = new OSGeo.MapGuide.Schema.LayerDefinition.GridColorRuleType();
            kuleArray[0].LegendLabel = "";
            kuleArray[0].Color = new OSGeo.MapGuide.Schema.LayerDefinition.GridColorType();
            // ItemElementName tells the serializer which choice element Item is written as; here
            // it is Band with the value "1", so the colour rule reads from band 1.
            kuleArray[0].Color.ItemElementName = OSGeo.MapGuide.Schema.LayerDefinition.ItemChoiceType.Band;
            kuleArray[0].Color.Item = "1";

            gridScaleRangeTypeArray[0].RebuildFactor = 1.0;

            using (System.IO.StringWriter sw = new System.IO.StringWriter())
            {
                System.Xml.Serialization.XmlSerializer xsl = new System.Xml.Serialization.XmlSerializer(layerDefinition.GetType());
                xsl.Serialize(sw, layerDefinition);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Next colour for surfaces and for any geometric type that is not Point or Curve; GetColor
        /// hands out the current value and then advances it.
        /// </summary>
        private static uint _polygonColor = 0xFFFBAF5A;
        private static uint _pointColor = 0xFFFFF467;
        /// <summary>
        /// Its top byte starts as 0x0F, which does not matter because GetColor overwrites the top
        /// byte of every colour it returns.
        /// </summary>
        private static uint _curveColor = 0x0FFF8000;
        /// <summary>
        /// Added to a counter after each use: 0x20 to the second byte, 0x80 to the third and 0x40
        /// to the lowest, with carries passing between bytes.
        /// </summary>
        private static uint _delta = 0x00208040;
        /// <summary>
        /// Returns the current counter for the geometric type as an eight-digit hex string and
        /// advances that counter. For the first point layer, 0xFFFFF467 becomes "A0FFF467"; for the
        /// first curve layer, 0x0FFF8000 becomes "A0FF8000".
        /// </summary>
        private static string GetColor(int geometricType)
        {
            uint color = 0;
            switch (geometricType)
            {
                case (int)OSGeo.FDO.Geometry.GeometricType.GeometricType_Point:
                    color = _pointColor;
                    // The sum can overflow; with unchecked uint arithmetic it wraps, for example
                    // 0xFFFFF467 + 0x00208040 leaves 0x002074A7.
                    _pointColor += _delta;
                    // Setting the top byte back to 0xFF after the addition keeps it fixed whatever
                    // carry reached it, so 0x002074A7 becomes 0xFF2074A7 and the next point colour
                    // is "A02074A7".
                    _pointColor |= 0xFF000000;
                    break;
                case (int)OSGeo.FDO.Geometry.GeometricType.GeometricType_Curve:
                    color = _curveColor;
                    _curveColor += _delta;
                    _curveColor |= 0xFF000000;
                    break;
                case (int)OSGeo.FDO.Geometry.GeometricType.GeometricType_Surface:
                    color = _polygonColor;
                    _polygonColor += _delta;
                    _polygonColor |= 0xFF000000;
                    break;
                // Unrecognised types draw from and advance the surface counter, so surface layers
                // and multi-geometry layers share one colour sequence.
                default:
                    color = _polygonColor;
                    _polygonColor += _delta;
                    _polygonColor |= 0xFF000000;
                    break;
            }
            // The OR and then the AND with 0xA0FFFFFF together force the top byte to exactly 0xA0
            // and leave the low three bytes unchanged.
            color |= 0xA0000000;
            const uint ffMask = 0xA0FFFFFF;
            color &= ffMask;
            // Format "X" writes upper-case hex with no prefix; because the top byte is always 0xA0
            // the result always has eight digits, for example "A0FBAF5A".
            return color.ToString("X");
        }
        /// <summary>
        /// Point, Curve and Surface each get a single-rule style; every other geometric type gets
        /// the multi-geometry style, which carries the point, curve and surface rules together.
        /// </summary>
        private static OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType MakeDefaultStyle(int geometricType, MgColor defaultColor, string rotationField)
        {
            OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType vl = null;

            switch (geometricType)
            {
                case (int)OSGeo.FDO.Geometry.GeometricType.GeometricType_Point:
                    vl = MakeDefaultStyleForPoint(defaultColor, rotationField);
                    break;
                case (int)OSGeo.FDO.Geometry.GeometricType.GeometricType_Curve:
                    vl = MakeDefaultStyleForCurve(defaultColor);
                    break;
                case (int)OSGeo.FDO.Geometry.GeometricType.GeometricType_Surface:
                    vl = MakeDefaultStyleForSurface(defaultColor);
                    break;
                default:
                    vl = MakeDefaultStyleForMultiGeometry(defaultColor, rotationField);
                    break;
            }
            return vl;
        }
        /// <summary>
        /// Builds a triangle point symbol whose fill colour, line colour, line weight and rotation
        /// are declared as parameters on the symbol and then set through overrides on the instance.
        /// </summary>
        private static OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle DefaultRuleForPoint(MgColor defaultColor, string rotationField)
        {
            OSGeo.MapGuide.Schema.LayerDefinition.SimpleSymbolDefinition symbol = new OSGeo.MapGuide.Schema.LayerDefinition.SimpleSymbolDefinition();
            symbol.Name = "Triangle";
            OSGeo.MapGuide.Schema.LayerDefinition.PointUsage point = new OSGeo.MapGuide.Schema.LayerDefinition.PointUsage();
            // The angle is the "%ROTATION%" placeholder, tied to the ROTATION parameter by its
            // identifier, so renaming the identifier in one place breaks the link.
            point.Angle = "%ROTATION%";

            symbol.PointUsage = point;

            // Each Parameter declares an identifier, default and type; the actual values used by
            // this layer come from the Override entries further down.
            OSGeo.MapGuide.Schema.LayerDefinition.Parameter parmFILLCOLOR = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter();
            parmFILLCOLOR.Identifier = "FILLCOLOR";
            parmFILLCOLOR.DefaultValue = "0xFFFFFFFF";
            parmFILLCOLOR.DisplayName = "C&olore riempimento";
            parmFILLCOLOR.Description = "Colore riempimento";
            parmFILLCOLOR.DataType = OSGeo.MapGuide.Schema.LayerDefinition.DataType.FillColor;

            OSGeo.MapGuide.Schema.LayerDefinition.Parameter parmLINECOLOR = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter();
            parmLINECOLOR.Identifier = "LINECOLOR";
            parmLINECOLOR.DefaultValue = "0xFF000000";
            parmLINECOLOR.DisplayName = "&Colore linea";
            parmLINECOLOR.Description = "Colore linea";
            parmLINECOLOR.DataType = OSGeo.MapGuide.Schema.LayerDefinition.DataType.LineColor;

            OSGeo.MapGuide.Schema.LayerDefinition.Parameter parmLINEWEIGHT = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter();
            parmLINEWEIGHT.Identifier = "LINEWEIGHT";
            parmLINEWEIGHT.DefaultValue = "0.0";
            parmLINEWEIGHT.DisplayName = "&Spessore linea";
            parmLINEWEIGHT.Description = "Spessore linea";
            parmLINEWEIGHT.DataType = OSGeo.MapGuide.Schema.LayerDefinition.DataType.LineWeight;

            OSGeo.MapGuide.Schema.LayerDefinition.Parameter parmROTATION = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter();
            parmROTATION.Identifier = "ROTATION";
            parmROTATION.DefaultValue = "0.0";
            parmROTATION.DisplayName = "&Rotazione";
            parmROTATION.Description = "Rotazione";
            parmROTATION.DataType = OSGeo.MapGuide.Schema.LayerDefinition.DataType.Angle;

            symbol.ParameterDefinition = new OSGeo.MapGuide.Schema.LayerDefinition.ParameterDefinition();
            symbol.ParameterDefinition.Parameter = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter[] { parmFILLCOLOR, parmLINECOLOR, parmLINEWEIGHT, parmROTATION };

            OSGeo.MapGuide.Schema.LayerDefinition.Override ovrFILLCOLOR = new OSGeo.MapGuide.Schema.LayerDefinition.Override();
            // SymbolName must equal the symbol's Name for the override to apply, which is why it
            // is copied from symbol.Name instead of repeated as a literal.
            ovrFILLCOLOR.SymbolName = symbol.Name;
            ovrFILLCOLOR.ParameterIdentifier = "FILLCOLOR";
            // Only the fill colour comes from GetColor; the outline stays fixed at "0xFF000000"
            // and the weight at 0.0.
            ovrFILLCOLOR.ParameterValue = defaultColor.Color;

            OSGeo.MapGuide.Schema.LayerDefinition.Override ovrLINEWEIGHT = new OSGeo.MapGuide.Schema.LayerDefinition.Override();
            ovrLINEWEIGHT.SymbolName = symbol.Name;
            ovrLINEWEIGHT.ParameterIdentifier = "LINEWEIGHT";
            ovrLINEWEIGHT.ParameterValue = "0.0";

            OSGeo.MapGuide.Schema.LayerDefinition.Override ovrLINECOLOR = new OSGeo.MapGuide.Schema.LayerDefinition.Override();
            ovrLINECOLOR.SymbolName = symbol.Name;
            ovrLINECOLOR.ParameterIdentifier = "LINECOLOR";
            ovrLINECOLOR.ParameterValue = "0xFF000000";

            OSGeo.MapGuide.Schema.LayerDefinition.Override ovrROTATION = new OSGeo.MapGuide.Schema.LayerDefinition.Override();
            ovrROTATION.SymbolName = symbol.Name;
            ovrROTATION.ParameterIdentifier = "ROTATION";
            // When no rotation field is given, rotation is "0"; otherwise the field text is used
            // as given as the rotation value.
            if (rotationField != null)
            {
                ovrROTATION.ParameterValue = rotationField;
            }
            else
            {
                ovrROTATION.ParameterValue = "0";
            }

            OSGeo.MapGuide.Schema.LayerDefinition.ParameterOverrides parOvr = new OSGeo.MapGuide.Schema.LayerDefinition.ParameterOverrides();
            parOvr.Override = new OSGeo.MapGuide.Schema.LayerDefinition.Override[] { ovrFILLCOLOR, ovrLINEWEIGHT, ovrLINECOLOR, ovrROTATION };

            OSGeo.MapGuide.Schema.LayerDefinition.Path path = new OSGeo.MapGuide.Schema.LayerDefinition.Path();
            // Traced point by point: start at (-1,-1), go right 2 to (1,-1), move by (-1,2) to
            // (0,1), then close, giving a triangle with its apex up.
            path.Geometry = "M -1.0,-1.0 h 2.0 l -1.0,2.0 z";
            path.FillColor = "%FILLCOLOR%";
            path.LineColor = "%LINECOLOR%";
            path.LineWeight = "%LINEWEIGHT%";

            symbol.Graphics = new OSGeo.MapGuide.Schema.LayerDefinition.Path[] { path };

            OSGeo.MapGuide.Schema.LayerDefinition.SymbolInstance inst = new OSGeo.MapGuide.Schema.LayerDefinition.SymbolInstance();
            inst.Item = symbol;
            inst.ParameterOverrides = parOvr;
            inst.AddToExclusionRegion = "true";
            inst.GeometryContext = OSGeo.MapGuide.Schema.LayerDefinition.GeometryContextType.Point;

            OSGeo.MapGuide.Schema.LayerDefinition.CompositeSymbolization symz = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeSymbolization();
            symz.SymbolInstance = new OSGeo.MapGuide.Schema.LayerDefinition.SymbolInstance[] { inst };

            OSGeo.MapGuide.Schema.LayerDefinition.CompositeRule rule1 = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeRule();
            rule1.CompositeSymbolization = symz;

            OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle style = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle();
            style.ShowInLegend = true;
            style.CompositeRule = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeRule[] { rule1 };
            return style;
        }
        /// <summary>
        /// Builds a solid line symbol in the generated colour by repeating a short straight segment
        /// along each curve.
        /// </summary>
        private static OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle DefaultRuleForCurve(MgColor defaultColor)
        {
            OSGeo.MapGuide.Schema.LayerDefinition.SimpleSymbolDefinition symbol = new OSGeo.MapGuide.Schema.LayerDefinition.SimpleSymbolDefinition();
            symbol.Name = "SOLID";
            symbol.Description = "SOLID";
            OSGeo.MapGuide.Schema.LayerDefinition.LineUsage line = new OSGeo.MapGuide.Schema.LayerDefinition.LineUsage();
            // The repeat of 4.0 equals the length of the 4-unit segment drawn by the path below,
            // so consecutive copies join into an unbroken line.
            line.Repeat = "4.0";

            symbol.LineUsage = line;

            OSGeo.MapGuide.Schema.LayerDefinition.Parameter parmLINECOLOR = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter();
            parmLINECOLOR.Identifier = "LINECOLOR";
            parmLINECOLOR.DefaultValue = "0xFF000000";
            parmLINECOLOR.DisplayName = "&Colore linea";
            parmLINECOLOR.Description = "Colore linea";
            parmLINECOLOR.DataType = OSGeo.MapGuide.Schema.LayerDefinition.DataType.LineColor;

            OSGeo.MapGuide.Schema.LayerDefinition.Parameter parmLINEWEIGHT = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter();
            parmLINEWEIGHT.Identifier = "LINEWEIGHT";
            parmLINEWEIGHT.DefaultValue = "0.0";
            parmLINEWEIGHT.DisplayName = "&Spessore linea";
            parmLINEWEIGHT.Description = "Spessore linea";
            parmLINEWEIGHT.DataType = OSGeo.MapGuide.Schema.LayerDefinition.DataType.LineWeight;

            symbol.ParameterDefinition = new OSGeo.MapGuide.Schema.LayerDefinition.ParameterDefinition();
            symbol.ParameterDefinition.Parameter = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter[] { parmLINECOLOR, parmLINEWEIGHT };

            OSGeo.MapGuide.Schema.LayerDefinition.Override ovrLINEWEIGHT = new OSGeo.MapGuide.Schema.LayerDefinition.Override();
            // The literal "SOLID" must match symbol.Name set above for the override to apply.
            ovrLINEWEIGHT.SymbolName = "SOLID";
            ovrLINEWEIGHT.ParameterIdentifier = "LINEWEIGHT";
            ovrLINEWEIGHT.ParameterValue = "0.0";

            OSGeo.MapGuide.Schema.LayerDefinition.Override ovrLINECOLOR = new OSGeo.MapGuide.Schema.LayerDefinition.Override();
            ovrLINECOLOR.SymbolName = "SOLID";
            ovrLINECOLOR.ParameterIdentifier = "LINECOLOR";
            // The generated colour goes to the line colour here, since a curve has no fill.
            ovrLINECOLOR.ParameterValue = defaultColor.Color;

            OSGeo.MapGuide.Schema.LayerDefinition.ParameterOverrides parOvr = new OSGeo.MapGuide.Schema.LayerDefinition.ParameterOverrides();
            parOvr.Override = new OSGeo.MapGuide.Schema.LayerDefinition.Override[] { ovrLINECOLOR, ovrLINEWEIGHT };

            OSGeo.MapGuide.Schema.LayerDefinition.Path path = new OSGeo.MapGuide.Schema.LayerDefinition.Path();
            path.Geometry = "M 0.0,0.0 h 4.0";
            path.LineColor = "%LINECOLOR%";
            path.LineWeight = "%LINEWEIGHT%";
            // LineWeightScalable is set to "false" for the line; together with the 0.0 weight
            // override this fixes the drawn width.
            path.LineWeightScalable = "false";
            symbol.Graphics = new OSGeo.MapGuide.Schema.LayerDefinition.Path[] { path };

            OSGeo.MapGuide.Schema.LayerDefinition.SymbolInstance inst = new OSGeo.MapGuide.Schema.LayerDefinition.SymbolInstance();
            inst.Item = symbol;
            inst.ParameterOverrides = parOvr;
            inst.GeometryContext = OSGeo.MapGuide.Schema.LayerDefinition.GeometryContextType.LineString;

            OSGeo.MapGuide.Schema.LayerDefinition.CompositeSymbolization symz = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeSymbolization();
            symz.SymbolInstance = new OSGeo.MapGuide.Schema.LayerDefinition.SymbolInstance[] { inst };

            OSGeo.MapGuide.Schema.LayerDefinition.CompositeRule rule1 = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeRule();

            rule1.CompositeSymbolization = symz;

            OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle style = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle();
            style.ShowInLegend = true;

            style.CompositeRule = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeRule[] { rule1 };
            return style;
        }
        /// <summary>
        /// Builds a two-instance surface style: a fill symbol tiled over the polygon in the
        /// generated colour, then an outline symbol with a fixed colour and weight.
        /// </summary>
        private static OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle DefaultRuleForSurface(MgColor defaultColor)
        {
            OSGeo.MapGuide.Schema.LayerDefinition.SimpleSymbolDefinition symbol = new OSGeo.MapGuide.Schema.LayerDefinition.SimpleSymbolDefinition();
            symbol.Name = "SOLID";
            OSGeo.MapGuide.Schema.LayerDefinition.AreaUsage area = new OSGeo.MapGuide.Schema.LayerDefinition.AreaUsage();
            // The 100 by 100 repeat matches the 100-unit square path below, so tiles meet edge to
            // edge and cover the area with no gaps.
            area.RepeatX = "100.0";
            area.RepeatY = "100.0";

            symbol.AreaUsage = area;

            OSGeo.MapGuide.Schema.LayerDefinition.Parameter parmFILLCOLOR = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter();
            parmFILLCOLOR.Identifier = "FILLCOLOR";
            parmFILLCOLOR.DefaultValue = "0xff000000";
            parmFILLCOLOR.DisplayName = "C&olore riempimento";
            parmFILLCOLOR.Description = "Colore riempimento";
            parmFILLCOLOR.DataType = OSGeo.MapGuide.Schema.LayerDefinition.DataType.FillColor;

            symbol.ParameterDefinition = new OSGeo.MapGuide.Schema.LayerDefinition.ParameterDefinition();
            symbol.ParameterDefinition.Parameter = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter[] { parmFILLCOLOR };

            OSGeo.MapGuide.Schema.LayerDefinition.Override ovrFILLCOLOR = new OSGeo.MapGuide.Schema.LayerDefinition.Override();
            ovrFILLCOLOR.SymbolName = "SOLID";
            ovrFILLCOLOR.ParameterIdentifier = "FILLCOLOR";
            // Only the fill takes the generated colour; the outline overrides below use fixed
            // values.
            ovrFILLCOLOR.ParameterValue = defaultColor.Color;

            OSGeo.MapGuide.Schema.LayerDefinition.ParameterOverrides parOvr = new OSGeo.MapGuide.Schema.LayerDefinition.ParameterOverrides();
            parOvr.Override = new OSGeo.MapGuide.Schema.LayerDefinition.Override[] { ovrFILLCOLOR };

            OSGeo.MapGuide.Schema.LayerDefinition.Path path = new OSGeo.MapGuide.Schema.LayerDefinition.Path();
            path.Geometry = "M 0.0,0.0 h 100.0 v 100.0 h -100.0 z";
            path.FillColor = "%FILLCOLOR%";

            symbol.Graphics = new OSGeo.MapGuide.Schema.LayerDefinition.Path[] { path };

            OSGeo.MapGuide.Schema.LayerDefinition.SymbolInstance inst = new OSGeo.MapGuide.Schema.LayerDefinition.SymbolInstance();
            inst.Item = symbol;
            inst.ParameterOverrides = parOvr;
            inst.GeometryContext = OSGeo.MapGuide.Schema.LayerDefinition.GeometryContextType.Polygon;

            // The outline uses a second symbol also named "SOLID"; each instance carries its own
            // override list, so the shared name does not mix up their parameters.
            OSGeo.MapGuide.Schema.LayerDefinition.SymbolInstance instline = new OSGeo.MapGuide.Schema.LayerDefinition.SymbolInstance();
            OSGeo.MapGuide.Schema.LayerDefinition.SimpleSymbolDefinition symbol2 = new OSGeo.MapGuide.Schema.LayerDefinition.SimpleSymbolDefinition();
            symbol2.Name = "SOLID";
            symbol2.Description = "SOLID";
            OSGeo.MapGuide.Schema.LayerDefinition.Path path2 = new OSGeo.MapGuide.Schema.LayerDefinition.Path();
            path2.Geometry = "M 0.0,0.0 h 4.0";
            path2.LineColor = "%LINECOLOR%";
            path2.LineWeight = "%LINEWEIGHT%";
            path2.LineWeightScalable = "false";

            symbol2.Graphics = new OSGeo.MapGuide.Schema.LayerDefinition.Path[] { path2 };
            OSGeo.MapGuide.Schema.LayerDefinition.LineUsage line = new OSGeo.MapGuide.Schema.LayerDefinition.LineUsage();
            // As with the curve rule, the repeat equals the 4-unit segment length so the outline
            // is drawn continuously.
            line.Repeat = "4.0";

            symbol2.LineUsage = line;

            OSGeo.MapGuide.Schema.LayerDefinition.Parameter parmLINECOLOR = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter();
            parmLINECOLOR.Identifier = "LINECOLOR";
            parmLINECOLOR.DefaultValue = "0xff000000";
            parmLINECOLOR.DisplayName = "&Colore linea";
            parmLINECOLOR.Description = "Colore";
            parmLINECOLOR.DataType = OSGeo.MapGuide.Schema.LayerDefinition.DataType.LineColor;

            OSGeo.MapGuide.Schema.LayerDefinition.Parameter parmLINEWEIGHT = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter();
            parmLINEWEIGHT.Identifier = "LINEWEIGHT";
            parmLINEWEIGHT.DefaultValue = "0.0";
            parmLINEWEIGHT.DisplayName = "&Spessore linea";
            parmLINEWEIGHT.Description = "Spessore linea";
            parmLINEWEIGHT.DataType = OSGeo.MapGuide.Schema.LayerDefinition.DataType.LineWeight;

            symbol2.ParameterDefinition = new OSGeo.MapGuide.Schema.LayerDefinition.ParameterDefinition();
            symbol2.ParameterDefinition.Parameter = new OSGeo.MapGuide.Schema.LayerDefinition.Parameter[] { parmLINECOLOR, parmLINEWEIGHT };

            instline.Item = symbol2;
            OSGeo.MapGuide.Schema.LayerDefinition.Override ovrLINEWEIGHT = new OSGeo.MapGuide.Schema.LayerDefinition.Override();
            ovrLINEWEIGHT.SymbolName = "SOLID";
            ovrLINEWEIGHT.ParameterIdentifier = "LINEWEIGHT";
            ovrLINEWEIGHT.ParameterValue = "0";

            OSGeo.MapGuide.Schema.LayerDefinition.Override ovrLINECOLOR = new OSGeo.MapGuide.Schema.LayerDefinition.Override();
            ovrLINECOLOR.SymbolName = "SOLID";
            ovrLINECOLOR.ParameterIdentifier = "LINECOLOR";
            ovrLINECOLOR.ParameterValue = "FF000000";

            // Reassigning parOvr creates a new object for the outline; the fill instance keeps the
            // earlier override list it was given.
            parOvr = new OSGeo.MapGuide.Schema.LayerDefinition.ParameterOverrides();
            parOvr.Override = new OSGeo.MapGuide.Schema.LayerDefinition.Override[] { ovrLINEWEIGHT, ovrLINECOLOR };
            instline.ParameterOverrides = parOvr;

            instline.GeometryContext = OSGeo.MapGuide.Schema.LayerDefinition.GeometryContextType.Polygon;
            // Only the outline instance sets a size context, here map units; the fill instance
            // leaves it unset.
            instline.SizeContext = OSGeo.MapGuide.Schema.LayerDefinition.DimensionContextType.MapUnits;

            OSGeo.MapGuide.Schema.LayerDefinition.CompositeSymbolization symz = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeSymbolization();
            // Fill instance first, outline second, both inside one rule.
            symz.SymbolInstance = new OSGeo.MapGuide.Schema.LayerDefinition.SymbolInstance[] { inst, instline };

            OSGeo.MapGuide.Schema.LayerDefinition.CompositeRule rule1 = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeRule();
            rule1.CompositeSymbolization = symz;

            OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle style = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle();
            style.ShowInLegend = true;
            style.CompositeRule = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeRule[] { rule1 };
            return style;
        }
        /// <summary>
        /// Wraps the point rule in one scale range capped at scale 10000 with no minimum set; the
        /// surface and curve builders below follow the same pattern with their own rule.
        /// </summary>
        private static OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType MakeDefaultStyleForPoint(MgColor defaultColor, string rotationField)
        {
            const int defaultStyleMaxScale = 10000;
            OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType Kademe = new OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType();
            Kademe.MaxScale = defaultStyleMaxScale;
            // MaxScaleSpecified marks MaxScale as holding a value, alongside the MaxScale
            // assignment above.
            Kademe.MaxScaleSpecified = true;
            OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType vl = new OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType();
            Kademe.Items = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle[] { DefaultRuleForPoint(defaultColor, rotationField) };

            vl.VectorScaleRange = new OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType[] { Kademe };
            return vl;
        }
        /// <summary>
        /// Same one-range layout as the point builder, holding only the curve rule.
        /// </summary>
        private static OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType MakeDefaultStyleForCurve(MgColor defaultColor)
        {
            const int defaultStyleMaxScale = 10000;
            OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType vectorScaleRange = new OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType();
            vectorScaleRange.MaxScale = defaultStyleMaxScale;
            vectorScaleRange.MaxScaleSpecified = true;

            OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType vectorLayerDefinition = new OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType();

            vectorScaleRange.Items = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle[] { DefaultRuleForCurve(defaultColor) };
            vectorLayerDefinition.VectorScaleRange = new OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType[] { vectorScaleRange };
            return vectorLayerDefinition;
        }
        /// <summary>
        /// Same one-range layout as the point builder, holding only the two-instance surface rule.
        /// </summary>
        private static OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType MakeDefaultStyleForSurface(MgColor defaultColor)
        {
            const int defaultStyleMaxScale = 10000;
            OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType vectorScaleRange = new OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType();
            vectorScaleRange.MaxScale = defaultStyleMaxScale;
            vectorScaleRange.MaxScaleSpecified = true;

            OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType vectorLayerDefinition = new OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType();

            vectorScaleRange.Items = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle[] { DefaultRuleForSurface(defaultColor) };
            vectorLayerDefinition.VectorScaleRange = new OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType[] { vectorScaleRange };
            return vectorLayerDefinition;
        }
        /// <summary>
        /// Puts all three rules into one scale range from 0 to 10000, all using the same colour
        /// from a single GetColor call, so features of any geometry in the class get a style.
        /// </summary>
        private static OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType MakeDefaultStyleForMultiGeometry(MgColor defaultColor, string rotationField)
        {
            const int defaultStyleMaxScale = 10000;
            // The variable names are crossed: curveCompositeTypeStyle holds the point rule and
            // pointCompositeTypeStyle holds the curve rule.
            OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle curveCompositeTypeStyle = DefaultRuleForPoint(defaultColor, rotationField);
            OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle pointCompositeTypeStyle = DefaultRuleForCurve(defaultColor);
            OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle surfaceCompositeTypeStyle = DefaultRuleForSurface(defaultColor);
            OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType vectorScaleRange = new OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType();
            vectorScaleRange.MinScale = 0;
            vectorScaleRange.MaxScale = defaultStyleMaxScale;
            OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType layerDefinition = new OSGeo.MapGuide.Schema.LayerDefinition.VectorLayerDefinitionType();

            // Given those variables, the items end up in the order curve rule, surface rule, point
            // rule.
            vectorScaleRange.Items = new OSGeo.MapGuide.Schema.LayerDefinition.CompositeTypeStyle[] { pointCompositeTypeStyle, surfaceCompositeTypeStyle, curveCompositeTypeStyle };
            layerDefinition.VectorScaleRange = new OSGeo.MapGuide.Schema.LayerDefinition.VectorScaleRangeType[] { vectorScaleRange };
            return layerDefinition;
        }
    }
}
