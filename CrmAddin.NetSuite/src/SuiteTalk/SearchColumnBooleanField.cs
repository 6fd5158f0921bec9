using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public class SearchColumnBooleanField {
		public bool searchValue { get; set; }
		[XmlIgnore] public bool searchValueSpecified { get; set; }
	}
}
