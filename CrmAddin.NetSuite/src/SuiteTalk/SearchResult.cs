using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public class SearchResult {
		[XmlElement(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")] public Status status { get; set; }
		[XmlArrayItem("searchRow", IsNullable = false)] public SearchRow[] searchRowList { get; set; }
	}
}
