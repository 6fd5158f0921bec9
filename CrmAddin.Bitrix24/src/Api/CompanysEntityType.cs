/*
 * Describes the Bitrix24 company type to the add-in framework: its name, its list method and which
 * record actions it supports. Listing goes through the add-in's Bitrix24RestClient, using a
 * numeric start offset as the cursor. Deserialize turns each JSON result into a CompanysEntity and
 * prefixes its id with Company:. The offset-based ListAsync and SearchAsync overloads throw, so
 * callers must use the string-cursor overload.
 */
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.CrmAddin;
using System.Linq;
using IXRIRIX.Common.Networking;
using System.Net.Http;
using IXRIRIX.Common.Core;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Threading;
using IXRIRIX.Common.Diagnostics;

namespace CrmAddin.Bitrix24.Api
{
  internal class CompanysEntityType : CrmEntityTypeCursor
  {
    public override string SingularName
    {
      get { return "Company"; }
    }

    public override string ApiResource
    {
      get { return "crm.company.list"; }
    }

    public override bool SupportsShowRecord
    {
      get { return true; }
    }
    public override bool SupportsShowRecordInEditMode
    {
      get { return false; }
    }
    public override bool SupportsCreatePhoneActivity
    {
      get { return true; }
    }
    public override bool SupportsCreatePhoneActivityAndEdit
    {
      get { return false; }
    }
    public override bool SupportsCreatePhoneActivityAndShow
    {
      get { return true; }
    }

    public override async Task<(IEnumerable<CrmEntity>, string)> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, string cursor, int count, CancellationToken cancellationToken)
    {

      var client = (addin as Bitrix24Addin).Client;
      // addin must be a Bitrix24Addin; any other type makes the as-cast null and the Client access
      // throws. A null cursor converts to 0, so the first page starts at offset 0, and a
      // non-numeric cursor throws FormatException.
      JObject json = await client.ListAsync(ApiResource, Convert.ToInt32(cursor), count).ConfigureAwait(false);
      JArray jsonResults = (JArray)json["result"];
      // A response without next yields null as the following cursor. Otherwise its text is handed
      // back and parsed by Convert.ToInt32 on the next call.
      string next = (string)json["next"];

      // Select is lazy, so Deserialize runs only when the caller enumerates the result. It runs
      // again on each enumeration, and each run makes new entity objects.
      IEnumerable<CrmEntity> result = jsonResults.Select(x => Deserialize(x));
      return (result, next);
    }

    public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures)
    {
      var client = (addin as Bitrix24Addin).Client;
      // The list resource doubles as objectType here, so id 42 requests crm.company.list/42/.
      return Deserialize(await client.GetAsync(ApiResource, id).ConfigureAwait(false));
    }

    private static CrmEntity Deserialize(JToken token)
    {

      // A missing key casts to null, and null properties are left out when the entity is
      // serialized.
      var companys = new CompanysEntity()
      {
        TITLE = (string)token["TITLE"],
        ADDRESS = (string)token["ADDRESS"],
        ADDRESS_2 = (string)token["ADDRESS_2"],
        ADDRESS_CITY = (string)token["ADDRESS_CITY"],
        ADDRESS_REGION = (string)token["ADDRESS_REGION"],
        ADDRESS_PROVINCE = (string)token["ADDRESS_PROVINCE"],
        ADDRESS_POSTAL_CODE = (string)token["ADDRESS_POSTAL_CODE"],
        COMMENTS = (string)token["COMMENTS"]
      };

      var phones = new List<BitrixCommunicationEntity>();
      // Each PHONE element keeps its ID, VALUE and VALUE_TYPE; TYPE_ID is not set. A missing PHONE
      // gives an empty array rather than null, so GetABFields adds no phone fields and skips the
      // empty slots.
      if (token["PHONE"] != null)
      {
        foreach (JToken jphone in token["PHONE"])
        {
          var phone = new BitrixCommunicationEntity()
          {
            VALUE = (string)jphone["VALUE"],
            VALUE_TYPE = (string)jphone["VALUE_TYPE"],
            ID = (string)jphone["ID"],
          };
          phones.Add(phone);
        }
      }
      companys.PHONE = phones.ToArray();

      var emails = new List<BitrixCommunicationEntity>();
      if (token["EMAIL"] != null)
      {
        foreach (JToken jemail in token["EMAIL"])
        {
          var email = new BitrixCommunicationEntity()
          {
            VALUE = (string)jemail["VALUE"],
            VALUE_TYPE = (string)jemail["VALUE_TYPE"],
            ID = (string)jemail["ID"],
          };
          emails.Add(email);
        }
      }
      companys.EMAIL = emails.ToArray();

      if (token["PHOTO"] is JObject)
      {
        // Only an object PHOTO is read; only its downloadUrl is kept.
        companys.PHOTO = (string)token["PHOTO"]["downloadUrl"];
      }


      // Ids are stored as Company: plus the Bitrix24 ID, for example Company:42. A missing ID
      // gives just Company:.
      companys.SetId("Company:" + (string)token["ID"]);
      return companys;
    }

    // The add-in reads companies only through its cursor (cached mode).
    public override Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters) => throw new NotSupportedException();
    public override Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken) => throw new NotSupportedException();

    public override CrmEntity CreateEmptyEntity()
    {
      return new CompanysEntity();
    }

    /// <summary>
    /// The record's Id passes through unchanged to the new entity.
    /// </summary>
    public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
    {
      return new CompanysEntity(abr);
    }
  }
}
