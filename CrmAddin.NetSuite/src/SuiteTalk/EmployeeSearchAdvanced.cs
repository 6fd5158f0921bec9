using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:employees_2024_2.lists.webservices.netsuite.com")]
	public class EmployeeSearchAdvanced : SearchRecord {
		public EmployeeSearch criteria { get; set; }
		public EmployeeSearchRow columns { get; set; }
	}
}
