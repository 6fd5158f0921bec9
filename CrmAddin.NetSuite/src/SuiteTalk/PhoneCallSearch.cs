using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:scheduling_2024_2.activities.webservices.netsuite.com")]
	public class PhoneCallSearch : SearchRecord {
		public PhoneCallSearchBasic basic { get; set; }
	}
}
