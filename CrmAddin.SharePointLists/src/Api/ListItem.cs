/*
 * One list item from a Graph response, with its column values in Fields.
 */
namespace CrmAddin.SharePointLists.Api {
  using System;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;

  public class ListItem {
    public DateTime CreatedDateTime { get; set; }
    public string ETag { get; set; }
    public string Id { get; set; }
    public DateTime LastModifiedDateTime { get; set; }
    public string WebUrl { get; set; }

    public IdentitySet CreatedBy { get; set; }
    public IdentitySet LastModifiedBy { get; set; }
    public ItemReference ParentReference { get; set; }
    public JObject Fields { get; set; }

    [JsonProperty("@removed")]
    public JObject Removed { get; set; }
    public JObject Deleted { get; set; }
    public JObject Error { get; set; }
  }
}
