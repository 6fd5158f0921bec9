/*
 * Models a call record with snake_case JSON names, turns it into URL-encoded form content and
 * compares calls by value. Serialization drops null strings and false Disconnected or Received
 * flags, so the form carries only the fields that are set.
 */
namespace CrmAddin.Selnotor.Api
{
	using System;
	using System.Net.Http;
	using Newtonsoft.Json;

	/// <summary>
	/// Selnotor Call object.
	/// </summary>
	[JsonObject(
		NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy),
		ItemNullValueHandling = NullValueHandling.Ignore)]
	public class SelnotorCall
	{
		public bool ActiveCall { get; set; }

		public string Dial { get; set; }

		public string Phone { get; set; }

		public string DateFrom { get; set; }

		public string TimeFrom { get; set; }

		/// <summary>
		/// Disconnected and Received are left out of serialized output while false, unlike
		/// ActiveCall, which is always written.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public bool Disconnected { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public bool Received { get; set; }

		public string DateTo { get; set; }

		public string TimeTo { get; set; }

		internal FormUrlEncodedContent AsFormUrlEncodedContent()
		{
			// Going through JObject applies the same snake_case names and skip rules, so form keys
			// match the JSON names, for example DateFrom becomes date_from.
			var content = Newtonsoft.Json.Linq.JObject.FromObject(this);
			var values = new System.Collections.Generic.Dictionary<string, string>();

			foreach (var c in content.Properties())
			{
				values[c.Name] = c.Value.ToString();
			}

			return new FormUrlEncodedContent(values);
		}

		#region Equality-implementation

		public override bool Equals(object obj)
		{
			if (!(obj is SelnotorCall call))
			{
				return false;
			}

			return
				call.ActiveCall == ActiveCall &&
				call.Dial == Dial &&
				call.Phone == Phone &&
				call.DateFrom == DateFrom &&
				call.TimeFrom == TimeFrom &&
				call.Disconnected == Disconnected &&
				call.Received == Received &&
				call.DateTo == DateTo &&
				call.TimeTo == TimeTo;
		}

		public static bool operator ==(SelnotorCall call1, SelnotorCall call2)
		{
			// When call1 is null, the result is true only if call2 is null too; otherwise Equals
			// decides, and it returns false for a null call2.
			return call1?.Equals(call2) ?? call2 is null;
		}

		public static bool operator !=(SelnotorCall call1, SelnotorCall call2)
		{
			return !(call1 == call2);
		}

		public override int GetHashCode()
		{
			// Hashes the same nine fields that Equals compares, so equal calls get equal hash
			// codes.
			return (
				ActiveCall,
				Dial,
				Phone,
				DateFrom,
				TimeFrom,
				Disconnected,
				Received,
				(DateTo, TimeTo))
				.GetHashCode();
		}
		#endregion Equality-implementation
	}
}
