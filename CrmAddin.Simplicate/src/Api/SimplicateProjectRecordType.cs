/*
 * Describes projects from the projects module as a child related-record type, showing id, end
 * date, note, name, project number and an icon, with a query filter chosen by the parent's type.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Simplicate.Api
{
  internal class SimplicateProjectRecordType : SimplicateRelatedRecordType
  {
    public SimplicateProjectRecordType(SimplicateAddin addin)
        : base(addin, "projects", "project", "Project", RelatedDataKind.Child)
    {
    }

    protected override CrmRelatedRecordFieldDescriptor[] Fields => new[]
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,          "Id",  "id"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,        "End", "end_date"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,       "Note", "note"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title,        "Name", "name"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,        "Number", "project_number"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon,   "Icon", "Project"),
    };

    internal override KeyValuePair<string, string>[] GetFilters(SimplicateId id)
    {
      if (id.Type == "organization")
      {
        return new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("q[organization_id]", id.Id) };
      }
      else if (id.Type == "person")
      {
        // A person parent matches through the project's contact person id.
        return new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("q[contact.person.id]", id.Id) };
      }
      else if (id.Type == "employee")
      {
        // Two filters are sent for an employee. The second uses q[or], so a project matches when
        // the employee is either among its employees or its project manager.
        return new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("q[employees.employee_id]", id.Id), new KeyValuePair<string, string>("q[or][project_manager.employee_id]", id.Id) };
      }
      // Other parent types get no filter, and null is returned.
      return null;
    }
  }
}
