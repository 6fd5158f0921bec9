/*
 * Describes potential buyers. They are read from the buyer/potential endpoint, but each list
 * response is read from the same "buyers" property as ordinary buyers, and they use the same name
 * maps and required fields as BuyerRecordType.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmeProfessional.Api
{
    internal class PotentialBuyerRecordType : SmeRecordType
    {
        internal static string SingularName { get; } = "PotentialBuyer";

        /// <summary>
        /// Yields "PotentialBuyers", the name stored in settings and matched case-insensitively by
        /// SmeProfessionalAddin.Load.
        /// </summary>
        internal static string PluralName => SingularName + "s";

        protected override string ListResponseDataProperty { get; } = "buyers";
        protected override string EntityApiEndPoint { get; } = "buyer/potential";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { "first_name", AddressBookFieldDescriptor.FirstName       },
            { "last_name",  AddressBookFieldDescriptor.LastName        }            
        };
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            { AddressBookFieldDescriptor.FirstName, "first_name"  },
            { AddressBookFieldDescriptor.LastName,  "last_name"   }
        };
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[]
        {
            AddressBookFieldDescriptor.FirstName, 
            AddressBookFieldDescriptor.LastName
        };

        public PotentialBuyerRecordType(ICrmAddin addin) : base(addin, "PotentialBuyer", "PotentialBuyer", true)
        {
        }
    }
}
