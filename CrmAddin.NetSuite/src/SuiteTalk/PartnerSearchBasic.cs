using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:common_2024_2.platform.webservices.netsuite.com")]
	public class PartnerSearchBasic : SearchRecordBasic {
		public SearchStringField phone { get; set; }
		public SearchStringField email { get; set; }
		public SearchStringField comments { get; set; }
		public SearchStringField address { get; set; }
		public SearchStringField firstName { get; set; }
		public SearchStringField lastName { get; set; }
		public SearchStringField entityId { get; set; }
		public SearchStringField URL { get; set; }
		[XmlArrayItem("customField", IsNullable = false)] public SearchCustomField[] customFieldList { get; set; }
		public SearchLongField internalIdNumber { get; set; }
	}
}
