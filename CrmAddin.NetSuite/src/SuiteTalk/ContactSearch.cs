using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:relationships_2024_2.lists.webservices.netsuite.com")]
	public class ContactSearch : SearchRecord {
		public CustomerSearchBasic parentCustomerJoin { get; set; }
		public PartnerSearchBasic parentPartnerJoin { get; set; }
		public VendorSearchBasic parentVendorJoin { get; set; }
		public ContactSearchBasic basic { get; set; }
	}
}
