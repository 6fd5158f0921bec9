/*
 * One localized text entry for a language tag, marked if it is the default.
 */
namespace CrmAddin.SharePointLists.Api;

public class Localized {
  public string Description { get; set; }
  public string DisplayName { get; set; }
  public string Name { get; set; }
  public string LanguageTag { get; set; }
  public bool IsDefault { get; set; }

}
