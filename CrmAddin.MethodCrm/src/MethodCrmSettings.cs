using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.MethodCrm
{
	class MethodCrmSettings
	{
		internal static async Task<MethodCrmSettings> LoadAsync(IKeyValueStorage storage)
		{
			// With no saved file, both dates stay at MinValue, so the next cursor resets the cache
			// (more than 14 days have passed).
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var str = await storage.GetString("config.json").ConfigureAwait(false);
				var settings = JObject.Parse(str).ToObject<MethodCrmSettings>();
				// Storage is internal, so it is not read from the JSON and has to be attached
				// again here.
				settings.Storage = storage;
				return settings;
			}
			else
			{
				return new MethodCrmSettings { Storage = storage };
			}
		}

		/// <summary>
		/// The Method API Key for the current user.
		/// </summary>
		public string APIKey { get; set; }

		/// <summary>
		/// The user that new Activities are assigned to.
		/// </summary>
		public string NewActivityAssignedUserId { get; set; }

		/// <summary>
		/// Set this to zero to resync everything.
		/// </summary>
		public System.DateTime LastCacheUtc { get; set; }

		/// <summary>
		/// When the record cache was last reset.
		/// </summary>
		public System.DateTime LastCacheResetUtc { get; set; }

		internal IKeyValueStorage Storage { get; private set; }

		internal const int CurrentVersion = 1;

		/// <summary>
		/// Increment every time you change this class' fields. We may or may not support
		/// automatic migration for every number.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public int Version { get; set; } = CurrentVersion;

		/// <summary>
		/// Throws if no storage was attached.
		/// </summary>
		internal Task Save() => SaveTo(Storage);
		internal Task SaveTo(IKeyValueStorage storage)
		{
			if (storage == null)
				throw new System.ArgumentNullException(nameof(storage));

			var js = JsonSerializer.CreateDefault();
			var jo = JObject.FromObject(this, js);
			string file = jo.ToString(Formatting.Indented);
			// Rewrites the whole file under the same key LoadAsync reads.
			return storage.SetString("config.json", file);
		}
	}
}
