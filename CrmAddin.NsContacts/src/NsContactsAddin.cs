/*
 * Connects the address book host to contacts held on a VelnoRel server. LoadWithCredentials stores
 * the credentials, builds a URI provider and tries servers until a subscriber lookup succeeds.
 * Every later request goes through CreateRestClient, which combines the stored login tokens, that
 * provider and one shared HttpClient. Reading is handed to NsContactsCursor, while Save and Delete
 * send one contact change at a time for the loaded subscriber. LoadWithCredentials must finish
 * first, because cursors, saves and deletes depend on _creds, _provider and Subscriber.
 */
using Device.VelnoRel;
using Device.VelnoRel.Client;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using Device.VelnoRel.Client.DTO.Json;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.HTTPServer;
using IXRIRIX.Common.Net;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Networking.ServiceApi;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Services;
using IXRIRIX.Common.Storage;


namespace CrmAddin.NsContacts
{
    [CrmAddinDescription(Author = "Galnotec",
        Description = AddinDescription,
        BrandingDescription = "VelnoRelPlatformNameString")]
    public class NsContactsAddin : CrmAddinBase, IPersistentCrmAddin, ICursorFeature, IModifyFeature, IDisposable, IActionFeature
    {
        private const string AddinDescription = "VelnoRel";
        /// <summary>
        /// These are the only two record types; ToAddressBookRecord picks one of them for each
        /// contact.
        /// </summary>
        internal AddressBookRecordType PersonalRecordType { get; }
        internal AddressBookRecordType SharedRecordType { get; }
        /// <summary>
        /// One HttpClient is created per addin, handed to every RestClient built by the instance
        /// overload, and released in Dispose.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Set by LoadWithCredentials and null until then, so the instance CreateRestClient cannot
        /// work before loading.
        /// </summary>
        private LoginCredentials _creds;
        private VelnoRelUriProvider _provider;

        public NsContactsAddin(string id) : base(id)
        {
            PersonalRecordType = new AddressBookRecordType(this, "#Ns_Personal", "Personal", true, true);
            SharedRecordType = new AddressBookRecordType(this, "#Ns_Shared", "Shared", false, false);
            _httpClient = HttpClientFactory.Default.CreateHttpClient();
            RecordTypes = new AddressBookRecordType[] { PersonalRecordType, SharedRecordType };
        }

        /// <summary>
        /// Holds the first subscriber returned for the login user; its User is sent with every
        /// contact read, save and delete.
        /// </summary>
        internal SubscriberDto Subscriber { get; private set; }

        internal string SubcriberUser => Subscriber?.User;


        public override string Description => AddinDescription;
        public override Task Load(IKeyValueStorage storage)
        {
            // Loading from storage is rejected; the addin is usable only after
            // LoadWithCredentials.
            throw new NotSupportedException("Please use LoadWithCredentials method");
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Tries each server the provider yields, in turn. The first server whose subscriber lookup
        /// succeeds ends the method with Subscriber set. Any exception, including one from taking
        /// the first subscriber, is stored and the next server is tried. If every server fails, the
        /// last stored exception is rethrown; if the provider yields no server at all, "No servers"
        /// is thrown.
        /// </summary>
        public async Task LoadWithCredentials(LoginCredentials creds, string partnerId)
        {
            _creds = creds;
            // The provider is built from the server named in the credentials and kept for every
            // later REST client.
            _provider = await VelnoRelUriProvider.CreateFromBranding(_creds.Server);
            Exception e = null;
            while (_provider.MoveNext(false))
            {
                try
                { 
                    var subscribers = await CreateRestClient().GetSubscriber(creds.Username);
                    Subscriber = subscribers[0];
                }
                catch (Exception ex)
                {
                    e = ex;
                    continue;
                }
                return;
            }
            if (e != null)
            {
                throw e;
            }
            throw new InvalidOperationException("No servers");


        }

        #region

        /// <summary>
        /// Instance overload; it relies on LoadWithCredentials having set _creds and _provider.
        /// </summary>
        internal RestClient CreateRestClient()
        {
            return CreateRestClient(_creds, _provider, _httpClient);

        }

        /// <summary>
        /// Builds a client from login tokens stored in preferences under a tag made from the user
        /// name and server. The values are read again on every call, so changes to them are seen by
        /// the next client.
        /// </summary>
        internal static RestClient CreateRestClient(LoginCredentials creds, VelnoRelUriProvider p, HttpClient client = null)
        {
            var pref = VelnoRelProvider.CreatePrefTag(creds.Username, creds.Server);
            string accessToken = Preferences.Default.GetString("Login.AccessToken", pref, 0);
            string refreshToken = Preferences.Default.GetString("Login.RefreshToken", pref, 0);
            string domain = Preferences.Default.GetString("Login.Domain", pref, 0);
            // With no stored expiry, DateTime.MaxValue makes the remaining seconds very large. For
            // example, an expiry 90 seconds from now gives ExpiresInSeconds 90, and a past expiry
            // gives a negative value.
            var expiryTime = Preferences.Default.GetDateTime("Login.ExpiresAt", pref) ?? DateTime.MaxValue;
            return new RestClient(
                new RestClient.ClientStartupInfo
                {
                    AccessToken = accessToken,
                    RefreshToken = refreshToken,
                    Domain = domain,
                    ExpiresInSeconds = (long)(expiryTime - DateTime.Now).TotalSeconds,
                },
                p, client);
        }

        #endregion


        #region ICursorFeature implementation
        public ICursor GetCursor(CursorParameters p)
        {
            return new NsContactsCursor(this, p);
        }

        /// <summary>
        /// The cursor returns every contact as Changed on each pass instead of tracking changes.
        /// </summary>
        public bool SupportsDelta => false;


        #endregion

        #region IModifyFeature implementation

        /// <summary>
        /// New records carry a null id, which Save treats as a request to create.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            return new AddressBookRecord(FindAddressBookRecordTypeById(typeId), null,
                new AddressBookField(AddressBookFieldDescriptor.FirstName, null),
                new AddressBookField(AddressBookFieldDescriptor.LastName, null),
                new AddressBookField(WorkPhoneDescriptor, null),
                new AddressBookField(CellPhoneDescriptor, null),
                new AddressBookField(HomePhoneDescriptor, null),
                new AddressBookField(AddressBookFieldDescriptor.Fax, null),
                new AddressBookField(AddressBookFieldDescriptor.Email, null)
            );
        }
        /// <summary>
        /// Null or empty numbers pass because phones are optional; any other text must parse as a
        /// simple number.
        /// </summary>
        private static void ValidateNumber(string number)
        {
            if (number.IsNullOrEmpty()) return;
            var s = PreparedNumber.TryParseSimpleText(number, out var preparedNumber);
            if (!s)
                throw new UserFriendlyException("Telephone number is in wrong format");
        }
        /// <summary>
        /// First and last name are required, and each non-empty phone must parse, before anything
        /// is sent. One call both creates and updates. A record with an empty Id gets the ContactId
        /// from the response; otherwise the record is returned as given. For example, a new record
        /// with Id null comes back carrying the server's id.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            var firstName = addressBookRecord.FirstName;
            if (firstName.IsNullOrEmpty()) throw new UserFriendlyException("Please enter all mandatory fields");

            var lastName = addressBookRecord.LastName;
            if (lastName.IsNullOrEmpty()) throw new UserFriendlyException("Please enter all mandatory fields");


            var homePhone = addressBookRecord.GetValue<string>(HomePhoneDescriptor);
            ValidateNumber(homePhone);

            var cellPhone = addressBookRecord.GetValue<string>(CellPhoneDescriptor);
            ValidateNumber(cellPhone);

            var workPhone = addressBookRecord.GetValue<string>(WorkPhoneDescriptor);
            ValidateNumber(workPhone);


            var email = addressBookRecord.Email;
            var fax = addressBookRecord.Fax;

            var createOrUpdateContact = await CreateRestClient().CreateOrUpdateContact(SubcriberUser, firstName, lastName,
                homePhone, cellPhone, workPhone, email, fax, addressBookRecord.Id);
            return addressBookRecord.Id.IsNullOrEmpty() ? addressBookRecord.AssignId(createOrUpdateContact.ContactId) : addressBookRecord;
        }


       

        /// <summary>
        /// Deletes by record id under the subscriber loaded at login.
        /// </summary>
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            return CreateRestClient().DeleteContact(SubcriberUser, addressBookRecord.Id);
        }
        #endregion

        #region internal

        /// <summary>
        /// The three phone descriptors reuse the generic phone descriptor with new names and the
        /// ordinals Phone.Ordinal, +1 and +2 (work, mobile, home), which keeps them distinct.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor WorkPhoneDescriptor = AddressBookFieldDescriptor.Phone.ButWithName(
            "Work number", null, AddressBookFieldDescriptor.Phone.Ordinal);

        internal static readonly AddressBookFieldDescriptor CellPhoneDescriptor = AddressBookFieldDescriptor.Phone.ButWithName(
            "Mobile number", null, AddressBookFieldDescriptor.Phone.Ordinal + 1);

        internal static readonly AddressBookFieldDescriptor HomePhoneDescriptor = AddressBookFieldDescriptor.Phone.ButWithName(
            "Home number", null, AddressBookFieldDescriptor.Phone.Ordinal + 2);


        #endregion

        public void Dispose()
        {
            // Only the HttpClient needs releasing; Unload does nothing.
            _httpClient?.Dispose();
        }

        #region IActionFeature implementation
        /// <summary>
        /// Both actions are of kind ApplicationToPerform, and DoAction throws for any action it
        /// receives.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            return new[]
            {
                new AddinAction(addinRecord, "ShowRecord", AddinActionKind.ApplicationToPerform, null) {DisplayText = "Show Contact", ImageSet = null},
                new AddinAction(addinRecord, "ShowRecordInEditMode", AddinActionKind.ApplicationToPerform, null) {DisplayText = "Edit Contact", ImageSet = null}
            };
        }

        public Task DoAction(AddinAction addinAction)
        {
            throw new NotSupportedException("Application to perform!");
        }
        #endregion
    }
}
