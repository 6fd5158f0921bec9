/*
 * Maps CRM record class names and their field keys to address book field descriptors, so each
 * field of a record of a known class can be placed in an address book slot. The outer dictionary
 * is keyed by class name and the inner one by the field key in its bracketed, quoted form. Extra
 * phone, fax and email descriptors come from calling CloneWithNewName on the standard Phone, Fax
 * and Email descriptors with new name strings. The same static descriptor instances are shared
 * across all the inner maps.
 */
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Workbooks.Api
{
    /// <summary>
    /// Holds only static, read-only data that is built once when the class is first used. Nothing
    /// here changes it afterwards, so every caller sees the same maps and descriptor instances.
    /// </summary>
    static class BuiltInFields
    {
        /// <summary>
        /// These clones must stay declared above FromClassName. Static field initializers run in
        /// textual order, so if they were moved below, the dictionaries would capture null for
        /// every one of them.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        internal static readonly AddressBookFieldDescriptor Alternate_Phone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Alternate Phone");
        internal static readonly AddressBookFieldDescriptor Home_Phone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home Phone");
        internal static readonly AddressBookFieldDescriptor Home_Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home Mobile");
        internal static readonly AddressBookFieldDescriptor Home_Alternate_Phone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home Alternate Phone");
        /// <summary>
        /// Home_Fax is cloned from Fax, and the three email variants from Email, rather than from
        /// Phone, so each variant starts from the descriptor of its own kind.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Home_Fax = AddressBookFieldDescriptor.Fax.CloneWithNewName("Home Fax");
        internal static readonly AddressBookFieldDescriptor Alternate_Email = AddressBookFieldDescriptor.Email.CloneWithNewName("Alternate Email");
        internal static readonly AddressBookFieldDescriptor Home_Email = AddressBookFieldDescriptor.Email.CloneWithNewName("Home Email");
        internal static readonly AddressBookFieldDescriptor Home_Alternate_Email = AddressBookFieldDescriptor.Email.CloneWithNewName("Home Alternate Email");

        /// <summary>
        /// Lookups are exact and case-sensitive, and the indexer throws KeyNotFoundException for an
        /// unknown class or key, so use TryGetValue when either can be missing. The maps differ by
        /// class. For example, ['name'] gives ContactName for Person and PersonLeadParty but
        /// CompanyName for Organisation. Only Person has home_location entries. Organisation has no
        /// employer_name or person_job_title key. PersonLeadParty has no alternate email or
        /// party_notes key. A key with no entry is simply left unmapped.
        /// </summary>
        internal static readonly IReadOnlyDictionary<string, IReadOnlyDictionary<string, AddressBookFieldDescriptor>> FromClassName =
            new Dictionary<string, IReadOnlyDictionary<string, AddressBookFieldDescriptor>>
            {
                ["Private::Crm::Person"] = new Dictionary<string, AddressBookFieldDescriptor>
                {
                    ["['main_location[street_address]']"] = AddressBookFieldDescriptor.Street,
                    ["['main_location[town]']"] = AddressBookFieldDescriptor.City,
                    ["['main_location[county_province_state]']"] = AddressBookFieldDescriptor.County,
                    ["['main_location[postcode]']"] = AddressBookFieldDescriptor.PostalCode,
                    ["['main_location[country]']"] = AddressBookFieldDescriptor.Country,

                    ["['main_location[email]']"] = AddressBookFieldDescriptor.Email,
                    ["['main_location[alternate_email]']"] = Alternate_Email,
                    ["['home_location[email]']"] = Home_Email,
                    ["['home_location[alternate_email]']"] = Home_Alternate_Email,

                    ["['main_location[telephone]']"] = AddressBookFieldDescriptor.Phone,
                    ["['main_location[alternate_telephone]']"] = Alternate_Phone,
                    ["['main_location[mobile]']"] = Mobile,
                    ["['main_location[fax]']"] = AddressBookFieldDescriptor.Fax,

                    ["['home_location[telephone]']"] = Home_Phone,
                    ["['home_location[alternate_telephone]']"] = Home_Alternate_Phone,
                    ["['home_location[mobile]']"] = Home_Mobile,
                    ["['home_location[fax]']"] = Home_Fax,

                    ["['image_url']"] = AddressBookFieldDescriptor.Picture,
                    ["['name']"] = AddressBookFieldDescriptor.ContactName,
                    ["['employer_name']"] = AddressBookFieldDescriptor.CompanyName,
                    ["['party_notes']"] = AddressBookFieldDescriptor.Notes,
                    ["['person_job_title']"] = AddressBookFieldDescriptor.JobTitle,
                    ["['website']"] = AddressBookFieldDescriptor.Website,
                },
                ["Private::Crm::Organisation"] = new Dictionary<string, AddressBookFieldDescriptor>
                {
                    ["['main_location[street_address]']"] = AddressBookFieldDescriptor.Street,
                    ["['main_location[town]']"] = AddressBookFieldDescriptor.City,
                    ["['main_location[county_province_state]']"] = AddressBookFieldDescriptor.County,
                    ["['main_location[postcode]']"] = AddressBookFieldDescriptor.PostalCode,
                    ["['main_location[country]']"] = AddressBookFieldDescriptor.Country,
                    
                    ["['main_location[email]']"] = AddressBookFieldDescriptor.Email,
                    ["['main_location[alternate_email]']"] = Alternate_Email,

                    ["['main_location[telephone]']"] = AddressBookFieldDescriptor.Phone,
                    ["['main_location[alternate_telephone]']"] = Alternate_Phone,
                    ["['main_location[mobile]']"] = Mobile,
                    ["['main_location[fax]']"] = AddressBookFieldDescriptor.Fax,

                    ["['image_url']"] = AddressBookFieldDescriptor.Picture,
                    ["['name']"] = AddressBookFieldDescriptor.CompanyName,
                    ["['party_notes']"] = AddressBookFieldDescriptor.Notes,
                    ["['website']"] = AddressBookFieldDescriptor.Website,
                },
                ["Private::Crm::PersonLeadParty"] = new Dictionary<string, AddressBookFieldDescriptor>
                {
                    ["['main_location[street_address]']"] = AddressBookFieldDescriptor.Street,
                    ["['main_location[town]']"] = AddressBookFieldDescriptor.City,
                    ["['main_location[county_province_state]']"] = AddressBookFieldDescriptor.County,
                    ["['main_location[postcode]']"] = AddressBookFieldDescriptor.PostalCode,
                    ["['main_location[country]']"] = AddressBookFieldDescriptor.Country,
                    
                    ["['main_location[email]']"] = AddressBookFieldDescriptor.Email,

                    ["['main_location[telephone]']"] = AddressBookFieldDescriptor.Phone,
                    ["['main_location[alternate_telephone]']"] = Alternate_Phone,
                    ["['main_location[mobile]']"] = Mobile,
                    ["['main_location[fax]']"] = AddressBookFieldDescriptor.Fax,

                    ["['image_url']"] = AddressBookFieldDescriptor.Picture,
                    ["['name']"] = AddressBookFieldDescriptor.ContactName,
                    ["['employer_name']"] = AddressBookFieldDescriptor.CompanyName,
                    ["['person_job_title']"] = AddressBookFieldDescriptor.JobTitle,
                    ["['website']"] = AddressBookFieldDescriptor.Website,
                },
            };
    }
}
