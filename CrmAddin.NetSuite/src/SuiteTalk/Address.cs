using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:common_2024_2.platform.webservices.netsuite.com")]
	public class Address {
		public string addr1 { get; set; }
		public string city { get; set; }
		public string state { get; set; }
		public string zip { get; set; }
	}
}
