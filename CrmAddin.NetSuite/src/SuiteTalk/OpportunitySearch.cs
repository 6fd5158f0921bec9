using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:sales_2024_2.transactions.webservices.netsuite.com")]
	public class OpportunitySearch : SearchRecord {
		public CustomerSearchBasic customerJoin { get; set; }
		public PartnerSearchBasic partnerJoin { get; set; }
		public OpportunitySearchBasic basic { get; set; }
	}
}
