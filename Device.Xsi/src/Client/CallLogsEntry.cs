using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Device.Xsi.Client
{
    using System.Xml;
    using System.Xml.Schema;
    using System;
    using System.Web;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Device;
    using IXRIRIX.Common.Device.Features;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Contacts;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
    public class CallLogsEntry {

        private const string Unavailable = "Unavailable";
        private const string Private = "Private";

        private int countryCodeField;
        
        private bool countryCodeFieldSpecified;

        private string phoneNumberField;

        private string nameField;

        private System.DateTime timeField;

        private string callLogIdField;
        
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
        public string phoneNumber {
            get {
                return this.phoneNumberField;
            }
            set {
                this.phoneNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string callLogId {
            get {
                return this.callLogIdField;
            }
            set {
                this.callLogIdField = value;
            }
        }

        public CallHistoryItem ToCallHistoryItem(ICallHistoryFeature parent, CallLogsCollectionType ct, Contact ownContact, Func<string, string, Contact> contactFactory) {
            var direction = ct == CallLogsCollectionType.Placed ? CallDirection.Outgoing : CallDirection.Incoming;
            var outgoing = direction == CallDirection.Outgoing;
            var displayName = HttpUtility.HtmlDecode(name.Trim().Equals(Unavailable, StringComparison.OrdinalIgnoreCase) ? null : name).FixBrokenChars();
            phoneNumber = phoneNumber.Equals(Private, StringComparison.OrdinalIgnoreCase) ? null : phoneNumber;
            var phoneContact = contactFactory(phoneNumber, displayName);
            return new CallHistoryItem(parent, callLogId) {
                Direction = direction,
                StartTimeUtc = time.ToUniversalTime(),
                IsAnswered = ct != CallLogsCollectionType.Missed,
                CallerContact = outgoing ? ownContact : phoneContact,
                CalledContact = outgoing ? phoneContact : ownContact
            };
        }
    }
}
