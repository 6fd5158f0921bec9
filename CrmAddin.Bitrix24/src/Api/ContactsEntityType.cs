/*
 * Reads Bitrix24 contacts and turns them into CRM entities for the add-in. Cursor-based listing
 * and single-record fetches both go through the add-in's client and pass each JSON token to one
 * Deserialize routine. That routine copies the name, address and comment fields, converts the
 * PHONE and EMAIL arrays, takes a photo URL and prefixes the id with "Contact:". Search and offset
 * listing throw NotSupportedException.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Bitrix24.Api
{
    class ContactsEntityType : CrmEntityTypeCursor
    {
        public override string SingularName => "Contact";
        public override string ApiResource => "crm.contact.list";
        public override bool SupportsShowRecord => true;
        public override bool SupportsShowRecordInEditMode => false;
        public override bool SupportsCreatePhoneActivity => true;
        public override bool SupportsCreatePhoneActivityAndEdit => false;
        public override bool SupportsCreatePhoneActivityAndShow => true;

        public override async Task<(IEnumerable<CrmEntity>, string)> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, string cursor, int count, CancellationToken cancellationToken)
        {
            // The addin must be a Bitrix24Addin, otherwise the as-cast yields null and reading
            // Client throws. Convert.ToInt32 turns a null cursor into 0, so the first page starts
            // at the beginning. A non-numeric cursor throws FormatException.
            JObject result = await (addin as Bitrix24Addin).Client.ListAsync(ApiResource, Convert.ToInt32(cursor), count).ConfigureAwait(false);
            JArray array = (JArray)result["result"];
            // next_cursor is null when the response has no "next" field, and it is handed back
            // unchanged as the cursor for the following call.
            string next_cursor = (string)result["next"];

            // Select is lazy, so tokens are deserialized only when the caller enumerates the
            // result.
            return (array.Select(x => Deserialize(x)), next_cursor);
        }

        public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures)
        {
            JToken result = await (addin as Bitrix24Addin).Client.GetAsync(ApiResource, id).ConfigureAwait(false);
            return Deserialize(result);
        }

        static CrmEntity Deserialize(JToken token)
        {
            ContactsEntity entity = new ContactsEntity
            {
                NAME = (string)token["NAME"],
                SECOND_NAME = (string)token["SECOND_NAME"],
                LAST_NAME = (string)token["LAST_NAME"],
                ADDRESS = (string)token["ADDRESS"],
                ADDRESS_2 = (string)token["ADDRESS_2"],
                ADDRESS_CITY = (string)token["ADDRESS_CITY"],
                ADDRESS_REGION = (string)token["ADDRESS_REGION"],
                ADDRESS_PROVINCE = (string)token["ADDRESS_PROVINCE"],
                ADDRESS_POSTAL_CODE = (string)token["ADDRESS_POSTAL_CODE"],
                COMMENTS = (string)token["COMMENTS"],
            };

            // A contact without PHONE still gets an empty array, not null, so callers can
            // enumerate it without checks.
            List<BitrixCommunicationEntity> phoneNumbers = new List<BitrixCommunicationEntity>();

            if (token["PHONE"] != null)
            {
                foreach (JToken phone in token["PHONE"])
                {
                    BitrixCommunicationEntity tmpModel = new BitrixCommunicationEntity() { VALUE = (string)phone["VALUE"], VALUE_TYPE = (string)phone["VALUE_TYPE"], ID = (string)phone["ID"] };
                    phoneNumbers.Add(tmpModel);
                }
            }

            entity.PHONE = phoneNumbers.ToArray();

            // EMAIL follows the same rule as PHONE: a missing field gives an empty array.
            List<BitrixCommunicationEntity> emails = new List<BitrixCommunicationEntity>();
            if (token["EMAIL"] != null)
            {
                foreach (JToken email in token["EMAIL"])
                {
                    BitrixCommunicationEntity tmpModel = new BitrixCommunicationEntity() { VALUE = (string)email["VALUE"], VALUE_TYPE = (string)email["VALUE_TYPE"], ID = (string)email["ID"] };
                    emails.Add(tmpModel);
                }
            }

            entity.EMAIL = emails.ToArray();

            // HasValues skips a PHOTO that is present but has no children, such as a null or empty
            // value, before downloadUrl is read.
            if (token["PHOTO"] != null && token["PHOTO"].HasValues)
            {
                entity.PHOTO = (string)token["PHOTO"]["downloadUrl"];
            }

            // The prefix tags the id with its entity type; for example, ID "15" becomes
            // "Contact:15". A missing ID gives just "Contact:".
            entity.SetId("Contact:" + (string)token["ID"]);

            return entity;
        }

        // The add-in reads contacts only through its cursor (cached mode).
        public override Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters) => throw new NotSupportedException();
        public override Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken) => throw new NotSupportedException();
        public override CrmEntity CreateEmptyEntity() => new ContactsEntity();
        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr) => new ContactsEntity(abr);
    }
}
