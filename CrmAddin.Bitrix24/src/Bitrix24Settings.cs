/*
 * Persisted Bitrix24 connection settings. LoadAsync reads them as JSON from a key-value store and
 * remembers that store, Save writes them back there, and SaveTo writes them to any given store.
 * BaseURL derives the REST root from Domain.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;
using CrmAddin.Bitrix24.Api;
using Newtonsoft.Json.Converters;

namespace CrmAddin.Bitrix24 {
	class Bitrix24Settings {
		public static readonly int CurrentVersion = 1;

		const string ConfigKey = "config.json";

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;

		/// <summary>
		/// By default every supported entity type is enabled, listed by plural name.
		/// </summary>
		public string[] EnabledEntityTypeNames { get; set; } = Bitrix24Addin.SupportedEntityTypes.Select(dt => dt.PluralName).ToArray();

		[JsonProperty]
		public string Domain { get; set; } = "";

		public string BaseURL {
			get {
				var url = Domain;
				if (url.IndexOf("://", StringComparison.Ordinal) == -1)
					url = $"https://{url}";
				if (url.EndsWith("/", StringComparison.InvariantCulture))
					url = url.Trim('/');
				return url;
			}
		}

		[JsonProperty]
		public string AppId { get; set; } = "";

		[JsonProperty]
		public string AppSecret { get; set; } = "";

		/// <summary>
		/// Tokens has no attribute, but as a public property it is still serialized with the rest.
		/// </summary>
		public string Tokens { get; set; }

		internal static async Task<Bitrix24Settings> LoadAsync(IKeyValueStorage storage) {
			if (await storage.HasKey(ConfigKey).ConfigureAwait(false)) {
				var settings = JObject.Parse(await storage.GetString(ConfigKey).ConfigureAwait(false)).ToObject<Bitrix24Settings>();
				settings.Storage = storage;
				return settings;
			}

			// A store without the key yields defaults with Storage left null, so calling Save on
			// these settings throws ArgumentNullException.
			return new Bitrix24Settings();
		}

		internal IKeyValueStorage Storage { get; private set; }

		internal Task Save() => SaveTo(Storage);

		internal Task SaveTo(IKeyValueStorage storage) {
			if (storage == null)
				throw new ArgumentNullException(nameof(storage));
			var serializer = JsonSerializer.CreateDefault();
			return storage.SetString(ConfigKey, JObject.FromObject(this, serializer).ToString(Formatting.Indented));
		}
	}
}
