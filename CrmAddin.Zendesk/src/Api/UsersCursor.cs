/*
 * A cursor-paginated page of users with their sideloaded organizations, plus the inherited meta
 * and links.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace CrmAddin.Zendesk.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class UsersCursor : Cursor
    {
        public IReadOnlyList<UserRecord> Users { get; set; }

        public IReadOnlyList<OrganizationRecord> Organizations { get; set; }
    }
}
