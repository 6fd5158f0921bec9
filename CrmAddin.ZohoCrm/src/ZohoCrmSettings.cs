/*
 * Holds the add-in's persisted settings and stores them as indented JSON under the config.json key
 * of a key-value storage. LoadAsync deserializes that key when it exists, else starts from
 * defaults, and keeps the storage so that Save can write back later; SaveTo writes to any given
 * storage.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Rest;
using IXRIRIX.Common.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ZohoCrm
{
	/// <summary>
	/// This is a POCO (Plain old C# object) that describes the settings data that is persisted between Venus sessions.
	/// </summary>
	class ZohoCrmSettings
	{
		public const int CurrentVersion = 2;
		string _location;

		internal static async Task<ZohoCrmSettings> LoadAsync(IKeyValueStorage storage) {
			ZohoCrmSettings settings;
			// A null storage and an absent key both give default settings; the storage is recorded
			// even when null, and Save then throws ArgumentNullException.
			if (storage != null && await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var content = await storage.GetString("config.json").ConfigureAwait(false);
				settings = JsonConvert.DeserializeObject<ZohoCrmSettings> (content);
			}
			else
				settings = new ZohoCrmSettings ();
			settings.Storage = storage;
			return settings;
		}

		internal ZohoCrmSettings()
		{ }

		internal ZohoCrmSettings(JObject json)
		{ }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;

		[Obsolete("Use EnabledModuleNames instead. This is only kept so existing configs can be upgraded and continue working.", false)]
		[JsonProperty]
		internal ZohoCrmModule[] Modules { get; set; }

		/// <summary>
		/// Json.NET calls this ShouldSerialize method, so Modules is read from stored configs but
		/// never written back.
		/// </summary>
		public bool ShouldSerializeModules() { return false; }

		[JsonProperty]
		internal string[] EnabledModuleNames { get; set; } = ZohoCrmModule.DefaultModuleNames;

		[JsonProperty]
		internal string Location { get { return String.IsNullOrEmpty(_location) ? "us" : _location; } set { _location = value ?? _location; } }

		[JsonProperty]
		internal string ClientId { get; set; }

		[JsonProperty]
		internal string ClientSecret { get; set; }

		/// <summary>
		/// Raw token JSON text, which the config form parses and replaces after each successful
		/// authorization.
		/// </summary>
		[JsonProperty]
		internal string Tokens { get; set; }

		internal IKeyValueStorage Storage { get; private set; }

		internal Task Save() { return SaveTo (Storage); }

		internal Task SaveTo (IKeyValueStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException (nameof (storage));

			var content = JsonConvert.SerializeObject (this, Formatting.Indented);
			return storage.SetString("config.json", content);
		}
	}
}
