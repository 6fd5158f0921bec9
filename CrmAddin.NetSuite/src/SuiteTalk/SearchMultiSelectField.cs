using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public class SearchMultiSelectField {
		[XmlElement("searchValue")] public RecordRef[] searchValue { get; set; }
		[XmlAttribute] public SearchMultiSelectFieldOperator @operator { get; set; }
		[XmlIgnore] public bool operatorSpecified { get; set; }
	}
}
