/*
 * Holds the connection settings and the serialized MSAL token cache, stored as a single JSON
 * string under one storage key. An instance loaded from storage remembers that storage, so token
 * cache changes are saved back to it as they happen.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Exchange;

[Serializable]
public class ExchangeSettings
{
	public const string ConfigurationKey = "Configuration";

	private readonly object _tokenLock = new object();

	/// <summary>
	/// Private, so it is not part of the JSON; only LoadAsync sets it.
	/// </summary>
	private IKeyValueStorage _storage;
	public string Username { get; set; }
	public string Password { get; set; }
	public string EwsUrl { get; set; }
	public bool UseOAuthAuthentication { get; set; } = true;
	public byte[] Token { get; set; }

	internal static async Task<ExchangeSettings> LoadAsync(IKeyValueStorage storage)
	{
		if (await storage.HasKey(ConfigurationKey).ConfigureAwait(false))
		{
			var str = await storage.GetString(ConfigurationKey).ConfigureAwait(false);
			// When the key is missing, the settings get defaults with no storage attached, and
			// cache changes stay in memory until SaveTo is called.
			var cfg = JsonConvert.DeserializeObject<ExchangeSettings>(str);
			cfg._storage = storage;
			return cfg;
		}

		return new ExchangeSettings();
	}

	internal Task Save()
	{
		return SaveTo(_storage);
	}

	internal async Task SaveTo(IKeyValueStorage storage)
	{
		if (storage == null) throw new ArgumentNullException(nameof(storage));
		await storage.SetString(ConfigurationKey, JsonConvert.SerializeObject(this)).ConfigureAwait(false);
	}

	/// <summary>
	/// Runs after MSAL accesses the cache and only saves when the cache changed; the lock keeps
	/// this from interleaving with DeserializeCache.
	/// </summary>
	internal void SerializeCache(TokenCacheNotificationArgs args)
	{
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
			// Passing false merges the stored bytes into the cache instead of clearing it first.
			args.TokenCache.DeserializeMsalV3(Token, false);
		}
	}
}
