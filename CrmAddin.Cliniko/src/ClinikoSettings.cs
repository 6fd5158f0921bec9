/*
 * Holds the persisted add-in settings as JSON under the key "config.json" in key-value storage. It
 * remembers the storage it was loaded from, so Save can write back there. Setting the API key also
 * derives the shard and the API base URL.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Cliniko
{
	internal class ClinikoSettings
	{
		public const int CurrentVersion = 1;

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;

		public string[] EnabledRecordTypeNames { get; set; } = ClinikoAddin.SupportedRecordTypeNames;

		/// <summary>
		/// Page size requested by each list call the cursor makes.
		/// </summary>
		public const int PageSize = 100;
		[JsonProperty]
		public string BaseApiUrl { get; set; }


		private const string BaseApiFormat = "https://api.{0}.cliniko.com";
		[JsonProperty]
		private string _ApiKey;


		private const string DefaultShard = "au1";
		[JsonProperty]
		public string Shard = DefaultShard;


		[JsonProperty]
		public string Subdomain = "";

		internal static async Task<ClinikoSettings> LoadAsync(IKeyValueStorage storage)
		{
			// With no stored config, new settings are created on the same storage, so Save() can
			// write them there.
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
				var result = json.ToObject<ClinikoSettings>();
				result.Storage = storage;
				return result;
			}
			return new ClinikoSettings { Storage = storage };
		}

		public string ApiKey
		{
			get => _ApiKey;
			set
			{
				_ApiKey = value;
				if (string.IsNullOrEmpty(_ApiKey))
				{   // This shouldn't happen
					BaseApiUrl = string.Format(BaseApiFormat, DefaultShard);
					return;
				}
				string[] splitString = _ApiKey.Split('-');
				if (splitString.Length == 1)
				{
					// No shard postfix on the API Key:
					BaseApiUrl = string.Format(BaseApiFormat, DefaultShard);
					return;
				}
				Shard = splitString[1];
				BaseApiUrl = string.Format(BaseApiFormat, Shard);
			}
		}

		internal IKeyValueStorage Storage { get; private set; }

		internal Task Save() => SaveTo(Storage);

		internal Task SaveTo(IKeyValueStorage storage)
		{
			if (storage is null)
				throw new ArgumentNullException(nameof(storage));
			var serializer = JsonSerializer.CreateDefault();
			// A default serializer is used, so fields marked JsonProperty, including the private
			// key field, are written along with the public members.
			return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString());
		}


	}
}
