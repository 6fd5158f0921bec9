#pragma warning disable 1591

namespace Device.Xsi.Client {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Xml;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public partial class ACDExternalReporting {
        
        private ACDExternalReportingMode modeField;
        
        public ACDExternalReportingMode mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
    }
}

#pragma warning restore 1591
