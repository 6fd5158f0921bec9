using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:common_2024_2.platform.webservices.netsuite.com")]
	public class FileSearchRowBasic : SearchRowBasic {
		[XmlElement("fileType")] public SearchColumnEnumSelectField[] fileType { get; set; }
		[XmlElement("internalId")] public SearchColumnSelectField[] internalId { get; set; }
		[XmlElement("url")] public SearchColumnStringField[] url { get; set; }
	}
}
