/*
 * Maps an Acumatica customer record onto address book fields; its contact and address data sit
 * under a nested MainContact object. The endpoint expands MainContact and its Address so that the
 * MainContact.* paths in both maps exist. The two maps are kept as inverses of each other, with
 * Fax where the contact type has Phone3, and notes are read from the customer's own note rather
 * than from the contact's. A static CustomerId descriptor takes the next ordinal from a counter
 * shared with other descriptor definitions.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Acumatica.Api
{
    class CustomerRecordType : AcumaticaRecordType
    {
        internal static string SingularName => "Customer";
        internal static string PluralName => "Customers";

        /// <summary>
        /// Has two placeholders, one fewer than the contact format, so the identifier carries two
        /// values from the record.
        /// </summary>
        protected override string IdFormat => base.Id + "/{0}/{1}";

        /// <summary>
        /// MainContact/Address is listed as its own expansion so the nested MainContact.Address.*
        /// paths have data to read.
        /// </summary>
        public override string EntityApiEndPoint => "Customer?$expand=MainContact,MainContact/Address";

        protected override string IdProperty => "CustomerID.value";

        /// <summary>
        /// This is expression-bodied, so every access builds a new dictionary: a caller's change to
        /// one copy is not seen on the next read. Its entries must keep mirroring
        /// PropertyToDescriptorMap pair for pair.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap =>
            new Dictionary<AddressBookFieldDescriptor, string>()
            {
                { AddressBookFieldDescriptor.CompanyName,       "CustomerName.value"},

                { AddressBookFieldDescriptor.FirstName,         "MainContact.FirstName.value"},
                { AddressBookFieldDescriptor.LastName,          "MainContact.LastName.value"},
                { AddressBookFieldDescriptor.Phone,             "MainContact.Phone1.value"},
                { Phone2,                                       "MainContact.Phone2.value"},
                { AddressBookFieldDescriptor.Fax,               "MainContact.Fax.value"},

                { AddressBookFieldDescriptor.Street,            "MainContact.Address.AddressLine1.value"},
                { Street2,                                      "MainContact.Address.AddressLine2.value"},
                { AddressBookFieldDescriptor.City,              "MainContact.Address.City.value"},
                { AddressBookFieldDescriptor.State,             "MainContact.Address.State.value"},
                { AddressBookFieldDescriptor.Country,           "MainContact.Address.Country.value"},
                { AddressBookFieldDescriptor.PostalCode,        "MainContact.Address.PostalCode.value"},

                { AddressBookFieldDescriptor.Email,             "MainContact.Email.value"},
                { AddressBookFieldDescriptor.Website,           "MainContact.WebSite.value"},
                { AddressBookFieldDescriptor.Notes,             "note.value"},
            };

        /// <summary>
        /// Also rebuilt on every access; as for contacts, only CompanyName is required.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors => new List<AddressBookFieldDescriptor>
        {
            AddressBookFieldDescriptor.CompanyName,
        }.ToArray();

        /// <summary>
        /// Created once per instance; a duplicate key here would make the collection initializer
        /// throw when the record type is constructed.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                { "CustomerName.value",             AddressBookFieldDescriptor.CompanyName},

                { "MainContact.FirstName.value",    AddressBookFieldDescriptor.FirstName},
                { "MainContact.LastName.value",     AddressBookFieldDescriptor.LastName},
                { "MainContact.Phone1.value",       AddressBookFieldDescriptor.Phone},
                { "MainContact.Phone2.value",       Phone2 },
                { "MainContact.Fax.value",          AddressBookFieldDescriptor.Fax},

                { "MainContact.Address.AddressLine1.value", AddressBookFieldDescriptor.Street},
                { "MainContact.Address.AddressLine2.value", Street2},
                { "MainContact.Address.City.value", AddressBookFieldDescriptor.City},
                { "MainContact.Address.State.value", AddressBookFieldDescriptor.State},
                { "MainContact.Address.Country.value", AddressBookFieldDescriptor.Country},
                { "MainContact.Address.PostalCode.value",AddressBookFieldDescriptor.PostalCode},

                { "MainContact.Email.value", AddressBookFieldDescriptor.Email},
                { "MainContact.WebSite.value", AddressBookFieldDescriptor.Website},
                { "note.value",                     AddressBookFieldDescriptor.Notes},
            };

        /// <summary>
        /// Passes the same literal for both names, matching SingularName.
        /// </summary>
        public CustomerRecordType(ICrmAddin addin) : base(addin, "Customer", "Customer") { }

        /// <summary>
        /// Because the field is static, the increment runs once, when the type is initialized. The
        /// ordinal it receives depends on how many other increments of NameFields ran before it,
        /// such as the one for VendorRecordType.VendorID.
        /// </summary>
        public static AddressBookFieldDescriptor CustomerId = new AddressBookFieldDescriptor("CustomerId", FieldType.Text, FieldWellKnownName.Custom,
            "Customer Id",
            ordinal: ++AddressBookFieldDescriptor.NameFields);
    }
}
