using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:scheduling_2024_2.activities.webservices.netsuite.com")]
	public class TaskSearchAdvanced : SearchRecord {
		public TaskSearch criteria { get; set; }
		public TaskSearchRow columns { get; set; }
	}
}
