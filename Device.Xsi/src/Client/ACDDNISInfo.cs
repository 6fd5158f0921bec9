#pragma warning disable 1591

namespace Device.Xsi.Client {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Xml;
    using System.Linq;
    using IXRIRIX.Common.Extensions;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public partial class ACDDNIS {
        
        private ACDDNISDisplaySetting dnisDisplaySettingField;
        
        private ACDDNISPrioritySetting dnisPrioritySettingField;
        
        private ACDDNISInfo[] dnisInfoListField;
        
        public ACDDNISDisplaySetting dnisDisplaySetting {
            get {
                return this.dnisDisplaySettingField;
            }
            set {
                this.dnisDisplaySettingField = value;
            }
        }
        
        public ACDDNISPrioritySetting dnisPrioritySetting {
            get {
                return this.dnisPrioritySettingField;
            }
            set {
                this.dnisPrioritySettingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("dnisInfo", IsNullable=false)]
        public ACDDNISInfo[] dnisInfoList {
            get {
                return this.dnisInfoListField;
            }
            set {
                this.dnisInfoListField = value;
            }
        }

        public XsiOutgoingNumber[] ToDnisInfos(XsiCallCenter callCenter) {
            return dnisInfoList.ToEnumerableWithNullCheck()
                .Select(s => {
                    XsiOutgoingNumber xc;
                    return !XsiOutgoingNumber.TryParse(callCenter, s.name, s, out xc) ? (XsiOutgoingNumber) null : xc;
                })
                .Where(w => w != null)
                .ToArray();
        }
    }
}

#pragma warning restore 1591
