/*
 * SharePoint-side ids of an item, its list and site, plus the tenant and the site URL.
 */
namespace CrmAddin.SharePointLists.Api {
  public class SharepointIds {
    public string LstId { get; set; }
    public string ListItemId { get; set; }
    public string ListItemUniqueId { get; set; }
    public string SiteId { get; set; }
    public string SiteUrl { get; set; }
    public string TenantId { get; set; }
    public string WebId { get; set; }
  }
}
