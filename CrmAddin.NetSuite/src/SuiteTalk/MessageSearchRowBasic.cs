using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:common_2024_2.platform.webservices.netsuite.com")]
	public class MessageSearchRowBasic : SearchRowBasic {
		[XmlElement("internalId")] public SearchColumnSelectField[] internalId { get; set; }
		[XmlElement("messageDate")] public SearchColumnDateField[] messageDate { get; set; }
		[XmlElement("authorEmail")] public SearchColumnStringField[] authorEmail { get; set; }
		[XmlElement("recipientEmail")] public SearchColumnStringField[] recipientEmail { get; set; }
		[XmlElement("subject")] public SearchColumnStringField[] subject { get; set; }
		[XmlElement("messageType")] public SearchColumnEnumSelectField[] messageType { get; set; }
		[XmlElement("isIncoming")] public SearchColumnBooleanField[] isIncoming { get; set; }
		[XmlElement("message")] public SearchColumnStringField[] message { get; set; }
	}
}
