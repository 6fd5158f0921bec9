using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:support_2024_2.lists.webservices.netsuite.com")]
	public class SupportCaseSearchAdvanced : SearchRecord {
		public SupportCaseSearch criteria { get; set; }
		public SupportCaseSearchRow columns { get; set; }
	}
}
