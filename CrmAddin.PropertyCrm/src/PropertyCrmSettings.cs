/*
 * Holds the connection settings and login token, stored as indented JSON under the key
 * "config.json". LoadAsync remembers the storage it read from so that Save can write back there.
 * Settings created any other way have no Storage, and Save on them throws ArgumentNullException.
 */
#nullable enable
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.Storage;

namespace CrmAddin.PropertyCrm
{
  internal class PropertyCrmSettings
  {
    internal const int CurrentVersion = 1;

    /// <summary>
    /// Left out of the JSON only when it is 0.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int Version { get; set; } = CurrentVersion;

    public string? Url { get; set; }

    public string? ApiUrl { get; set; }

    public string? Token { get; set; }

    public string? FirmId { get; set; }

    /// <summary>
    /// Not serialized, because Json.NET writes only public properties by default.
    /// </summary>
    internal IKeyValueStorage? Storage { get; private set; }

    internal static async Task<PropertyCrmSettings> LoadAsync(IKeyValueStorage storage)
    {
      if (await storage.HasKey("config.json").ConfigureAwait(false))
      {
        // Any property missing from the stored document keeps its initializer value.
        var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<PropertyCrmSettings>()!;
        settings.Storage = storage;
        return settings;
      }

      return new PropertyCrmSettings();
    }

    internal Task Save() => SaveTo(Storage!);

    internal Task SaveTo(IKeyValueStorage storage)
    {
      if (storage == null)
      {
        throw new System.ArgumentNullException("storage");
      }
      var jsonSerializer = JsonSerializer.CreateDefault();
      return storage.SetString("config.json", JObject.FromObject(this, jsonSerializer).ToString(Formatting.Indented));
    }
  }
}
