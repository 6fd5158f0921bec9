using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:common_2024_2.platform.webservices.netsuite.com")]
	public class TaskSearchRowBasic : SearchRowBasic {
		[XmlElement("title")] public SearchColumnStringField[] title { get; set; }
		[XmlElement("message")] public SearchColumnStringField[] message { get; set; }
		[XmlElement("startDate")] public SearchColumnDateField[] startDate { get; set; }
		[XmlElement("internalId")] public SearchColumnSelectField[] internalId { get; set; }
	}
}
