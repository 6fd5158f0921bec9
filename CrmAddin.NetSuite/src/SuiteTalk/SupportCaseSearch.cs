using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:support_2024_2.lists.webservices.netsuite.com")]
	public class SupportCaseSearch : SearchRecord {
		public ContactSearchBasic contactJoin { get; set; }
		public CustomerSearchBasic customerJoin { get; set; }
		public EmployeeSearchBasic employeeJoin { get; set; }
		public SupportCaseSearchBasic basic { get; set; }
	}
}
