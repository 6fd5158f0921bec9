/*
 * Text column settings: multiple lines, appending, edit lines, maximum length and text type.
 */
namespace CrmAddin.SharePointLists.Api {
  public class TextColumn {
    public bool AllowMultipleLines { get; set; }
    public bool AppendChangesToExistingText { get; set; }
    public int LinesForEditing { get; set; }
    public int MaxLength { get; set; }
    public string TextType { get; set; }
  }
}
