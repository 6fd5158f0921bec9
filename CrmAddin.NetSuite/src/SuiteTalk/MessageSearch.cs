using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:communication_2024_2.general.webservices.netsuite.com")]
	public class MessageSearch : SearchRecord {
		public ContactSearchBasic contactJoin { get; set; }
		public CustomerSearchBasic customerJoin { get; set; }
		public EmployeeSearchBasic employeeJoin { get; set; }
		public PartnerSearchBasic partnerJoin { get; set; }
		public VendorSearchBasic vendorJoin { get; set; }
		public MessageSearchBasic basic { get; set; }
	}
}
