/*
 * Persisted add-in settings. LoadAsync reads them from config.json in the given key-value storage,
 * or starts fresh, and keeps that storage; Save writes the current values back as indented JSON.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.HousecallPro
{
	internal class HousecallProSettings
	{
		internal static readonly Uri ApiBaseAddress = new Uri(@"https://api.housecallpro.com/");
		internal static readonly string FrontEndBaseAddress = @"https://pro.housecallpro.com";
		internal const int MaxPageSize = 100;
		internal const int CurrentVersion = 1;

		/// <summary>
		/// Json.NET skips this property only when it equals default(int), which is 0, so the
		/// default version 1 is written.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public int Version { get; set; } = CurrentVersion;
		public string ApiKey { get; set; }
		public string[] EnabledRecordTypeNames { get; set; } = HousecallProAddin.SupportedRecordTypeNames;
		public string[] LocationIds { get; set; } = Array.Empty<string>();

		internal static async Task<HousecallProSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				// Storage is not part of the JSON, so it is set after deserializing.
				var setting = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<HousecallProSettings>();
				setting.Storage = storage;
				return setting;
			}
			// A fresh instance keeps the given storage so Save can persist it.
			return new HousecallProSettings { Storage = storage };
		}

		internal IKeyValueStorage Storage { get; private set; }

		internal Task Save()
		{
			return SaveTo(Storage);
		}

		internal Task SaveTo(IKeyValueStorage storage)
		{
			// Calling Save on an instance whose Storage was never set reaches this throw.
			if (storage == null)
			{
				throw new ArgumentNullException(nameof(storage));
			}

			var s = JsonSerializer.CreateDefault();

			return storage.SetString(
				"config.json",
				JObject.FromObject(this, s).ToString(Formatting.Indented));
		}
	}
}
