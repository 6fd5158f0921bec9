/*
 * List-level flags: template, hidden, and whether content types are enabled.
 */
namespace CrmAddin.SharePointLists.Api;

public class ListInfo
{
  public bool? ContentTypesEnabled { get; set; }
  public bool? Hidden { get; set; }
  public string Template { get; set; }
}
