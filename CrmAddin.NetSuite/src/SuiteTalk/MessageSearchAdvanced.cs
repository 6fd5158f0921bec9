using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:communication_2024_2.general.webservices.netsuite.com")]
	public class MessageSearchAdvanced : SearchRecord {
		public MessageSearch criteria { get; set; }
		public MessageSearchRow columns { get; set; }
	}
}
