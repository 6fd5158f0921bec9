/*
 * Describes the organisation record type. Each static descriptor pairs a backslash-separated path
 * into a customer record with a field type, a well-known field name and a display label. The
 * constructor hands these descriptors to the base class as two arrays. IdPath and MainBodyPath
 * both point under CustomerInformationDetail\CustomerParty, so the id sits beside the organisation
 * body rather than inside it.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Utils;

namespace CrmAddin.DealerSocket.Api
{
    internal class OrganisationRecordType : DealerSocketRecordType
    {
        internal static readonly AddressBookFieldDescriptor CompanyName = new AddressBookFieldDescriptor("CompanyName", FieldType.Character, FieldWellKnownName.CompanyName, "CompanyName");
        /// <summary>
        /// The contact person's name parts sit under PrimaryContact\SpecifiedPerson, two levels
        /// below the organisation body.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor FirstName = new AddressBookFieldDescriptor("PrimaryContact\\SpecifiedPerson\\GivenName", FieldType.Character, FieldWellKnownName.PsnFirstName, "First name");
        internal static readonly AddressBookFieldDescriptor MiddleName = new AddressBookFieldDescriptor("PrimaryContact\\SpecifiedPerson\\MiddleName", FieldType.Character, FieldWellKnownName.PsnFirstName, "Middle name");
        internal static readonly AddressBookFieldDescriptor FamilyName = new AddressBookFieldDescriptor("PrimaryContact\\SpecifiedPerson\\FamilyName", FieldType.Character, FieldWellKnownName.PsnLastName, "Last name");
        /// <summary>
        /// The address parts share the PostalAddress prefix.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor LineOne = new AddressBookFieldDescriptor("PostalAddress\\LineOne", FieldType.Character, FieldWellKnownName.AddressInformationLine1, "LineOne");
        internal static readonly AddressBookFieldDescriptor LineTwo = new AddressBookFieldDescriptor("PostalAddress\\LineTwo", FieldType.Character, FieldWellKnownName.AddressInformationLine1, "LineTwo");
        internal static readonly AddressBookFieldDescriptor CityName = new AddressBookFieldDescriptor("PostalAddress\\CityName", FieldType.Character, FieldWellKnownName.AddressInformationLine2, "CityName");
        internal static readonly AddressBookFieldDescriptor Postcode = new AddressBookFieldDescriptor("PostalAddress\\Postcode", FieldType.Character, FieldWellKnownName.AddressInformationZipCode, "Postcode");
        internal static readonly AddressBookFieldDescriptor State = new AddressBookFieldDescriptor("PostalAddress\\StateOrProvinceCountrySub-DivisionID", FieldType.Character, FieldWellKnownName.AddressInformationState, "State");
        /// <summary>
        /// These paths are verbatim strings, so a single backslash separates each step, the same as
        /// the doubled backslashes in the lines above. Phone is the only descriptor typed Numeric.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Phone = new AddressBookFieldDescriptor(@"PrimaryContact\SpecifiedPerson\TelephoneCommunication\CompleteNumber", FieldType.Numeric, FieldWellKnownName.Phone1, "Phone");
        internal static readonly AddressBookFieldDescriptor Email = new AddressBookFieldDescriptor(@"PrimaryContact\SpecifiedPerson\URICommunication\URIID", FieldType.Character, FieldWellKnownName.Email1, "Email");
        internal static string SingularName { get { return "Organisation"; } }
        /// <summary>
        /// Appends "s" to SingularName, so this gives "Organisations".
        /// </summary>
        internal static string PluralName { get { return SingularName + "s"; } }
        protected override string IdPath { get { return @"CustomerInformationDetail\CustomerParty\PartyID"; } }
        public override string MainBodyPath { get { return @"CustomerInformationDetail\CustomerParty\SpecifiedOrganization"; } }

        public OrganisationRecordType(ICrmAddin addin) : base(addin, "Organisation", "Organisation", false)
        {
            // The nine single-value descriptors go in _fields. Phone and Email are left out here
            // so that they appear only in _manyFields.
            _fields = new AddressBookFieldDescriptor[] { CompanyName, FirstName, MiddleName, FamilyName, LineOne, LineTwo, CityName, Postcode, State };
            // Phone and Email are kept apart from the other fields, in this separate array.
            _manyFields = new AddressBookFieldDescriptor[] { Phone, Email };
        }
    }
}
