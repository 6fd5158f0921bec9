/*
 * Holds the add-in's saved options and stores them as indented JSON under the config.json key of a
 * key-value storage. LoadAsync returns stored values or defaults, attaching the storage so a later
 * Save can write back without being handed it.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.RecruitCrm
{
	internal class RecruitCrmSettings
	{
		internal const int CurrentVersion = 1;
		internal const string ApiUrl = "https://api.recruitcrm.io/v1/";
		internal const int CachePageSize = 100;
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;
		public string ApiToken { get; set; }
		public bool E164TelSearch { get; set; }
		public long UserId { get; set; }
		/// <summary>
		/// Defaults to every supported record type when the stored JSON omits it.
		/// </summary>
		public string[] EnabledRecordTypeNames { get; set; } = RecruitCrmAddin.SupportedRecordTypeNames;

		/// <summary>
		/// Internal, so Json.NET's default serialization leaves it out of the stored JSON.
		/// </summary>
		internal IKeyValueStorage Storage { get; private set; }

		internal Task Save()
		{
			return SaveTo(Storage);
		}

		internal Task SaveTo(IKeyValueStorage storage)
		{
			// Save goes through here, so it throws when Storage was never attached.
			if (storage == null) throw new ArgumentNullException(nameof(storage));
			var serializer = JsonSerializer.CreateDefault();
			var json = JObject.FromObject(this, serializer).ToString(Formatting.Indented);
			return storage.SetString("config.json", json);
		}

		internal static async Task<RecruitCrmSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false))
					.ToObject<RecruitCrmSettings>();
				// Storage is set so Save can write back; new defaults below get it as well.
				settings.Storage = storage;
				return settings;
			}

			return new RecruitCrmSettings { Storage = storage };
		}
	}
}
