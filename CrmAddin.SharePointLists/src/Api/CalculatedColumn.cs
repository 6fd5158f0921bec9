/*
 * Settings of a calculated column: its formula, display format and output type.
 */
namespace CrmAddin.SharePointLists.Api {
  public class CalculatedColumn {
    public string Format { get; set; }
    public string Formula { get; set; }
    public string OutputType { get; set; }
  }
}
