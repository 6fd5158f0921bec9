/*
 * Json.NET model for one page of users: ListResponse paging fields plus a snake_case users array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Keap.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ListUsersResponse : ListResponse
    {
        public IReadOnlyList<User> Users { get; set; }
    }
}
