using Newtonsoft.Json;

namespace CrmAddin.Rezi.Api.Types;

/// <summary>
/// Common object for a system enum
/// </summary>
[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public class SystemEnum
{
    /// <summary>
    /// System generated Id for the enum value
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public long Id { get; set; }

    /// <summary>
    /// String value of the enum
    /// </summary>
    [JsonProperty]
    internal string SystemName { get; set; }
}
