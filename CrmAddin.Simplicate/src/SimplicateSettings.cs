/*
 * Holds the add-in's connection, record type and cache settings and stores them as indented JSON
 * under the key config.json. LoadAsync remembers the storage it read from, so Save can write back
 * there later. A storage without that key gives default settings bound to it. MaxLimit caps each
 * list page.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Simplicate
{
	internal class SimplicateSettings
	{
		internal const int CurrentVersion = 1;

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;

		public string ApiKey { get; set; }
		public string ApiSecret { get; set; }
		public string Url { get; set; }

		public string[] EnabledRecordTypeNames { get; set; } = SimplicateAddin.SupportedRecordTypeNames;
		public bool IncludeInactive { get; set; }
		public DateTime LastCacheResetUtc { get; set; }
		public DateTime LastCacheUtc { get; set; }

		internal IKeyValueStorage Storage { get; private set; }

		internal const int MaxLimit = 100;

		internal static async Task<SimplicateSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (!await storage.HasKey("config.json").ConfigureAwait(false))
				return new SimplicateSettings { Storage = storage };

			var json = await storage.GetString("config.json").ConfigureAwait(false);
			// Properties missing from the stored JSON keep their initializer values, for example
			// EnabledRecordTypeNames.
			var settings = JObject.Parse(json).ToObject<SimplicateSettings>();

			// save the storage for later, should we want to save again
			settings.Storage = storage;
			return settings;
		}

		/// <summary>
		/// Storage is set only by LoadAsync, so settings created otherwise make SaveTo throw
		/// ArgumentNullException.
		/// </summary>
		internal Task Save()
		{
			return SaveTo(Storage);
		}

		internal Task SaveTo(IKeyValueStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException(nameof(storage));

			var serializer = JsonSerializer.CreateDefault();
			var obj = JObject.FromObject(this, serializer);
			return storage.SetString("config.json", obj.ToString(Formatting.Indented));
		}
	}
}
