/*
 * Person-or-group column settings. ColumnDefinition uses PersonOrGroupColumn, which has the same
 * members.
 */
namespace CrmAddin.SharePointLists.Api;

public class PersonOrGroup {
  public bool AllowMultipleSelection { get; set; }
  public string DisplayAs { get; set; }
  public string ChooseFromType { get; set; }
}

public class PersonOrGroupColumn {
  public bool AllowMultipleSelection { get; set; }
  public string DisplayAs { get; set; }
  public string ChooseFromType { get; set; }
}
