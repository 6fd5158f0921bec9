/*
 * Holds a calendar's id, enabled flag and name for Json.NET.
 */
using Newtonsoft.Json;

namespace CrmAddin.GoogleContacts
{
	internal class Calendar
	{
		/// <summary>
		/// Json.NET skips internal members unless they carry JsonProperty.
		/// </summary>
		[JsonProperty]
		internal string Id { get; set; }
		[JsonProperty]
		internal bool Enabled { get; set; }
		[JsonProperty]
		internal string Name { get; set; }
	}
}
