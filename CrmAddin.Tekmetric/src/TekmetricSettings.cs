/*
 * Connection settings for the API, stored as indented JSON under the key config.json in a
 * key-value store. LoadAsync returns the stored values or a fresh instance, and in both cases
 * attaches the store so Save writes back to it. Only public properties are serialized, so Storage
 * and ApiBaseUrl stay out of the JSON.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Tekmetric
{
	internal class TekmetricSettings
	{
		#region Constants
		internal const int CurrentVersion = 1;
		internal const int MaxPageSize = 100;
		#endregion

		#region Static Methods
		internal static async Task<TekmetricSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var settings = JObject.Parse(await storage
					.GetString("config.json").ConfigureAwait(false))
					.ToObject<TekmetricSettings>();
				settings.Storage = storage;
				return settings;
			}
			// A fresh instance is given the same storage, so Save writes to it like a loaded
			// instance.
			return new TekmetricSettings { Storage = storage };
		}
		#endregion

		#region Instance Properties

		/// <summary>
		/// Because of Populate, a stored document without Version deserializes with Version 0.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; }
		
		public string ClientId { get; set; }

		public string ClientSecret { get; set; }

		public string AccessToken { get; set; }

		public bool Sandbox { get; set; }

		public long ShopId { get; set; }

		public DateTime LastCacheUtc { get; set; }

		public DateTime LastCacheResetUtc { get; set; }

		internal IKeyValueStorage Storage { get; private set; }

		/// <summary>
		/// Sandbox switches the host to the sandbox one; the API path is the same for both hosts.
		/// </summary>
		internal string ApiBaseUrl => $"https://{(Sandbox ? "sandbox" : "shop")}.tekmetric.com/api/v1/";
		#endregion

		#region Instance Methods
		internal Task Save() => SaveTo(Storage);

		internal Task SaveTo(IKeyValueStorage storage)
		{
			// Save on an instance never given a store, such as one made with new, ends here with
			// ArgumentNullException.
			if (storage == null) throw new ArgumentNullException(nameof(storage));

			var serializer = JsonSerializer.CreateDefault();

			return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
		}
		#endregion
	}
}
