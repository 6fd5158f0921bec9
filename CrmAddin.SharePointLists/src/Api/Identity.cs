/*
 * Identity names one actor. IdentitySet groups the user, application and device behind an action.
 * ItemReference locates an item's parent drive, site or list.
 */
namespace CrmAddin.SharePointLists.Api;

public class Identity
{
  public string DisplayName { get; set; }
  public string Id { get; set; }
  public object Thumbnails { get; set; }
}

public class IdentitySet
{
  public Identity Application { get; set; }
  public Identity Device { get; set; }
  public Identity User { get; set; }
}

public class ItemReference
{
  public string DriveId { get; set; }
  public string DriveType { get; set; }
  public string Id { get; set; }
  public string Name { get; set; }
  public string Path { get; set; }
  public string ShareId { get; set; }
  public SharepointIds SharepointIds { get; set; }
  public string SiteId { get; set; }
}
