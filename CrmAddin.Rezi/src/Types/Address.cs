using Newtonsoft.Json;

namespace CrmAddin.Rezi.Api.Types;

/// <summary>
/// The schema for an Address response object
/// </summary>
[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public class Address
{
    /// <summary>
    /// Building name
    /// </summary>
    public string BuildingName { get; set; }

    /// <summary>
    /// Building number
    /// </summary>
    public string Number { get; set; }

    /// <summary>
    /// Street
    /// </summary>
    public string Street { get; set; }

    /// <summary>
    /// Town\city
    /// </summary>
    public string Town { get; set; }

    /// <summary>
    /// County
    /// </summary>
    public string County { get; set; }

    /// <summary>
    /// UK postcode
    /// </summary>
    public string Postcode { get; set; }
}
