using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Trengo
{
    // Trengo's one record type: contacts, searched by the API's term (number, e-mail or name) and checked again here.
    internal class ContactsEntityType : CrmEntityType
    {
        public static ContactsEntityType Instance { get; } = new ContactsEntityType();

        public override string SingularName => "Contact";
        public override string ApiResource => "contacts";
        public override bool SupportsCreatePhoneActivity => true;
        public override bool SupportsCreatePhoneActivityAndShow => true;

        public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
        {
            var trengo = (TrengoAddin)addin;
            if (!string.IsNullOrEmpty(searchParameters.Id))
                return int.TryParse(searchParameters.Id, out var id) ? new[] { await trengo.ApiClient.GetContactAsync(id).ConfigureAwait(false) } : new CrmEntity[0];
            var term = searchParameters.TelephoneNumber?.SearchDigits ?? searchParameters.EmailAddress ?? string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
            if (string.IsNullOrWhiteSpace(term))
                return new CrmEntity[0];
            var found = new List<CrmEntity>();
            var page = await trengo.ApiClient.ListContactsAsync(1, term).ConfigureAwait(false);
            while (true)
            {
                found.AddRange(page.Data.Where(c => CreateAbrFromEntity(addin, c).MatchesSearchParameters(searchParameters)));
                if (found.Count >= searchParameters.Offset + searchParameters.Count || string.IsNullOrEmpty(page.Links?.Next))
                    return found;
                page = await trengo.ApiClient.ListContactsNextAsync(page.Links.Next).ConfigureAwait(false);
            }
        }

        public override Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures) =>
            await ((TrengoAddin)addin).ApiClient.GetContactAsync(int.Parse(id)).ConfigureAwait(false);

        public override CrmEntity CreateEmptyEntity() => new ContactEntity();

        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr) =>
            new ContactEntity { FullName = abr.ContactName ?? $"{abr.FirstName} {abr.LastName}".Trim(), Email = abr.Email, Phone = abr.Phone };
    }
}
