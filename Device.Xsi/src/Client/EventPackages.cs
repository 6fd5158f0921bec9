namespace Device.Xsi.Client {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class EventPackages {
        
        private string baselineField;
        
        private PatchedEventPackage[] patchedEventPackageField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string baseline {
            get {
                return this.baselineField;
            }
            set {
                this.baselineField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("patchedEventPackage")]
        public PatchedEventPackage[] patchedEventPackage {
            get {
                return this.patchedEventPackageField;
            }
            set {
                this.patchedEventPackageField = value;
            }
        }
    }
}
