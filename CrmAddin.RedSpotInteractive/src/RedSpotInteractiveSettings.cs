/*
 * Holds the endpoint, credentials, settings version and inherited event filter values, persisted
 * as indented JSON under the storage key config.json. LoadAsync deserializes that entry and
 * remembers the storage so Save can write back to it. Without the key it returns fresh defaults
 * with no storage attached, and SaveTo writes to whatever storage is passed.
 */
using System;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.RedSpotInteractive;

internal class RedSpotInteractiveSettings : EventSettings
{
    internal const int CurrentVersion = 1;

    internal static async Task<RedSpotInteractiveSettings> LoadAsync(IKeyValueStorage storage)
    {
        if (await storage.HasKey("config.json").ConfigureAwait(false))
        {
            string json = await storage.GetString("config.json").ConfigureAwait(false);
            JObject obj = JObject.Parse(json);
            RedSpotInteractiveSettings result = obj.ToObject<RedSpotInteractiveSettings>();
            // Storage is internal and not serialized, so it must be attached here for Save to
            // work.
            result.Storage = storage;
            return result;
        }

        return new RedSpotInteractiveSettings();
    }

    public string ApiUrl { get; set; }
    public string ApiToken { get; set; }
    public string ClientId { get; set; }

    /// <summary>
    /// Ignore skips writing Version only when it equals 0, the int default, not when it equals the
    /// initializer value 1.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int Version { get; set; } = CurrentVersion;
    internal IKeyValueStorage Storage { get; private set; }

    internal Task Save()
    {
        // Throws through SaveTo when these settings were not loaded from storage.
        return SaveTo(Storage);
    }

    internal Task SaveTo(IKeyValueStorage storage)
    {
        if (storage == null)
        {
            throw new ArgumentNullException(nameof(storage));
        }

        var serializer = JsonSerializer.CreateDefault();
        string json = JObject.FromObject(this, serializer).ToString(Formatting.Indented);

        return storage.SetString("config.json", json);
    }

    #region EventSettings overrides
    /// <summary>
    /// Defaults used when the stored JSON omits these filter values.
    /// </summary>
    public override string Direction { get; set; } = "Inbound";
    public override string Scope { get; set; } = "All";
    public override string[] CallTypes { get; set; } = new string[] { "Ringing", "Completed" };
    #endregion
}
