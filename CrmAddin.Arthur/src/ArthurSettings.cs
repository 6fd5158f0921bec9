using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Arthur
{
	/// <summary>
	/// Settings saved as a JSON document under the key config.json: the OAuth application, its tokens, the companies
	/// (Arthur entities) to read and the record types to show.
	/// </summary>
	internal class ArthurSettings
	{
		public int Version { get; set; }
		public string ClientId { get; set; }
		public string ClientSecret { get; set; }
		public string OAuthTokens { get; set; }
		public string[] EnabledRecordTypeNames { get; set; } = ArthurAddin.SupportedRecordTypeNames;
		public List<ArthurCompany> Companies { get; set; } = new List<ArthurCompany>();

		internal IKeyValueStorage Storage { get; private set; }

		internal static async Task<ArthurSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<ArthurSettings>();
				settings.Storage = storage;
				return settings;
			}
			return new ArthurSettings();
		}

		/// <summary>
		/// Settings that were not loaded from a storage have nowhere to go and stay in memory.
		/// </summary>
		internal Task Save() => Storage == null ? Task.CompletedTask : SaveTo(Storage);

		internal Task SaveTo(IKeyValueStorage storage)
		{
			if (storage == null)
			{
				throw new ArgumentNullException(nameof(storage));
			}
			return storage.SetString("config.json", JObject.FromObject(this, JsonSerializer.CreateDefault()).ToString(Formatting.Indented));
		}
	}

	/// <summary>
	/// One Arthur account: its entity id goes in the X-EntityID header, its path names it in the web pages' addresses.
	/// </summary>
	internal class ArthurCompany
	{
		public string EntityId { get; set; }
		public string PopPath { get; set; }
	}
}
