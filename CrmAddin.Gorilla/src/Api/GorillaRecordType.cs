/*
 * Base for the Gorilla address book record types. It adds the list endpoint the cursor pages
 * through and a shared Mobile descriptor, made from Phone and named "Mobile", which serves as its
 * own map key.
 */
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member 'Type_or_Member'

namespace CrmAddin.Gorilla.Api
{
    internal abstract class GorillaRecordType : CrmRecordType
    {
        public static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        
        public abstract string EntityApiEndPoint { get; }

        protected GorillaRecordType(GorillaAddin addin, string id, string name, bool canCreate) : base(addin, id, name, canCreate)
        {
        }
    }
}
