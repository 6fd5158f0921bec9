/*
 * Describes persons linked to an organization as a child related-record type in the crm person
 * resource. It exposes id, note, full name and an icon, and it builds a filter only when the
 * parent is an organization.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Simplicate.Api
{
  internal class SimplicateContactRecordType : SimplicateRelatedRecordType
  {
    public SimplicateContactRecordType(SimplicateAddin addin)
        : base(addin, "crm", "person", "Contact", RelatedDataKind.Child)
    {
    }

    protected override CrmRelatedRecordFieldDescriptor[] Fields => new[]
      {
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,        "Id",     "id"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,     "Note",   "note"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title,      "Full name",   "full_name"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon",   "Contact"),
      };

    internal override KeyValuePair<string, string>[] GetFilters(SimplicateId id)
    {
      if (id.Type == "organization")
      {
        return new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("q[linked_as_contact_to_organization.organization_id]", id.Id) };
      }
      // Any other parent type yields null instead of a filter.
      return null;
    }
  }
}
