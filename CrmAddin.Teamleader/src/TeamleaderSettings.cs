/*
 * Persists the add-in settings as one JSON document under the key config.json. LoadAsync returns
 * defaults when the key is absent and otherwise deserializes it and remembers the storage. SaveTo
 * serializes the public properties and remembers the first storage it is given, so Save can later
 * write back without an argument.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Serialization;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Teamleader
{
	internal class TeamleaderSettings
	{
		public static readonly int CurrentVersion = 1;

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;
		public string ClientId { get; set; }
		public string ClientSecret { get; set; }
		public string Tokens { get; set; }
		/// <summary>
		/// Defaults to every supported entity type, so stored JSON without this list keeps them
		/// all; an explicit null in the JSON yields null.
		/// </summary>
		public string[] EnabledEntityTypeNames { get; set; } = TeamleaderAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();
		public bool RetrieveExtraData { get; set; }

		internal IKeyValueStorage Storage { get; private set; }

		internal static async Task<TeamleaderSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var json = await storage.GetString("config.json").ConfigureAwait(false);
				var obj = JObject.Parse(json);
				var settings = obj.ToObject<TeamleaderSettings>();
				// Defaults returned below have no Storage, so Save on them throws
				// ArgumentNullException until SaveTo has been called.
				settings.Storage = storage;

				return settings;
			}

			return new TeamleaderSettings();
		}

		internal Task Save()
		{
			return SaveTo(Storage);
		}

		internal Task SaveTo(IKeyValueStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException(nameof(storage));

			if (Storage == null)
				Storage = storage;

			var serializer = JsonSerializer.CreateDefault();
			var obj = JObject.FromObject(this, serializer);
			var json = obj.ToString();

			return storage.SetString("config.json", json);
		}
	}
}
