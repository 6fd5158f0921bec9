using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:communication_2024_2.general.webservices.netsuite.com")]
	public class MessageSearchRow : SearchRow {
		public MessageSearchRowBasic basic { get; set; }
	}
}
