using Newtonsoft.Json;

namespace CrmAddin.Rezi.Api.Types;

/// <summary>
/// Object for a contact item, generic contact information, eg. Sky/Twitter/Mobile/Telephone
/// </summary>
[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public class ContactItem
{
    /// <summary>
    /// Contact type eg. Mobile/Telephone
    /// </summary>
    public SystemEnum Type { get; set; }

    /// <summary>
    /// String value for the contact item
    /// </summary>
    public string Value { get; set; }
}
