/*
 * One SharePoint site with its names, URL, ids and host.
 */
namespace CrmAddin.SharePointLists.Api {
  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;
  using System;

  public class Site {
    public string Id { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public string Description { get; set; }
    public string DisplayName { get; set; }
    public string ETag { get; set; }
    public DateTime LastModifiedDateTime { get; set; }
    public string Name { get; set; }

    /// <summary>
    /// Root is left out when written if it is null or default, and a JSON null is not assigned to
    /// it when read.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore,
                  NullValueHandling = NullValueHandling.Ignore)]
    public JToken Root { get; set; }
    public SharepointIds SharepointIds { get; set; }
    public SiteCollection SiteCollection { get; set; }
    public string WebUrl { get; set; }
  }
}
