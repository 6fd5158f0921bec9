/*
 * Turns eGroupware contact JSON into address book records. One map gives the JSON path for each
 * descriptor when reading, and a second map gives the path for each descriptor in the other
 * direction. GetAddressBookRecordFromJsonWithId walks the read map and asks GetFieldValue for each
 * path's value. GetFieldValue reads notes and the picture itself and hands every other descriptor
 * to the base class. Only fields with a non-null, non-blank value end up in the record.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.EGroupware.Api
{
    internal class ContactRecordType : CrmRecordType
    {
        /// <summary>
        /// These phone descriptors are cloned from Phone under their own display names, so each
        /// phone slot in the maps below has its own key next to Phone.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
		internal static readonly AddressBookFieldDescriptor PrivateMobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Private Mobile");
        internal static readonly AddressBookFieldDescriptor Home_Phone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home Phone");
		internal static readonly AddressBookFieldDescriptor Other_Phone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Other Phone");

        internal static string SingularName => "Contact";
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Contacts can be shown only in edit mode, and phone activities are not offered for them.
        /// </summary>
        public override bool SupportsShowRecord => false;
        public override bool SupportsShowRecordInEditMode => true;
        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;

        /// <summary>
        /// The keys are JSON paths into an eGroupware contact, read in the order listed here. The
        /// street path ends in a wildcard so that it gathers every street line.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            ["addresses.work.street[*].value"] = AddressBookFieldDescriptor.Street,
            ["addresses.work.locality"] = AddressBookFieldDescriptor.City,
            ["addresses.work.region"] = AddressBookFieldDescriptor.State,
            ["addresses.work.postcode"] = AddressBookFieldDescriptor.PostalCode,
            ["addresses.work.country"] = AddressBookFieldDescriptor.Country,
            ["fullName"] = AddressBookFieldDescriptor.ContactName,
            ["organizations.org.name"] = AddressBookFieldDescriptor.CompanyName,
            ["emails.work.email"] = AddressBookFieldDescriptor.Email,
            ["phones.tel_work.phone"] = AddressBookFieldDescriptor.Phone,
            ["phones.tel_other.phone"] = Other_Phone,
            ["phones.tel_cell.phone"] = Mobile,
            ["phones.tel_cell_private.phone"] = PrivateMobile,
            ["phones.tel_home.phone"] = Home_Phone,

            ["online.url.resource"] = AddressBookFieldDescriptor.Website,
            ["kind"] = AddressBookFieldDescriptor.ContactType,

            ["titles.title.title"] = AddressBookFieldDescriptor.JobTitle,
            ["photos.photo.href"] = AddressBookFieldDescriptor.Picture,
            ["notes"] = AddressBookFieldDescriptor.Notes
        };


        /// <summary>
        /// The write-side street path has no wildcard suffix, and Picture has no entry here, so the
        /// picture is only ever read.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            [AddressBookFieldDescriptor.Street] = "addresses.work.street",
            [AddressBookFieldDescriptor.City] = "addresses.work.locality",
            [AddressBookFieldDescriptor.State] = "addresses.work.region",
            [AddressBookFieldDescriptor.PostalCode] = "addresses.work.postcode",
            [AddressBookFieldDescriptor.Country] = "addresses.work.country",
            [AddressBookFieldDescriptor.ContactName] = "fullName",
            [AddressBookFieldDescriptor.CompanyName] = "organizations.org.name",
            [AddressBookFieldDescriptor.Email] = "emails.work.email",
            [AddressBookFieldDescriptor.Phone] = "phones.tel_work.phone",
            [Other_Phone] = "phones.tel_other.phone",
            [Mobile] = "phones.tel_cell.phone",
            [PrivateMobile] = "phones.tel_cell_private.phone",
            [Home_Phone] = "phones.tel_home.phone",

            [AddressBookFieldDescriptor.Website] = "online.url.resource",
            [AddressBookFieldDescriptor.ContactType] = "kind",

            [AddressBookFieldDescriptor.JobTitle] = "titles.title.title",
            [AddressBookFieldDescriptor.Notes] = "notes"
        };

        /// <summary>
        /// No dynamic descriptors are defined, so only the fixed descriptors above apply.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        /// <summary>
        /// ContactName is the only descriptor a contact must have.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.ContactName };

        public ContactRecordType(ICrmAddin addin) : base(addin, "Contacts", "Contact", true, false, null, false)
        {
        }

        /// <summary>
        /// Builds one field per mapped path that has a value, then wraps the fields with the given
        /// id and this record type.
        /// </summary>
        internal AddressBookRecord GetAddressBookRecordFromJsonWithId(string id, JObject json)
        {
            List<AddressBookField> fields = new List<AddressBookField>();

            foreach (var property in this.PropertyToDescriptorMap.Keys)
            {
                AddressBookFieldDescriptor descriptor = this.PropertyToDescriptorMap[property];
                object obj = this.GetFieldValue(descriptor, property, json);

                // Strings that are empty or only whitespace are dropped, so an empty "fullName"
                // adds no field.
                if (obj is string str)
                {
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        fields.Add(this.GetAddressBookField(descriptor, obj));
                    }
                }
                else if (obj != null)
                {
                    // Non-string values, such as the result of the picture download, are added
                    // without further checks.
                    fields.Add(this.GetAddressBookField(descriptor, obj));
                }
            }

            return new AddressBookRecord(this, id, fields.ToArray());
        }

        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            // Notes are read with the top-level indexer, not SelectToken, so the "notes" key must
            // sit directly on the contact object.
            if(descriptor == AddressBookFieldDescriptor.Notes)
            {
                var notes = json[property];
                if (notes == null) return null;

                if (notes.Type == JTokenType.Array)
                {
                    // Array elements are joined with a space and a newline, so ["a","b"] gives
                    // "a", a space, a newline, then "b".
                    return string.Join(" " + Environment.NewLine, notes);
                }
                else if (notes.Type == JTokenType.String)
                {
                    return (string)notes;
                }
                else
                {
                    // Numbers, objects and other token types give null, so no notes field is
                    // added.
                    return null;
                }
            }
            else if (descriptor == AddressBookFieldDescriptor.Picture)
            {
                // The picture link is found with SelectToken along the dotted path
                // "photos.photo.href".
                var uri = (string)json.SelectToken(property);
                if (uri != null)
                {
                    // Is no avatar AND avatar image is stored in eGroupware database
                    if (!string.IsNullOrEmpty(uri) &&
                        Uri.TryCreate(uri, UriKind.Absolute, out Uri u) &&
                        !string.IsNullOrEmpty(u.Query) &&
                        HttpUtility.ParseQueryString(u.Query)["lavatar"] != "1")
                    {
                        // A download starts only for an absolute URL that has a query string whose
                        // "lavatar" parameter is not "1". So a link ending in "?lavatar=1", a
                        // relative link, or a link with no query all fall through to null.
                        return (base.Addin as EGroupwareAddin).Client.DownloadPictureAsync(u);
                    }
                }
                return null;
            }
            else
            {
                // Every other descriptor is resolved by the base implementation with the same path
                // and JSON.
                return base.GetFieldValue(descriptor, property, json);
            }
        }

    }
}
