/*
 * Base for Simplicate related-record types. It keeps the module, the field list to query and the
 * conversion of icon and id fields, while subclasses give the fields and the parent-type filters.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Simplicate.Api
{
  internal abstract class SimplicateRelatedRecordType : CrmRelatedRecordType
  {
    private static readonly string[] CommonFields = new[] { "id", "simplicate_url" };
    internal abstract KeyValuePair<string, string>[] GetFilters(SimplicateId id);

    /// <summary>
    /// Mapped properties plus id and simplicate_url, with duplicates removed, because the field
    /// lists shown already contain id.
    /// </summary>
    internal IEnumerable<string> SelectFields => Fields.Select(f => f.Property).Concat(CommonFields).Distinct();
    internal string Module { get; }

    protected SimplicateRelatedRecordType(SimplicateAddin addin, string module, string id, string name, RelatedDataKind relationKind)
        : base(addin, id, name, relationKind)
    {
      Module = module;
    }

    /// <summary>
    /// Icon fields return an image looked up by the property text, and Id fields return a
    /// serialized SimplicateId shaped like GetAbrIdFromJson's. All other fields fall through to the
    /// base lookup.
    /// </summary>
    public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
    {
      if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
      {
        return SimplicateAddin.GetImage(descriptor.Property);
      }

      if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
      {
        return JsonConvert.SerializeObject(new SimplicateId { Id = (string)json.SelectToken(descriptor.Property), Url = (string)json["simplicate_url"], Type = Id });
      }
      return base.GetFieldValue(descriptor, json);
    }

  }
}
