#pragma warning disable 1591

namespace Device.Xsi.Client {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Xml;
    using System.Linq;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public partial class ACDAgentUnavailableCodes {
        
        private bool enableAgentUnavailableCodesField;
        
        private string defaultAgentUnavailableCodeOnDNDField;
        
        private string defaultAgentUnavailableCodeOnPersonalCallsField;
        
        private string defaultAgentUnavailableCodeOnConsecutiveBouncesField;
        
        private bool forceUseOfAgentUnavailableCodesField;
        
        private ACDAgentUnavailableCodeDetail[] unavailableCodesField;
        
        public bool enableAgentUnavailableCodes {
            get {
                return this.enableAgentUnavailableCodesField;
            }
            set {
                this.enableAgentUnavailableCodesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string defaultAgentUnavailableCodeOnDND {
            get {
                return this.defaultAgentUnavailableCodeOnDNDField;
            }
            set {
                this.defaultAgentUnavailableCodeOnDNDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string defaultAgentUnavailableCodeOnPersonalCalls {
            get {
                return this.defaultAgentUnavailableCodeOnPersonalCallsField;
            }
            set {
                this.defaultAgentUnavailableCodeOnPersonalCallsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string defaultAgentUnavailableCodeOnConsecutiveBounces {
            get {
                return this.defaultAgentUnavailableCodeOnConsecutiveBouncesField;
            }
            set {
                this.defaultAgentUnavailableCodeOnConsecutiveBouncesField = value;
            }
        }
        
        public bool forceUseOfAgentUnavailableCodes {
            get {
                return this.forceUseOfAgentUnavailableCodesField;
            }
            set {
                this.forceUseOfAgentUnavailableCodesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("unavailableCodeDetail", IsNullable=false)]
        public ACDAgentUnavailableCodeDetail[] unavailableCodes {
            get {
                return this.unavailableCodesField;
            }
            set {
                this.unavailableCodesField = value;
            }
        }

        public XsiBreakReasonInfo[] ToBreakReasons() {
            if (!enableAgentUnavailableCodes || unavailableCodes == null) return new XsiBreakReasonInfo[0];
            return unavailableCodes
                .Where(w => w.active)
                .Select(s => new XsiBreakReasonInfo(s))
                .ToArray();
        }
    }
}

#pragma warning restore 1591
