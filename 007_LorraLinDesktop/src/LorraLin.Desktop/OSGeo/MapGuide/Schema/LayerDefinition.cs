namespace OSGeo.MapGuide.Schema.LayerDefinition {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class LayerDefinition {
        
        private BaseLayerDefinitionType itemField;
        
        private string versionField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrawingLayerDefinition", typeof(DrawingLayerDefinitionType))]
        [System.Xml.Serialization.XmlElementAttribute("GridLayerDefinition", typeof(GridLayerDefinitionType))]
        [System.Xml.Serialization.XmlElementAttribute("VectorLayerDefinition", typeof(VectorLayerDefinitionType))]
        public BaseLayerDefinitionType Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GridLayerDefinitionType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DrawingLayerDefinitionType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VectorLayerDefinitionType))]
    public abstract partial class BaseLayerDefinitionType {
        
        private string resourceIdField;
        
        /// <remarks/>
        public string ResourceId {
            get {
                return this.resourceIdField;
            }
            set {
                this.resourceIdField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class VectorLayerDefinitionType : BaseLayerDefinitionType {
        
        private string featureNameField;
        
        private string geometryField;
        
        private VectorScaleRangeType[] vectorScaleRangeField;
        
        /// <remarks/>
        public string FeatureName {
            get {
                return this.featureNameField;
            }
            set {
                this.featureNameField = value;
            }
        }
        
        /// <remarks/>
        public string Geometry {
            get {
                return this.geometryField;
            }
            set {
                this.geometryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("VectorScaleRange")]
        public VectorScaleRangeType[] VectorScaleRange {
            get {
                return this.vectorScaleRangeField;
            }
            set {
                this.vectorScaleRangeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GridLayerDefinitionType : BaseLayerDefinitionType {
        
        private string featureNameField;
        
        private string geometryField;
        
        private GridScaleRangeType[] gridScaleRangeField;
        
        /// <remarks/>
        public string FeatureName {
            get {
                return this.featureNameField;
            }
            set {
                this.featureNameField = value;
            }
        }
        
        /// <remarks/>
        public string Geometry {
            get {
                return this.geometryField;
            }
            set {
                this.geometryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("GridScaleRange")]
        public GridScaleRangeType[] GridScaleRange {
            get {
                return this.gridScaleRangeField;
            }
            set {
                this.gridScaleRangeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DrawingLayerDefinitionType : BaseLayerDefinitionType {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class VectorScaleRangeType {
        
        private double minScaleField;
        
        private double maxScaleField;
        
        private bool maxScaleSpecifiedField;
        
        private object[] itemsField;

        public VectorScaleRangeType() {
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
                return this.maxScaleSpecifiedField;
            }
            set {
                this.maxScaleSpecifiedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CompositeTypeStyle", typeof(CompositeTypeStyle))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CompositeTypeStyle {
        
        private CompositeRule[] compositeRuleField;
        
        private bool showInLegendField;

        public CompositeTypeStyle() {
            this.showInLegendField = true;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CompositeRule")]
        public CompositeRule[] CompositeRule {
            get {
                return this.compositeRuleField;
            }
            set {
                this.compositeRuleField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool ShowInLegend {
            get {
                return this.showInLegendField;
            }
            set {
                this.showInLegendField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CompositeRule {
        
        private string legendLabelField;
        
        private string filterField;
        
        private CompositeSymbolization compositeSymbolizationField;
        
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
        public CompositeSymbolization CompositeSymbolization {
            get {
                return this.compositeSymbolizationField;
            }
            set {
                this.compositeSymbolizationField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CompositeSymbolization {
        
        private SymbolInstance[] symbolInstanceField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SymbolInstance")]
        public SymbolInstance[] SymbolInstance {
            get {
                return this.symbolInstanceField;
            }
            set {
                this.symbolInstanceField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SymbolInstance {
        
        private object itemField;
        
        private ParameterOverrides parameterOverridesField;
        
        private string scaleXField;
        
        private string scaleYField;
        
        private string addToExclusionRegionField;
        
        private DimensionContextType sizeContextField;
        
        private GeometryContextType geometryContextField;
        
        private UsageContextType usageContextField;

        public SymbolInstance() {
            this.scaleXField = "1.0";
            this.scaleYField = "1.0";
            this.addToExclusionRegionField = "false";
            this.sizeContextField = DimensionContextType.DeviceUnits;
            this.geometryContextField = GeometryContextType.Unspecified;
            this.usageContextField = UsageContextType.Unspecified;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CompoundSymbolDefinition", typeof(CompoundSymbolDefinition))]
        [System.Xml.Serialization.XmlElementAttribute("ResourceId", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("SimpleSymbolDefinition", typeof(SimpleSymbolDefinition))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        public ParameterOverrides ParameterOverrides {
            get {
                return this.parameterOverridesField;
            }
            set {
                this.parameterOverridesField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string ScaleX {
            get {
                return this.scaleXField;
            }
            set {
                this.scaleXField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string ScaleY {
            get {
                return this.scaleYField;
            }
            set {
                this.scaleYField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("false")]
        public string AddToExclusionRegion {
            get {
                return this.addToExclusionRegionField;
            }
            set {
                this.addToExclusionRegionField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(DimensionContextType.DeviceUnits)]
        public DimensionContextType SizeContext {
            get {
                return this.sizeContextField;
            }
            set {
                this.sizeContextField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(GeometryContextType.Unspecified)]
        public GeometryContextType GeometryContext {
            get {
                return this.geometryContextField;
            }
            set {
                this.geometryContextField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(UsageContextType.Unspecified)]
        public UsageContextType UsageContext {
            get {
                return this.usageContextField;
            }
            set {
                this.usageContextField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ParameterOverrides {
        
        private Override[] overrideField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Override")]
        public Override[] Override {
            get {
                return this.overrideField;
            }
            set {
                this.overrideField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Override {
        
        private string symbolNameField;
        
        private string parameterIdentifierField;
        
        private string parameterValueField;
        
        /// <remarks/>
        public string SymbolName {
            get {
                return this.symbolNameField;
            }
            set {
                this.symbolNameField = value;
            }
        }
        
        /// <remarks/>
        public string ParameterIdentifier {
            get {
                return this.parameterIdentifierField;
            }
            set {
                this.parameterIdentifierField = value;
            }
        }
        
        /// <remarks/>
        public string ParameterValue {
            get {
                return this.parameterValueField;
            }
            set {
                this.parameterValueField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CompoundSymbolDefinition))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SimpleSymbolDefinition))]
    public partial class SymbolDefinitionBase {
        
        private string nameField;
        
        private string descriptionField;
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CompoundSymbolDefinition : SymbolDefinitionBase {
        
        private SimpleSymbol[] simpleSymbolField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SimpleSymbol")]
        public SimpleSymbol[] SimpleSymbol {
            get {
                return this.simpleSymbolField;
            }
            set {
                this.simpleSymbolField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SimpleSymbol {
        
        private object itemField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ResourceId", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("SimpleSymbolDefinition", typeof(SimpleSymbolDefinition))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Text))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Path))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Image))]
    public partial class GraphicBase {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Path : GraphicBase {
        
        private string geometryField;
        
        private string fillColorField;
        
        private string lineColorField;
        
        private string lineWeightField;
        
        private string lineWeightScalableField;
        
        /// <remarks/>
        public string Geometry {
            get {
                return this.geometryField;
            }
            set {
                this.geometryField = value;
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
        public string LineWeight {
            get {
                return this.lineWeightField;
            }
            set {
                this.lineWeightField = value;
            }
        }
        
        /// <remarks/>
        public string LineWeightScalable {
            get {
                return this.lineWeightScalableField;
            }
            set {
                this.lineWeightScalableField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Text : GraphicBase {
        
        private string contentField;
        
        private string fontNameField;
        
        private string heightField;
        
        private string textColorField;
        
        /// <remarks/>
        public string Content {
            get {
                return this.contentField;
            }
            set {
                this.contentField = value;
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
        public string Height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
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
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ResizeBox {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PointUsage {
        
        private string angleField;
        
        /// <remarks/>
        public string Angle {
            get {
                return this.angleField;
            }
            set {
                this.angleField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LineUsage {
        
        private string repeatField;
        
        /// <remarks/>
        public string Repeat {
            get {
                return this.repeatField;
            }
            set {
                this.repeatField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AreaUsage {
        
        private string repeatXField;
        
        private string repeatYField;
        
        /// <remarks/>
        public string RepeatX {
            get {
                return this.repeatXField;
            }
            set {
                this.repeatXField = value;
            }
        }
        
        /// <remarks/>
        public string RepeatY {
            get {
                return this.repeatYField;
            }
            set {
                this.repeatYField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ParameterDefinition {
        
        private Parameter[] parameterField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public Parameter[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Parameter {
        
        private string identifierField;
        
        private string defaultValueField;
        
        private string displayNameField;
        
        private string descriptionField;
        
        private DataType dataTypeField;
        
        /// <remarks/>
        public string Identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
            }
        }
        
        /// <remarks/>
        public string DefaultValue {
            get {
                return this.defaultValueField;
            }
            set {
                this.defaultValueField = value;
            }
        }
        
        /// <remarks/>
        public string DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public DataType DataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ChannelBandType {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum DimensionContextType {
        
        /// <remarks/>
        DeviceUnits,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("MappingUnits")]
        MapUnits,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum SizeContextType {
        
        /// <remarks/>
        DeviceUnits,
        
        /// <remarks/>
        MappingUnits,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum GeometryContextType {
        
        /// <remarks/>
        Point,
        
        /// <remarks/>
        LineString,
        
        /// <remarks/>
        Polygon,
        
        /// <remarks/>
        Unspecified,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum UsageContextType {
        
        /// <remarks/>
        Point,
        
        /// <remarks/>
        Line,
        
        /// <remarks/>
        Area,
        
        /// <remarks/>
        Unspecified,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum LengthUnitType {
        
        /// <remarks/>
        Millimeters,
        
        /// <remarks/>
        Centimeters,
        
        /// <remarks/>
        Meters,
        
        /// <remarks/>
        Kilometers,
        
        /// <remarks/>
        Inches,
        
        /// <remarks/>
        Feet,
        
        /// <remarks/>
        Yards,
        
        /// <remarks/>
        Miles,
        
        /// <remarks/>
        Points,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum ShapeType {
        
        /// <remarks/>
        Square,
        
        /// <remarks/>
        Circle,
        
        /// <remarks/>
        Triangle,
        
        /// <remarks/>
        Star,
        
        /// <remarks/>
        Cross,
        
        /// <remarks/>
        X,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum BackgroundStyleType {
        
        /// <remarks/>
        Transparent,
        
        /// <remarks/>
        Opaque,
        
        /// <remarks/>
        Ghosted,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        /// <remarks/>
        Band,
        
        /// <remarks/>
        Bands,
        
        /// <remarks/>
        ExplicitColor,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum DataType {
        
        /// <remarks/>
        String,
        
        /// <remarks/>
        Boolean,
        
        /// <remarks/>
        Integer,
        
        /// <remarks/>
        Real,
        
        /// <remarks/>
        Color,
        
        /// <remarks/>
        Angle,
        
        /// <remarks/>
        FillColor,
        
        /// <remarks/>
        LineColor,
        
        /// <remarks/>
        LineWeight,
        
        /// <remarks/>
        Content,
        
        /// <remarks/>
        Markup,
        
        /// <remarks/>
        FontName,
        
        /// <remarks/>
        Bold,
        
        /// <remarks/>
        Italic,
        
        /// <remarks/>
        Underlined,
        
        /// <remarks/>
        Overlined,
        
        /// <remarks/>
        ObliqueAngle,
        
        /// <remarks/>
        TrackSpacing,
        
        /// <remarks/>
        FontHeight,
        
        /// <remarks/>
        HorizontalAlignment,
        
        /// <remarks/>
        VerticalAlignment,
        
        /// <remarks/>
        Justification,
        
        /// <remarks/>
        LineSpacing,
        
        /// <remarks/>
        TextColor,
        
        /// <remarks/>
        GhostColor,
        
        /// <remarks/>
        FrameLineColor,
        
        /// <remarks/>
        FrameFillColor,
        
        /// <remarks/>
        StartOffset,
        
        /// <remarks/>
        EndOffset,
        
        /// <remarks/>
        RepeatX,
        
        /// <remarks/>
        RepeatY,
    }
}
