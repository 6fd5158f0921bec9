using IXRIRIX.Common.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CrmAddin.Autotask
{
	/// <summary>
	/// Settings kept as JSON under the key config.json.
	/// </summary>
	internal class AutotaskSettings
	{
		/// <summary>
		/// Factory method. Always use this to load settings.
		/// </summary>
		internal static async Task<AutotaskSettings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
				// The storage is remembered, so Save can write back to the same place.
				var settings = json.ToObject<AutotaskSettings>();
				settings._storage = storage;
				return settings;
			}

			// The default settings keep the storage too, so Save can write them there.
			return new AutotaskSettings { _storage = storage };
		}

		public string Username { get; set; }

		public string Secret { get; set; }

		public string ImpersonateAs { get; set; }

		public const int CurrentVersion = 1;

		/// <summary>
		/// Files without a Version field get CurrentVersion.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;

		internal class Entity
		{
			public string Name { get; set; }

			/// <summary>
			/// Unix time zero means the entity has never been cached.
			/// </summary>
			public DateTime OriginalCacheUtc { get; set; }

			public DateTime LastCacheUtc { get; set; }

			public override string ToString()
			{
				return Name;
			}
		}

		/// <summary>
		/// Defaults to every supported entity, as copies of its own, so the cache dates of one
		/// settings object never reach another.
		/// </summary>
		public Entity[] Entities { get; set; } = SupportedEntities.Select(ent => new Entity { Name = ent.Name }).ToArray();

		internal static Entity[] SupportedEntities = {
			new Entity {Name = "Companies"},
			new Entity {Name = "Contacts"},
			new Entity {Name = "Resources"},
		};

		/// <summary>
		/// Use LoadAsync to create new instances
		/// </summary>
		internal AutotaskSettings(JObject json)
		{
		}

		internal Task Save()
		{
			return SaveTo(_storage);
		}

		/// <summary>
		/// Overwrites the whole config.json, including the cache dates.
		/// </summary>
		internal async Task SaveTo(IKeyValueStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException(nameof(storage));

			var ser = JsonSerializer.CreateDefault();
			await storage.SetString("config.json", JObject.FromObject(this, ser).ToString(Formatting.Indented))
				.ConfigureAwait(false);
		}

		//Hidden to make sure Load is the only factory.
		internal AutotaskSettings()
		{
		}

		internal JObject ToJObject()
		{
			return JObject.FromObject(new { });
		}

		private IKeyValueStorage _storage;
	}
}
