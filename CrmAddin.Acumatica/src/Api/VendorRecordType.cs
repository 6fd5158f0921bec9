/*
 * Maps an Acumatica vendor record onto address book fields in the same shape as the customer type,
 * with VendorName in place of CustomerName and contact data under MainContact. Unlike customers,
 * vendors require a country as well as a company name. The descriptor-to-property map is rebuilt
 * by its getter on every read, while the reverse map is built once per instance. A static VendorID
 * descriptor claims the next ordinal from the shared NameFields counter.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Acumatica.Api
{
    class VendorRecordType : AcumaticaRecordType
    {
        internal static string SingularName => "Vendor";
        internal static string PluralName => "Vendors";

        /// <summary>
        /// Has two placeholders, like the customer format and one fewer than the contact format.
        /// </summary>
        protected override string IdFormat => base.Id + "/{0}/{1}";

        /// <summary>
        /// Both expansions are listed so that the MainContact.* and MainContact.Address.* paths in
        /// the maps below resolve.
        /// </summary>
        public override string EntityApiEndPoint => "Vendor?$expand=MainContact,MainContact/Address";

        /// <summary>
        /// Read with SelectToken as a nested path: the value member inside the VendorID object.
        /// </summary>
        protected override string IdProperty => "VendorID.value";

        #region Maps

        // A map between properties on the Acumatica json and AddressBookFieldDescriptors

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap
        {
            get
            {
                // A new dictionary is returned on each get, so callers never share an instance.
                // Any entry added here needs its inverse added to PropertyToDescriptorMap, or a
                // field read from the JSON cannot be written back.
                return new Dictionary<AddressBookFieldDescriptor, string>()
                {
                    { AddressBookFieldDescriptor.CompanyName,   "VendorName.value"},

                    { AddressBookFieldDescriptor.FirstName,     "MainContact.FirstName.value"},
                    { AddressBookFieldDescriptor.LastName,      "MainContact.LastName.value"},
                    { AddressBookFieldDescriptor.Phone,         "MainContact.Phone1.value"},
                    { Phone2,                                   "MainContact.Phone2.value"},
                    { AddressBookFieldDescriptor.Fax,           "MainContact.Fax.value"},

                    { AddressBookFieldDescriptor.Street,        "MainContact.Address.AddressLine1.value"},
                    { Street2,                                  "MainContact.Address.AddressLine2.value"},
                    { AddressBookFieldDescriptor.City,          "MainContact.Address.City.value"},
                    { AddressBookFieldDescriptor.State,         "MainContact.Address.State.value"},
                    { AddressBookFieldDescriptor.Country,       "MainContact.Address.Country.value"},
                    { AddressBookFieldDescriptor.PostalCode,    "MainContact.Address.PostalCode.value"},

                    { AddressBookFieldDescriptor.Email,         "MainContact.Email.value"},
                    { AddressBookFieldDescriptor.Website,       "MainContact.WebSite.value"},
                    { AddressBookFieldDescriptor.Notes,         "note.value"},
                };
            }
        }

        /// <summary>
        /// Rebuilt on each access. Country is required here but not for customers or contacts, so a
        /// vendor missing MainContact.Address.Country fails a requirement that the other types
        /// would let pass.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors => new List<AddressBookFieldDescriptor>
        {
            AddressBookFieldDescriptor.CompanyName,
            AddressBookFieldDescriptor.Country
        }.ToArray();

        /// <summary>
        /// Initialized once per instance; as with any collection initializer, a repeated key throws
        /// when the object is created.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                { "VendorName.value",               AddressBookFieldDescriptor.CompanyName},

                { "MainContact.FirstName.value",    AddressBookFieldDescriptor.FirstName},
                { "MainContact.LastName.value",     AddressBookFieldDescriptor.LastName},
                { "MainContact.Phone1.value",       AddressBookFieldDescriptor.Phone},
                { "MainContact.Phone2.value",       Phone2},
                { "MainContact.Fax.value",          AddressBookFieldDescriptor.Fax},

                { "MainContact.Address.AddressLine1.value", AddressBookFieldDescriptor.Street},
                { "MainContact.Address.AddressLine2.value", Street2},
                { "MainContact.Address.City.value", AddressBookFieldDescriptor.City},
                { "MainContact.Address.State.value", AddressBookFieldDescriptor.State},
                { "MainContact.Address.Country.value", AddressBookFieldDescriptor.Country},
                { "MainContact.Address.PostalCode.value", AddressBookFieldDescriptor.PostalCode},

                { "MainContact.Email.value", AddressBookFieldDescriptor.Email},
                { "MainContact.WebSite.value", AddressBookFieldDescriptor.Website},
                { "note.value",                     AddressBookFieldDescriptor.Notes},
            };

        #endregion Maps

        /// <summary>
        /// Passes the same literal for both names, matching SingularName.
        /// </summary>
        public VendorRecordType(ICrmAddin addin) : base(addin, "Vendor", "Vendor") { }

        #region Descriptors

        /// <summary>
        /// The pre-increment makes the ordinal one past the counter's value at the moment this type
        /// is initialized, and it raises the shared NameFields counter for any descriptor created
        /// afterwards.
        /// </summary>
        public static AddressBookFieldDescriptor VendorID = new AddressBookFieldDescriptor("VendorId", FieldType.Text, FieldWellKnownName.Custom,
            "Vendor Id",
            ordinal: ++AddressBookFieldDescriptor.NameFields);

        #endregion Descriptors
    }
}
