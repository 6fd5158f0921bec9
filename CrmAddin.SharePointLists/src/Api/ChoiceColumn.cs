/*
 * Choice column settings: allowed choices, display style and free-text entry.
 */
namespace CrmAddin.SharePointLists.Api {
  public class ChoiceColumn {
    public bool AllowTextEntry { get; set; }
    public string[] Choices { get; set; }
    public string DisplayAs { get; set; }
  }
}
