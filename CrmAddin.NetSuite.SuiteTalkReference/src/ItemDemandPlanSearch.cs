namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:demandplanning_2020_1.transactions.webservices.netsuite.com")]
    public class ItemDemandPlanSearch : SearchRecord {
        
        private ItemDemandPlanSearchBasic basicField;
        
        private ItemSearchBasic itemJoinField;
        
        private ItemSearchBasic lastAlternateSourceItemJoinField;
        
        private LocationSearchBasic locationJoinField;
        
        private EmployeeSearchBasic userJoinField;
        
        private CustomSearchJoin[] customSearchJoinField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemDemandPlanSearchBasic basic {
            get {
                return this.basicField;
            }
            set {
                this.basicField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemSearchBasic itemJoin {
            get {
                return this.itemJoinField;
            }
            set {
                this.itemJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemSearchBasic lastAlternateSourceItemJoin {
            get {
                return this.lastAlternateSourceItemJoinField;
            }
            set {
                this.lastAlternateSourceItemJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public LocationSearchBasic locationJoin {
            get {
                return this.locationJoinField;
            }
            set {
                this.locationJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public EmployeeSearchBasic userJoin {
            get {
                return this.userJoinField;
            }
            set {
                this.userJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("customSearchJoin")]
        public CustomSearchJoin[] customSearchJoin {
            get {
                return this.customSearchJoinField;
            }
            set {
                this.customSearchJoinField = value;
            }
        }
    }
}
