/*
 * Base for Bigin entities; Json holds the raw API object, which carries fields that have no typed
 * property.
 */
namespace CrmAddin.Bigin.Api
{
  using Newtonsoft.Json.Linq;
  using IXRIRIX.Common.CrmAddin;

  public abstract class BiginEntity : CrmEntity
  {
    internal JObject Json { get; set; } = new JObject();

    // ReSharper disable InconsistentNaming
    public string Record_Image { get; set; }

    public string Description { get; set; }
    // ReSharper restore InconsistentNaming
  }
}
