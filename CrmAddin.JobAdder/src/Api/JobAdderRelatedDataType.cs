/*
 * Shared reading of related JobAdder records: icons and ids come from the type's name, other
 * fields from the base class.
 */
using System;
using IXRIRIX.Common.CrmAddin;


namespace CrmAddin.JobAdder.Api
{
  abstract class JobAdderRelatedDataType : CrmRelatedRecordType
  {
    protected JobAdderRelatedDataType(JobAdderAddin addin, string id, string name, RelatedDataKind relationKind)
      : base(addin, id, name, relationKind)
    { }


    public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, Newtonsoft.Json.Linq.JObject json)
    {
      // The icon is an image named after Name without spaces, so "Job Applications" looks up
      // "JobApplications".
      if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
        return JobAdderAddin.GetImage(Name.Replace(" ", ""));

      if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
        return $"{Name}/{base.GetFieldValue(descriptor, json)}";

      // Any other field the base can't read yields null instead of failing the whole record.
      try
      {
        return base.GetFieldValue(descriptor, json);
      }
      catch (Exception)
      {
        return null;
      }
    }
  }
}
