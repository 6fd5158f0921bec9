using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Redtail.Api
{
    /// <summary>
    /// Redtail contacts. Their phones, e-mails and addresses are lists of their own (read with the contact through the
    /// "include" header, posted one by one after the contact is created), here the first of each (two phones).
    /// </summary>
    internal class ContactRecordType : CrmRecordType
    {
        internal const string SingularName = "Contact";
        internal const string PluralName = "Contacts";

        internal static readonly AddressBookFieldDescriptor Phone2 = AddressBookFieldDescriptor.Phone.ButWithName("Telephone 2");
        internal static readonly AddressBookFieldDescriptor Street2 = new AddressBookFieldDescriptor("AddressStreet2", FieldType.Text, FieldWellKnownName.Custom, "AddressStreet2", AddressBookFieldDescriptor.Street.Ordinal);

        private static readonly Dictionary<string, AddressBookFieldDescriptor> Map = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "first_name", AddressBookFieldDescriptor.FirstName },
            { "last_name", AddressBookFieldDescriptor.LastName },
            { "company_name", AddressBookFieldDescriptor.CompanyName },
            { "job_title", AddressBookFieldDescriptor.JobTitle },
            { "phones[0].phone", AddressBookFieldDescriptor.Phone },
            { "phones[1].phone", Phone2 },
            { "emails[0].email", AddressBookFieldDescriptor.Email },
            { "addresses[0].street1", AddressBookFieldDescriptor.Street },
            { "addresses[0].street2", Street2 },
            { "addresses[0].city", AddressBookFieldDescriptor.City },
            { "addresses[0].state", AddressBookFieldDescriptor.State },
            { "addresses[0].zip", AddressBookFieldDescriptor.PostalCode },
            { "addresses[0].country", AddressBookFieldDescriptor.Country },
        };

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap => Map;

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = Map.ToDictionary(m => m.Value, m => m.Key);

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.LastName };

        private readonly RedtailAddin _addin;

        public ContactRecordType(RedtailAddin addin) : base(addin, SingularName, SingularName, true)
        {
            _addin = addin;
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var res = await _addin.Client.SearchAsync(searchParameters).ConfigureAwait(false);
            return FromList(res, searchParameters.WithPictures);
        }

        /// <summary>
        /// The records of a list answer ("contacts"); with pictures, each picture field holds its download, which
        /// RedtailAddin.AwaitPhotosAsync awaits.
        /// </summary>
        internal AddressBookRecord[] FromList(JObject res, bool withPictures) =>
            (res["contacts"] as JArray ?? new JArray()).OfType<JObject>().Select(c =>
            {
                var abr = GetAddressBookRecordFromJson(c);
                if (withPictures)
                    abr.SetValue(FieldWellKnownName.Picture, _addin.Client.DownloadPhotoAsync(abr.Id));
                return abr;
            }).ToArray();

        /// <summary>
        /// The contact alone: its phones, e-mails and address are posted after it (RedtailAddin.Save).
        /// </summary>
        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var json = base.GetJsonFromAddressBookRecord(abr);
            foreach (var list in json.Properties().Where(p => p.Name.Contains("[")).ToList())
                list.Remove();
            return json;
        }
    }
}
