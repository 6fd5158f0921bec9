/*
 * Holds the add-in's settings, which are stored as one indented JSON document under the key
 * "config.json". LoadAsync returns defaults when the key is absent. Otherwise it deserializes the
 * document and remembers the storage so that Save can write back to the same place. Event filter
 * defaults are inbound, all scopes and connected calls only.
 */
using CrmAddin.Common.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Aptify
{
    internal class AptifySettings : EventSettings
	{
		internal const int CurrentVersion = 1;

		internal static async Task<AptifySettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				// Storage has a non-public setter that the JSON reader does not fill, so it is set
				// by hand afterwards.
				var p = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<AptifySettings>();
				p.Storage = storage;
				return p;
			}

			// The defaults returned here have no Storage, so calling Save on them throws
			// ArgumentNullException.
			return new AptifySettings();
		}

		public string Instance { get; set; }
		public string UserId { get; set; }
		public string ScreenPopProviderID { get; set; }

		internal IKeyValueStorage Storage { get; private set; }

		internal Task Save() => SaveTo(Storage);

		internal Task SaveTo(IKeyValueStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException(nameof(storage));

			var jsonSerializer = JsonSerializer.CreateDefault();

			// The whole object is written, including the inherited event filter properties; it
			// overwrites any earlier document.
			return storage.SetString("config.json", JObject.FromObject(this, jsonSerializer).ToString(Formatting.Indented));
		}

		/// <summary>
		/// The property starts at CurrentVersion; a value of 0 is left out of the written JSON.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public int Version { get; set; } = CurrentVersion;

		public override string Direction { get; set; } = "Inbound";
		public override string Scope { get; set; } = "All";
		/// <summary>
		/// By default only calls of the "Connected" type pass the event filter.
		/// </summary>
		public override string[] CallTypes { get; set; } = new string[] { "Connected" };

	}
}
