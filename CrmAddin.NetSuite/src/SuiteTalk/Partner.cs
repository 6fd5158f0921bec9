using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:relationships_2024_2.lists.webservices.netsuite.com")]
	public class Partner : Record {
		public PartnerAddressbookList addressbookList { get; set; }
		public RecordRef subsidiary { get; set; }
		public bool isPerson { get; set; }
		public string comments { get; set; }
		public string companyName { get; set; }
		[XmlArrayItem("customField", IsNullable = false)] public CustomFieldRef[] customFieldList { get; set; }
		public string email { get; set; }
		public string firstName { get; set; }
		public string homePhone { get; set; }
		[XmlAttribute] public string internalId { get; set; }
		public RecordRef image { get; set; }
		public string lastName { get; set; }
		public string phone { get; set; }
		public string salutation { get; set; }
		public string title { get; set; }
	}
}
