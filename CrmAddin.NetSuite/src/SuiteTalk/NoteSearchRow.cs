using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:communication_2024_2.general.webservices.netsuite.com")]
	public class NoteSearchRow : SearchRow {
		public NoteSearchRowBasic basic { get; set; }
	}
}
