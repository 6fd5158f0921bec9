/*
 * Stores the add-in's settings as JSON under a single storage key and reads them back. LoadAsync
 * attaches the storage it read from, so Save can write back there. Settings created new carry no
 * storage, so Save on them throws, while SaveTo takes an explicit target. APIBase picks the test
 * or live endpoint from TestMode.
 */
namespace CrmAddin.Surefire
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System;
	using System.Linq;
	using System.Threading.Tasks;
	using IXRIRIX.Common.CrmAddin;
	using IXRIRIX.Common.Storage;

	internal class SurefireSettings
	{
		public const int CurrentVersion = 1;

		private const string SettingsFileName = "config.json";

		private IKeyValueStorage _storage;

		[JsonProperty()]
		public string TenantId { get; set; }

		[JsonProperty()]
		public string ApiKey { get; set; }

		[JsonProperty()]
		public bool TestMode { get; set; }

		public string APIBase
		{
			get
			{
				if (this.TestMode) { return "https://crm-test.example/Galnotec/"; }
				else { return "https://crm-live.example/Galnotec/"; }
			}
		}

		/// <summary>
		/// A freshly built object starts at CurrentVersion, so only stored settings can be older
		/// and trigger the upgrade in SurefireAddin.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;

		/// <summary>
		/// Defaults to every supported type's plural name when the settings are created new.
		/// </summary>
		public string[] EnabledEntityTypeNames { get; set; } = SurefireAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();

		internal SurefireSettings()
		{ }

		internal static async Task<SurefireSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey(SettingsFileName).ConfigureAwait(false))
			{
				var json = await storage.GetString(SettingsFileName).ConfigureAwait(false);
				var settings = JObject.Parse(json).ToObject<SurefireSettings>();
				// The storage field is private and set only here, so it is not part of the saved
				// JSON and has to be reattached after each read.
				settings._storage = storage;

				return settings;
			}

			return new SurefireSettings();
		}

		internal Task Save()
		{
			return this.SaveTo(this._storage);
		}

		internal Task SaveTo(IKeyValueStorage storage)
		{
			if (storage == null)
			{
				throw new ArgumentNullException(nameof(storage));
			}

			var serializer = JsonSerializer.CreateDefault();

			// The whole object is serialized and overwrites the single settings key each time.
			return storage.SetString(
				SettingsFileName,
				JObject.FromObject(this, serializer).ToString());
		}
	}
}
