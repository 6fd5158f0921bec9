/*
 * Models an Autotask note on a company, optionally tied to a contact, with its action type,
 * assigned resource and time span; null values are omitted from the JSON.
 */
using Newtonsoft.Json;
using System;

namespace CrmAddin.Autotask.Rest
{
	[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
	public class CompanyNote : IEntity
	{
		public long Id { get; set; }

		public int ActionType { get; set; }

		public long AssignedResourceID { get; set; }

		public long CompanyID { get; set; }
		
		public long? ContactID { get; set; }

		public DateTime EndDateTime { get; set; }

		public long? ImpersonatorCreatorResourceID { get; set; }

		public string Name { get; set; }

		public string Note { get; set; }

		public DateTime StartDateTime { get; set; }
	}
}
