/*
 * Describes invoices as a child list under an organization record. Fields names the JSON
 * properties that become columns, and GetFilters turns the organization's SimplicateId into the
 * query filter, so people and other record types get no invoice list.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Simplicate.Api
{
  /// <summary>
  /// Lists invoices, for organizations only.
  /// </summary>
  internal class SimplicateInvoiceRecordType : SimplicateRelatedRecordType
  {
    public SimplicateInvoiceRecordType(SimplicateAddin addin)
        : base(addin, "invoices", "invoice", "Invoice", RelatedDataKind.Child)
    {
    }

    /// <summary>
    /// Status reads the nested path status.name, and the Icon entry names the Project image, so
    /// invoices share the project icon.
    /// </summary>
    protected override CrmRelatedRecordFieldDescriptor[] Fields => new[]
      {
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,          "Id",  "id"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,        "Date", "date"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,       "Comments", "comments"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title,        "Subject", "subject"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,        "Reference", "reference"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,        "Number", "invoice_number"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,        "Status", "status.name"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon,   "Icon", "Project"),
      };

    internal override KeyValuePair<string, string>[] GetFilters(SimplicateId id)
    {
      if (id.Type == "organization")
      {
        // The organization's id is matched against each invoice's organization_id.
        return new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("q[organization_id]", id.Id) };
      }
      return null;
    }
  }
}
