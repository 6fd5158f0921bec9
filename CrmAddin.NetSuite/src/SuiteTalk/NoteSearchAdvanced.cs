using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:communication_2024_2.general.webservices.netsuite.com")]
	public class NoteSearchAdvanced : SearchRecord {
		public NoteSearch criteria { get; set; }
		public NoteSearchRow columns { get; set; }
	}
}
