/*
 * Small settings types that ColumnDefinition refers to: a validation formula with localized
 * descriptions, picture links, the source content type, the currency locale, date-time display and
 * a default value.
 */
namespace CrmAddin.SharePointLists.Api;

public class HyperlinkOrPictureColumn
{
  public bool IsPicture { get; set; }
}

public class ColumnValidation
{
  public string Formula { get; set; }
  public Localized[] Descriptions { get; set; }
  public string DefaultLanguage { get; set; }
}

public class ContentTypeInfo
{
  public string Id { get; set; }
  public string Name { get; set; }
}

public class CurrencyColumn
{
  public string Locale { get; set; }
}

public class DateTimeColumn
{
  public string DisplayAs { get; set; }
  public string Format { get; set; }
}

public class DefaultColumnValue
{
  public string Formula { get; set; }
  public string Value { get; set; }
}
