using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:relationships_2024_2.lists.webservices.netsuite.com")]
	public class ContactSearchAdvanced : SearchRecord {
		public ContactSearch criteria { get; set; }
		public ContactSearchRow columns { get; set; }
	}
}
