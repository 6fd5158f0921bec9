using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Pipedrive.Api
{
    internal class PersonEntityType : CrmEntityType
    {
        public override string SingularName => "Person";

        public override string ApiResource => "persons";

        public override bool SupportsCreatePhoneActivity => true;

        public override bool SupportsCreatePhoneActivityAndShow => true;

        // Finds the persons with persons/search (by phone, else e-mail, else name), then reads each one in full.
        public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
        {
            if (!string.IsNullOrEmpty(searchParameters.Id))
                return new[] { await GetAsync(addin, searchParameters.Id, searchParameters.WithPictures).ConfigureAwait(false) };

            var query = HttpUtility.ParseQueryString("");
            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                query["term"] = searchParameters.TelephoneNumber.SearchDigits;
                query["fields"] = "phone";
            }
            else if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                query["term"] = searchParameters.EmailAddress;
                query["fields"] = "email";
            }
            else
            {
                query["term"] = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
                query["fields"] = "name";
            }
            // Pipedrive searches need at least two characters.
            if (query["term"].Length < 2)
                return Enumerable.Empty<CrmEntity>();
            query["limit"] = (searchParameters.Offset + searchParameters.Count).ToString();

            var found = await ((PipedriveAddin)addin).Get<SearchData<PersonEntity>>("persons/search", query).ConfigureAwait(false);
            return await Task.WhenAll((found.Data?.Items ?? new List<SearchItem<PersonEntity>>())
                .Select(i => GetAsync(addin, i.Item.GetId(), searchParameters.WithPictures))).ConfigureAwait(false);
        }

        public override Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures) =>
            (await ((PipedriveAddin)addin).Get<PersonEntity>("persons/" + Uri.EscapeDataString(id)).ConfigureAwait(false)).Data;

        public override CrmEntity CreateEmptyEntity() => new PersonEntity();

        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr) => new PersonEntity(abr);

        // The photo field holds the picture's address; it becomes the download, which Search awaits when asked for pictures.
        public override AddressBookRecord CreateAbrFromEntity(ICrmAddin addin, CrmEntity entity)
        {
            var abr = base.CreateAbrFromEntity(addin, entity);
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image && f.Value is string url && url.Length > 0))
                field.Value = ((PipedriveAddin)addin).DownloadPhotoAsync((string)field.Value);
            return abr;
        }
    }
}
