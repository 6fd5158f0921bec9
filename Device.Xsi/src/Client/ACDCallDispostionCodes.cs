#pragma warning disable 1591

namespace Device.Xsi.Client {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Xml;
    using System.Linq;
    using IXRIRIX.Common.Device;
    using IXRIRIX.Common.Extensions;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public partial class ACDCallDispostionCodes {
        
        private bool enableCallDispositionCodesField;
        
        private bool includeOrganizationCodesField;
        
        private bool forceUseOfCallDispositionCodesField;
        
        private ACDCallDispositionCodeDetail[] dispositionCodesField;
        
        public bool enableCallDispositionCodes {
            get {
                return this.enableCallDispositionCodesField;
            }
            set {
                this.enableCallDispositionCodesField = value;
            }
        }
        
        public bool includeOrganizationCodes {
            get {
                return this.includeOrganizationCodesField;
            }
            set {
                this.includeOrganizationCodesField = value;
            }
        }
        
        public bool forceUseOfCallDispositionCodes {
            get {
                return this.forceUseOfCallDispositionCodesField;
            }
            set {
                this.forceUseOfCallDispositionCodesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("dispositionCodeDetail", IsNullable=false)]
        public ACDCallDispositionCodeDetail[] dispositionCodes {
            get {
                return this.dispositionCodesField;
            }
            set {
                this.dispositionCodesField = value;
            }
        }

        public Outcome[] ToOutcomes(XsiCallCenter xsiCallCenter) {
            return enableCallDispositionCodes ? 
                dispositionCodes.ToEnumerableWithNullCheck().Select(s => new XsiOutcome(xsiCallCenter, s)).Cast<Outcome>().ToArray() : 
                new Outcome[0];
        }
    }
}

#pragma warning restore 1591
