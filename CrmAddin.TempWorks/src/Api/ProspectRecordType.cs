/*
 * Describes the TempWorks prospect record type to the shared record-type base. It supplies the
 * search endpoint, the JSON id property, the required descriptors, and two maps that link JSON
 * property names with address book field descriptors.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.TempWorks.Api
{
    internal class ProspectRecordType : TempWorksRecordType
    {
        /// <summary>
        /// Prospects use -1 where the other types use 1 to 3.
        /// </summary>
        protected override int originTypeId => -1;
        protected override string IdProperty => "prospectId";

        internal static string SingularName { get; } = "Prospect";
        /// <summary>
        /// This is set from SingularName when the type is initialized, so it reads "Prospects", and
        /// a change to SingularName changes both names.
        /// </summary>
        internal static string PluralName { get; } = SingularName + "s";
        protected override string EntityApiEndPoint => "Search/Prospects";
        /// <summary>
        /// Maps each JSON property of a prospect to the descriptor it fills. These five pairs must
        /// stay the mirror of DescriptorToPropertyMap, so a field added here needs its reverse
        /// entry there.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {                
                ["name"] = AddressBookFieldDescriptor.ContactName,
                ["lastName"] = AddressBookFieldDescriptor.LastName,
                ["phoneNumber"] = AddressBookFieldDescriptor.Phone,
                ["emailAddress"] = AddressBookFieldDescriptor.Email,
                ["municipality"] = AddressBookFieldDescriptor.City,
            };
        /// <summary>
        /// This is the reverse of PropertyToDescriptorMap, keyed by descriptor. A descriptor with
        /// no entry here has no prospect property to map to.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
              new Dictionary<AddressBookFieldDescriptor, string>
              {
                  [AddressBookFieldDescriptor.ContactName] = "name",
                  [AddressBookFieldDescriptor.LastName] = "lastName",
                  [AddressBookFieldDescriptor.Phone] = "phoneNumber",
                  [AddressBookFieldDescriptor.Email] = "emailAddress",
                  [AddressBookFieldDescriptor.City] = "municipality",
              };
        /// <summary>
        /// Shared by the contact and employee record types for their cell phone fields.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor CellPhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("CellPhone");


        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName,

        };

        /// <summary>
        /// The base constructor is given the name and label "Prospect", as built from
        /// nameof(ProspectRecordType).
        /// </summary>
        public ProspectRecordType(ICrmAddin addin) : base(addin, nameof(ProspectRecordType).Replace("RecordType", ""), SingularName, true) { }
    
    }
}
