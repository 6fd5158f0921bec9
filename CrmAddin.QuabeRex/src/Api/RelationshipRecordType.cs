/*
 * Describes the searchable relationship record type. It builds each record's id from two JSON
 * properties and maps relationship JSON properties onto address-book fields. It attaches the
 * drivers, notes, opportunity and quotes related data types, each built with the same addin passed
 * to the constructor.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
  internal class RelationshipRecordType : QuabeRexRecordType
  {
    internal static string SingularName => "Relationship";

    /// <summary>
    /// Appends "s" to the singular name, giving "Relationships".
    /// </summary>
    internal static string PluralName => SingularName + "s";

    /// <inheritDoc />
    protected override string IdProperty => "relationship_id_hash";

    /// <inheritDoc />
    protected override string IdFormat => base.Id + "/{0}/{1}";

    /// <inheritDoc />
    public override bool SupportsSearch => true;

    /// <inheritDoc />
    public override string GetAbrIdFromJson(JObject json)
    {
      var id = (string)json[IdProperty];
      var relationshipId = (string)json["relationship_id"];
      // Only a missing hash yields null; a missing relationship_id formats as an empty segment.
      // For example, hash "a1" with relationship_id "7" gives base.Id + "/a1/7".
      return id != null ? string.Format(IdFormat, id, relationshipId) : null;
    }

    /// <inheritDoc />
    protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
    {
      { "display_name", AddressBookFieldDescriptor.ContactName },
      { "legal_form", AddressBookFieldDescriptor.ContactType },
      { "CompanyName", AddressBookFieldDescriptor.CompanyName },
      { "telephone_number", AddressBookFieldDescriptor.Phone },
      { "mobile_number", Mobile },
      { "telephone_number_2", Phone2 },
      { "postcode", AddressBookFieldDescriptor.PostalCode },
      { "email_address", AddressBookFieldDescriptor.Email }
    };

    /// <inheritDoc />
    public RelationshipRecordType(QuabeRexAddin addin)
      : base(addin, "relationship", SingularName, false, false, new RelatedDataRecordType[]{new QuabeRexRelatedDriversRecordType(addin), new QuabeRexRelatedNotesRecordType(addin), new QuabeRexRelatedOpportunityRecordType(addin), new QuabeRexRelatedQuotesRecordType(addin) }, false) { }
  }
}
