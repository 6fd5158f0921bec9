/*
 * Lookup column settings: the source list, the column shown from it and whether several values are
 * allowed. ColumnDefinition.Lookup holds a LookupColumn.
 */
namespace CrmAddin.SharePointLists.Api;

public class Lookup {
  public bool AllowMultipleValues { get; set; }
  public bool AllowUnlimitedLength { get; set; }
  public string ColumnName { get; set; }
  public string ListId { get; set; }
  public string PrimaryLookupColumnId { get; set; }
}

public class LookupColumn {
  public bool AllowMultipleValues { get; set; }
  public bool AllowUnlimitedLength { get; set; }
  public string ColumnName { get; set; }
  public string ListId { get; set; }
  public string PrimaryLookupColumnId { get; set; }
}
