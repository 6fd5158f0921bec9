/*
 * Holds the add-in's persisted configuration and MSAL token cache as JSON under "config.json" in
 * key-value storage. LoadAsync either deserializes that JSON or starts from defaults, then
 * attaches the storage, which enables the saves made by the LoginHint setter and SerializeCache.
 * The token cache bytes in Token are written and read under one lock. BeginUpdatingToken,
 * EndUpdatingToken and WaitForTokenUpdate let one caller refresh the token while the others wait
 * on a reset event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Dynamics365Crm
{
	internal class Settings : IDisposable
	{
		internal static async Task<Settings> LoadAsync(IKeyValueStorage storage)
		{
			if (await storage.HasKey("config.json").ConfigureAwait(false))
			{
				var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
				var settings = json.ToObject<Settings>();
				// _storage is private and so is not filled by deserialization. Storage is also
				// still null while ToObject sets LoginHint, so loading does not trigger a save.
				settings._storage = storage;
				return settings;
			}
			else
			{
				return new Settings
				{
					_storage = storage,
				};
			}
		}

		private readonly object _tokenLock = new object();

		public event EventHandler? LoginHintChanged;

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public int Version { get; set; } = CurrentVersion;

		public string ClientId { get; set; } = Branding.Current.TryGetStringOrDefault("CrmDynamics365CrmOAuthClientIdString", "00000000-0000-0000-0000-000000000000");

		public string? LoginHint
        {
			get => _loginHint;
			set
            {
				// Only a real change saves and raises LoginHintChanged. The Task from Save is not
				// awaited.
				if (value != _loginHint)
                {
					_loginHint = value;
					if (_storage != null)
					{
						Save();
					}
					LoginHintChanged?.Invoke(this, EventArgs.Empty);
				}
            }
        }

		public Api.Organization? Organisation { get; set; }
		public string? OrganisationName { get; set; }
		public Api.AppModule? UnifiedInterface { get; set; }
		public string? UnifiedInterfaceName { get; set; }
		public byte[]? Token { get; set; }
		public string[] EntityNames { get; set; } = new[] { "accounts", "contacts", "leads", "systemusers" };
		public System.Collections.Generic.IEnumerable<Api.Entity>? Entities { get; set; }
		public TelephoneSearchMode SearchMode { get; set; }

		// methods
		internal bool BeginUpdatingToken()
		{
			// Only the caller that flips the flag from 0 to 1 resets the event and gets true;
			// concurrent callers get false.
			if (0 == Interlocked.CompareExchange(ref _updatingToken, 1, 0))
            {
				return _tokenReady.Reset();
            }
			else
            {
				return false;
            }
		}

		internal void EndUpdatingToken()
        {
			// The flag is cleared before the event is set, so released waiters see no update in
			// progress.
			_updatingToken = 0;
			_tokenReady.Set();
		}

		internal void WaitForTokenUpdate(CancellationToken cancel)
        {
			if (_updatingToken == 1)
            {
				// Returns when the refresh ends or cancellation is requested, without throwing on
				// cancel.
				WaitHandle.WaitAny(new [] { _tokenReady, cancel.WaitHandle });
            }
		}

		internal void SerializeCache(TokenCacheNotificationArgs args)
		{
			// Unchanged caches are not written. The shared lock keeps this write and
			// DeserializeCache's read of Token from running at once.
			if (args.HasStateChanged)
			{
				lock (_tokenLock)
				{
					Token = args.TokenCache.SerializeMsalV3();
					if (_storage != null)
					{
						Save();
					}
				}
			}
		}

		internal void DeserializeCache(TokenCacheNotificationArgs args)
		{
			lock (_tokenLock)
			{
				args.TokenCache.DeserializeMsalV3(Token);
			}
		}

		internal Task Save() => SaveTo(_storage);

		internal Task SaveTo(IKeyValueStorage storage)
        {
			if (storage is null)
			{
				throw new ArgumentNullException(nameof(storage));
			}
			// Serializes the public properties into indented JSON and overwrites "config.json".
			// Private fields are not written.
			return storage.SetString("config.json", JObject.FromObject(this).ToString(Formatting.Indented));
		}
        #region Dispose pattern

		private bool disposedValue;
		public const int CurrentVersion = 3;

        protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					_tokenReady?.Dispose();
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
        #endregion

        private IKeyValueStorage? _storage;
		private volatile int _updatingToken = 0;
		/// <summary>
		/// Starts signaled, so WaitForTokenUpdate returns at once until BeginUpdatingToken resets
		/// it.
		/// </summary>
		private readonly ManualResetEvent _tokenReady = new ManualResetEvent(true);
		private string? _loginHint;
	}
}
