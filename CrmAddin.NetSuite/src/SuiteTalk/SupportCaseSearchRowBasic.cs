using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:common_2024_2.platform.webservices.netsuite.com")]
	public class SupportCaseSearchRowBasic : SearchRowBasic {
		[XmlElement("internalId")] public SearchColumnSelectField[] internalId { get; set; }
		[XmlElement("startDate")] public SearchColumnDateField[] startDate { get; set; }
		[XmlElement("title")] public SearchColumnStringField[] title { get; set; }
		[XmlElement("caseNumber")] public SearchColumnStringField[] caseNumber { get; set; }
		[XmlElement("endDate")] public SearchColumnDateField[] endDate { get; set; }
		[XmlElement("inboundEmail")] public SearchColumnStringField[] inboundEmail { get; set; }
	}
}
