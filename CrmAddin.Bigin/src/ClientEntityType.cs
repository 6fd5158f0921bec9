/*
 * Describes the Clients kind, backed by the API's Contacts resource, and supports phone
 * activities. It builds ClientEntity objects in three ways: empty, from an address book record, or
 * from API JSON. In the first two it fills every email and phone field from the base type's
 * EmailFields and PhoneFields straight into the entity's Json under each field's API name.
 */
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Bigin.Api
{
    internal class ClientEntityType : BiginEntityType
    {
        public override string SingularName => "Client";

        public override string PluralName => "Clients";

        public override string ApiResource => "Contacts";

        public override bool SupportsCreatePhoneActivity => true;

        public override bool SupportsCreatePhoneActivityAndShow => true;

        public override CrmEntity CreateEmptyEntity()
        {
            var entity = new ClientEntity();

            // Each email and phone field starts as an empty string, so every one is present in
            // Json.
            foreach (var field in EmailFields)
                entity.Json[field.ApiName] = string.Empty;

            foreach (var field in PhoneFields)
                entity.Json[field.ApiName] = string.Empty;

            return entity;
        }

        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
        {
            var entity = new ClientEntity(abr);

            foreach (var field in EmailFields)
            {
                // Address book values are matched by label. The Email descriptor is given the
                // field's display label as its name, and the value read that way is stored under
                // the API name.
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
            var entity = ClientEntity.FromJson(json);
            // Ids are prefixed with the resource name, so a JSON id of 42 becomes "Contacts:42".
            entity.SetId($"{ApiResource}:{json["id"]}");
            return entity;
        }
    }
}
