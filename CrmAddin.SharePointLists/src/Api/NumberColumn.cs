/*
 * Number column settings: decimal places, display style and value range.
 */
namespace CrmAddin.SharePointLists.Api;

public class NumberColumn {
  public string DecimalPlaces { get; set; }
  public string DisplayAs { get; set; }
  public float Maximum { get; set; }
  public float Minimum { get; set; }
}
