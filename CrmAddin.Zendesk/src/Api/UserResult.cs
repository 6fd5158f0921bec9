/*
 * Response wrapper holding one user and a list of organization records; either is omitted from
 * serialized JSON when null.
 */
#nullable enable

using System.Collections.Generic;
using Newtonsoft.Json;

namespace CrmAddin.Zendesk.Api
{
  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
  internal class UserResult
  {
    public UserRecord User { get; set; }

    public IReadOnlyList<OrganizationRecord> Organizations { get; set; }
  }
}
