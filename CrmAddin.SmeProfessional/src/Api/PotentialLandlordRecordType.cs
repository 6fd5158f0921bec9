/*
 * Describes the potential-landlord record type for the SME Professional add-in. It supplies the
 * "landlord/potential" endpoint and the "potential_landlords" key that holds the rows in a list
 * response. It maps first_name and last_name to the name descriptors in both directions and
 * requires both names, while fetching and all other mapping come from SmeRecordType.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmeProfessional.Api
{
    internal class PotentialLandlordRecordType : SmeRecordType
    {
        internal static string SingularName => "PotentialLandlord";

        /// <summary>
        /// Evaluates to "PotentialLandlords".
        /// </summary>
        internal static string PluralName => SingularName + "s";

        protected override string ListResponseDataProperty => "potential_landlords";

        protected override string EntityApiEndPoint => "landlord/potential";


        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            ["first_name"] = AddressBookFieldDescriptor.FirstName,
            ["last_name"] = AddressBookFieldDescriptor.LastName,
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            [AddressBookFieldDescriptor.FirstName] = "first_name",
            [AddressBookFieldDescriptor.LastName] = "last_name",
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName
        };

        /// <summary>
        /// SingularName serves as both id and display name, and true is passed as canCreate.
        /// </summary>
        public PotentialLandlordRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName, true)
        {

        }
    }
}
