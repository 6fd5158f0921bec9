/*
 * Describes the Sage 50 ledger record types shared by the sales and purchase ledgers. It maps Sage
 * 50 account columns to address book field descriptors in both directions. It also fixes how
 * record ids are formed and which descriptor is required. Descriptors for fields the standard set
 * lacks are cloned from standard ones under new names, such as the second street line and the
 * delivery address and phone. Subclasses supply only the id, the name and whether records can be
 * created.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Sage50Accounts.Api
{
    internal abstract partial class Sage50AccountsRecordType : CrmRecordType
    {
        /// <summary>
        /// These clones give the second street line, the other phone and the delivery fields keys
        /// of their own, apart from the standard descriptors they copy. The maps below are instance
        /// properties that read these static fields, and static initializers run before any
        /// instance is built, so the fields are set by the time the maps use them.
        /// </summary>
        public static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
        public static AddressBookFieldDescriptor PhoneOther = AddressBookFieldDescriptor.Phone.CloneWithNewName("Other");
        public static AddressBookFieldDescriptor PhoneDelivery = AddressBookFieldDescriptor.Phone.CloneWithNewName("Delivery");
        public static AddressBookFieldDescriptor StreetDelivery = AddressBookFieldDescriptor.Street.CloneWithNewName("Delivery Street");
        public static AddressBookFieldDescriptor Street2Delivery = AddressBookFieldDescriptor.Street.CloneWithNewName("Delivery Street 2");
        public static AddressBookFieldDescriptor CityDelivery = AddressBookFieldDescriptor.City.CloneWithNewName("Delivery City");
        public static AddressBookFieldDescriptor StateDelivery = AddressBookFieldDescriptor.State.CloneWithNewName("Delivery State");
        public static AddressBookFieldDescriptor PostalCodeDelivery = AddressBookFieldDescriptor.PostalCode.CloneWithNewName("Delivery Postal Code");

        /// <summary>
        /// Adds one format placeholder after the record type's Id, so the sales ledger gets
        /// "SalesLedger/{0}" and the purchase ledger gets "PurchaseLedger/{0}".
        /// </summary>
        protected override string IdFormat => base.Id + "/{0}";
        /// <summary>
        /// Names ACCOUNT_REF as the column the base type uses as the id property.
        /// </summary>
        protected override string IdProperty => "ACCOUNT_REF";

        /// <summary>
        /// The main address columns map onto the Street, City, State and PostalCode descriptors.
        /// The delivery address and delivery phone have fields of their own.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            // Contact card > General:
            { "NAME", AddressBookFieldDescriptor.CompanyName },
            { "ADDRESS_1", AddressBookFieldDescriptor.Street },
            { "ADDRESS_2", Street2 },
            { "ADDRESS_3", AddressBookFieldDescriptor.City },
            { "ADDRESS_4", AddressBookFieldDescriptor.State },
            { "ADDRESS_5", AddressBookFieldDescriptor.PostalCode },

            // Contact card > More Info:
            { "CONTACT_NAME", AddressBookFieldDescriptor.ContactName },
            { "DEPT_NAME", AddressBookFieldDescriptor.Department },

            // Contact card > Phone:
            { "TELEPHONE", AddressBookFieldDescriptor.Phone },
            { "TELEPHONE_2", PhoneOther },

            // Contact card > Delivery:
            { "DEL_ADDRESS_1", StreetDelivery },
            { "DEL_ADDRESS_2", Street2Delivery },
            { "DEL_ADDRESS_3", CityDelivery },
            { "DEL_ADDRESS_4", StateDelivery },
            { "DEL_ADDRESS_5", PostalCodeDelivery },
            { "DEL_TELEPHONE", PhoneDelivery },

            // Contact card > General:
            { "E_MAIL", AddressBookFieldDescriptor.Email },
            { "WEB_ADDRESS", AddressBookFieldDescriptor.Website },
        };

        /// <summary>
        /// Mirrors the column map entry for entry, so a column added to one map should be added to
        /// the other to keep lookups in both directions in step. This map uses indexer
        /// initializers, which overwrite a key that repeats. The map above uses Add, which throws
        /// ArgumentException on a repeated key. A clone that equals its source descriptor would
        /// therefore replace an entry here without any error.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>()
            {
                [AddressBookFieldDescriptor.CompanyName] = "NAME",
                [AddressBookFieldDescriptor.Street] = "ADDRESS_1",
                [Street2] = "ADDRESS_2",
                [AddressBookFieldDescriptor.City] = "ADDRESS_3",
                [AddressBookFieldDescriptor.State] = "ADDRESS_4",
                [AddressBookFieldDescriptor.PostalCode] = "ADDRESS_5",

                [AddressBookFieldDescriptor.ContactName] = "CONTACT_NAME",
                [AddressBookFieldDescriptor.Department] = "DEPT_NAME",

                [AddressBookFieldDescriptor.Phone] = "TELEPHONE",
                [PhoneOther] = "TELEPHONE_2",

                [StreetDelivery] = "DEL_ADDRESS_1",
                [Street2Delivery] = "DEL_ADDRESS_2",
                [CityDelivery] = "DEL_ADDRESS_3",
                [StateDelivery] = "DEL_ADDRESS_4",
                [PostalCodeDelivery] = "DEL_ADDRESS_5",
                [PhoneDelivery] = "DEL_TELEPHONE",

                [AddressBookFieldDescriptor.Email] = "E_MAIL",
                [AddressBookFieldDescriptor.Website] = "WEB_ADDRESS",
            };

        /// <summary>
        /// Only ContactName is listed, so CompanyName is not among the required descriptors even
        /// though it is mapped.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            new AddressBookFieldDescriptor[]
            {
                AddressBookFieldDescriptor.ContactName,
            };

        /// <summary>
        /// Subclasses choose the id, name and canCreate. The remaining three base arguments are
        /// fixed here to false, null and false for every Sage 50 record type.
        /// </summary>
        public Sage50AccountsRecordType(ICrmAddin addin, string id, string name, bool canCreate) : base(addin, id, name, canCreate, false, null, false)
        {
        }

        /// <summary>
        /// The ledgers are only read, and Sage 50 is only asked to show an account, so no phone
        /// activity can be created for a record.
        /// </summary>
        public override bool SupportsCreatePhoneActivity => false;

        /// <summary>
        /// Also false, so neither phone activity option is offered.
        /// </summary>
        public override bool SupportsCreatePhoneActivityAndShow => false;
    }
}
