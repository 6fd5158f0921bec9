using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlInclude(typeof(StringCustomFieldRef))]
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public abstract class CustomFieldRef {
		[XmlAttribute] public string internalId { get; set; }
	}
}
