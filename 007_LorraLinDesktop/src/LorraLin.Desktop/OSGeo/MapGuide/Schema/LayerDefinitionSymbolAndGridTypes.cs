namespace OSGeo.MapGuide.Schema.LayerDefinition {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SimpleSymbolDefinition : SymbolDefinitionBase {
        
        private GraphicBase[] graphicsField;
        private ResizeBox resizeBoxField;
        private PointUsage pointUsageField;
        private LineUsage lineUsageField;
        private AreaUsage areaUsageField;
        private ParameterDefinition parameterDefinitionField;
        private ExtendedDataType extendedData1Field;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(Image), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(Path), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(Text), IsNullable=false)]
        public GraphicBase[] Graphics {
            get {
                return this.graphicsField;
            }
            set {
                this.graphicsField = value;
            }
        }
        
        /// <remarks/>
        public ResizeBox ResizeBox {
            get {
                return this.resizeBoxField;
            }
            set {
                this.resizeBoxField = value;
            }
        }
        
        /// <remarks/>
        public PointUsage PointUsage {
            get {
                return this.pointUsageField;
            }
            set {
                this.pointUsageField = value;
            }
        }
        
        /// <remarks/>
        public LineUsage LineUsage {
            get {
                return this.lineUsageField;
            }
            set {
                this.lineUsageField = value;
            }
        }
        
        /// <remarks/>
        public AreaUsage AreaUsage {
            get {
                return this.areaUsageField;
            }
            set {
                this.areaUsageField = value;
            }
        }
        
        /// <remarks/>
        public ParameterDefinition ParameterDefinition {
            get {
                return this.parameterDefinitionField;
            }
            set {
                this.parameterDefinitionField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Image : GraphicBase {
        
        private object itemField;

        private string sizeXField;

        private string sizeYField;

        private string sizeScalableField;

        private string angleField;

        private string positionXField;

        private string positionYField;

        private ExtendedDataType extendedData1Field;

        public Image() {
            this.sizeXField = "1.0";
            this.sizeYField = "1.0";
            this.sizeScalableField = "true";
            this.angleField = "0.0";
            this.positionXField = "0.0";
            this.positionYField = "0.0";
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Content", typeof(byte[]), DataType="base64Binary")]
        [System.Xml.Serialization.XmlElementAttribute("Reference", typeof(ImageReference))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        public string SizeX {
            get {
                return this.sizeXField;
            }
            set {
                this.sizeXField = value;
            }
        }
        
        /// <remarks/>
        public string SizeY {
            get {
                return this.sizeYField;
            }
            set {
                this.sizeYField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("true")]
        public string SizeScalable {
            get {
                return this.sizeScalableField;
            }
            set {
                this.sizeScalableField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("0.0")]
        public string Angle {
            get {
                return this.angleField;
            }
            set {
                this.angleField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("0.0")]
        public string PositionX {
            get {
                return this.positionXField;
            }
            set {
                this.positionXField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("0.0")]
        public string PositionY {
            get {
                return this.positionYField;
            }
            set {
                this.positionYField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ImageReference {
        
        private string resourceIdField;
        
        private string libraryItemNameField;

        /// <remarks/>
        public string ResourceId {
            get {
                return this.resourceIdField;
            }
            set {
                this.resourceIdField = value;
            }
        }
        
        /// <remarks/>
        public string LibraryItemName {
            get {
                return this.libraryItemNameField;
            }
            set {
                this.libraryItemNameField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GridScaleRangeType {
        
        private double minScaleField;

        private double maxScaleField;

        private bool maxScaleFieldSpecified;

        private GridSurfaceStyleType surfaceStyleField;

        private GridColorStyleType colorStyleField;

        private double rebuildFactorField;

        private ExtendedDataType extendedData1Field;

        public GridScaleRangeType() {
            this.minScaleField = 0D;
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(0)]
        public double MinScale {
            get {
                return this.minScaleField;
            }
            set {
                this.minScaleField = value;
            }
        }
        
        /// <remarks/>
        public double MaxScale {
            get {
                return this.maxScaleField;
            }
            set {
                this.maxScaleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxScaleSpecified {
            get {
                return this.maxScaleFieldSpecified;
            }
            set {
                this.maxScaleFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public GridSurfaceStyleType SurfaceStyle {
            get {
                return this.surfaceStyleField;
            }
            set {
                this.surfaceStyleField = value;
            }
        }
        
        /// <remarks/>
        public GridColorStyleType ColorStyle {
            get {
                return this.colorStyleField;
            }
            set {
                this.colorStyleField = value;
            }
        }
        
        /// <remarks/>
        public double RebuildFactor {
            get {
                return this.rebuildFactorField;
            }
            set {
                this.rebuildFactorField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GridSurfaceStyleType {
        
        private string bandField;
        
        private double zeroValueField;
        
        private double scaleFactorField;
        
        private string defaultColorField;
        
        private ExtendedDataType extendedData1Field;

        public GridSurfaceStyleType() {
            this.zeroValueField = 0D;
            this.scaleFactorField = 1D;
        }

        /// <remarks/>
        public string Band {
            get {
                return this.bandField;
            }
            set {
                this.bandField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(0)]
        public double ZeroValue {
            get {
                return this.zeroValueField;
            }
            set {
                this.zeroValueField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(1)]
        public double ScaleFactor {
            get {
                return this.scaleFactorField;
            }
            set {
                this.scaleFactorField = value;
            }
        }
        
        /// <remarks/>
        public string DefaultColor {
            get {
                return this.defaultColorField;
            }
            set {
                this.defaultColorField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ExtendedDataType {
        
        private System.Xml.XmlElement[] anyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GridColorStyleType {
        
        private HillShadeType hillShadeField;
        
        private object transparencyColorField;
        
        private double brightnessFactorField;
        
        private double contrastFactorField;
        
        private GridColorRuleType[] colorRuleField;
        
        private ExtendedDataType extendedData1Field;

        public GridColorStyleType() {
            this.brightnessFactorField = 0D;
            this.contrastFactorField = 0D;
        }

        /// <remarks/>
        public HillShadeType HillShade {
            get {
                return this.hillShadeField;
            }
            set {
                this.hillShadeField = value;
            }
        }
        
        /// <remarks/>
        public object TransparencyColor {
            get {
                return this.transparencyColorField;
            }
            set {
                this.transparencyColorField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(0)]
        public double BrightnessFactor {
            get {
                return this.brightnessFactorField;
            }
            set {
                this.brightnessFactorField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(0)]
        public double ContrastFactor {
            get {
                return this.contrastFactorField;
            }
            set {
                this.contrastFactorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ColorRule")]
        public GridColorRuleType[] ColorRule {
            get {
                return this.colorRuleField;
            }
            set {
                this.colorRuleField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class HillShadeType {
        
        private string bandField;
        
        private double azimuthField;
        
        private double altitudeField;
        
        private double scaleFactorField;
        
        private ExtendedDataType extendedData1Field;

        public HillShadeType() {
            this.scaleFactorField = 1D;
        }

        /// <remarks/>
        public string Band {
            get {
                return this.bandField;
            }
            set {
                this.bandField = value;
            }
        }
        
        /// <remarks/>
        public double Azimuth {
            get {
                return this.azimuthField;
            }
            set {
                this.azimuthField = value;
            }
        }
        
        /// <remarks/>
        public double Altitude {
            get {
                return this.altitudeField;
            }
            set {
                this.altitudeField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(1)]
        public double ScaleFactor {
            get {
                return this.scaleFactorField;
            }
            set {
                this.scaleFactorField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GridColorRuleType {
        
        private string legendLabelField;
        
        private string filterField;
        
        private TextSymbolType labelField;
        
        private GridColorType colorField;
        
        private ExtendedDataType extendedData1Field;

        /// <remarks/>
        public string LegendLabel {
            get {
                return this.legendLabelField;
            }
            set {
                this.legendLabelField = value;
            }
        }
        
        /// <remarks/>
        public string Filter {
            get {
                return this.filterField;
            }
            set {
                this.filterField = value;
            }
        }
        
        /// <remarks/>
        public TextSymbolType Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        /// <remarks/>
        public GridColorType Color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class TextSymbolType : SymbolType {
        
        private string textField;
        
        private string fontNameField;
        
        private string foregroundColorField;
        
        private string backgroundColorField;
        
        private BackgroundStyleType backgroundStyleField;
        
        private string horizontalAlignmentField;
        
        private string verticalAlignmentField;
        
        private string boldField;
        
        private string italicField;
        
        private string underlinedField;
        
        private TextSymbolTypeAdvancedPlacement advancedPlacementField;
        
        private ExtendedDataType extendedData1Field;

        public TextSymbolType() {
            this.horizontalAlignmentField = "\'Center\'";
            this.verticalAlignmentField = "\'Baseline\'";
            this.boldField = "false";
            this.italicField = "false";
            this.underlinedField = "false";
        }

        /// <remarks/>
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        /// <remarks/>
        public string FontName {
            get {
                return this.fontNameField;
            }
            set {
                this.fontNameField = value;
            }
        }
        
        /// <remarks/>
        public string ForegroundColor {
            get {
                return this.foregroundColorField;
            }
            set {
                this.foregroundColorField = value;
            }
        }
        
        /// <remarks/>
        public string BackgroundColor {
            get {
                return this.backgroundColorField;
            }
            set {
                this.backgroundColorField = value;
            }
        }
        
        /// <remarks/>
        public BackgroundStyleType BackgroundStyle {
            get {
                return this.backgroundStyleField;
            }
            set {
                this.backgroundStyleField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("\'Center\'")]
        public string HorizontalAlignment {
            get {
                return this.horizontalAlignmentField;
            }
            set {
                this.horizontalAlignmentField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("\'Baseline\'")]
        public string VerticalAlignment {
            get {
                return this.verticalAlignmentField;
            }
            set {
                this.verticalAlignmentField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("false")]
        public string Bold {
            get {
                return this.boldField;
            }
            set {
                this.boldField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("false")]
        public string Italic {
            get {
                return this.italicField;
            }
            set {
                this.italicField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("false")]
        public string Underlined {
            get {
                return this.underlinedField;
            }
            set {
                this.underlinedField = value;
            }
        }
        
        /// <remarks/>
        public TextSymbolTypeAdvancedPlacement AdvancedPlacement {
            get {
                return this.advancedPlacementField;
            }
            set {
                this.advancedPlacementField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class TextSymbolTypeAdvancedPlacement {
        
        private double scaleLimitField;

        private bool scaleLimitFieldSpecified;

        /// <remarks/>
        public double ScaleLimit {
            get {
                return this.scaleLimitField;
            }
            set {
                this.scaleLimitField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScaleLimitSpecified {
            get {
                return this.scaleLimitFieldSpecified;
            }
            set {
                this.scaleLimitFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BlockSymbolType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(W2DSymbolType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FontSymbolType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ImageSymbolType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MarkSymbolType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TextSymbolType))]
    public partial class SymbolType {
        
        private LengthUnitType unitField;

        private SizeContextType sizeContextField;
        
        private string sizeXField;
        
        private string sizeYField;
        
        private string rotationField;
        
        private bool maintainAspectField;
        
        private string insertionPointXField;
        
        private double insertionPointYField;

        public SymbolType() {
            this.rotationField = "0.0";
            this.maintainAspectField = true;
            this.insertionPointXField = "0.5";
            this.insertionPointYField = 0.5D;
        }

        /// <remarks/>
        public LengthUnitType Unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
            }
        }
        
        /// <remarks/>
        public SizeContextType SizeContext {
            get {
                return this.sizeContextField;
            }
            set {
                this.sizeContextField = value;
            }
        }
        
        /// <remarks/>
        public string SizeX {
            get {
                return this.sizeXField;
            }
            set {
                this.sizeXField = value;
            }
        }
        
        /// <remarks/>
        public string SizeY {
            get {
                return this.sizeYField;
            }
            set {
                this.sizeYField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("0.0")]
        public string Rotation {
            get {
                return this.rotationField;
            }
            set {
                this.rotationField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool MaintainAspect {
            get {
                return this.maintainAspectField;
            }
            set {
                this.maintainAspectField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("0.5")]
        public string InsertionPointX {
            get {
                return this.insertionPointXField;
            }
            set {
                this.insertionPointXField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(0.5D)]
        public double InsertionPointY {
            get {
                return this.insertionPointYField;
            }
            set {
                this.insertionPointYField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class BlockSymbolType : SymbolType {
        
        private string drawingNameField;
        
        private string blockNameField;
        
        private string blockColorField;
        
        private string layerColorField;
        
        private ExtendedDataType extendedData1Field;

        /// <remarks/>
        public string DrawingName {
            get {
                return this.drawingNameField;
            }
            set {
                this.drawingNameField = value;
            }
        }
        
        /// <remarks/>
        public string BlockName {
            get {
                return this.blockNameField;
            }
            set {
                this.blockNameField = value;
            }
        }
        
        /// <remarks/>
        public string BlockColor {
            get {
                return this.blockColorField;
            }
            set {
                this.blockColorField = value;
            }
        }
        
        /// <remarks/>
        public string LayerColor {
            get {
                return this.layerColorField;
            }
            set {
                this.layerColorField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class W2DSymbolType : SymbolType {
        
        private W2DSymbolTypeW2DSymbol w2DSymbolField;
        
        private string fillColorField;
        
        private string lineColorField;
        
        private string textColorField;
        
        private ExtendedDataType extendedData1Field;

        /// <remarks/>
        public W2DSymbolTypeW2DSymbol W2DSymbol {
            get {
                return this.w2DSymbolField;
            }
            set {
                this.w2DSymbolField = value;
            }
        }
        
        /// <remarks/>
        public string FillColor {
            get {
                return this.fillColorField;
            }
            set {
                this.fillColorField = value;
            }
        }
        
        /// <remarks/>
        public string LineColor {
            get {
                return this.lineColorField;
            }
            set {
                this.lineColorField = value;
            }
        }
        
        /// <remarks/>
        public string TextColor {
            get {
                return this.textColorField;
            }
            set {
                this.textColorField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class W2DSymbolTypeW2DSymbol {
        
        private object resourceIdField;
        
        private object libraryItemNameField;

        /// <remarks/>
        public object ResourceId {
            get {
                return this.resourceIdField;
            }
            set {
                this.resourceIdField = value;
            }
        }
        
        /// <remarks/>
        public object LibraryItemName {
            get {
                return this.libraryItemNameField;
            }
            set {
                this.libraryItemNameField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class FontSymbolType : SymbolType {
        
        private string fontNameField;
        
        private string characterField;
        
        private bool boldField;

        private bool boldFieldSpecified;

        private bool italicField;

        private bool italicFieldSpecified;

        private bool underlinedField;

        private bool underlinedFieldSpecified;

        private string foregroundColorField;
        
        private ExtendedDataType extendedData1Field;

        /// <remarks/>
        public string FontName {
            get {
                return this.fontNameField;
            }
            set {
                this.fontNameField = value;
            }
        }
        
        /// <remarks/>
        public string Character {
            get {
                return this.characterField;
            }
            set {
                this.characterField = value;
            }
        }
        
        /// <remarks/>
        public bool Bold {
            get {
                return this.boldField;
            }
            set {
                this.boldField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BoldSpecified {
            get {
                return this.boldFieldSpecified;
            }
            set {
                this.boldFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public bool Italic {
            get {
                return this.italicField;
            }
            set {
                this.italicField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItalicSpecified {
            get {
                return this.italicFieldSpecified;
            }
            set {
                this.italicFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public bool Underlined {
            get {
                return this.underlinedField;
            }
            set {
                this.underlinedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UnderlinedSpecified {
            get {
                return this.underlinedFieldSpecified;
            }
            set {
                this.underlinedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public string ForegroundColor {
            get {
                return this.foregroundColorField;
            }
            set {
                this.foregroundColorField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ImageSymbolType : SymbolType {
        
        private object itemField;
        
        private ExtendedDataType extendedData1Field;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Content", typeof(byte[]), DataType="hexBinary")]
        [System.Xml.Serialization.XmlElementAttribute("Image", typeof(ImageSymbolTypeImage))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class ImageSymbolTypeImage {
        
        private object resourceIdField;
        
        private object libraryItemNameField;

        /// <remarks/>
        public object ResourceId {
            get {
                return this.resourceIdField;
            }
            set {
                this.resourceIdField = value;
            }
        }
        
        /// <remarks/>
        public object LibraryItemName {
            get {
                return this.libraryItemNameField;
            }
            set {
                this.libraryItemNameField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MarkSymbolType : SymbolType {
        
        private ShapeType shapeField;
        
        private FillType fillField;
        
        private StrokeType edgeField;
        
        private ExtendedDataType extendedData1Field;

        /// <remarks/>
        public ShapeType Shape {
            get {
                return this.shapeField;
            }
            set {
                this.shapeField = value;
            }
        }
        
        /// <remarks/>
        public FillType Fill {
            get {
                return this.fillField;
            }
            set {
                this.fillField = value;
            }
        }
        
        /// <remarks/>
        public StrokeType Edge {
            get {
                return this.edgeField;
            }
            set {
                this.edgeField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class FillType {
        
        private string fillPatternField;
        
        private string foregroundColorField;
        
        private string backgroundColorField;
        
        private ExtendedDataType extendedData1Field;

        /// <remarks/>
        public string FillPattern {
            get {
                return this.fillPatternField;
            }
            set {
                this.fillPatternField = value;
            }
        }
        
        /// <remarks/>
        public string ForegroundColor {
            get {
                return this.foregroundColorField;
            }
            set {
                this.foregroundColorField = value;
            }
        }
        
        /// <remarks/>
        public string BackgroundColor {
            get {
                return this.backgroundColorField;
            }
            set {
                this.backgroundColorField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class StrokeType {
        
        private string lineStyleField;
        
        private string thicknessField;
        
        private string colorField;
        
        private LengthUnitType unitField;

        private SizeContextType sizeContextField;
        
        private ExtendedDataType extendedData1Field;

        /// <remarks/>
        public string LineStyle {
            get {
                return this.lineStyleField;
            }
            set {
                this.lineStyleField = value;
            }
        }
        
        /// <remarks/>
        public string Thickness {
            get {
                return this.thicknessField;
            }
            set {
                this.thicknessField = value;
            }
        }
        
        /// <remarks/>
        public string Color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
            }
        }
        
        /// <remarks/>
        public LengthUnitType Unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
            }
        }
        
        /// <remarks/>
        public SizeContextType SizeContext {
            get {
                return this.sizeContextField;
            }
            set {
                this.sizeContextField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GridColorType {
        
        private object itemField;
        
        private ItemChoiceType itemElementNameField;
        
        private ExtendedDataType extendedData1Field;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Band", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Bands", typeof(GridColorBandsType))]
        [System.Xml.Serialization.XmlElementAttribute("ExplicitColor", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }
        
        /// <remarks/>
        public ExtendedDataType ExtendedData1 {
            get {
                return this.extendedData1Field;
            }
            set {
                this.extendedData1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GridColorBandsType {
        
        private ChannelBandType redBandField;
        
        private ChannelBandType greenBandField;
        
        private ChannelBandType blueBandField;

        /// <remarks/>
        public ChannelBandType RedBand {
            get {
                return this.redBandField;
            }
            set {
                this.redBandField = value;
            }
        }
        
        /// <remarks/>
        public ChannelBandType GreenBand {
            get {
                return this.greenBandField;
            }
            set {
                this.greenBandField = value;
            }
        }
        
        /// <remarks/>
        public ChannelBandType BlueBand {
            get {
                return this.blueBandField;
            }
            set {
                this.blueBandField = value;
            }
        }
    }
}
