/*
 * Data shapes for the UcOne client. ConnectInfo and ConnectionResult map JSON fields through
 * Newtonsoft attributes. Parameters is a string dictionary built fluently, where each value is its
 * arguments joined by commas.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using IXRIRIX.Common.Logging;

namespace Device.UcOne.Client
{
	public sealed class ConnectInfo
	{
		[JsonProperty("uuid")] public string Uuid { get; set; }
		[JsonProperty("version")] public string Version { get; set; }

		[JsonProperty("localized_strings")]
		public Dictionary<string, Dictionary<string, string>> LocalizedStrings =
			new Dictionary<string, Dictionary<string, string>>();
	}

	public sealed class ConnectionResult
	{
		[JsonProperty("session_id")] public string SessionId { get; set; }
	}

	public class Parameters : Dictionary<string, string>
	{
		public static Parameters BeginAdd(string key, params string[] value)
		{
			return new Parameters().ThenAdd(key, value);
		}
		
		/// <summary>
		/// Dictionary.Add throws on a repeated key, so each key can be added only once. For
		/// example, BeginAdd("events", "A", "B") stores "A,B".
		/// </summary>
		public Parameters ThenAdd(string key, params string[] value)
		{
			Add(key,string.Join(",", value));
			return this;
		}

	}
	
}
