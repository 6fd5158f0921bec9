/*
 * Loads the add-in's settings from the config.json key of a key-value store, or starts from
 * defaults when that key is absent, and writes them back as indented JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Kommo
{
	internal class KommoSettings
	{
		internal const int CurrentVersion = 1;

		internal static async Task<KommoSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				// Storage is kept so Save can write back; a fresh instance below is given it too.
				var result = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<KommoSettings>();
				result.Storage = storage;
				return result;
			}
			else
			{
				return new KommoSettings { Storage = storage };
			}
		}

		internal async Task Save() => await SaveTo(Storage).ConfigureAwait(false);

		internal async Task SaveTo(IKeyValueStorage storage)
		{
			if (storage is null)
				throw new ArgumentNullException(nameof(storage));

			var serializer = JsonSerializer.CreateDefault();
			// The JSON holds the public properties, including the client secret and the OAuth
			// tokens. Storage is internal, so the default serializer leaves it out.
			await storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented)).ConfigureAwait(false);
		}

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;

		public string ClientId { get; set; }

		public string ClientSecret { get; set; }

		public string Url { get; set; }

		public string OAuthTokens { get; set; }

		/// <summary>
		/// When settings are created fresh or the stored JSON lacks this property, every supported
		/// record type is enabled.
		/// </summary>
		public string[] EnabledRecordTypeNames { get; set; } = KommoAddin.SupportedRecordTypeNames;

		internal IKeyValueStorage Storage { get; private set; }
	}
}
