using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Bigin.Api
{
    // A Bigin module shown in the address book: its fixed fields plus the module's e-mail and phone fields, which are
    // read at load from the module's field list. Record ids are "Module:id".
    internal abstract class BiginEntityType : CrmEntityType
    {
        internal abstract string FieldList { get; }

        internal Field[] EmailFields { get; set; } = new Field[0];

        internal Field[] PhoneFields { get; set; } = new Field[0];

        internal abstract BiginEntity CreateEntity(JObject json);

        internal static string ApiId(string id) => id?.Substring(id.IndexOf(':') + 1);

        public override AddressBookRecord CreateAbrFromEntity(ICrmAddin addin, CrmEntity entity)
        {
            var json = ((BiginEntity)entity).Json;
            // The photo is fetched only for searches that ask for pictures; its id is not shown.
            var fields = entity.GetABFields().Where(f => f.Descriptor != AddressBookFieldDescriptor.Picture)
                .Concat(EmailFields.Select(f => new AddressBookField(AddressBookFieldDescriptor.Email.ButWithName(f.DisplayLabel), (string)json[f.ApiName])))
                .Concat(PhoneFields.Select(f => new AddressBookField(AddressBookFieldDescriptor.Phone.ButWithName(f.DisplayLabel), (string)json[f.ApiName])));
            return new AddressBookRecord(addin.FindAddressBookRecordTypeById(ApiResource), entity.GetId(), fields.ToArray());
        }

        // Bigin's search takes one of phone=, email= or word= (names, places and other words together).
        public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
        {
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var entity = searchParameters.Id.StartsWith(ApiResource + ":") ? await GetAsync(addin, searchParameters.Id, false).ConfigureAwait(false) : null;
                return entity == null ? new CrmEntity[0] : new[] { entity };
            }
            var words = string.Join(" ", new[] { searchParameters.Names, searchParameters.Places, searchParameters.Others }
                .Where(a => a != null).SelectMany(a => a).Where(w => !string.IsNullOrWhiteSpace(w)));
            var query = searchParameters.TelephoneNumber != null ? "phone=" + Uri.EscapeDataString(searchParameters.TelephoneNumber.SearchDigits)
                : !string.IsNullOrEmpty(searchParameters.EmailAddress) ? "email=" + Uri.EscapeDataString(searchParameters.EmailAddress)
                : words.Length > 0 ? "word=" + Uri.EscapeDataString(words) : null;
            if (query == null)
                return new CrmEntity[0];
            var perPage = Math.Min(200, Math.Max(1, searchParameters.Count));
            var result = await ((BiginAddin)addin).ApiClient.SearchAsync(ApiResource, $"{query}&fields={FieldList}&page={searchParameters.Offset / perPage + 1}&per_page={perPage}").ConfigureAwait(false);
            return (result?.Data ?? new JObject[0]).Select(CreateEntity);
        }

        public override async Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken)
        {
            var result = await ((BiginAddin)addin).ApiClient.GetListAsync(ApiResource, start / count + 1, count).ConfigureAwait(false);
            return (result?.Data ?? new JObject[0])
                .Where(j => modifiedAfterUtc == default || (DateTime?)j["Modified_Time"] >= modifiedAfterUtc)
                .Select(CreateEntity);
        }

        public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures)
        {
            var json = await ((BiginAddin)addin).ApiClient.GetAsync(ApiResource, ApiId(id)).ConfigureAwait(false);
            return json == null ? null : CreateEntity(json);
        }
    }
}
