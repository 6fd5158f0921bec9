/*
 * Holds the persisted add-in configuration, stored as indented JSON under the key "config.json".
 * LoadAsync returns defaults when the key is absent. Only a loaded instance remembers its Storage,
 * so Save works only after a successful LoadAsync.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Halo
{
	class HaloSettings
	{
		public const int CurrentVersion = 1;

		internal static async Task<HaloSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false))
					.ToObject<HaloSettings>();
				settings.Storage = storage;
				return settings;
			}
			else
			{
				return new HaloSettings();
			}
		}

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;

		public string AuthServer { get; set; }

		public string Tenant { get; set; }

		public string ClientId { get; set; }

		public string ResourceServer { get; set; }

		public string Tokens { get; set; }

		/// <summary>
		/// Keeps the full supported list when the stored JSON omits this property.
		/// </summary>
		public string[] EnabledRecordTypeNames { get; set; } = HaloAddinBase.SupportedRecordTypeNames;

		public bool GetAllData { get; set; }

		/// <summary>
		/// Internal, so the default serializer leaves it out of the JSON.
		/// </summary>
		internal IKeyValueStorage Storage { get; private set; }

		internal Task Save()
		{
			return SaveTo(this.Storage);
		}

		internal Task SaveTo(IKeyValueStorage storage)
		{
			// A default-constructed instance has no Storage, so calling Save on it reaches this
			// throw.
			if (storage == null) throw new System.ArgumentNullException(nameof(storage));

			var json = JsonSerializer.CreateDefault();
			return storage.SetString("config.json", JObject.FromObject(this, json).ToString(Formatting.Indented));
		}
	}
}
