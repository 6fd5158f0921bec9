/*
 * Properties of a call engagement, mapped by the snake_case naming strategy, so HsCallTitle reads
 * and writes hs_call_title and HubspotOwnerId reads and writes hubspot_owner_id.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api.Types
{
	// https://developers.hubspot.com/docs/api/crm/engagements-legacy/calls#properties
	[JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
	public class CallProperties
	{
		/// <summary>
		/// Non-nullable, so a missing hs_timestamp leaves DateTime's default value rather than
		/// null.
		/// </summary>
		public DateTime HsTimestamp { get; set; }
		public string? HsCallTitle { get; set; }
		public string? HubspotOwnerId { get; set; }
		public string? HsCallBody { get; set; }
		public string? HsCallDuration { get; set; }
		public string? HsCallFromNumber { get; set; }
		public string? HsCallToNumber { get; set; }
		public string? HsCallStatus { get; set; }
		public string? HsCallDirection { get; set; }
		public string? HsCallDisposition { get; set; }
	}
}
