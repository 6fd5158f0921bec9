/*
 * Defines the Autotask contact record and the two ways the add-in uses it. Fields lists the
 * property names to request. GetSearchFilter turns a SearchParameters into one AND group of
 * filters that fits a Search. AddressBookFields maps a filled instance onto address book entries,
 * pairing each property with a descriptor; the cloned descriptors let several phones, street lines
 * and web links sit side by side under their own labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.Autotask.Rest
{
    /// <summary>
    /// Autotask contact entity.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Contact: EntityBase
    {
        #region static

        /// <summary>
        /// The fields that should be queried.
        /// </summary>
        public static new IEnumerable<string> Fields => EntityBase.Fields.Concat(new [] { "CreateDate", "LastActivityDate", "LastModifiedDate", "FirstName", "LastName", "CompanyID", "MobilePhone", "Phone", "AlternatePhone", "FaxNumber", "AddressLine", "AddressLine1", "City", "State", "CountryID", "ZipCode", "EmailAddress", "FacebookUrl", "LinkedInUrl", "TwitterUrl", "Note", "Title", "IsActive" });

        /// <summary>
        /// Returns a filter matching the provided query string.
        /// </summary>
        internal static Filter GetSearchFilter(SearchParameters search)
        {
#pragma warning disable ELL001 // Unsupported escape sequence
            // Each criterion that is present adds one entry, and the entries are combined with AND
            // at the end, so a contact must satisfy every criterion given.
            var items = new List<Filter>();
            // Email is matched as a substring of EmailAddress, so part of an address also matches.
            if (!string.IsNullOrEmpty(search.EmailAddress))
                items.Add(new ComparisonFilter<string> { Op = "contains", Field = "EmailAddress", Value = search.EmailAddress });

            // The Any test checks untrimmed strings while the loop skips names that are blank
            // after trimming, so a list of only spaces passes the test but adds no filter. Each
            // kept name becomes an OR of FirstName and LastName; with names "Ann" and "Lee", both
            // must be found, each in either field.
            if (search.Names?.Any(n => !string.IsNullOrEmpty(n)) == true)
                foreach (var n in search.Names.Where(n => !string.IsNullOrEmpty(n?.Trim())))
                    items.Add(new GroupFilter(false)
                    {
                        Items = new [] { new ComparisonFilter<string> { Op = "contains", Field = "FirstName", Value = n.Trim() }, new ComparisonFilter<string> { Op = "contains", Field = "LastName", Value = n.Trim() }, }
                    });

            // Each non-blank word adds its own contains test on Note under the outer AND; the
            // value is passed as given, without the trim used for the blank check.
            if (search.Others?.Any(w => !string.IsNullOrEmpty(w)) == true)
                foreach (var o in search.Others.Where(o => !string.IsNullOrEmpty(o?.Trim())))
                    items.Add(new ComparisonFilter<string> { Op = "contains", Field = "Note", Value = o });

            // Place words are not tested one by one: they are joined into a single phrase that
            // must appear whole in at least one address field.
            if (search.Places?.Any(p => !string.IsNullOrEmpty(p)) == true)
            {
                var infix = new List<ComparisonFilter<string>>();
                // Blank entries are dropped before joining; "Main St", " " and "Springfield" give
                // "Main St Springfield".
                var val = string.Join(" ", search.Places.Where(p => !string.IsNullOrEmpty(p?.Trim()))).Trim();
                // CountryID is not among the searched fields.
                foreach (var field in new[] { "AddressLine", "AddressLine1", "City", "State", "ZipCode" })
                    infix.Add(new ComparisonFilter<string> { Op = "contains", Field = field, Value = val });
                items.Add(new GroupFilter(false) { Items = infix.ToArray() });
            }

            // The phone criterion adds one OR group, so a match in any of the four phone fields is
            // enough.
            if (search.TelephoneNumber != null)
            {
                var infix = new List<ComparisonFilter<string>>();
                // Only the last two search digits are compared, using endsWith, so a stored number
                // with any prefix matches when it ends in those characters. SearchDigits "5551234"
                // gives "34", and a single digit "7" is kept whole because Math.Max clamps the
                // start index to 0.
                var val = search.TelephoneNumber.SearchDigits.Substring(Math.Max(0, search.TelephoneNumber.SearchDigits.Length - 2));
                foreach (var field in new[] { "Phone", "MobilePhone", "AlternatePhone", "FaxNumber" })
                    infix.Add(new ComparisonFilter<string> { Op = "endsWith", Field = field, Value = val });
                items.Add(new GroupFilter(false) { Items = infix.ToArray() });
            }

            // With no criteria the result is an AND group with an empty Items array rather than
            // null.
            return new GroupFilter(true) { Items = items.ToArray() };
#pragma warning restore ELL001 // Unsupported escape sequence
        }
        #endregion

        #region address book
        /// <summary>
        /// These clones of the base descriptors carry new labels and are created once and shared by
        /// every instance. The second street line and the extra phones and web links keep the kind
        /// of their base descriptor but appear under their own names.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Street2Descriptor = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
        internal static readonly AddressBookFieldDescriptor AlternatePhoneDescriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Alternate");
        internal static readonly AddressBookFieldDescriptor MobilePhoneDescriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        internal static readonly AddressBookFieldDescriptor FaxDescriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Fax");
        internal static readonly AddressBookFieldDescriptor FacebookDescriptor = AddressBookFieldDescriptor.Website.CloneWithNewName("Facebook");
        internal static readonly AddressBookFieldDescriptor TwitterDescriptor = AddressBookFieldDescriptor.Website.CloneWithNewName("Twitter");
        internal static readonly AddressBookFieldDescriptor LinkedInDescriptor = AddressBookFieldDescriptor.Website.CloneWithNewName("LinkedIn");

        /// <summary>
        /// A new array is built on each read from the current property values. ContactName joins
        /// the first and last name and trims the result, so a null FirstName with LastName "Smith"
        /// yields "Smith", and two nulls yield an empty string. CompanyName is always null.
        /// AddressLine1 fills Street and AddressLine fills Street 2.
        /// </summary>
        internal override IEnumerable<AddressBookField> AddressBookFields => new[]
        {
            new AddressBookField(AddressBookFieldDescriptor.ContactName, (FirstName + " " + LastName).Trim()),
            new AddressBookField(AddressBookFieldDescriptor.CompanyName, null),
            new AddressBookField(AddressBookFieldDescriptor.Street, AddressLine1),
            new AddressBookField(Street2Descriptor, AddressLine),
            new AddressBookField(AddressBookFieldDescriptor.City, City),
            new AddressBookField(AddressBookFieldDescriptor.State, State),
            new AddressBookField(AddressBookFieldDescriptor.PostalCode, ZipCode),
            new AddressBookField(AddressBookFieldDescriptor.Country, CountryID),
            new AddressBookField(AddressBookFieldDescriptor.Phone, Phone),
            new AddressBookField(AlternatePhoneDescriptor, AlternatePhone),
            new AddressBookField(MobilePhoneDescriptor, MobilePhone),
            new AddressBookField(FaxDescriptor, FaxNumber),
            new AddressBookField(AddressBookFieldDescriptor.JobTitle, Title),
            new AddressBookField(AddressBookFieldDescriptor.Email, EmailAddress),
            new AddressBookField(AddressBookFieldDescriptor.Notes, Note),
            new AddressBookField(FacebookDescriptor, FacebookUrl),
            new AddressBookField(TwitterDescriptor, TwitterUrl),
            new AddressBookField(LinkedInDescriptor, LinkedInUrl)
        };
        #endregion

        #region display columns
        /// <summary>
        /// Is the contact active?
        /// </summary>
        public int IsActive { get; set; }

        /// <summary>
        /// City.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Date created.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// For a DateTime? the default is null, so an unset date is left out of serialized JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? LastActivityDate { get; set; }

        /// <summary>
        /// Work phone.
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// Alternate phone.
        /// </summary>
        public string AlternatePhone { get; set; }

        /// <summary>
        /// Fax phone.
        /// </summary>
        public string FaxNumber { get; set; }
        /// <summary>
        /// Mobile phone.
        /// </summary>
        public string MobilePhone { get; set; }

        /// <summary>
        /// Address.
        /// </summary>
        public string AddressLine1 { get; set; }
        /// <summary>
        /// Address line 2.
        /// </summary>
        public string AddressLine { get; set; }

        /// <summary>
        /// State/Province.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Postal code.
        /// </summary>
        public string ZipCode { get; set; }

        /// <summary>
        /// The country.
        /// </summary>
        public long? CountryID { get; set; }

        /// <summary>
        /// First name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The company for which this contact is assigned.
        /// </summary>
        public long CompanyID { get; set; }

        /// <summary>
        /// Title.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Email.
        /// </summary>
        public string EmailAddress { get; set; }
        /// <summary>
        /// Facebook URL.
        /// </summary>
        public string FacebookUrl { get; set; }
        /// <summary>
        /// LinkedIn URL.
        /// </summary>
        public string LinkedInUrl { get; set; }
        /// <summary>
        /// Twitter URL.
        /// </summary>
        public string TwitterUrl { get; set; }

        /// <summary>
        /// Notes.
        /// </summary>
        public string Note { get; set; }
#endregion
    }
}
