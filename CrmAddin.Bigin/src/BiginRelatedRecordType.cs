namespace CrmAddin.Bigin.Api
{
  using System;
  using System.Collections.Concurrent;
  using System.Linq;
  using System.Threading.Tasks;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;
  using IXRIRIX.Common.CrmAddin;

  internal abstract class BiginRelatedRecordType : CrmRelatedRecordType
  {
    internal string Module { get; private set; }

    internal BiginRelatedRecordType(BiginAddin addin, string apiName, string singularName, RelatedDataKind relationKind, string module = null)
      : base(addin, apiName, singularName, relationKind)
    {
      // Without an explicit module the lower-cased API name is used, for example "Notes" becomes
      // "notes".
      Module = module ?? apiName.ToLower();
    }

    internal async Task GetRelatedRecords(string relatedModule, string relatedId, int limit, ConcurrentBag<RelatedDataRecord> results)
    {
      var page = 1;
      var left = limit;
      // Every page is asked for with the same size, so page numbers address consecutive slices.
      var perPage = Math.Min(200, limit);
      // Only the first segment of a dotted property is requested, so "from.email" asks for "from".
      var fieldList = string.Join(",", Fields.Select(f => f.Property.Split('.')[0]));

      // Pages hold at most 200 items; a limit of 450 fetches three pages of 200 and keeps 450
      // items. A limit of zero or less makes no request.
      while (left > 0)
      {
        var response = await ((BiginAddin) Addin).ApiClient.GetRelatedAsync(relatedModule, relatedId, Id, fieldList, page++, perPage).ConfigureAwait(false);
        // E-mail responses carry their items in a separate property from every other module.
        var data = Id == "Emails" ? response?.Emails : response?.Data;

        // A missing response or payload adds nothing, and paging continues until the limit is used
        // up.
        foreach (var item in (data ?? Array.Empty<JObject>()).Take(left))
        {
          results.Add(GetRelatedDataRecordFromJson(item));
        }

        left -= perPage;
      }
    }

    /// <inheritdoc/>
    public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
    {
      if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
      {
        return BiginAddin.GetImage(descriptor.Property);
      }

      if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
      {
        // Ids are prefixed with the module, for example "notes:42", so callers can tell which
        // module a record came from.
        return $"{Module}:{base.GetFieldValue(descriptor, json)}";
      }

      return base.GetFieldValue(descriptor, json);
    }
  }
}
