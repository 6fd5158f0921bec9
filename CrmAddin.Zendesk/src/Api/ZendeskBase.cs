/*
 * Fields shared by Zendesk records such as UserRecord, serialized in snake_case with null values
 * dropped. Id stays nullable, so a record without one sends no id.
 */
#nullable enable

using Newtonsoft.Json;

namespace CrmAddin.Zendesk.Api
{
  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
  internal class ZendeskBase
  {
    public string Url { get; set; }

    public ulong? Id { get; set; }

    public string Name { get; set; }

    public string Details { get; set; }

    public string Notes { get; set; }
  }
}
