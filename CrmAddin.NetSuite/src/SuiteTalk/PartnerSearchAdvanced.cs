using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:relationships_2024_2.lists.webservices.netsuite.com")]
	public class PartnerSearchAdvanced : SearchRecord {
		public PartnerSearch criteria { get; set; }
		public PartnerSearchRow columns { get; set; }
	}
}
