namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class GroupMemberSearchBasic : SearchRecordBasic {
        
        private RecordRef groupIdField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public RecordRef groupId {
            get {
                return this.groupIdField;
            }
            set {
                this.groupIdField = value;
            }
        }
    }
}
