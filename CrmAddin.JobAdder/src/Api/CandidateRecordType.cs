/*
 * Describes how candidate records map between the API's JSON and address-book fields, and how a
 * candidate search becomes query parameters. The constructor registers every field mapping once.
 * It also passes the entity path and the related types (activities, notes, job applications) to
 * the base class. GetQueryParameters runs for each search and adds only the keys whose values are
 * non-empty.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.JobAdder.Api
{
    class CandidateRecordType : JobAdderRecordType
    {
        internal static string SingularName => "Candidate";

        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// The company and contact types in these files do not override this, so only candidates
        /// enable it.
        /// </summary>
        public override bool SupportsCreatePhoneActivityAndShow => true;

        protected override string IdProperty => "candidateId";

        internal override string PhotoName => "photo";

        /// <summary>
        /// Each instance gets its own empty maps, so mappings registered by one record type never
        /// mix with another type's.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>();
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            new AddressBookFieldDescriptor[] { AddressBookFieldDescriptor.ContactName };

        internal CandidateRecordType(JobAdderAddin addin)
            : base(addin, "candidates", SingularName, true, new RelatedDataRecordType[] { new JobAdderRelatedActivityRecordType(addin), new JobAdderRelatedNoteRecordType(addin), new JobAdderRelatedJobApplicationRecordType(addin) })
        {
            // ContactName comes from a brace template that joins first and last name, not from a
            // single JSON property.
            Map("{firstName} {lastName}", AddressBookFieldDescriptor.ContactName, null);
            Map("firstName", AddressBookFieldDescriptor.FirstName);
            Map("lastName", AddressBookFieldDescriptor.LastName);
            Map("email", AddressBookFieldDescriptor.Email);
            Map("phone", AddressBookFieldDescriptor.Phone);
            Map("mobile", Mobile);
            Map("address.street", AddressBookFieldDescriptor.Street);
            Map("address.city", AddressBookFieldDescriptor.City);
            Map("address.state", AddressBookFieldDescriptor.State);
            Map("address.postalCode", AddressBookFieldDescriptor.PostalCode);
            Map("address.countryCode", AddressBookFieldDescriptor.Country);
            // Picture is mapped from the id property; the cursor later passes each picture field's
            // string value to DownloadPhoto as the path to fetch.
            Map(IdProperty, AddressBookFieldDescriptor.Picture, null);
        }

        protected override NameValueCollection GetQueryParameters(SearchParameters searchParameters)
        {
            // ParseQueryString on an empty string returns a collection whose ToString URL-encodes
            // its pairs, which SearchAsync relies on when it appends the collection to the entity
            // path.
            var result = HttpUtility.ParseQueryString("");
            var names = searchParameters.Names.SelectNonEmptyAndTrim();
            // Name parts are joined with single spaces, so the parts Ann and Lee give Name=Ann
            // Lee; no parts give an empty string and no Name key.
            var name = string.Join(" ", names);
            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.DialString))
            {
                result["Phone"] = "";
            }

            if (!string.IsNullOrEmpty(name))
            {
                result["Name"] = name ?? "";
            }

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                result["Email"] = searchParameters.EmailAddress;
            }

            var places = searchParameters.Places.SelectNonEmptyAndTrim();
            // Places are joined the same way into one Location value.
            var place = string.Join(" ", places);
            if (!string.IsNullOrEmpty(place))
            {
                result["Location"] = place;
            }

            return result;
        }
    }
}
