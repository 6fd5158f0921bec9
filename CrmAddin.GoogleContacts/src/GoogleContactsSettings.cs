/*
 * Persists the add-in's settings as one JSON document under the "config.json" key of a key-value
 * storage. LoadAsync parses that document when it exists or starts with empty settings, and in
 * both cases attaches the storage so that later Save calls write back to it. GoogleData holds the
 * entries written by the companion data store, which calls Save after every change, so each stored
 * entry rewrites the whole document.
 */
using System;
using System.Threading.Tasks;
using Google.Apis.Util.Store;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.GoogleContacts
{
	internal class GoogleContactsSettings
	{
		public const int CurrentVersion = 1;
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = 1;

		/// <summary>
		/// Not serialized: LoadAsync sets it after deserializing, and while it is null Save returns
		/// a completed task without writing anything.
		/// </summary>
		private IKeyValueStorage _storage;

		[JsonProperty]
		internal DateTime LastCacheUtc { get; set; }
		[JsonProperty]
		internal string NextPeopleSyncToken { get; set; }
		[JsonProperty]
		internal Calendar[] Calendars { get; set; } = new Calendar[0];
		internal GoogleDataStore GoogleDataStore { get; set; }
		[JsonProperty]
		internal JObject GoogleData { get; set; } = new JObject();

		internal static async Task<GoogleContactsSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
				var settings = json.ToObject<GoogleContactsSettings>();
				settings._storage = storage;
				return settings;
			}
			else
			{
				return new GoogleContactsSettings { _storage = storage };
			}
		}

		internal GoogleContactsSettings()
		{
			GoogleDataStore = new GoogleDataStore(this);
		}

		internal GoogleContactsSettings(JObject json)
			: this()
		{
			if (json != null)
			{
			}
		}

		internal Task Save()
		{
			return SaveTo(_storage);
		}

		internal Task SaveTo(IKeyValueStorage storage)
		{
			if (storage == null)
			{
				return Task.CompletedTask;
			}

			var serializer = JsonSerializer.CreateDefault();
			return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString());
		}
	}
}
