/*
 * Describes the contact record type. It passes the key field K_CONTACT, the short name and the
 * display names to the base. Its field list is the base's common fields followed by first name,
 * last name, full name and two company-name columns, and it is built once in the constructor.
 */
using System.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Efficy
{
    class EfficyContactRecordType : EfficyRecordType
    {
        readonly AddressBookFieldDescriptor[] _fields;
        internal override AddressBookFieldDescriptor[] Fields => _fields;
        internal override string KeyField => "K_CONTACT";
        internal EfficyContactRecordType(ICrmAddin addin) : base(addin, "Cont", "Contact", true)
        {
            _fields = _commonFields.Concat(new[] {FirstName, LastName, FullName, CompanyRef, CompanyName}).ToArray();
        }

        internal override string PluralName => "Contacts";

        internal static readonly AddressBookFieldDescriptor FirstName = new AddressBookFieldDescriptor("FIRSTNAME", FieldType.Text,
            FieldWellKnownName.FirstName, "First name", int.MaxValue);

        internal static readonly AddressBookFieldDescriptor LastName = new AddressBookFieldDescriptor("REQD#NAME", 
            FieldType.Text, FieldWellKnownName.LastName, "Last name", int.MaxValue);

        internal static readonly AddressBookFieldDescriptor FullName = new AddressBookFieldDescriptor("RO#FULLNAME", FieldType.Text,
            FieldWellKnownName.ContactName, "Full name", int.MaxValue);

        /// <summary>
        /// CompanyRef and CompanyName share the CompanyName well-known name and the "Company name"
        /// label but point at different columns, so a lookup by well-known name alone can match
        /// either one.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor CompanyRef = new AddressBookFieldDescriptor("REF#COMPNAME", FieldType.Text,
            FieldWellKnownName.CompanyName, "Company name", int.MaxValue);

        internal static readonly AddressBookFieldDescriptor CompanyName = new AddressBookFieldDescriptor("RO#COMPANY", FieldType.Text,
            FieldWellKnownName.CompanyName, "Company name", int.MaxValue);
    }
}
