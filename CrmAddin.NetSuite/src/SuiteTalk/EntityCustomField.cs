using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:customization_2024_2.setup.webservices.netsuite.com")]
	public class EntityCustomField {
		public bool appliesToContact { get; set; }
		public bool appliesToCustomer { get; set; }
		public bool appliesToEmployee { get; set; }
		public bool appliesToPartner { get; set; }
		public bool appliesToVendor { get; set; }
	}
}
