using Newtonsoft.Json;

namespace CrmAddin.Rezi.Api.Types;

/// <summary>
/// Person response object
/// </summary>
[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public class Person
{
    /// <summary>
    /// The gender of the person
    /// </summary>
    public SystemEnum Gender { get; set; }

    /// <summary>
    /// First name
    /// </summary>
    public string FirstName { get; set; }

    /// <summary>
    /// Last name
    /// </summary>
    public string LastName { get; set; }

    /// <summary>
    /// A Note about the person
    /// </summary>
    public string Note { get; set; }

    /// <summary>
    /// Address
    /// </summary>
    public Address Address { get; set; }

    /// <summary>
    /// Contact items
    /// </summary>
    public ContactItem[] ContactItems { get; set; }
}
