/*
 * Declares an add-in that keeps shared address-book contacts on a UC server. It has one record
 * type and three extra phone fields. The parts of the partial class share one client that connects
 * on first use, an async lock that guards that client, and the stored login credentials.
 */
using Device.UcServer.Client;
using Device.UcServer.Client.EventArgs;
using Nito.AsyncEx;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Storage;

namespace CrmAddin.UcServerContacts
{
    [CrmAddinDescription(Author = "Galnotec", Description = "Shared Contacts")]
    public partial class UcServerContactsAddin : CrmAddinBase, IPersistentCrmAddin, ICrmAddin, ISearchFeature, IModifyFeature, IActionFeature
    {
        /// <summary>
        /// These three phone descriptors are used both when building records and in Save, which
        /// reads the values back through the same instances.
        /// </summary>
        public static readonly AddressBookFieldDescriptor Phone1 = new AddressBookFieldDescriptor("Phone1@UcServerContacts", FieldType.Phone, FieldWellKnownName.Phone, "Phone 1");
        public static readonly AddressBookFieldDescriptor Phone2 = new AddressBookFieldDescriptor("Phone2@UcServerContacts", FieldType.Phone, FieldWellKnownName.Phone, "Phone 2");
        public static readonly AddressBookFieldDescriptor Phone3 = new AddressBookFieldDescriptor("Phone3@UcServerContacts", FieldType.Phone, FieldWellKnownName.Phone, "Phone 3");

        private readonly AddressBookRecordType _ucContactRecordType;

        private UcClient _client;
        private LoginCredentials Credentials { get; set; }

        private readonly AsyncLock _clientLock = new AsyncLock();

        public UcServerContactsAddin(string id) : base(id)
        {
            // This is the only record type. CreateEmptyRecord checks ids against it, and every
            // record the add-in builds uses it.
            _ucContactRecordType = new AddressBookRecordType(this, "#UcContact", "Contact", true, true);
            RecordTypes = new[] { _ucContactRecordType };
        }
    }
}
