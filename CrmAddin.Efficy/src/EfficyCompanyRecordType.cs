/*
 * Describes the company record type. It passes the key field K_COMPANY, the short name and the
 * display names to the base. Its field list is the base's common fields followed by the NAME
 * column as text under the CompanyName well-known name.
 */
using System;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Efficy
{
    class EfficyCompanyRecordType : EfficyRecordType
    {
        readonly AddressBookFieldDescriptor[] _fields;
        internal override AddressBookFieldDescriptor[] Fields => _fields;
        internal override string KeyField => "K_COMPANY";
        public EfficyCompanyRecordType(ICrmAddin addin) : base(addin, "Comp", "Company", true)
        {
            // The list is built once per instance, with the common fields first and NAME last.
            _fields = _commonFields.Concat(new[] {CompanyName}).ToArray();
        }

        internal override string PluralName => "Companies";

        internal static readonly AddressBookFieldDescriptor CompanyName = new AddressBookFieldDescriptor("NAME", FieldType.Text,
            FieldWellKnownName.CompanyName, "Company name", int.MaxValue);
    }
}
