using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ReallySimpleSystems
{
  /// <summary>
  /// Persisted as JSON under the key config.json: the CRM's web address (Domain, where records are shown), the API
  /// token, the user who owns new accounts and the enabled entity types.
  /// </summary>
  internal class ReallySimpleSystemsSettings
  {
    public const int CurrentVersion = 1;

    private const string ConfigKey = "config.json";

    /// <summary>
    /// A stored config without a version is read as the current one.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int Version { get; set; } = CurrentVersion;

    public string[] EnabledEntityTypeNames { get; set; } = ReallySimpleSystemsAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();

    public string Domain { get; set; } = "";

    public string Token { get; set; } = "";

    public string UserId { get; set; } = "";

    /// <summary>
    /// The vendor's REST API (v3).
    /// </summary>
    [JsonIgnore]
    public string APIBase => "https://api.reallysimplesystems.com/v3/";

    internal static async Task<ReallySimpleSystemsSettings> LoadAsync(IKeyValueStorage storage)
    {
      var settings = await storage.HasKey(ConfigKey).ConfigureAwait(false)
        ? JObject.Parse(await storage.GetString(ConfigKey).ConfigureAwait(false)).ToObject<ReallySimpleSystemsSettings>()
        : new ReallySimpleSystemsSettings();
      settings.Storage = storage;
      return settings;
    }

    internal IKeyValueStorage Storage { get; private set; }

    internal Task Save() => SaveTo(Storage);

    internal Task SaveTo(IKeyValueStorage storage)
    {
      if (storage is null)
        throw new ArgumentNullException(nameof(storage));
      return storage.SetString(ConfigKey, JObject.FromObject(this, JsonSerializer.CreateDefault()).ToString());
    }
  }
}
