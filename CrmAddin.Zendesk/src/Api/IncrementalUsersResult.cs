/*
 * One incremental export page of users with sideloaded organizations. EndTime arrives as Unix
 * seconds, EndOfStream marks the final page, and NextPage and Count come from PagedResult.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace CrmAddin.Zendesk.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class IncrementalUsersResult : PagedResult
    {
        public IReadOnlyList<UserRecord> Users { get; set; }

        public IReadOnlyList<OrganizationRecord> Organizations { get; set; }

        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTimeOffset EndTime { get; set; }

        public bool EndOfStream { get; set; }
    }
}
