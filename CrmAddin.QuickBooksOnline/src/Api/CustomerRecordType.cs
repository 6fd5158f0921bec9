/*
 * Defines the customer record type: entity id and query table "Customer", list results read from
 * the "Customer" property of query responses, a contact name required, and "Customers" as plural
 * name.
 */
using System.Collections.Concurrent;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.QuickBooksOnline.Api
{
    internal class CustomerRecordType : QuickBooksOnlineRecordType
    {
        internal static string SingularName => "Customer";
        internal static string PluralName => SingularName + "s";
        protected override string ListResponseDataProperty => "Customer";

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get;} = new[] { AddressBookFieldDescriptor.ContactName };

        public CustomerRecordType(ICrmAddin addin) : base(addin, "Customer", "Customer", true)
        {
        }
    }
}
