using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:scheduling_2024_2.activities.webservices.netsuite.com")]
	public class CalendarEventSearchRow : SearchRow {
		public CalendarEventSearchRowBasic basic { get; set; }
	}
}
