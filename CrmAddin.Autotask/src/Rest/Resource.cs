/*
 * Defines the Autotask resource record, which has the same three roles as the contact entity.
 * Fields lists the properties to request, GetSearchFilter builds an AND group of filters from a
 * SearchParameters, and AddressBookFields maps an instance to address book entries. The search
 * covers only email, names and phone numbers; notes and places in the parameters are not used.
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
    /// Autotask resource entity.
    /// </summary>
    public class Resource: EntityBase
    {
        #region static

        /// <summary>
        /// The fields that should be queried.
        /// </summary>
        public static new IEnumerable<string> Fields => EntityBase.Fields.Concat(new [] { "FirstName", "LastName", "HomePhone", "MobilePhone", "OfficePhone", "Email", "ResourceType" });

        /// <summary>
        /// Returns a filter matching the provided query string.
        /// </summary>
        internal static Filter GetSearchFilter(SearchParameters search)
        {
#pragma warning disable ELL001 // Unsupported escape sequence
            var items = new List<Filter>();
            // The email criterion targets the Email field, which is this entity's name for the
            // address.
            if (!string.IsNullOrEmpty(search.EmailAddress))
                items.Add(new ComparisonFilter<string> { Op = "contains", Field = "Email", Value = search.EmailAddress });

            // Each name that is non-blank after trimming becomes an OR of FirstName and LastName
            // contains tests. The outer AND then requires every name to match one of the two
            // fields.
            if (search.Names?.Any(n => !string.IsNullOrEmpty(n)) == true)
                foreach (var n in search.Names.Where(n => !string.IsNullOrEmpty(n?.Trim())))
                    items.Add(new GroupFilter(false)
                    {
                        Items = new [] { new ComparisonFilter<string> { Op = "contains", Field = "FirstName", Value = n.Trim() }, new ComparisonFilter<string> { Op = "contains", Field = "LastName", Value = n.Trim() }, }
                    });

            if (search.TelephoneNumber != null)
            {
                var infix = new List<ComparisonFilter<string>>();
                // Only the last two search digits are compared, using endsWith across the three
                // phone fields, and a match in any one of them is enough. "0123" gives "23", and a
                // one-digit value is kept whole.
                var val = search.TelephoneNumber.SearchDigits.Substring(Math.Max(0, search.TelephoneNumber.SearchDigits.Length - 2));
                foreach (var field in new [] { "HomePhone", "MobilePhone", "OfficePhone" })
                    infix.Add(new ComparisonFilter<string> { Op = "endsWith", Field = field, Value = val });
                items.Add(new GroupFilter(false) { Items = infix.ToArray() });
            }

            // An empty search yields an AND group with an empty Items array.
            return new GroupFilter(true) { Items = items.ToArray() };
#pragma warning restore ELL001 // Unsupported escape sequence
        }
        #endregion

        #region address book
        /// <summary>
        /// These phone descriptor clones are labelled Office, Mobile and Home and are shared by all
        /// instances, so the three numbers appear as separate phone entries.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor OfficePhoneDescriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Office");
        internal static readonly AddressBookFieldDescriptor MobilePhoneDescriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        internal static readonly AddressBookFieldDescriptor HomePhoneDescriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home");

        /// <summary>
        /// The array is built anew on each read, and ResourceType is reported as the contact type.
        /// The name is joined and trimmed, so a resource with only a first name gets no trailing
        /// space.
        /// </summary>
        internal override IEnumerable<AddressBookField> AddressBookFields => new[]
        {
            new AddressBookField(AddressBookFieldDescriptor.Email, Email),
            new AddressBookField(AddressBookFieldDescriptor.ContactName, (FirstName + " " + LastName).Trim()),
            new AddressBookField(OfficePhoneDescriptor, OfficePhone),
            new AddressBookField(MobilePhoneDescriptor, MobilePhone),
            new AddressBookField(HomePhoneDescriptor, HomePhone),
            new AddressBookField(AddressBookFieldDescriptor.ContactType, ResourceType)
        };
        #endregion

        #region display columns
        /// <summary>
        /// Email address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// First name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Home phone number.
        /// </summary>
        public string HomePhone { get; set; }

        /// <summary>
        /// Mobile phone number.
        /// </summary>
        public string MobilePhone { get; set; }

        /// <summary>
        /// Office phone number.
        /// </summary>
        public string OfficePhone { get; set; }

        /// <summary>
        /// Resource type - probably not useful for name but we get it anyway.
        /// </summary>
        public string ResourceType { get; set; }
        #endregion
    }
}
