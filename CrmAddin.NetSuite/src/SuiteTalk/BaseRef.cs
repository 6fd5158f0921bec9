using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlInclude(typeof(RecordRef))]
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public abstract class BaseRef {
	}
}
