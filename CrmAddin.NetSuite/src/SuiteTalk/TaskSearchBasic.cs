using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:common_2024_2.platform.webservices.netsuite.com")]
	public class TaskSearchBasic : SearchRecordBasic {
		public SearchMultiSelectField contact { get; set; }
		public SearchMultiSelectField company { get; set; }
	}
}
