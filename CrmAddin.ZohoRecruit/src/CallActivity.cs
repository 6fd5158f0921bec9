/*
 * Shapes a call activity as a JSON object for Newtonsoft.Json, which reads and writes these
 * internal properties because each carries JsonProperty, under the key names given there.
 */
using Newtonsoft.Json;

namespace CrmAddin.ZohoRecruit
{
	[JsonObject]
	internal class CallActivity
	{
		public CallActivity()
		{
		}

		/// <summary>
		/// Nullable, so an unset id is written as null rather than zero.
		/// </summary>
		[JsonProperty("Who_Id")]
		internal long? WhoId { get; set; }

		[JsonProperty("What_Id")]
		internal long? WhatId { get; set; }

		[JsonProperty]
		internal string Subject { get; set; }

		[JsonProperty("Call_Type")]
		internal string CallType { get; set; }

		[JsonProperty("Call_Start_Time")]
		internal string CallStartTime { get; set; }

		/// <summary>
		/// Not nullable, so it defaults to 0 and is always written.
		/// </summary>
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
