using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public class Status {
		[XmlElement("statusDetail")] public StatusDetail[] statusDetail { get; set; }
		[XmlAttribute] public bool isSuccess { get; set; }
	}
}
