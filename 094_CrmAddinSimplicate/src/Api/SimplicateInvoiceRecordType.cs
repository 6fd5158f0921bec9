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
        : base(addin, "invoices", "invoice", "Invoice", RelatedDataKind.List)
    {
    }

    protected override CrmRelatedRecordFieldDescriptor[] Fields => new[]
      {
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,          "Id",  "id"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Date,        "Date", "date"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Notes,       "Comments", "comments"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Name,        "Subject", "subject"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.File,        "Reference", "reference"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.File,        "Number", "invoice_number"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.File,        "Status", "status.name"),
        new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.SymbolUrl,   "Icon", "Project"),
      };

    internal override KeyValuePair<string, string>[] GetFilters(SimplicateId id)
    {
      if (id.Type == "organization")
      {
        return new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("q[organization_id]", id.Id) };
      }
      return null;
    }
  }
}
