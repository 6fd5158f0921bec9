using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:relationships_2024_2.lists.webservices.netsuite.com")]
	public class ContactSearchRow : SearchRow {
		public CustomerSearchRowBasic parentCustomerJoin { get; set; }
		public PartnerSearchRowBasic parentPartnerJoin { get; set; }
		public VendorSearchRowBasic parentVendorJoin { get; set; }
		public JobSearchRowBasic parentJobJoin { get; set; }
		public ContactSearchRowBasic basic { get; set; }
	}
}
