/*
 * Describes one list column with shared flags such as Hidden or Required, plus one settings object
 * per column kind, so a reader uses whichever kind-specific member is set. The nullable flags stay
 * null when no value was given, which keeps an absent value apart from false.
 */
using CrmAddin.SharePointLists.Api;
using Newtonsoft.Json.Linq;

namespace CrmAddin.SharePointLists.Api;

public class ColumnDefinition
{
  public string ColumnGroup { get; set; }
  public string Description { get; set; }
  public string DisplayName { get; set; }
  public bool? EnforceUniqueValues { get; set; }
  public bool? Hidden { get; set; }
  public string Id { get; set; }
  public bool? Indexed { get; set; }
  public string Name { get; set; }
  public bool? ReadOnly { get; set; }
  public bool? Required { get; set; }

  /// <summary>
  /// Boolean, Geolocation, Thumbnail, Type and ContentApprovalStatus have no typed settings and are
  /// plain object, so any assigned value is kept as is.
  /// </summary>
  public object Boolean { get; set; }
  public CalculatedColumn Calculated { get; set; }
  public ChoiceColumn Choice { get; set; }
  public CurrencyColumn Currency { get; set; }
  public DateTimeColumn DateTime { get; set; }
  public DefaultColumnValue DefaultValue { get; set; }
  public object Geolocation { get; set; }
  public LookupColumn Lookup { get; set; }
  public NumberColumn Number { get; set; }
  public PersonOrGroupColumn PersonOrGroup { get; set; }
  public TextColumn Text { get; set; }
  public bool? IsDeletable { get; set; }
  public bool? PropagateChanges { get; set; }
  public bool? IsReorderable { get; set; }
  public bool? IsSealed { get; set; }
  public ColumnValidation Validation { get; set; }
  public HyperlinkOrPictureColumn HyperlinkOrPicture { get; set; }
  public TermColumn Term { get; set; }
  public ContentTypeInfo SourceContentType { get; set; }
  public object Thumbnail { get; set; }
  public object Type { get; set; }
  public object ContentApprovalStatus { get; set; }
}
