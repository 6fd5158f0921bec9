using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public class SearchStringCustomField : SearchCustomField {
		public string searchValue { get; set; }
		[XmlAttribute] public SearchStringFieldOperator @operator { get; set; }
		[XmlIgnore] public bool operatorSpecified { get; set; }
	}
}
