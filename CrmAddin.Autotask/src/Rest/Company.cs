/*
 * Models an Autotask company for the REST client. It lists the field names to request, builds a
 * search filter from SearchParameters, and maps its properties to address-book fields. Null
 * properties are left out of the JSON, and the date fields are also left out when they hold their
 * default values. The cursor filters on LastActivityDate and uses CreateDate to choose between
 * Added and Changed.
 */
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CrmAddin.Autotask.Rest
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Company : EntityBase
    {
        /// <summary>
        /// Hides EntityBase.Fields and adds the company fields after the base ones. Because the
        /// names come from nameof, renaming a property changes the field name that is requested.
        /// </summary>
        public static new IEnumerable<string> Fields => EntityBase.Fields.Concat(new[]
        {
            nameof(CreateDate),
            nameof(LastActivityDate),
            nameof(LastTrackedModifiedDateTime),
            nameof(IsActive),
            nameof(CompanyName),
            nameof(AlternatePhone1),
            nameof(AlternatePhone2),
            nameof(Phone),
            nameof(Fax),
            nameof(Address1),
            nameof(Address2),
            nameof(City),
            nameof(State),
            nameof(CountryID),
            nameof(PostalCode),
            nameof(WebAddress),
            nameof(CompanyType),
        });

        /// <summary>
        /// The top group is built with true. It holds one filter per name, one per website, and at
        /// most one group each for places and phones. Those two groups are built with false and
        /// test a single value against several fields. An empty search gives a top group with no
        /// items.
        /// </summary>
        internal static Filter GetSearchFilter(SearchParameters search)
        {
            var top = new GroupFilter(true);
            var items = new List<Filter>();

            if (search.Names?.Any(n => !string.IsNullOrEmpty(n)) == true)
            {
                // Names that are only whitespace are skipped and the rest are trimmed before
                // matching.
                foreach (var name in search.Names.Where(n => !string.IsNullOrEmpty(n?.Trim())))
                {
                    items.Add(new ComparisonFilter<string>
                    {
                        Op = "contains",
                        Field = nameof(CompanyName),
                        Value = name.Trim()
                    });
                }
            }

            if (search.Others?.Any(w => !string.IsNullOrEmpty(w)) == true)
            {
                // Websites are skipped when blank after trimming, but a kept value is passed on
                // untrimmed.
                foreach (var website in search.Others.Where(o => !string.IsNullOrEmpty(o?.Trim())))
                {
                    items.Add(new ComparisonFilter<string>()
                    {
                        Op = "contains",
                        Field = nameof(WebAddress),
                        Value = website
                    });
                }
            }

            if (search.Places?.Any(p => !string.IsNullOrEmpty(p)) == true)
            {
                var placeItems = new List<ComparisonFilter<string>>();
                // All non-blank places are joined into one string. For example, "Main St", " ",
                // "Springfield" becomes "Main St Springfield", which is then checked against each
                // address field. If every place is whitespace, the value is an empty string.
                var place = string.Join(" ", search.Places.Where(p => !string.IsNullOrEmpty(p?.Trim()))).Trim();
                foreach (var field in new[] { nameof(Address1), nameof(Address2), nameof(City), nameof(State), nameof(PostalCode) })
                {
                    placeItems.Add(new ComparisonFilter<string>()
                    {
                        Op = "contains",
                        Field = field,
                        Value = place
                    });
                }

                items.Add(new GroupFilter(false) { Items = placeItems.ToArray() });
            }

            if (search.TelephoneNumber != null)
            {
                var phoneItems = new List<ComparisonFilter<string>>();
                // Keeps the last two search digits: "0123456789" gives "89". A single digit gives
                // Math.Max(0, -1) = 0, so the whole string is kept.
                var searchDigits = search.TelephoneNumber.SearchDigits.Substring(
                    Math.Max(0, search.TelephoneNumber.SearchDigits.Length - 2));

                // The digits are matched with endsWith against all four number fields.
                foreach (var field in new[] { nameof(Phone), nameof(AlternatePhone1), nameof(AlternatePhone2), nameof(Fax) })
                {
                    phoneItems.Add(new ComparisonFilter<string>
                    {
                        Op = "endsWith",
                        Field = field,
                        Value = searchDigits
                    });
                }

                items.Add(new GroupFilter(false)
                {
                    Items = phoneItems.ToArray(),
                });
            }

            top.Items = items.ToArray();
            return top;
        }

        /// <summary>
        /// These are derived from the Phone and Street descriptors, so the extra numbers and the
        /// second street line appear as separate fields of the same kind.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor AlternatePhone1Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Alternate 1");
        internal static readonly AddressBookFieldDescriptor AlternatePhone2Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Alternate 2");
        internal static readonly AddressBookFieldDescriptor FaxDescriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Fax");
        internal static readonly AddressBookFieldDescriptor Street2Descriptor = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");

        /// <summary>
        /// CountryID is passed as the numeric id. A CompanyType of 0, the int default, becomes a
        /// null contact type.
        /// </summary>
        internal override IEnumerable<AddressBookField> AddressBookFields => new[]
        {
            new AddressBookField(AddressBookFieldDescriptor.City, City),
            new AddressBookField(AddressBookFieldDescriptor.CompanyName, CompanyName),
            new AddressBookField(AddressBookFieldDescriptor.Country, CountryID),
            new AddressBookField(AddressBookFieldDescriptor.Phone, Phone),
            new AddressBookField(AlternatePhone1Descriptor, AlternatePhone1),
            new AddressBookField(AlternatePhone2Descriptor, AlternatePhone2),
            new AddressBookField(FaxDescriptor, Fax),
            new AddressBookField(AddressBookFieldDescriptor.PostalCode, PostalCode),
            new AddressBookField(AddressBookFieldDescriptor.State, State),
            new AddressBookField(AddressBookFieldDescriptor.Street, Address1),
            new AddressBookField(Street2Descriptor, Address2),
            new AddressBookField(AddressBookFieldDescriptor.Website, WebAddress),
            new AddressBookField(AddressBookFieldDescriptor.ContactType, CompanyType == default ? default(int?) : CompanyType),
        };

        public bool? IsActive { get; set; }

        /// <summary>
        /// DefaultValueHandling.Ignore omits an unset CreateDate (DateTime.MinValue) when
        /// serializing.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime CreateDate { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? LastActivityDate { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? LastTrackedModifiedDateTime { get; set; }

        public long OwnerResourceID { get; set; }

        public string Phone { get; set; }
        public string AlternatePhone1 { get; set; }
        public string AlternatePhone2 { get; set; }
        public string Fax { get; set; }

        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public long? CountryID { get; set; }

        public string CompanyName { get; set; }
        public int CompanyType { get; set; }
        public string WebAddress { get; set; }
    }
}
