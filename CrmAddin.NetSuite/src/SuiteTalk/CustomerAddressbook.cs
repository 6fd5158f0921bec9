using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[DebuggerStepThrough]
	[XmlType(Namespace = "urn:relationships_2024_2.lists.webservices.netsuite.com")]
	public class CustomerAddressbook {
		private bool defaultShippingField;

		private bool defaultShippingFieldSpecified;

		private bool defaultBillingField;

		private bool defaultBillingFieldSpecified;

		private bool isResidentialField;

		private bool isResidentialFieldSpecified;

		private string labelField;

		private Address addressbookAddressField;

		private string internalIdField;

		[XmlElement]
		public bool defaultShipping {
			get {
				return defaultShippingField;
			}
			set {
				defaultShippingField = value;
			}
		}

		[XmlIgnore]
		public bool defaultShippingSpecified {
			get {
				return defaultShippingFieldSpecified;
			}
			set {
				defaultShippingFieldSpecified = value;
			}
		}

		[XmlElement]
		public bool defaultBilling {
			get {
				return defaultBillingField;
			}
			set {
				defaultBillingField = value;
			}
		}

		[XmlIgnore]
		public bool defaultBillingSpecified {
			get {
				return defaultBillingFieldSpecified;
			}
			set {
				defaultBillingFieldSpecified = value;
			}
		}

		[XmlElement]
		public bool isResidential {
			get {
				return isResidentialField;
			}
			set {
				isResidentialField = value;
			}
		}

		[XmlIgnore]
		public bool isResidentialSpecified {
			get {
				return isResidentialFieldSpecified;
			}
			set {
				isResidentialFieldSpecified = value;
			}
		}

		[XmlElement]
		public string label {
			get {
				return labelField;
			}
			set {
				labelField = value;
			}
		}

		[XmlElement]
		public Address addressbookAddress {
			get {
				return addressbookAddressField;
			}
			set {
				addressbookAddressField = value;
			}
		}

		[XmlElement]
		public string internalId {
			get {
				return internalIdField;
			}
			set {
				internalIdField = value;
			}
		}
	}
}
