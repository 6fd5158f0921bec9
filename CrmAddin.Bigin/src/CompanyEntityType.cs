/*
 * Describes the Companies kind, backed by the API's Accounts resource, which does not support
 * phone activities. It creates CompanyEntity objects empty, from an address book record, or from
 * API JSON. The first two fill each email and phone field from EmailFields and PhoneFields into
 * the entity's Json, keyed by API name.
 */
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Bigin.Api
{
    internal class CompanyEntityType : BiginEntityType
    {
        public override string SingularName => "Company";

        public override string PluralName => "Companies";

        public override string ApiResource => "Accounts";

        public override bool SupportsCreatePhoneActivity => false;

        public override bool SupportsCreatePhoneActivityAndShow => false;

        public override CrmEntity CreateEmptyEntity()
        {
            var entity = new CompanyEntity();

            // Each email and phone field starts as an empty string in Json.
            foreach (var field in EmailFields)
                entity.Json[field.ApiName] = string.Empty;

            foreach (var field in PhoneFields)
                entity.Json[field.ApiName] = string.Empty;

            return entity;
        }

        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
        {
            var entity = new CompanyEntity(abr);

            foreach (var field in EmailFields)
            {
                // The address book value is looked up by the field's display label set as the
                // Email descriptor's name, then stored under the API name.
                var fieldDescriptor = AddressBookFieldDescriptor.Email.ButWithName(field.DisplayLabel);
                var email = abr.GetValue<string>(fieldDescriptor);
                entity.Json[field.ApiName] = email;
            }

            foreach (var field in PhoneFields)
            {
                var fieldDescriptor = AddressBookFieldDescriptor.Phone.ButWithName(field.DisplayLabel);
                var phone = abr.GetValue<string>(fieldDescriptor);
                entity.Json[field.ApiName] = phone;
            }

            return entity;
        }

        internal override BiginEntity CreateEntity(JObject json)
        {
            var entity = CompanyEntity.FromJson(json);
            // The id gets the resource as a prefix, so a JSON id of 7 becomes "Accounts:7".
            entity.SetId($"{ApiResource}:{json["id"]}");
            return entity;
        }
    }
}
