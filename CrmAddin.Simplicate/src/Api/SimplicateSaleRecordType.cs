/*
 * Describes sales as a child list under organizations, contact persons and employees. Fields picks
 * the JSON properties shown, including nested progress and status labels. GetFilters maps the
 * record type of the main record's SimplicateId to a single query filter and returns null for any
 * other type.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Simplicate.Api
{
  /// <summary>
  /// Lists the sales of an organization, a contact person or an employee.
  /// </summary>
  internal class SimplicateSaleRecordType : SimplicateRelatedRecordType
  {
    public SimplicateSaleRecordType(SimplicateAddin addin)
        : base(addin, "sales", "sales", "Sale", RelatedDataKind.Child)
    {
    }

    protected override CrmRelatedRecordFieldDescriptor[] Fields => new[]
      {
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,          "Id",  "id"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,        "Start", "start_date"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,       "Note", "note"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title,        "Subject", "subject"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,        "Progress", "progress.label"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,        "Status", "status.label"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon,   "Icon", "Sale"),
      };

    internal override KeyValuePair<string, string>[] GetFilters(SimplicateId id)
    {
      if (id.Type == "organization")
      {
        return new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("q[organization_id]", id.Id) };
      }
      else if (id.Type == "person")
      {
        // The person filter path here is contact.person_id, which differs from the
        // contact.person.id used for projects.
        return new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("q[contact.person_id]", id.Id) };
      }
      else if (id.Type == "employee")
      {
        // For employees only the responsible employee matches. Unlike projects, there is no q[or]
        // clause for other members.
        return new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("q[responsible_employee.id]", id.Id) };
      }
      // Null, not an empty array, signals that sales do not apply to this record type.
      return null;
    }
  }
}
