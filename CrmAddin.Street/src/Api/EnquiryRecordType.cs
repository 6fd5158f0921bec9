using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    /// <summary>
    /// Describes enquiry records, which can be searched. Their fields are mapped in both directions
    /// between JSON paths and descriptors, and Email and Notes are listed as required descriptors.
    /// </summary>
    internal class EnquiryRecordType : StreetRecordType
    {
        public override bool SupportsSearching => true;
        internal static string SingularName => "Enquiry";
        internal static string PluralName => "Enquiries";
        public override string EntityApiEndPoint => "enquiries";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = 
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                  {BasePath + "first_name",        AddressBookFieldDescriptor.FirstName }
                , {BasePath + "last_name",         AddressBookFieldDescriptor.LastName  }
                , {BasePath + "telephone_number",  AddressBookFieldDescriptor.Phone     }
                , {BasePath + "email_address",     AddressBookFieldDescriptor.Email     }
                , {BasePath + "message",           AddressBookFieldDescriptor.Notes     }
            };

        /// <summary>
        /// This map mirrors PropertyToDescriptorMap entry for entry, so each descriptor goes back
        /// to the same JSON path it was read from. Both dictionaries must be edited together, or a
        /// field read from first_name, for instance, would land under a different path.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                  {AddressBookFieldDescriptor.FirstName, BasePath + "first_name"}
                , {AddressBookFieldDescriptor.LastName, BasePath + "last_name"}
                , {AddressBookFieldDescriptor.Phone, BasePath + "telephone_number"}
                , {AddressBookFieldDescriptor.Email, BasePath + "email_address"}
                , {AddressBookFieldDescriptor.Notes, BasePath + "message"}
            };

        /// <summary>
        /// Email maps to email_address and Notes maps to message in both maps above.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
        {
              AddressBookFieldDescriptor.Email
            , AddressBookFieldDescriptor.Notes
        };

        /// <summary>
        /// True is passed explicitly as the fourth base argument, where ApplicantRecordType passes
        /// false.
        /// </summary>
        public EnquiryRecordType(ICrmAddin addin) : base(addin, "Enquiry", SingularName, true)
        {
        }
    }
}
