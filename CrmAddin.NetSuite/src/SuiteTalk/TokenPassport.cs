using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public class TokenPassport {
		public string account { get; set; }
		public string consumerKey { get; set; }
		public string token { get; set; }
		public string nonce { get; set; }
		public long timestamp { get; set; }
		public TokenPassportSignature signature { get; set; }
	}
}
