using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:common_2024_2.platform.webservices.netsuite.com")]
	public class NoteSearchRowBasic : SearchRowBasic {
		[XmlElement("title")] public SearchColumnStringField[] title { get; set; }
		[XmlElement("note")] public SearchColumnStringField[] note { get; set; }
		[XmlElement("internalId")] public SearchColumnSelectField[] internalId { get; set; }
		[XmlElement("noteDate")] public SearchColumnDateField[] noteDate { get; set; }
		[XmlElement("noteType")] public SearchColumnStringField[] noteType { get; set; }
	}
}
