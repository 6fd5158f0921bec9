using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlInclude(typeof(SearchStringCustomField))]
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public abstract class SearchCustomField {
		[XmlAttribute] public string internalId { get; set; }
	}
}
