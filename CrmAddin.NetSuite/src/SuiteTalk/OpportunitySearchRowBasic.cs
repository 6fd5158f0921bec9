using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:common_2024_2.platform.webservices.netsuite.com")]
	public class OpportunitySearchRowBasic : SearchRowBasic {
		[XmlElement("expectedCloseDate")] public SearchColumnDateField[] expectedCloseDate { get; set; }
		[XmlElement("internalId")] public SearchColumnSelectField[] internalId { get; set; }
		[XmlElement("memo")] public SearchColumnStringField[] memo { get; set; }
		[XmlElement("title")] public SearchColumnStringField[] title { get; set; }
	}
}
