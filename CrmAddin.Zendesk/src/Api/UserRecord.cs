/*
 * Zendesk user record that adds contact, timestamp and organization fields to the shared base
 * fields. AsAddressBookRecord turns it into an address book record for the add-in.
 */
#nullable enable

using System;
using System.Globalization;
using CrmAddin.Common;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Zendesk.Api
{
  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
  internal class UserRecord : ZendeskBase
  {
    /// <summary>
    /// Timestamps and Active are left out of serialized JSON while at their defaults, so Active
    /// false is never sent.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public DateTimeOffset CreatedAt { get; set; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public DateTimeOffset UpdatedAt { get; set; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public bool Active { get; set; }

    public Attachment Photo { get; set; }

    public string Email { get; set; }

    public string Phone { get; set; }

    public UInt64? OrganizationId { get; set; }

    public OrganizationRecord Organization { get; set; }

    public string Role { get; set; }


    internal AddressBookRecord AsAddressBookRecord(AddressBookRecordType type)
    {
      // The id is formatted with the invariant culture, or passed as null when Id is null. A photo
      // whose ContentUrl is null or empty becomes a null picture field. The company field receives
      // the numeric OrganizationId, not the nested Organization.
      return new AddressBookRecord(type, this.Id?.ToString(CultureInfo.InvariantCulture), new[]
        {
          new AddressBookField(AddressBookFieldDescriptor.ContactName, Name),
          new AddressBookField(AddressBookFieldDescriptor.Email, Email),
          new AddressBookField(AddressBookFieldDescriptor.Notes, Notes),
          new AddressBookField(AddressBookFieldDescriptor.Phone, Phone),
          new AddressBookField(AddressBookFieldDescriptor.Picture, string.IsNullOrEmpty(Photo?.ContentUrl) ? null : Photo),
          new AddressBookField(AddressBookFieldDescriptor.CompanyName, OrganizationId),
          new AddressBookField(AddressBookFieldDescriptor.ContactType, Role),
        }
      );
    }
  }
}
