/*
 * Metadata of one list: creator, modifier, parent site, SharePoint ids and URL.
 */
namespace CrmAddin.SharePointLists.Api;

using Newtonsoft.Json;
using System;

public class ListMetadata
{
    [JsonProperty("@odata.etag")]
    public string ODataETag { get; set; }

    public string Id { get; set; }

    public string Name { get; set; }

    public IdentitySet CreatedBy { get; set; }

    public DateTime CreatedDateTime { get; set; }

    public string Description { get; set; }

    public string ETag { get; set; }

    public IdentitySet LastModifiedBy { get; set; }

    public DateTime LastModifiedDateTime { get; set; }

    public ItemReference ParentReference { get; set; }

    public SharepointIds SharepointIds { get; set; }

    public string WebUrl { get; set; }

    public string DisplayName { get; set; }

    /// <summary>
    /// The JSON object named "list" maps here, under the name ListInfo.
    /// </summary>
    [JsonProperty("list")]
    public ListInfo ListInfo { get; set; }
}
