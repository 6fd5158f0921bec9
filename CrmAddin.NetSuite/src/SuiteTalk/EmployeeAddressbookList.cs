using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:employees_2024_2.lists.webservices.netsuite.com")]
	public class EmployeeAddressbookList {
		[XmlElement("addressbook")] public EmployeeAddressbook[] addressbook { get; set; }
	}
}
