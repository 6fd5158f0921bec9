/*
 * Connects the add-in framework to a cloud contacts web service, so contacts can be searched,
 * created, updated and deleted over HTTP with a bearer token. Configuration comes either from
 * stored JSON or from login credentials, and both paths end in Load(Configuration), which drops
 * any cached token and logs in straight away. Every remote call goes through
 * ExecuteWithAccessTokenWithRetry, which serializes calls behind one async lock, logs in lazily
 * and retries once after a 401. Service contacts map to AddressBookRecord in both directions and
 * are split into a shared and a personal record type by their IsPublic flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using CrmAddin.CloudContacts.DTO;
using CrmAddin.CloudContacts.Extensions;
using Nito.AsyncEx;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Utils;

namespace CrmAddin.CloudContacts
{
    [CrmAddinDescription(Author = "Galnotec", Description = AddinDescription)]
    public class CloudContactsAddin : CrmAddinBase, ISearchFeature, IModifyFeature, IActionFeature, IPersistentCrmAddin, IDisposable
    {
        public override string Description => AddinDescription;

        private const string AddinDescription = "Cloud Contacts";
        public const string ConfigurationKey = "Configuration";
        // ReSharper disable once InconsistentNaming
        public static readonly AddressBookFieldDescriptor Phone1 = new AddressBookFieldDescriptor("B6E09516-CCC0-42FD-9E62-25C29999B9D2",FieldType.Text, FieldWellKnownName.Phone, "Phone 1", ++AddressBookFieldDescriptor.PhoneFields);
        public static readonly AddressBookFieldDescriptor Phone2 = new AddressBookFieldDescriptor("0EB201BD-03B8-4E94-9B82-5C1FCACD20E8", FieldType.Text, FieldWellKnownName.Phone,  "Phone 2", ++AddressBookFieldDescriptor.PhoneFields);
        public static readonly AddressBookFieldDescriptor Phone3 = new AddressBookFieldDescriptor("E5940A1A-7188-467A-93F1-775E03011F85", FieldType.Text, FieldWellKnownName.Phone, "Phone 3", ++AddressBookFieldDescriptor.PhoneFields);

        /// <summary>
        /// Contacts with IsPublic set map to this type and the rest to _privateContact; Save
        /// derives IsPublic back by comparing type ids.
        /// </summary>
        private readonly AddressBookRecordType _publicContact;
        private readonly AddressBookRecordType _privateContact;

        /// <summary>
        /// Persisted as JSON under ConfigurationKey by the config form and read back by
        /// Load(IKeyValueStorage).
        /// </summary>
        [Serializable]
        public class Configuration
        {
            public string Username { get; set; }
            public string Password { get; set; }
            public string Partner { get; set; }
            /// <summary>
            /// Neither the config form nor LoadWithCredentials sets Mode, so it keeps this default.
            /// </summary>
            public string Mode { get; set; } = "group";

            /// <summary>
            /// Only LoadWithCredentials fills this; Login sends it as Token alongside the username
            /// and password.
            /// </summary>
            public string AccessToken { get; set; }
        }

        private Configuration _cfg;

        /// <summary>
        /// Rebuilt from the branding value on each access rather than cached.
        /// </summary>
        private string ContactsUrl => Branding.CloudContacts.BaseUrl.Value + "/contacts";

        /// <summary>
        /// Null means no login has happened since the last Load; ExecuteWithAccessTokenWithRetry
        /// fills it and replaces it after a 401.
        /// </summary>
        private string _accessToken;

        public CloudContactsAddin(string id) : base(id)
        {
            _publicContact = new AddressBookRecordType(this, "#CloudContacts_Shared", "Shared");
            _privateContact = new AddressBookRecordType(this, "#CloudContacts_Personal", "Personal");
            RecordTypes = new[] { _publicContact, _privateContact };
        }

        /// <summary>
        /// Reads the JSON saved by CloudContactsConfig.SaveConfig and hands it to
        /// Load(Configuration), so loading also performs a login and fails if that login fails.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            var json = await storage.GetString(ConfigurationKey);
            await Load(JsonConvert.DeserializeObject<Configuration>(json));
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public Task LoadWithCredentials(LoginCredentials creds, string partnerId)
        {
            // A non-empty branding override partner takes precedence over partnerId.
            return Load(new Configuration
            {
                Partner = Branding.CloudContacts.OverridePartner.Value.OrDefaultIfNullOrEmpty(partnerId),
                Username = creds.Username,
                Password = creds.Password,
                AccessToken = creds.AccessToken?.Value
            });
        }

        private Task Load(Configuration cfg)
        {
            _cfg = cfg;
            // Clearing the token makes the next wrapped call log in with the new credentials
            // instead of reusing a token issued for the old ones.
            _accessToken = null; // Remove old access token if it exists

            // Just do something so that we can get a new access token (and fail here if we can't)
            return ExecuteWithAccessTokenWithRetry(s => Task.FromResult(true));
        }

        // ReSharper disable once InconsistentNaming
        private readonly AsyncLock _lock = new AsyncLock();

        /// <summary>
        /// Created on first use and shared by all requests and logins; Dispose only touches it if
        /// it was created.
        /// </summary>
        private Lazy<HttpClient> HttpClient { get; } = new Lazy<HttpClient>(() => HttpClientFactory.Default.CreateHttpClient());

        public Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            Logger.Trace();
            return ExecuteWithAccessTokenWithRetry(async accessToken =>
            {
                // ToParametrizedUrl runs with its default withImages, so images are always
                // requested; withPictures only decides below whether they are decoded.
                var url = searchParameters.ToParametrizedUrl(ContactsUrl);
                var results = await HttpClient.Value.GetForResultAs<ContactsResponseDto>(url, new Dictionary<string, string> { { "Authorization", $"Bearer {accessToken}" } });
                // Each result becomes a Shared or Personal record according to its IsPublic flag.
                return results.Data.Select(s => CreateAddressBookRecord(s.IsPublic ? _publicContact : _privateContact, s, searchParameters.WithPictures)).ToArray();
            });
        }

        /// <summary>
        /// With no DTO, as from CreateEmptyRecord, the id is null, every text field is empty and
        /// the picture is null. A picture is decoded only when base64 data is present and
        /// withPicture is true, with its MIME type built from ImageType, e.g. "png" gives
        /// "image/png".
        /// </summary>
        private AddressBookRecord CreateAddressBookRecord(AddressBookRecordType type, ContactDto arg = null, bool withPicture = true)
        {
            return new AddressBookRecord(type, arg?.Id,
                new AddressBookField(AddressBookFieldDescriptor.ContactName, arg?.Name ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, arg?.Company ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.ContactType, arg?.ContactType ?? string.Empty),
                new AddressBookField(Phone1, arg?.Phone1 ?? string.Empty),
                new AddressBookField(Phone2, arg?.Phone2 ?? string.Empty),
                new AddressBookField(Phone3, arg?.Phone3 ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.Email, arg?.Email ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.Address, arg?.Address ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.City, arg?.Town ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode, arg?.PostalCode ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.Country, arg?.Country ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.Website, arg?.Website ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.Notes, arg?.Notes ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.Picture, arg?.ImageBase64.If(f=>f.IsNullOrEmpty() || !withPicture, s=>null, dto => new RawImage(Convert.FromBase64String(arg.ImageBase64), $@"image/{arg.ImageType}")))
                );
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // First throws if typeId matches neither record type.
            return CreateAddressBookRecord(RecordTypes.First(f=>f.Id == typeId));
        }

        public Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            return ExecuteWithAccessTokenWithRetry(async accessToken =>
            {
                // Only the first three telephone numbers are kept; missing numbers and null fields
                // become empty strings, an absent picture is sent as empty data and type, and
                // AvatarIsDirty is set to true on every save.
                var contactDto = new ContactDto
                {
                    ContactType = addressBookRecord.ContactType,
                    IsPublic = addressBookRecord.Type.Id == _publicContact.Id,
                    Address = addressBookRecord.Address.ToStringEmptyIfNull(),
                    Company = addressBookRecord.CompanyName.ToStringEmptyIfNull(),
                    Name = addressBookRecord.ContactName.ToStringEmptyIfNull(),
                    Country = addressBookRecord.Country.ToStringEmptyIfNull(),
                    Email = addressBookRecord.Email.ToStringEmptyIfNull(),
                    Phone1 = addressBookRecord.TelephoneNumbers.FirstOrDefault().ToStringEmptyIfNull(),
                    Phone2 = addressBookRecord.TelephoneNumbers.Skip(1).FirstOrDefault().ToStringEmptyIfNull(),
                    Phone3 = addressBookRecord.TelephoneNumbers.Skip(2).FirstOrDefault().ToStringEmptyIfNull(),
                    Website = addressBookRecord.Website.ToStringEmptyIfNull(),
                    Notes = addressBookRecord.Notes.ToStringEmptyIfNull(),
                    PostalCode = addressBookRecord.PostalCode.ToStringEmptyIfNull(),
                    Town = addressBookRecord.City.ToStringEmptyIfNull(),
                    Id = addressBookRecord.Id,
                    ImageBase64 = addressBookRecord.Picture.IfNull(()=>string.Empty, f=>Convert.ToBase64String(f.Buffer)),
                    ImageType = addressBookRecord.Picture.IfNull(()=>string.Empty, f=>f.MimeType),
                    AvatarIsDirty = true
                };

                // No id means a new contact posted to the collection URL; otherwise the post goes
                // to the contact's own URL, e.g. contacts/42.
                var url = addressBookRecord.Id.IsNullOrEmpty()
                    ? ContactsUrl
                    : UriUtils.CombineUri(ContactsUrl, addressBookRecord.Id);

                try
                {
                    var result = await HttpClient.Value.PostJsonForResultAs<ContactsResponseDto>(url.ToString(), contactDto, new Dictionary<string, string> { { "Authorization", $"Bearer {accessToken}" } });
                    return addressBookRecord.Id.IsNullOrEmpty()
                        ? addressBookRecord.AssignId(result.Data.First().Id) // If it was new - ie we did a POST, then the return value will contain the ID of the created contact
                        : addressBookRecord; // It was an update so don't worry about the ID
                }
                catch (HttpResponseException e) when (400<=(int)e.StatusCode && (int)e.StatusCode<=499 && e.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    // Client errors other than 401 carry a field-to-messages map, turned into one
                    // "key : msg1, msg2" line per key; a 401 is left uncaught so the wrapper can
                    // log in again and retry.
                    var errors = JsonConvert.DeserializeObject<ErrorsDto>(e.Content);
                    throw new UserFriendlyException(string.Join(Environment.NewLine, errors.Errors.Select(s=>$"{s.Key} : {string.Join(", ", s.Value)}")));

                }
                catch (HttpResponseException e) when (e.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    // A 500 becomes a generic message; other 5xx statuses are not caught here and
                    // reach the caller as they are.
                    throw new UserFriendlyException("There was a problem saving the contact");
                }
            });
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            return ExecuteWithAccessTokenWithRetry(accessToken =>
            {
                // The record must already have an id, since the DELETE goes to contacts/{id}.
                var url = UriUtils.CombineUri(ContactsUrl, addressBookRecord.Id);
                return HttpClient.Value.ExecuteWithHeaders(url, HttpMethod.Delete, new Dictionary<string, string> { { "Authorization", $"Bearer {accessToken}" } });
            });
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new CloudContactsConfig(this);
        }

        /// <summary>
        /// The lock is held across both login and callback, so only one request runs at a time and
        /// concurrent callers cannot log in twice. A 401 from the callback triggers one fresh login
        /// and one more attempt; a second 401, any other status or a failed login propagates to the
        /// caller.
        /// </summary>
        private async Task<T> ExecuteWithAccessTokenWithRetry<T>(Func<string, Task<T>> callback)
        {
            Logger.Trace();
            using (await _lock.LockAsync())
            {
                if (_accessToken == null)
                {
                    Logger.Debug("No access token - trying to get one");
                    _accessToken = (await Login()).AccessToken;
                    Logger.Debug("Access token received");
                }
                try
                {
                    return await callback(_accessToken);
                }
                catch (HttpResponseException ex)
                {
                    // Only a rejected token is worth a retry; other HTTP failures are rethrown
                    // with their stack trace kept.
                    if (ex.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                        throw;
                    Logger.Debug("Retrying getting access token");
                    var newToken = await Login();
                    _accessToken = newToken.AccessToken;
                    Logger.Debug("New access token received");
                    return await callback(_accessToken);
                }
            }
        }

        /// <summary>
        /// Username and password are trimmed and the partner is also lowercased before sending; any
        /// failure is logged and rethrown unchanged.
        /// </summary>
        private async Task<LoginResponseDto> Login()
        {
            try
            {
                var res = await HttpClient.Value.PostJsonForResultAs<LoginResponseDto>(Branding.CloudContacts.LoginUrl.Value, new LoginRequestDto
                {
                    Username = _cfg.Username?.Trim(),
                    Partner = _cfg.Partner?.Trim().ToLower(),
                    Password = _cfg.Password?.Trim(),
                    Token = _cfg.AccessToken,
                });
                return res;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                throw;
            }
            
        }

        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            return new[]
            {
                new AddinAction(addinRecord, "ShowRecord", AddinActionKind.ApplicationToPerform) {DisplayText = "Show Contact", ImageSet = null },
                new AddinAction(addinRecord, "ShowRecordInEditMode", AddinActionKind.ApplicationToPerform) {DisplayText = "Edit Contact", ImageSet = null }
            };
        }

        public Task DoAction(AddinAction addinAction)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Checking IsValueCreated avoids creating a client just to dispose it.
        /// </summary>
        public void Dispose()
        {
            if (HttpClient.IsValueCreated)
                HttpClient.Value.Dispose();
        }
    }
}
