using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Device.Xsi.Client
{
    using System.Xml;
    using System.Xml.Schema;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
    public class EnhancedCallLogsExtendedEntry {
        
        private int countryCodeField;
        
        private bool countryCodeFieldSpecified;

        private string callLogIdField;

        private string callIdField;

        private EnhancedCallLogsSubscriberType subscriberTypeField;

        private string dialedNumberField;

        private string calledNumberField;

        private string networkTranslatedAddressField;

        private string callingAssertedNumberField;

        private string callingPresentationNumberField;

        private CallingPresentationNumberSource callingPresentationNumberSourceField;
        
        private bool callingPresentationNumberSourceFieldSpecified;

        private string callingPresentationNameField;

        private PresentationIndicator callingPresentationIndicatorField;

        private string callingGroupIdField;

        private string calledDirectoryNameField;

        private string calledGroupIdField;

        private string connectedNumberField;

        private ConnectedNumberSource connectedNumberSourceField;
        
        private bool connectedNumberSourceFieldSpecified;

        private string connectedNameField;

        private PresentationIndicator connectedPresentationIndicatorField;
        
        private bool connectedPresentationIndicatorFieldSpecified;

        private string connectedGroupIdField;

        private NetworkType typeOfNetworkField;
        
        private bool typeOfNetworkFieldSpecified;

        private CallCategory callCategoryField;
        
        private bool callCategoryFieldSpecified;

        private BasicCallType basicCallTypeField;

        private string configurableCallTypeField;

        private string alternateCallIndicatorField;

        private string virtualOnNetCallTypeField;

        private System.DateTime timeField;

        private long startTimeField;

        private long answerTimeField;
        
        private bool answerTimeFieldSpecified;

        private long releaseTimeField;
        
        private bool releaseTimeFieldSpecified;

        private long detachedTimeField;
        
        private bool detachedTimeFieldSpecified;

        private long detachedAnswerTimeField;
        
        private bool detachedAnswerTimeFieldSpecified;

        private string outgoingDnisField;

        private ServiceInvocationDisposition serviceInvocationDispositionField;
        
        private bool serviceInvocationDispositionFieldSpecified;

        private string serviceInvocationDialedNumberField;

        private string serviceInvocationCalledNumberField;

        private string serviceInvocationNetworkTranslatedAddressField;

        private NetworkType serviceInvocationTypeOfNetworkField;
        
        private bool serviceInvocationTypeOfNetworkFieldSpecified;

        private CallCategory serviceInvocationCallCategoryField;
        
        private bool serviceInvocationCallCategoryFieldSpecified;

        private ServiceInvocationBasicCallType serviceInvocationBasicCallTypeField;
        
        private bool serviceInvocationBasicCallTypeFieldSpecified;

        private string serviceInvocationConfigurableCallTypeField;

        private string serviceInvocationAlternateCallIndicatorField;

        private string serviceInvocationVirtualOnNetCallTypeField;

        private string serviceInvocationCalledDirectoryNameField;

        private string serviceInvocationCalledGroupIdField;

        private string redirectingNumberField;

        private string redirectingNameField;

        private RedirectingPresentationIndicator redirectingPresentationIndicatorField;
        
        private bool redirectingPresentationIndicatorFieldSpecified;

        private string redirectingReasonField;

        private string accountAuthorizationCodeField;

        private string callAuthorizationCodeField;

        private string securityClassificationField;

        private string directRouteNumberField;

        private string routeListNumberField;
        
        public int countryCode {
            get {
                return this.countryCodeField;
            }
            set {
                this.countryCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool countryCodeSpecified {
            get {
                return this.countryCodeFieldSpecified;
            }
            set {
                this.countryCodeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string callLogId {
            get {
                return this.callLogIdField;
            }
            set {
                this.callLogIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string callId {
            get {
                return this.callIdField;
            }
            set {
                this.callIdField = value;
            }
        }
        
        public EnhancedCallLogsSubscriberType subscriberType {
            get {
                return this.subscriberTypeField;
            }
            set {
                this.subscriberTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string dialedNumber {
            get {
                return this.dialedNumberField;
            }
            set {
                this.dialedNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string calledNumber {
            get {
                return this.calledNumberField;
            }
            set {
                this.calledNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string networkTranslatedAddress {
            get {
                return this.networkTranslatedAddressField;
            }
            set {
                this.networkTranslatedAddressField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string callingAssertedNumber {
            get {
                return this.callingAssertedNumberField;
            }
            set {
                this.callingAssertedNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string callingPresentationNumber {
            get {
                return this.callingPresentationNumberField;
            }
            set {
                this.callingPresentationNumberField = value;
            }
        }
        
        public CallingPresentationNumberSource callingPresentationNumberSource {
            get {
                return this.callingPresentationNumberSourceField;
            }
            set {
                this.callingPresentationNumberSourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool callingPresentationNumberSourceSpecified {
            get {
                return this.callingPresentationNumberSourceFieldSpecified;
            }
            set {
                this.callingPresentationNumberSourceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string callingPresentationName {
            get {
                return this.callingPresentationNameField;
            }
            set {
                this.callingPresentationNameField = value;
            }
        }
        
        public PresentationIndicator callingPresentationIndicator {
            get {
                return this.callingPresentationIndicatorField;
            }
            set {
                this.callingPresentationIndicatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string callingGroupId {
            get {
                return this.callingGroupIdField;
            }
            set {
                this.callingGroupIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string calledDirectoryName {
            get {
                return this.calledDirectoryNameField;
            }
            set {
                this.calledDirectoryNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string calledGroupId {
            get {
                return this.calledGroupIdField;
            }
            set {
                this.calledGroupIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string connectedNumber {
            get {
                return this.connectedNumberField;
            }
            set {
                this.connectedNumberField = value;
            }
        }
        
        public ConnectedNumberSource connectedNumberSource {
            get {
                return this.connectedNumberSourceField;
            }
            set {
                this.connectedNumberSourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool connectedNumberSourceSpecified {
            get {
                return this.connectedNumberSourceFieldSpecified;
            }
            set {
                this.connectedNumberSourceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string connectedName {
            get {
                return this.connectedNameField;
            }
            set {
                this.connectedNameField = value;
            }
        }
        
        public PresentationIndicator connectedPresentationIndicator {
            get {
                return this.connectedPresentationIndicatorField;
            }
            set {
                this.connectedPresentationIndicatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool connectedPresentationIndicatorSpecified {
            get {
                return this.connectedPresentationIndicatorFieldSpecified;
            }
            set {
                this.connectedPresentationIndicatorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string connectedGroupId {
            get {
                return this.connectedGroupIdField;
            }
            set {
                this.connectedGroupIdField = value;
            }
        }
        
        public NetworkType typeOfNetwork {
            get {
                return this.typeOfNetworkField;
            }
            set {
                this.typeOfNetworkField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool typeOfNetworkSpecified {
            get {
                return this.typeOfNetworkFieldSpecified;
            }
            set {
                this.typeOfNetworkFieldSpecified = value;
            }
        }
        
        public CallCategory callCategory {
            get {
                return this.callCategoryField;
            }
            set {
                this.callCategoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool callCategorySpecified {
            get {
                return this.callCategoryFieldSpecified;
            }
            set {
                this.callCategoryFieldSpecified = value;
            }
        }
        
        public BasicCallType basicCallType {
            get {
                return this.basicCallTypeField;
            }
            set {
                this.basicCallTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string configurableCallType {
            get {
                return this.configurableCallTypeField;
            }
            set {
                this.configurableCallTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string alternateCallIndicator {
            get {
                return this.alternateCallIndicatorField;
            }
            set {
                this.alternateCallIndicatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string virtualOnNetCallType {
            get {
                return this.virtualOnNetCallTypeField;
            }
            set {
                this.virtualOnNetCallTypeField = value;
            }
        }
        
        public System.DateTime time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }
        
        public long startTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
            }
        }
        
        public long answerTime {
            get {
                return this.answerTimeField;
            }
            set {
                this.answerTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool answerTimeSpecified {
            get {
                return this.answerTimeFieldSpecified;
            }
            set {
                this.answerTimeFieldSpecified = value;
            }
        }
        
        public long releaseTime {
            get {
                return this.releaseTimeField;
            }
            set {
                this.releaseTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool releaseTimeSpecified {
            get {
                return this.releaseTimeFieldSpecified;
            }
            set {
                this.releaseTimeFieldSpecified = value;
            }
        }
        
        public long detachedTime {
            get {
                return this.detachedTimeField;
            }
            set {
                this.detachedTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool detachedTimeSpecified {
            get {
                return this.detachedTimeFieldSpecified;
            }
            set {
                this.detachedTimeFieldSpecified = value;
            }
        }
        
        public long detachedAnswerTime {
            get {
                return this.detachedAnswerTimeField;
            }
            set {
                this.detachedAnswerTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool detachedAnswerTimeSpecified {
            get {
                return this.detachedAnswerTimeFieldSpecified;
            }
            set {
                this.detachedAnswerTimeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string outgoingDnis {
            get {
                return this.outgoingDnisField;
            }
            set {
                this.outgoingDnisField = value;
            }
        }
        
        public ServiceInvocationDisposition serviceInvocationDisposition {
            get {
                return this.serviceInvocationDispositionField;
            }
            set {
                this.serviceInvocationDispositionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool serviceInvocationDispositionSpecified {
            get {
                return this.serviceInvocationDispositionFieldSpecified;
            }
            set {
                this.serviceInvocationDispositionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string serviceInvocationDialedNumber {
            get {
                return this.serviceInvocationDialedNumberField;
            }
            set {
                this.serviceInvocationDialedNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string serviceInvocationCalledNumber {
            get {
                return this.serviceInvocationCalledNumberField;
            }
            set {
                this.serviceInvocationCalledNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string serviceInvocationNetworkTranslatedAddress {
            get {
                return this.serviceInvocationNetworkTranslatedAddressField;
            }
            set {
                this.serviceInvocationNetworkTranslatedAddressField = value;
            }
        }
        
        public NetworkType serviceInvocationTypeOfNetwork {
            get {
                return this.serviceInvocationTypeOfNetworkField;
            }
            set {
                this.serviceInvocationTypeOfNetworkField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool serviceInvocationTypeOfNetworkSpecified {
            get {
                return this.serviceInvocationTypeOfNetworkFieldSpecified;
            }
            set {
                this.serviceInvocationTypeOfNetworkFieldSpecified = value;
            }
        }
        
        public CallCategory serviceInvocationCallCategory {
            get {
                return this.serviceInvocationCallCategoryField;
            }
            set {
                this.serviceInvocationCallCategoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool serviceInvocationCallCategorySpecified {
            get {
                return this.serviceInvocationCallCategoryFieldSpecified;
            }
            set {
                this.serviceInvocationCallCategoryFieldSpecified = value;
            }
        }
        
        public ServiceInvocationBasicCallType serviceInvocationBasicCallType {
            get {
                return this.serviceInvocationBasicCallTypeField;
            }
            set {
                this.serviceInvocationBasicCallTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool serviceInvocationBasicCallTypeSpecified {
            get {
                return this.serviceInvocationBasicCallTypeFieldSpecified;
            }
            set {
                this.serviceInvocationBasicCallTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string serviceInvocationConfigurableCallType {
            get {
                return this.serviceInvocationConfigurableCallTypeField;
            }
            set {
                this.serviceInvocationConfigurableCallTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string serviceInvocationAlternateCallIndicator {
            get {
                return this.serviceInvocationAlternateCallIndicatorField;
            }
            set {
                this.serviceInvocationAlternateCallIndicatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string serviceInvocationVirtualOnNetCallType {
            get {
                return this.serviceInvocationVirtualOnNetCallTypeField;
            }
            set {
                this.serviceInvocationVirtualOnNetCallTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string serviceInvocationCalledDirectoryName {
            get {
                return this.serviceInvocationCalledDirectoryNameField;
            }
            set {
                this.serviceInvocationCalledDirectoryNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string serviceInvocationCalledGroupId {
            get {
                return this.serviceInvocationCalledGroupIdField;
            }
            set {
                this.serviceInvocationCalledGroupIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string redirectingNumber {
            get {
                return this.redirectingNumberField;
            }
            set {
                this.redirectingNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string redirectingName {
            get {
                return this.redirectingNameField;
            }
            set {
                this.redirectingNameField = value;
            }
        }
        
        public RedirectingPresentationIndicator redirectingPresentationIndicator {
            get {
                return this.redirectingPresentationIndicatorField;
            }
            set {
                this.redirectingPresentationIndicatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool redirectingPresentationIndicatorSpecified {
            get {
                return this.redirectingPresentationIndicatorFieldSpecified;
            }
            set {
                this.redirectingPresentationIndicatorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string redirectingReason {
            get {
                return this.redirectingReasonField;
            }
            set {
                this.redirectingReasonField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string accountAuthorizationCode {
            get {
                return this.accountAuthorizationCodeField;
            }
            set {
                this.accountAuthorizationCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string callAuthorizationCode {
            get {
                return this.callAuthorizationCodeField;
            }
            set {
                this.callAuthorizationCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string securityClassification {
            get {
                return this.securityClassificationField;
            }
            set {
                this.securityClassificationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string directRouteNumber {
            get {
                return this.directRouteNumberField;
            }
            set {
                this.directRouteNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string routeListNumber {
            get {
                return this.routeListNumberField;
            }
            set {
                this.routeListNumberField = value;
            }
        }
    }
}
