using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using static IXRIRIX.Common.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;

#pragma warning disable 1591

namespace CrmAddin.Airship
{
	internal class AirshipSettings
	{
		private IKeyValueStorage _storage;

		public static readonly int CurrentVersion = 1;
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;

		/// <summary>
		/// Without a stored config.json, defaults are returned and nothing is written until Save is
		/// called.
		/// </summary>
		internal static async Task<AirshipSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
				// A config.json without a Version field gets the default Version, which is
				// CurrentVersion.
				var settings = json.ToObject<AirshipSettings>();
				// The storage reference is not serialized, so it is set again after every load.
				settings._storage = storage;
				return settings;
			}
			return new AirshipSettings { _storage = storage };
		}

		/// <summary>
		/// Save the settings in primary storage. Call this after modifying any settings,
		/// or at the end of a cursor enumeration, or whenever.
		/// </summary>
		internal Task Save()
		{
			return SaveTo(_storage);
		}

		/// <summary>
		/// Backup the settingsa to a backup key/value storage.
		/// </summary>
		/// <param name="storage"></param>
		/// <returns><see cref="Task"/></returns>
		internal Task SaveTo(IKeyValueStorage storage)
		{
			if (storage is null)
			{
				throw new ArgumentNullException(nameof(storage));
			}

			// Every public member, APIBase included, is written, so the saved JSON holds the Token
			// too.
			var json = JObject.FromObject(this, JsonSerializer.CreateDefault());
			// Overwrites the whole config.json, so members left out of the object would be
			// dropped.
			return storage.SetString("config.json", json.ToString(Formatting.Indented));
		}

		/// <summary>
		/// The entity types to return in the cursor. Removing some entity types can speed up the cursoring 
		/// operation. This is the written serialization of the enabledEntityTypes proprty
		/// </summary>
		public string[] EnabledEntityTypeNames { get; set; } = (from et in AirshipAddin.SupportedEntityTypes
																select et.PluralName).ToArray();
		public string APIBase = "https://api.airship.co.uk/v1/";
		[JsonProperty()]
		public string Token { get; set; } = "";
		[JsonProperty()]
		public string AccountId { get; set; } = "";
		[JsonProperty()]
		public string NewGroupName { get; set; } = "";
		[JsonProperty()]
		public string UnitId { get; set; } = "";
	}
}
