/*
 * Holds the account settings plus the cursor's cache timestamps, stored as indented JSON under a
 * single key of the host storage. LoadAsync attaches the storage it read from so Save can write
 * back to it.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ActiveCampaign
{

  internal class ActiveCampaignSettings
  {
    internal const int CurrentVersion = 1;
    internal const int ApiMaxLimit = 100;

    internal static async Task<ActiveCampaignSettings> LoadAsync(IKeyValueStorage storage)
    {
      if (await storage.HasKey(@"config.json").ConfigureAwait(false))
      {
        var o =  JObject.Parse(await storage.GetString(@"config.json").ConfigureAwait(false)).ToObject<ActiveCampaignSettings>();
        // Storage is attached so Save can write back; new defaults below get it as well.
        o.Storage = storage;
        return o;
      }
      else
      {
        return new ActiveCampaignSettings { Storage = storage };
      }
    }
    public ActiveCampaignSettings()
    {
    }

    /// <summary>
    /// Internal, so the default serializer leaves it out of the JSON.
    /// </summary>
    internal IKeyValueStorage Storage { get; private set; }
    public string AccountName { get; set; }
    public string ApiKey { get; set; }
    public string ApiUrl { get; set; }
    public DateTime NextCacheStartUtc { get; set; }
    public DateTime LastCacheResetUtc { get; set; }

    /// <summary>
    /// Populate fills a Version missing from stored JSON with the int default 0 rather than the
    /// initializer, so such a file counts as older than CurrentVersion.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int Version { get; set; } = CurrentVersion;


    internal Task Save() => SaveTo(Storage);

    internal Task SaveTo(IKeyValueStorage storage)
    {
      if (storage == null)
      {
        throw new ArgumentNullException(nameof(storage));
      }

      var serializer = JsonSerializer.CreateDefault();
      return storage.SetString(@"config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
    }
  }
}
