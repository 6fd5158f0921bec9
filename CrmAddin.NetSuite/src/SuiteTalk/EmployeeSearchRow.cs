using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:employees_2024_2.lists.webservices.netsuite.com")]
	public class EmployeeSearchRow : SearchRow {
		public FileSearchRowBasic fileJoin { get; set; }
		public EmployeeSearchRowBasic basic { get; set; }
	}
}
