/*
 * Holds the values for a new CRToDo record and writes them as its XML body. Each linked record
 * (contact, company, employee, status, activity type and owner) becomes a nested element that
 * carries only an id attribute. Any link whose id is null or empty is left out. Text fields are
 * always written, as empty elements when null.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace CrmAddin.Carerix.Api
{
	public class CRToDoEntity
	{
		public string Notes { get; set; }
		public string Subject { get; set; }
		public DateTime Deadline { get; set; }
		public DateTime StartTime { get; set; }
		public string TodoTypeKey { get; } = "4"; // ActivityType:PhoneCall aka "phone_call"
		public string ToContact { get; set; } // User aka candidate|consultant|company contact
		public string ToCompany { get; set; } // Company
		public string ToEmployee { get; set; } // Employee
		public string ToStatusNode { get; set; } // PhoneCallStatus{Planned, ...}
		public string ToActivityTypeNode { get; set; } // PhoneCallType{Outgoing, ...}
		public string Owner { get; set; } // User: the person who logged the database entry

		internal string Serialize()
		{
			var xml = new XDocument();
			xml.Add(new XElement("CRToDo"));
			var xmlRoot = xml.Root;
			xmlRoot.Add(new XElement("notes", Notes));
			xmlRoot.Add(new XElement("subject", Subject));
			// Only the date part is sent, so the deadline time is always 00:00:00, while StartTime
			// keeps its full time. Neither value is converted between time zones.
			xmlRoot.Add(new XElement("deadline", Deadline.Date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
			xmlRoot.Add(new XElement("startTime", StartTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
			xmlRoot.Add(new XElement("todoTypeKey", TodoTypeKey));
			if(!string.IsNullOrEmpty(ToContact))
				xmlRoot.Add(new XElement("toContact", new XElement("CRUser", new XAttribute("id", ToContact))));
			if(!string.IsNullOrEmpty(ToCompany))
				xmlRoot.Add(new XElement("toCompany", new XElement("CRCompany", new XAttribute("id", ToCompany))));
			if(!string.IsNullOrEmpty(ToEmployee))
				xmlRoot.Add(new XElement("toEmployee", new XElement("CREmployee", new XAttribute("id", ToEmployee))));
			if(!string.IsNullOrEmpty(ToStatusNode))
				xmlRoot.Add(new XElement("toStatusNode", new XElement("CRDataNode", new XAttribute("id", ToStatusNode))));
			if(!string.IsNullOrEmpty(ToActivityTypeNode))
				xmlRoot.Add(new XElement("toActivityTypeNode", new XElement("CRDataNode", new XAttribute("id", ToActivityTypeNode))));
			if(!string.IsNullOrEmpty(Owner))
				xmlRoot.Add(new XElement("owner", new XElement("CRUser", new XAttribute("id", Owner))));
			return xmlRoot.ToString();
		}
	}
}
