/*
 * Host name of the site collection a site belongs to.
 */
namespace CrmAddin.SharePointLists.Api {
  public class SiteCollection {
    public string Hostname { get; set; }
  }
}
