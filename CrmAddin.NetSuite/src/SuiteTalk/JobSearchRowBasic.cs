using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:common_2024_2.platform.webservices.netsuite.com")]
	public class JobSearchRowBasic : SearchRowBasic {
		[XmlElement("companyName")] public SearchColumnStringField[] companyName { get; set; }
	}
}
