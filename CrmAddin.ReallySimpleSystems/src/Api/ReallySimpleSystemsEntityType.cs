using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ReallySimpleSystems.Api
{
  /// <summary>
  /// Accounts and contacts, read page by page for the cache; they are not searched online. A record's id is JSON,
  /// {"Id": ..., "AccountId": ...}: the record's own id (its page in the CRM) and its account's (where a call is logged).
  /// </summary>
  internal abstract class ReallySimpleSystemsEntityType<T> : CrmEntityType where T : CrmEntity
  {
    public override bool SupportsCreatePhoneActivity => true;
    public override bool SupportsCreatePhoneActivityAndShow => true;

    internal static string RecordId(string id, string accountId) => new JObject { ["Id"] = id, ["AccountId"] = accountId }.ToString(Formatting.None);

    /// <summary>
    /// The id of the account a record of this type belongs to.
    /// </summary>
    protected abstract string AccountIdOf(JObject record);

    public override async Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken)
    {
      var list = await ((ReallySimpleSystemsAddin)addin).Client.ListAsync(ApiResource, start / count + 1, count, cancellationToken).ConfigureAwait(false);
      return list.Select(item => (JObject)item["record"]).Select(record =>
      {
        var entity = record.ToObject<T>();
        entity.SetId(RecordId((string)record["id"], AccountIdOf(record)));
        return (CrmEntity)entity;
      }).ToArray();
    }

    public override Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters) => throw new NotSupportedException();

    public override Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures) => throw new NotSupportedException();
  }
}
