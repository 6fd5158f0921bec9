using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public class RecordRef : BaseRef {
		[XmlAttribute] public string internalId { get; set; }
		[XmlAttribute] public string externalId { get; set; }
		[XmlAttribute] public RecordType type { get; set; }
		[XmlIgnore] public bool typeSpecified { get; set; }
		public string name { get; set; }
	}
}
