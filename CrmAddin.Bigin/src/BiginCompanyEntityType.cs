/*
 * Describes the Bigin Accounts module to the add-in as "Company": which fields to request, how to
 * build empty, record-based and JSON-based company entities, and that phone activities cannot be
 * created for it. Email and phone fields are configured per instance and are stored only in the
 * entity's Json object, keyed by their API names.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Bigin.Api
{
    internal class BiginCompanyEntityType : BiginEntityType
    {
        internal override string FieldList
        {
            get
            {
                // Email and phone API names are appended only when there are any, so the list
                // never ends in a comma. With one email field named Email, the list ends
                // ",Billing_Country,Email".
                var fields = "Account_Name,Description,Website,Record_Image,Billing_Street,Billing_City,Billing_State,Billing_Zip,Billing_Country";

                if (EmailFields.Length > 0)
                    fields += $",{string.Join(",", EmailFields.Select(f => f.ApiName))}";
                if (PhoneFields.Length > 0)
                    fields += $",{string.Join(",", PhoneFields.Select(f => f.ApiName))}";

                return fields;
            }
        }

        public override string SingularName => "Company";
        public override string PluralName => "Companies";
        public override string ApiResource => "Accounts";

        public override bool SupportsCreatePhoneActivity => false;

        public override bool SupportsCreatePhoneActivityAndShow => false;

        public override CrmEntity CreateEmptyEntity()
        {
            var e = new BiginCompanyEntity();
            foreach (var field in EmailFields)
                e.Json[field.ApiName] = "";
            foreach (var field in PhoneFields)
                e.Json[field.ApiName] = "";

            return e;
        }

        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
        {
            var entity = new BiginCompanyEntity(abr);

            foreach (var field in EmailFields)
            {
                // The address-book key is the Email descriptor renamed to the field's display
                // label, so each configured field maps to its own entry.
                var key = AddressBookFieldDescriptor.Email.ButWithName(field.DisplayLabel);
                var val = abr.GetValue<string>(key);
                entity.Json[field.ApiName] = val;
            }
            foreach (var field in PhoneFields)
            {
                var key = AddressBookFieldDescriptor.Phone.ButWithName(field.DisplayLabel);
                var val = abr.GetValue<string>(key);
                entity.Json[field.ApiName] = val;
            }

            return entity;
        }

        internal override BiginEntity CreateEntity(JObject json)
        {
            var abe = BiginCompanyEntity.FromJson(json);
            // Ids get the API resource as a prefix, so JSON id 42 becomes "Accounts:42".
            abe.SetId($"{ApiResource}:{json["id"]}");
            return abe;
        }
    }
}
