/*
 * Describes one call activity for the body of a Calls request. Each property is serialized under
 * the JSON key named in its attribute, even though the properties are internal. WhoId and WhatId
 * go out as objects holding only an id.
 */
using Newtonsoft.Json;

namespace CrmAddin.ZohoCrm
{
	[JsonObject]
	class CallActivity
	{
		[JsonProperty("Who_Id")]
		internal ZohoId WhoId { get; set; }

		[JsonProperty("What_Id")]
		internal ZohoId WhatId { get; set; }

		[JsonProperty]
		internal string Subject { get; set; }

		[JsonProperty("Call_Type")]
		internal string CallType { get; set; }

		[JsonProperty("Call_Start_Time")]
		internal string CallStartTime { get; set; }

		[JsonProperty("Call_Duration_In_Seconds")]
		internal int CallDurationInSeconds { get; set; }

		[JsonProperty("Call_Duration")]
		internal string CallDuration { get; set; }

		[JsonProperty]
		internal string Description { get; set; }

		[JsonProperty(PropertyName = "$se_module")]
		internal string Module { get; set; }
	}
}
