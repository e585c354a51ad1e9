namespace OSGeo.MapGuide.Schema.LayerDefinition
{

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute("SimpleSymbolDefinition", Namespace = "", IsNullable = false)]
    public partial class SimpleSymbolDefinition1 : SimpleSymbolDefinition
    {
        private string versionField;

        public SimpleSymbolDefinition1()
        {
            this.versionField = "2.4.0";
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }
    }

}
