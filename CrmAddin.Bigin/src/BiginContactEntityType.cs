/*
 * Describes the Contacts resource and builds contact entities from three sources: nothing, an
 * address book record or API JSON. The configured EmailFields and PhoneFields have no typed
 * properties, so each build path writes them straight into the entity's Json under their API
 * names.
 */
namespace CrmAddin.Bigin.Api
{
  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;
  using System.Linq;
  using IXRIRIX.Common;
  using IXRIRIX.Common.CrmAddin;
  using IXRIRIX.Common.Extensions;

  internal class BiginContactEntityType : BiginEntityType
  {
    /// <summary>
    /// Each configured email and phone field name is appended after the fixed list. With no such
    /// fields nothing is added, so the list ends in Mailing_Country without a trailing comma.
    /// </summary>
    internal override string FieldList => "First_Name,Last_Name,Account_Name,Description," + "Record_Image," + "Mailing_Street,Mailing_City,Mailing_State,Mailing_Zip,Mailing_Country" + ((EmailFields.Length > 0) ? "," + string.Join(",", EmailFields.Select(f => f.ApiName)) : "") + ((PhoneFields.Length > 0) ? "," + string.Join(",", PhoneFields.Select(f => f.ApiName)) : "");

    public override string SingularName => "Contact";

    public override string PluralName => "Contacts";

    public override string ApiResource => "Contacts";

    public override bool SupportsCreatePhoneActivity => true;

    public override bool SupportsCreatePhoneActivityAndShow => true;

    public override CrmEntity CreateEmptyEntity()
    {
      var result = new BiginContactEntity();
      // Empty strings make every configured key present in Json before any value is set.
      foreach (var field in EmailFields)
      {
        // ReSharper disable once PossibleNullReferenceException
        result.Json[field.ApiName] = "";
      }
      foreach (var field in PhoneFields)
      {
        // ReSharper disable once PossibleNullReferenceException
        result.Json[field.ApiName] = "";
      }

      return result;
    }

    public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
    {
      var result = new BiginContactEntity(abr);
      foreach (var field in EmailFields)
      {
        // Each field's descriptor is renamed to that field's display label, so two email fields
        // read two different address book values.
        var descriptor = AddressBookFieldDescriptor.Email.ButWithName(field.DisplayLabel);
        var val = abr.GetValue<string>(descriptor);
        // ReSharper disable once PossibleNullReferenceException
        result.Json[field.ApiName] = val;
      }
      foreach (var field in PhoneFields)
      {
        var descriptor = AddressBookFieldDescriptor.Phone.ButWithName(field.DisplayLabel);
        var val = abr.GetValue<string>(descriptor);
        // ReSharper disable once PossibleNullReferenceException
        result.Json[field.ApiName] = val;
      }

      return result;
    }

    internal override BiginEntity CreateEntity(JObject json)
    {
      var result = BiginContactEntity.FromJson(json);
      // An API id of 42 becomes Contacts:42.
      result.SetId($"{ApiResource}:{json["id"]}");
      return result;
    }
  }
}
