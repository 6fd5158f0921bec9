using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SmartOffice
{
	/// <summary>
	/// Connection settings persisted as JSON under the key "config.json".
	/// </summary>
	class SmartOfficeSettings
	{
		/// <summary>
		/// Hard-code API key and secret for internal test systems - this is so testers don't have to deal with this stuff
		/// </summary>
		private string SandboxApiKey = "<SANDBOX_API_KEY>";
		private string SandboxApiSecret = "<SANDBOX_API_SECRET>";
		private string SandboxApiUrl = "http://api.sandbox.example/SmartOfficeWeb";

		private string ProductionApiKey = "<PRODUCTION_API_KEY>";
		private string ProductionApiSecret = "<PRODUCTION_API_SECRET>";
		private string ProductionApiUrl = "https://corp2.smartoffice.net/SmartOfficeWeb";

		public const int ApiPageSize = 100;
		public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

		internal const int CurrentVersion = 1;

		/// <summary>
		/// SandboxInstance switches key, secret and URL together, so all three always point at the
		/// same system.
		/// </summary>
		public string ApiKey => SandboxInstance ? SandboxApiKey : ProductionApiKey;
		public string ApiSecret => SandboxInstance ? SandboxApiSecret : ProductionApiSecret;
		public string ApiUrl => SandboxInstance ? SandboxApiUrl : ProductionApiUrl;

		public string BaseAppUrl => AppUrl + "/pprodnew/";
		public string BaseApiUrl => ApiUrl + "/v1/";

		// version of the settings format - in case it needs to be upgraded
		[JsonProperty( DefaultValueHandling = DefaultValueHandling.Populate )]
		public int Version { get; set; }

		public string[] EnabledRecordTypeNames { get; set; }
		public string ApiSiteName { get; set; }
		public string ApiUserName { get; set; }

		/// <summary>
		/// Url of the SmartOffice to connect to.
		/// SmartOffice addresses are http://domain:port/site so the URL is:
		/// http://domain:port/site
		/// </summary>
		public string AppUrl { get; set; }
		public string OfficeName { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public bool SandboxInstance
		{
			get; set;
		}
		/// <summary>
		/// Start time for incremental caching; DateTime.MinValue or default means list everything.
		/// </summary>
		public DateTime LastCacheUtc { get; set; }
		public DateTime LastCacheResetUtc { get; set; }

		/// <summary>
		/// With no stored config a fresh default object is returned on the same storage, so Save
		/// can write it there.
		/// </summary>
		internal static async Task<SmartOfficeSettings> LoadAsync( IKeyValueStorage storage )
		{
			if( await storage.HasKey( "config.json" ).ConfigureAwait( false ) )
			{
				var result = JObject.Parse( await storage.GetString( "config.json" ).ConfigureAwait( false ) ).ToObject<SmartOfficeSettings>();
				result.Storage = storage;
				return result;
			}
			else
			{
				return new SmartOfficeSettings { Storage = storage };
			}
		}

		/// <summary>
		/// Storage is not serialised; it is set only by LoadAsync.
		/// </summary>
		internal IKeyValueStorage Storage { get; private set; }

		internal Task Save()
		{
			return SaveTo( Storage );
		}

		internal Task SaveTo( IKeyValueStorage storage )
		{
			if( null == storage )
				throw new ArgumentNullException( nameof( storage ) );

			/// N.B. Don't assign storage here - we don't want to cross over to that storage - this is a controlled copy only
			/// Also the storage points to an IO object and cannot be serialised.

			var serializer = JsonSerializer.CreateDefault();

			var objStorage = JObject.FromObject( this, serializer );

			return storage.SetString( "config.json", objStorage.ToString( Formatting.Indented ) );
		}
	}
}
