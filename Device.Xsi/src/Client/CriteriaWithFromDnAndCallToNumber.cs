namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class CriteriaWithFromDnAndCallToNumber : CriteriaWithFromDn {
        private CallToNumber[] criteriaCallToNumberField;

        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute("callToNumber", IsNullable=false)]
        public CallToNumber[] criteriaCallToNumber {
            get {
                return this.criteriaCallToNumberField;
            }
            set {
                this.criteriaCallToNumberField = value;
            }
        }
    }
}
