namespace ValdaRia {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.4psa.com/soap/pbx.api.html/2.1/")]
    public enum RetString {
        
        /// <remarks/>
        OK,
        
        /// <remarks/>
        FAILED,
        
        /// <remarks/>
        ERROR,
    }
}
