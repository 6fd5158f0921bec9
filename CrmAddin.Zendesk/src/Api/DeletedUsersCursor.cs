/*
 * A cursor page of deleted users, adding the deleted_users and organizations arrays to the
 * inherited meta and links.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace CrmAddin.Zendesk.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class DeletedUsersCursor : Cursor
    {
        public IReadOnlyList<UserRecord> DeletedUsers { get; set; }

        public IReadOnlyList<OrganizationRecord> Organizations { get; set; }
    }
}
