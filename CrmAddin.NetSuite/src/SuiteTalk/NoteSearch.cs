using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:communication_2024_2.general.webservices.netsuite.com")]
	public class NoteSearch : SearchRecord {
		public ContactSearchBasic contactJoin { get; set; }
		public CustomerSearchBasic customerJoin { get; set; }
		public EmployeeSearchBasic employeeJoin { get; set; }
		public PartnerSearchBasic partnerJoin { get; set; }
		public VendorSearchBasic vendorJoin { get; set; }
		public NoteSearchBasic basic { get; set; }
	}
}
