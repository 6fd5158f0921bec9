/*
 * Describes the vendor record for the SimPro add-in by filling in the fixed settings that the
 * SimProRecordType base class asks for. These settings are the record names, the endpoint string,
 * and two maps between dotted property paths such as "Address.City" and address-book field
 * descriptors. It also supplies an empty list of dynamic descriptors and the set of required
 * descriptors. Each of these is built once per instance and exposed through get-only overrides, so
 * the class holds no other state.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.SDK.Util;

namespace CrmAddin.SimPro.Api
{
    class VendorRecordType : SimProRecordType
    {
        internal static string SingularName => "Vendor";
        /// <summary>
        /// Built from SingularName, so it yields "Vendor" + "s" = "Vendors".
        /// </summary>
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// The base receives the add-in and SingularName for both the singular and plural name
        /// arguments, so "Vendor" is passed twice and PluralName is not used here.
        /// </summary>
        public VendorRecordType(IXRIRIX.Common.CrmAddin.ICrmAddin addin) : base(addin, singularName: SingularName, pluralName: SingularName, true)
        {
        }

        /// <summary>
        /// Returns the lowercase literal "vendors" on every get. It is not derived from PluralName,
        /// which would give "Vendors".
        /// </summary>
        public override string EntityApiEndPoint
        {
            get
            {
                return "vendors";
            }
        }

        /// <summary>
        /// Uses Add-style initialization, so a repeated key would throw when the instance is
        /// constructed. Both the Address.* and BillingAddress.* paths map to the same Street, City,
        /// State, PostalCode and Country descriptors, so reading from either path yields the same
        /// descriptor.
        /// </summary>
        protected override Dictionary<string, IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor>()
        {
            { "Name",                         IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.CompanyName     },
            { "Phone",                        IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Phone           },
            { "Fax",                          IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Fax             },
            { "Address.Address",              IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Street          },
            { "Address.City",                 IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.City            },
            { "Address.State",                IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.State           },
            { "Address.PostalCode",           IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.PostalCode      },
            { "Address.Country",              IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Country         },
            { "BillingAddress.Address",       IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Street          },
            { "BillingAddress.City",          IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.City            },
            { "BillingAddress.State",         IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.State           },
            { "BillingAddress.PostalCode",    IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.PostalCode      },
            { "BillingAddress.Country",       IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Country         },
            { "Website",                      IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Website         },
            { "PrivateNotes",                 IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Notes           },
            { "Email",                        IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Email           }
        };

        /// <summary>
        /// Uses index-style initialization, which assigns entries in order and lets a repeated key
        /// overwrite the earlier value instead of throwing. The BillingAddress entries come after
        /// the Address entries, so each of those five descriptors ends up mapped to its
        /// BillingAddress path. For example, Street ends at "BillingAddress.Address". The result is
        /// 11 entries, against 16 in PropertyToDescriptorMap.
        /// </summary>
        protected override Dictionary<IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor, string>()
        {
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.CompanyName] =      "Name",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Phone] =            "Phone",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Fax] =              "Fax",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Street] =           "Address.Address",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.City] =             "Address.City",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.State] =            "Address.State",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.PostalCode] =       "Address.PostalCode",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Country] =          "Address.Country",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Street] =           "BillingAddress.Address",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.City] =             "BillingAddress.City",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.State] =            "BillingAddress.State",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.PostalCode] =       "BillingAddress.PostalCode",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Country] =          "BillingAddress.Country",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Website] =          "Website",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Notes] =            "PrivateNotes",
            [IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Email] =            "Email"
        };

        /// <summary>
        /// Left empty, so this record type defines no dynamic descriptors.
        /// </summary>
        protected override List<IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition>();

        /// <summary>
        /// CompanyName is the only required descriptor. Both maps above link it to the "Name"
        /// property.
        /// </summary>
        protected override IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor[]
        {
            IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.CompanyName
        };
    }
}
