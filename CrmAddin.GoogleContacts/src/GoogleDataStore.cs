/*
 * Implements the Google client library's IDataStore on top of the settings' GoogleData object.
 * Each entry is named by the caller's key plus the full name of the value type. Reads come
 * straight from memory, and every store, delete or clear saves the whole settings document.
 */
using System.Threading.Tasks;
using Google.Apis.Json;
using Google.Apis.Util.Store;
using Newtonsoft.Json.Linq;

namespace CrmAddin.GoogleContacts
{
	internal class GoogleDataStore : IDataStore
	{
		private readonly GoogleContactsSettings _settings;

		public GoogleDataStore(GoogleContactsSettings settings)
		{
			_settings = settings;
		}

		public Task ClearAsync()
		{
			_settings.GoogleData = new JObject();
			return _settings.Save();
		}

		/// <summary>
		/// For example, key "user" with type System.String gives "user(System.String)", so the same
		/// key used with different types makes separate entries.
		/// </summary>
		private static string GetPropertyName<T>(string key)
		{
			return key + "(" + typeof(T).FullName + ")";
		}
		public Task DeleteAsync<T>(string key)
		{
			var propertyname = GetPropertyName<T>(key);
			if (_settings.GoogleData.ContainsKey(propertyname))
			{
				_settings.GoogleData.Remove(propertyname);
			}
			return _settings.Save();
		}

		public Task<T> GetAsync<T>(string key)
		{
			var propertyName = GetPropertyName<T>(key);
			// The JObject indexer returns null for a missing property, so an unknown key yields
			// default(T) and not an exception.
			var googleJson = _settings.GoogleData[propertyName];
			if (googleJson != null)
			{
				return Task.FromResult(googleJson.ToObject<T>());
			}
			else
			{
				return Task.FromResult(default(T));
			}
		}

		public Task StoreAsync<T>(string key, T value)
		{
			var propertyName = GetPropertyName<T>(key);
			// The old entry is removed first because JObject.Add throws when a property with that
			// name already exists.
			if (_settings.GoogleData.ContainsKey(propertyName))
			{
				_settings.GoogleData.Remove(propertyName);
			}
			_settings.GoogleData.Add(propertyName, JToken.FromObject(value));
			return _settings.Save();
		}
	}
}
