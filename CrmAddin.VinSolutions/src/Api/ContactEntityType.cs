using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;

namespace CrmAddin.VinSolutions.Api
{
    internal class ContactEntityType : CrmEntityType
    {
        public override string SingularName => "Contact";

        public override string ApiResource => "contacts";

        public override bool SupportsCreatePhoneActivity => true;

        internal static ContactEntity Deserialize(JToken token)
        {
            var entity = token.ToObject<ContactEntity>();
            entity.SetId((string)token["ContactId"]);
            return entity;
        }

        public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
        {
            var contacts = await ((VinSolutionsAddin)addin).Client.SearchContactsAsync(searchParameters).ConfigureAwait(false);
            return contacts.Select(Deserialize).ToArray();
        }

        public override Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures)
        {
            return Deserialize(await ((VinSolutionsAddin)addin).Client.GetContact(Convert.ToInt32(id)).ConfigureAwait(false));
        }

        public override CrmEntity CreateEmptyEntity() => new ContactEntity();

        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
        {
            var first = abr.FirstName;
            var last = abr.LastName;
            if (string.IsNullOrEmpty(first) && string.IsNullOrEmpty(last) && !string.IsNullOrEmpty(abr.ContactName))
            {
                var parts = abr.ContactName.Trim().Split(new[] { ' ' }, 2);
                first = parts.Length > 1 ? parts[0] : null;
                last = parts.Last();
            }
            return new ContactEntity
            {
                ContactInformation = new ContactInformation
                {
                    FirstName = first,
                    LastName = last,
                    Phones = abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Phone && !string.IsNullOrEmpty(f.Value as string))
                        .Select(f => new ContactPhone { Number = ((string)f.Value).DigitsOnly(), PhoneType = f.Descriptor == ContactEntity.Mobile ? "Cell" : f.Descriptor == ContactEntity.Home ? "Home" : "Work" }).ToArray(),
                    Emails = string.IsNullOrEmpty(abr.Email) ? null : new[] { new ContactEmail { EmailAddress = abr.Email, EmailType = "Primary" } },
                },
            };
        }
    }
}
