using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public class SearchLongField {
		public long searchValue { get; set; }
		[XmlIgnore] public bool searchValueSpecified { get; set; }
		[XmlAttribute] public SearchLongFieldOperator @operator { get; set; }
		[XmlIgnore] public bool operatorSpecified { get; set; }
	}
}
