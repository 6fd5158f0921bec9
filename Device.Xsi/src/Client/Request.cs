namespace Device.Xsi.Client {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/XspXMLInterface")]
    [System.Xml.Serialization.XmlRootAttribute("request", Namespace="http://schema.broadsoft.com/XspXMLInterface", IsNullable=false)]
    public class Request {
        
        private string requestIdField;
        
        private string sessionIdField;
        
        private object itemField;
        
        private ItemChoiceType itemElementNameField;
        
        private object item1Field;
        
        private string versionField;
        
        public Request() {
            this.versionField = "18.0";
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="token")]
        public string requestId {
            get {
                return this.requestIdField;
            }
            set {
                this.requestIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="token")]
        public string sessionId {
            get {
                return this.sessionIdField;
            }
            set {
                this.sessionIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("authorization", typeof(string), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("credentials", typeof(byte[]), Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        [System.Xml.Serialization.XmlElementAttribute("ssoCredentials", typeof(byte[]), Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("emptyPayload", typeof(EmptyPayload))]
        [System.Xml.Serialization.XmlElementAttribute("emptyRequestPayload", typeof(ResponsePayloadEmptyRequestPayload))]
        [System.Xml.Serialization.XmlElementAttribute("payload", typeof(System.Xml.XmlElement))]
        public object Item1 {
            get {
                return this.item1Field;
            }
            set {
                this.item1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        [System.ComponentModel.DefaultValueAttribute("18.0")]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/XspXMLInterface")]
    [System.Xml.Serialization.XmlRootAttribute("emptyPayload", Namespace="http://schema.broadsoft.com/XspXMLInterface", IsNullable=false)]
    public class EmptyPayload {
    }
}
