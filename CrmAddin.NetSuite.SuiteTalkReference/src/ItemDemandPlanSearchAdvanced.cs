namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:demandplanning_2020_1.transactions.webservices.netsuite.com")]
    public class ItemDemandPlanSearchAdvanced : SearchRecord {
        
        private ItemDemandPlanSearch criteriaField;
        
        private ItemDemandPlanSearchRow columnsField;
        
        private string savedSearchIdField;
        
        private string savedSearchScriptIdField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemDemandPlanSearch criteria {
            get {
                return this.criteriaField;
            }
            set {
                this.criteriaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemDemandPlanSearchRow columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchId {
            get {
                return this.savedSearchIdField;
            }
            set {
                this.savedSearchIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchScriptId {
            get {
                return this.savedSearchScriptIdField;
            }
            set {
                this.savedSearchScriptIdField = value;
            }
        }
    }
}
