using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:sales_2024_2.transactions.webservices.netsuite.com")]
	public class OpportunitySearchAdvanced : SearchRecord {
		public OpportunitySearch criteria { get; set; }
		public OpportunitySearchRow columns { get; set; }
	}
}
