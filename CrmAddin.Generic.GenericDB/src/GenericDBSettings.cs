/*
 * Loads and saves the add-in's configuration as indented JSON under the key "config.json" in a
 * key-value storage, writing enums by name. LoadAsync deserializes the stored JSON and remembers
 * the storage it came from, so Save writes back to the same place. When the key is missing,
 * LoadAsync returns defaults with no Storage set, so Save then throws ArgumentNullException and
 * SaveTo must be given a storage.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Generic.GenericDB;

internal class GenericDBSettings
{
    private static readonly StringEnumConverter EnumConverterInstance = new StringEnumConverter();
    internal const int MaxPageSize = 100;
    internal const int CurrentVersion = 1;

    internal static async Task<GenericDBSettings> LoadAsync(IKeyValueStorage storage)
    {
        if (await storage.HasKey("config.json").ConfigureAwait(false))
        {
            var settings = JsonConvert.DeserializeObject<GenericDBSettings>(await storage.GetString("config.json").ConfigureAwait(false), EnumConverterInstance);
            // Storage has a private setter and is internal, so JSON does not set it and the loader
            // must assign it here.
            settings.Storage = storage;
            return settings;
        }
        else
        {
            return new GenericDBSettings();
        }
    }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int Version { get; set; } = CurrentVersion;

    public string ConnectionString { get; set; }
    public string Provider { get; set; }
    public string ParameterName { get; set; } = "?";
    public bool UsePositionalParameters { get; set; } = true;
    public bool AutomaticallyQuoteIdentifiers { get; set; } = true;
    public bool FuzzyTelSearch { get; set; } = true;
    public string IdColumnType { get; set; } = "String";
    /// <summary>
    /// A format string whose placeholder {0} takes the left operand and {1} takes the right
    /// operand.
    /// </summary>
    public string CaseInsensitiveLike { get; set; } = "{0} LIKE {1}";
    public string Username { get; set; }
    public string Password { get; set; }
    public bool StayConnected { get; set; }
    public string Query { get; set; }
    public FieldMap.Mapping[] Fields { get; set; }
    public string PopUri { get; set; }

    /// <summary>
    /// Json.NET serializes only public members by default, so this internal storage reference is
    /// left out of the saved JSON.
    /// </summary>
    internal IKeyValueStorage Storage { get; private set; }

    internal Task Save() => SaveTo(Storage);
    internal Task SaveTo(IKeyValueStorage storage)
    {
        if (storage == null)
        {
            throw new System.ArgumentNullException(nameof(storage));
        }
        // The same enum converter is used here and in LoadAsync, so enums round-trip as names.
        string serialized = JsonConvert.SerializeObject(this, Formatting.Indented, EnumConverterInstance);
        return storage.SetString("config.json", serialized);
    }
}
