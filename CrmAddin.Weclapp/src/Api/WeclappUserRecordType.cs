/*
 * Describes the Weclapp user record kind: how user property names map to address book fields,
 * which field is required, and how search results are reworked. A search goes through the
 * inherited party search only when the query has a non-blank term. Each non-null picture field in
 * the results is then replaced with a thumbnail lookup or with null. Phone activity creation is
 * turned off for users.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CrmAddin.Weclapp.Api
{
    internal class WeclappUserRecordType : WeclappPartyRecordType
    {
        internal static string SingularName => "User";

        internal static string PluralName => $"{SingularName}s";

        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;

        /// <summary>
        /// Mobile reuses the phone descriptor under its own name, so mobile and landline numbers
        /// stay separate entries in both maps.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Mobile =
            AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                ["email"] = AddressBookFieldDescriptor.Email,
                ["faxNumber"] = AddressBookFieldDescriptor.Fax,
                ["firstName"] = AddressBookFieldDescriptor.FirstName,
                ["lastName"] = AddressBookFieldDescriptor.LastName,
                ["mobilePhoneNumber"] = Mobile,
                ["phoneNumber"] = AddressBookFieldDescriptor.Phone, 
                ["imageId"] = AddressBookFieldDescriptor.Picture,
            };

        /// <summary>
        /// Picture (imageId) has no entry here, so the reverse lookup never yields a property for
        /// it.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                [AddressBookFieldDescriptor.Email] = "email",
                [AddressBookFieldDescriptor.Fax] = "faxNumber",
                [AddressBookFieldDescriptor.FirstName] = "firstName",
                [AddressBookFieldDescriptor.LastName] = "lastName",
                [Mobile] = "mobilePhoneNumber",
                [AddressBookFieldDescriptor.Phone] = "phoneNumber",
            };

        /// <summary>
        /// Last name is the only required field.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
        {
            AddressBookFieldDescriptor.LastName
        };

        public WeclappUserRecordType(WeclappAddin addin) : base(addin, SingularName.ToLower(), SingularName, false)
        {
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // A null term list, or one with only whitespace terms, counts as no input; when both
            // lists are like that, no request is made and an empty result comes back.
            if (searchParameters.Others?.Any(w => !string.IsNullOrWhiteSpace(w)) != true
                && searchParameters.Places?.Any(p => !string.IsNullOrWhiteSpace(p)) != true)
            {
                return Enumerable.Empty<AddressBookRecord>();
            }

            var records = await base.SearchAsync(searchParameters).ConfigureAwait(false);

            foreach (var record in records)
            {
                foreach (var pictureField in record.Fields
                    .Where(f => f.Descriptor == AddressBookFieldDescriptor.Picture && f.Value != null))
                {
                    // Item3 of the deconstructed record id is passed to the thumbnail call; with
                    // pictures off, the stored image id is cleared to null instead.
                    pictureField.Value = searchParameters.WithPictures
                        ? Weclapp.Client.GetUserImageThumbnailAsync(DeconstructId(record.Id).Item3)
                        : null;
                }
            }

            return records;
        }
    }
}
