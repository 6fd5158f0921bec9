/*
 * Defines the only record type the add-in registers, contacts, with FirstName and LastName as
 * required fields and every property and dynamic-field map left empty, so no CRM field is mapped.
 * Search is refused outright.
 */
using IXRIRIX.Common.CrmAddin;
using System.Collections.Generic;
using System.Net.Http;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
//using static IXRIRIX.Common.CrmAddin.AddressBookFieldKind;

namespace CrmAddin.Aptify.Api
{
    internal class ContactRecordType : CrmRecordType
    {
        /// <summary>
        /// Record ids are formatted by appending a slash and the value to Id.
        /// </summary>
        protected override string IdFormat => Id + "/{0}";
        internal static string SingularName => "Contact";
        /// <summary>
        /// Derived from SingularName, giving "Contacts".
        /// </summary>
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Both maps start empty and nothing here fills them.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>();
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        /// <summary>
        /// A record missing either of these two fields does not meet the required set.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName };

        public ContactRecordType(ICrmAddin addin) : base(addin, "Contact", SingularName, true, false)
        {
        }

        // The add-in pops contacts in Aptify itself; it offers no search.
        public override System.Threading.Tasks.Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => throw new System.NotSupportedException();
    }
}
