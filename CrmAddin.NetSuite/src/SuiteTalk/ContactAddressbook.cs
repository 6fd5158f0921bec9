using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:relationships_2024_2.lists.webservices.netsuite.com")]
	public class ContactAddressbook {
		public Address addressbookAddress { get; set; }
	}
}
