namespace ValdaRia {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DelDeviceRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public ValdaRia.userCredentials userCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/PBXMessages.xsd/5.2.5", Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("deviceID", Namespace="http://4psa.com/PBXData.xsd/5.2.5", DataType="positiveInteger", IsNullable=false)]
        public string[] DelDevice;
        
        public DelDeviceRequest() {
        }
        
        public DelDeviceRequest(ValdaRia.userCredentials userCredentials, string[] DelDevice) {
            this.userCredentials = userCredentials;
            this.DelDevice = DelDevice;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DelDeviceResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public ValdaRia.serverInfo serverInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DelDeviceResponse", Namespace="http://4psa.com/PBXMessages.xsd/5.2.5", Order=0)]
        public ValdaRia.delObject DelDeviceResponse1;
        
        public DelDeviceResponse() {
        }
        
        public DelDeviceResponse(ValdaRia.serverInfo serverInfo, ValdaRia.delObject DelDeviceResponse1) {
            this.serverInfo = serverInfo;
            this.DelDeviceResponse1 = DelDeviceResponse1;
        }
    }
}
