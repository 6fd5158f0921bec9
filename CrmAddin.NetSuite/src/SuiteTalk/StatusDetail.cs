using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public class StatusDetail {
		public string code { get; set; }
		[XmlIgnore] public bool codeSpecified { get; set; }
		public string message { get; set; }
		public bool afterSubmitFailed { get; set; }
		[XmlIgnore] public bool afterSubmitFailedSpecified { get; set; }
		[XmlAttribute] public StatusDetailType type { get; set; }
	}
}
