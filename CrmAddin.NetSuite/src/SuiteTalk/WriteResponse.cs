using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:messages_2024_2.platform.webservices.netsuite.com")]
	public class WriteResponse {
		[XmlElement(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")] public Status status { get; set; }
		public BaseRef baseRef { get; set; }
	}
}
