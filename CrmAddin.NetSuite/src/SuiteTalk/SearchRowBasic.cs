using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public abstract class SearchRowBasic : SearchRow {
	}
}
