using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[DebuggerStepThrough]
	[XmlType(Namespace = "urn:relationships_2024_2.lists.webservices.netsuite.com")]
	public class CustomerAddressbookList {
		private CustomerAddressbook[] addressbookField;

		private bool replaceAllField;

		public CustomerAddressbookList() {
			replaceAllField = true;
		}

		[XmlElement("addressbook")]
		public CustomerAddressbook[] addressbook {
			get {
				return addressbookField;
			}
			set {
				addressbookField = value;
			}
		}

		[XmlAttribute]
		[DefaultValue(true)]
		public bool replaceAll {
			get {
				return replaceAllField;
			}
			set {
				replaceAllField = value;
			}
		}
	}
}
