using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ScholarPack
{
    /// <summary>
    /// Base for the add-in's record types; record ids take the form
    /// "&lt;EntityApiEndPoint&gt;/&lt;id&gt;", which is what GetPopUrl splits on '/' to recover the
    /// id.
    /// </summary>
    internal abstract class ScholarPackRecordType : CrmRecordType
    {
        /// <summary>
        /// The api endpoint for the CRM's entity (entity name on that api)
        /// </summary>
        public abstract string EntityApiEndPoint { get; }

        /// <summary>
        /// The route part of an entity record's id (as sent from the server) for the entity
        /// </summary>
        protected override string IdFormat => EntityApiEndPoint + "/{0}";

        /// <summary>
        /// The required fields for this record type
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
        {
            AddressBookFieldDescriptor.FirstName
            , AddressBookFieldDescriptor.LastName,
        };

        /// <summary>
        /// Extra field descriptors cloned from the standard ones under new names, so these fields
        /// keep the base field's behaviour while mapping to the ScholarPack JSON names.
        /// </summary>
        internal static AddressBookFieldDescriptor MiddleName = AddressBookFieldDescriptor.FirstName.CloneWithNewName("MiddleName");
        internal static AddressBookFieldDescriptor PostTown = AddressBookFieldDescriptor.City.CloneWithNewName("PostTown");
        internal static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        /// <summary>
        /// Constructs a new crm record type
        /// </summary>
        /// <param name="addin"></param>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="canCreate"></param>
        public ScholarPackRecordType(ICrmAddin addin, string id, string name, bool canCreate) : base(addin, id, name, canCreate)
        {
        }

        /// <summary>
        /// Records are only brought in through the cursor, so searching is not available for these
        /// record types.
        /// </summary>
        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            throw new NotImplementedException();
        }
    }
}
