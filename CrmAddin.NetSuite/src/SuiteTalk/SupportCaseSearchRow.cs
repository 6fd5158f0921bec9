using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:support_2024_2.lists.webservices.netsuite.com")]
	public class SupportCaseSearchRow : SearchRow {
		public SupportCaseSearchRowBasic basic { get; set; }
	}
}
