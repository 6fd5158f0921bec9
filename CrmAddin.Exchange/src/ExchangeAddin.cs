/*
 * Connects the CRM add-in host to an Exchange mailbox's contacts through Exchange Web Services,
 * using either Windows or basic credentials or OAuth tokens from MSAL. Load reads the stored
 * settings, calls InitializeService to build the EWS client (and, for OAuth, the MSAL
 * application), then refreshes the access token. Every EWS call made from here, or through
 * FindItemsAsync and LoadPropertiesForItemsAsync by the cursor, first runs
 * UpdateEwsAccessTokenAsync, so the token on the shared client is current. Search pages through an
 * ExchangeCursor and filters the results locally. Save and Delete bind to a contact by its EWS id
 * and write it back. CreateAddressBookRecordFrom maps a loaded Contact to the host's field-based
 * record.
 */
using CrmAddin.Exchange.Properties;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using LogLevel = Microsoft.Identity.Client.LogLevel;
using Logger = IXRIRIX.Common.Logging.Logger;

namespace CrmAddin.Exchange
{
    /// <summary>
    /// The feature attribute advertises that records of this add-in can be added and edited, which
    /// Save backs by creating or updating contacts.
    /// </summary>
    [CrmAddinDescription(Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = true)]
    public class ExchangeAddin : CrmAddinBase, ISearchFeature, ICursorFeature, IModifyFeature, IActionFeature
    {
        /// <summary>
        /// Key looked up in the current branding to pick the OAuth client id; when it is missing,
        /// DefaultClientId is used instead.
        /// </summary>
        internal const string ClientIdBrandingSetting = "CrmExchangeOAuthClientIdString";
        internal const string DefaultClientId = "00000000-0000-0000-0000-000000000000";
        internal const string Office365EwsUrl = "https://outlook.office365.com/EWS/Exchange.asmx";
        internal const string AddinDescription = "Microsoft Outlook on the web";

        public override string Description => AddinDescription;

        /// <summary>
        /// Always false, so the host cannot ask this add-in for only the changes since a previous
        /// sync.
        /// </summary>
        public bool SupportsDelta => false;

        /// <summary>
        /// The only record type this add-in exposes; it is also the only entry in RecordTypes.
        /// </summary>
        internal AddressBookRecordType ContactRecordType { get; }

        /// <summary>
        /// Created only when OAuth is configured; stays null for the other credential modes.
        /// </summary>
        private IPublicClientApplication _msalApp;
        /// <summary>
        /// Shared by every call and rebuilt whenever InitializeService runs;
        /// UpdateEwsAccessTokenAsync swaps its Credentials for a new token object when the token
        /// changes.
        /// </summary>
        private ExchangeService _ewsClient;
        /// <summary>
        /// Last token applied to _ewsClient, kept so an unchanged token does not trigger a new
        /// credentials object.
        /// </summary>
        private AuthenticationResult _lastAuthResult;

        /// <summary>
        /// Settings read by Load; InitializeService needs them, so it must run after Load has set
        /// this field.
        /// </summary>
        private ExchangeSettings _config;

        /// <summary>
        /// Refreshes the token before searching, so a cursor calling this between pages keeps
        /// working after the previous token has expired.
        /// </summary>
        internal async Task<FindItemsResults<Item>> FindItemsAsync(WellKnownFolderName folder, SearchFilter filter, ItemView view)
        {
            await UpdateEwsAccessTokenAsync().ConfigureAwait(false);
            return await _ewsClient.FindItems(folder, filter, view).ConfigureAwait(false);
        }

        /// <summary>
        /// Same token refresh as FindItemsAsync, used to load further properties for items that a
        /// search already returned.
        /// </summary>
        internal async Task<ServiceResponseCollection<ServiceResponse>> LoadPropertiesForItemsAsync(IEnumerable<Item> items, PropertySet properties)
        {
            await UpdateEwsAccessTokenAsync().ConfigureAwait(false);
            return await _ewsClient.LoadPropertiesForItems(items, properties).ConfigureAwait(false);
        }

        /// <summary>
        /// Tries a silent refresh from MSAL's cache first; only when MSAL demands user interaction
        /// does it open the system browser. For non-OAuth credentials the method returns at once
        /// without changing anything.
        /// </summary>
        private async Task UpdateEwsAccessTokenAsync()
        {
            // If we haven't authenticated with OAuth, we shouldn't be doing this.
            if (_ewsClient.Credentials is OAuthCredentials)
            {
                // The default scope of the Office 365 resource grants whatever EWS permissions the
                // app registration has.
                string[] scopes = { "https://outlook.office365.com/.default" };

                // Reads the accounts cached by MSAL, which InitializeService wires to the stored
                // settings, so a login from an earlier session can be reused.
                var accounts = await _msalApp.GetAccountsAsync().ConfigureAwait(false);

                AuthenticationResult auth;
                try
                {
                    // With no cached account, FirstOrDefault passes null, the silent call then
                    // fails with MsalUiRequiredException, and the interactive branch below takes
                    // over.
                    auth = await _msalApp.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).ExecuteAsync().ConfigureAwait(false);
                }
                catch (MsalUiRequiredException)
                {
                    // RunContinuationsAsynchronously keeps the awaiting code below from resuming
                    // inline on the UI thread when SetResult or SetException is called there.
                    var tcs = new TaskCompletionSource<AuthenticationResult>(TaskCreationOptions.RunContinuationsAsynchronously);

                    // The interactive login is dispatched to the UI context, and its outcome comes
                    // back only through tcs, so the await below waits for the login to finish.
                    Task.Run(() =>
                        {
                            UiContext.Execute(async () =>
                            {
                                try
                                {
                                    // Login is cancelled after two minutes, which surfaces as an
                                    // exception through SetException rather than leaving the await
                                    // hanging.
                                    using (var cts = new CancellationTokenSource(TimeSpan.FromMinutes(2)))
                                    {
                                        // WithUseEmbeddedWebView(false) makes MSAL use the system
                                        // browser, which returns to the redirect URI set in
                                        // InitializeService.
                                        var s = await _msalApp.AcquireTokenInteractive(scopes).WithUseEmbeddedWebView(false).ExecuteAsync(cts.Token).ConfigureAwait(false);
                                        tcs.SetResult(s);
                                    }
                                }
                                catch (Exception e)
                                {
                                    tcs.SetException(e);
                                }
                            });
                        });

                    // Rethrows whatever the interactive login failed with, for example a
                    // cancellation after the two-minute limit.
                    auth = await tcs.Task.ConfigureAwait(false);
                }

                // On the first refresh _lastAuthResult is null, so Equals(null) is false and the
                // token is applied; afterwards a new OAuthCredentials is created only when the
                // token string actually changed.
                if (!auth.AccessToken.Equals(_lastAuthResult?.AccessToken))
                {
                    _lastAuthResult = auth;
                    _ewsClient.Credentials = new OAuthCredentials(auth.AccessToken);
                }
            }
        }

        /// <summary>
        /// The id is passed on to CrmAddinBase; the EWS client is not created here but in
        /// InitializeService during Load.
        /// </summary>
        public ExchangeAddin(string id)
          : base(id)
        {
            // Registers the single contact type that Search, CreateEmptyRecord and
            // CreateAddressBookRecordFrom attach to records.
            ContactRecordType = new AddressBookRecordType(this, "#Exchange", "Contact", true, true);

            RecordTypes = new AddressBookRecordType[]
                          {
                                ContactRecordType,
                          };
        }

        /// <summary>
        /// The parameters are only logged; the cursor has no filter and loads pictures.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            Logger.Trace($"{nameof(p)}: {p}", nameof(GetCursor));

            return new ExchangeCursor(this, 0, 50, null, true);
        }

        /// <summary>
        /// Order matters: settings first, then the client built from them, then a token refresh,
        /// which for OAuth may prompt the user before the add-in is usable.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            Logger.Info($"{nameof(ExchangeAddin)} - {nameof(Load)}");

            _config = await ExchangeSettings.LoadAsync(storage).ConfigureAwait(false);

            InitializeService();

            // Ensure the access token is up-to date
            await UpdateEwsAccessTokenAsync().ConfigureAwait(false);
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new ExchangeConfig(this);
        }

        /// <summary>
        /// Receives MSAL's log callbacks and forwards them to the add-in logger. Info is demoted to
        /// Debug, and any level not listed below is dropped.
        /// </summary>
        private void Log(LogLevel logLevel, string message, bool pii)
        {
            switch (logLevel)
            {
                case LogLevel.Info:
                    Logger.Debug(message);
                    break;

                case LogLevel.Error:
                    Logger.Error(message);
                    break;

                case LogLevel.Warning:
                    Logger.Warning(message);
                    break;

                case LogLevel.Verbose:
                    Logger.Trace(message);
                    break;
            }
        }

        /// <summary>
        /// Replaces any existing client, so calling it again after a settings change takes effect
        /// on the next call.
        /// </summary>
        internal void InitializeService()
        {
            // The client works in UTC, so times it reads and writes are interpreted in UTC rather
            // than in the machine's local zone.
            _ewsClient = new ExchangeService(TimeZoneInfo.Utc);

            if (!_config.UseOAuthAuthentication)
            {
                // Without a user name the current Windows identity is used; otherwise the stored
                // user name and password are sent.
                if (string.IsNullOrEmpty(_config.Username))
                {
                    _ewsClient.UseDefaultCredentials = true;
                }
                else
                {
                    _ewsClient.Credentials = new System.Net.NetworkCredential(_config.Username, _config.Password);
                }

                // With no EWS URL configured, the endpoint is found by Autodiscover from the user
                // name; this is a blocking network call made during Load.
                if (string.IsNullOrEmpty(_config.EwsUrl))
                {
                    _ewsClient.AutodiscoverUrl(_config.Username);
                }
                else
                {
                    _ewsClient.Url = new Uri(_config.EwsUrl);
                }
            }
            else
            {
                // Uses the branding client id when present, passes all MSAL logging through Log,
                // and registers a localhost redirect for the browser login.
                _msalApp = PublicClientApplicationBuilder
                               .Create(Branding.Current.TryGetStringOrDefault(ClientIdBrandingSetting, DefaultClientId))
                               .WithLogging(Log, LogLevel.Verbose)
                               .WithRedirectUri("http://localhost")
                               .Build();

                // The token cache is read from and written back to the settings object around
                // every access, so signed-in accounts outlive the process.
                _msalApp.UserTokenCache.SetBeforeAccess(_config.DeserializeCache);
                _msalApp.UserTokenCache.SetAfterAccess(_config.SerializeCache);

                // Only the type of this credential matters here: UpdateEwsAccessTokenAsync checks
                // for OAuthCredentials, and its first run replaces this token because
                // _lastAuthResult is still null.
                _ewsClient.Credentials = new OAuthCredentials("a.b.c");
                // A configured EWS URL wins; otherwise the Office 365 endpoint is used.
                _ewsClient.Url = new Uri(string.IsNullOrEmpty(_config.EwsUrl) ? Office365EwsUrl : _config.EwsUrl);
            }
        }

        /// <summary>
        /// Phone matching happens locally after each fetch, so only matching records count towards
        /// Offset + Count. With Offset 10 and Count 5, pages are read until at least 15 matches
        /// exist or the cursor runs out, and matches 10 to 14 are returned.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters p)
        {
            // Fails early with a clear message if Load has not created the client yet.
            ObjectExtensions
              .ThrowIfNull(_ewsClient, () => new NullReferenceException("ExchangeService has not been initialized."));

            var results = new List<AddressBookRecord>();
            var cursor = new ExchangeCursor(this, 0, 50, p.BuildFilter(), p.WithPictures);

            CursorOperation[] ops;
            // The null check comes before Length, so a null page ends the loop without an
            // exception; an empty page ends it as well.
            while ((ops = await cursor.MoveNext(CancellationToken.None)) != null && ops.Length > 0 && results.Count < p.Offset + p.Count)
                results.AddRange(ops.Select(s => s.AddressBookRecord).Where(abr => abr.PhoneNumbersMatchSearchParameters(p)));

            // offset size of result set
            // (this isn't really correct, but since our cursor is disconnected, we don't have a better solution)
            return results.Skip(p.Offset).Take(p.Count).ToArray();
        }

        /// <summary>
        /// Missing phone numbers, email addresses and address parts become null field values
        /// through GetValueOrDefault and the null-conditional reads, so every record carries the
        /// same field set.
        /// </summary>
        internal static async Task<AddressBookRecord> CreateAddressBookRecordFrom(Contact contact, AddressBookRecordType recordType)
        {
            var fields = new List<AddressBookField> {
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, contact.CompanyName),
                new AddressBookField(AddressBookFieldDescriptor.ContactName, contact.DisplayName),
                new AddressBookField(Descriptors.Phones.PrimaryPhone, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.PrimaryPhone)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.BusinessPhone, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.BusinessPhone)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.MobilePhone, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.MobilePhone)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.HomePhone, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.HomePhone)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.HomePhone2, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.HomePhone2)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.BusinessPhone2, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.BusinessPhone2)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.OtherTelephone, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.OtherTelephone)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.BusinessFax, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.BusinessFax)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.Callback, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.Callback)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.CarPhone, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.CarPhone)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.CompanyMainPhone, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.CompanyMainPhone)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.HomeFax, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.HomeFax)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.Isdn, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.Isdn)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.OtherFax, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.OtherFax)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.Pager, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.Pager)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.RadioPhone, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.RadioPhone)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.Telex, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.Telex)?.PhoneNumber),
                new AddressBookField(Descriptors.Phones.TtyTddPhone, contact.PhoneNumbers.GetValueOrDefault(PhoneNumberKey.TtyTddPhone)?.PhoneNumber),
                new AddressBookField(Descriptors.Emails.Email1, contact.EmailAddresses.GetValueOrDefault(EmailAddressKey.EmailAddress1)?.EmailAddress?.Address),
                new AddressBookField(Descriptors.Emails.Email2, contact.EmailAddresses.GetValueOrDefault(EmailAddressKey.EmailAddress2)?.EmailAddress?.Address),
                new AddressBookField(Descriptors.Emails.Email3, contact.EmailAddresses.GetValueOrDefault(EmailAddressKey.EmailAddress3)?.EmailAddress?.Address),
                new AddressBookField(AddressBookFieldDescriptor.Notes, contact.TextBody.Text),
            };

            // Only the Other address slot is mapped, the same slot that Save writes.
            var addr = contact.PhysicalAddresses.GetValueOrDefault(PhysicalAddressKey.Other);
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Street, addr?.Street));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.City, addr?.City));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Country, addr?.CountryOrRegion));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.State, addr?.State));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.PostalCode, addr?.PostalCode));

            // The website field is added only when the business home page property was loaded and
            // set on this contact.
            if (contact.TryGetProperty(ContactExtensions.PidTagBusinessHomePage, out object web))
            {
                fields.Add(new AddressBookField(AddressBookFieldDescriptor.Website, web));
            }

            // The first category is used as the contact type, matching Save, which writes the
            // contact type as a single category.
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.ContactType, contact.Categories.FirstOrDefault()));

            FileAttachment pic = null;

            // A failure while loading the picture is swallowed, so one broken attachment does not
            // prevent the contact from being returned.
            try
            {
                if (contact.TryGetProperty(ItemSchema.Attachments, out object attachments))
                {
                    pic = contact.GetContactPictureAttachment();

                    if (pic != null)
                        await pic.Load();
                }
            }
            catch (Exception)
            {
                // Something went wrong somewhere, ignore it.
            }

            // With no picture found, the Picture field holds null; otherwise the loaded bytes and
            // content type become a RawImage.
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Picture, pic.IfNull(() => null, p => new RawImage(p.Content, p.ContentType))));

            // The EWS item id is used as the record id, and Save and Delete bind to it again.
            return new AddressBookRecord(recordType, contact.Id.ToString(), fields.ToArray());
        }

        public Task ShowRecord(AddinRecord addinRecord)
        {
            return Task.CompletedTask;
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The record id is null, so passing this record to Save creates a new contact. All fields
        /// start as null.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            return new AddressBookRecord(FindAddressBookRecordTypeById(typeId), null, new[] {
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, null),
                new AddressBookField(AddressBookFieldDescriptor.ContactName, null),
                new AddressBookField(Descriptors.Phones.PrimaryPhone, null),
                new AddressBookField(Descriptors.Phones.BusinessPhone, null),
                new AddressBookField(Descriptors.Phones.MobilePhone, null),
                new AddressBookField(Descriptors.Phones.HomePhone, null),
                new AddressBookField(Descriptors.Phones.BusinessPhone2, null),
                new AddressBookField(Descriptors.Phones.HomePhone2, null),
                new AddressBookField(Descriptors.Phones.OtherTelephone, null),
                new AddressBookField(Descriptors.Phones.BusinessFax, null),
                new AddressBookField(Descriptors.Phones.Callback, null),
                new AddressBookField(Descriptors.Phones.CarPhone, null),
                new AddressBookField(Descriptors.Phones.CompanyMainPhone, null),
                new AddressBookField(Descriptors.Phones.HomeFax, null),
                new AddressBookField(Descriptors.Phones.Isdn, null),
                new AddressBookField(Descriptors.Phones.OtherFax, null),
                new AddressBookField(Descriptors.Phones.Pager, null),
                new AddressBookField(Descriptors.Phones.RadioPhone, null),
                new AddressBookField(Descriptors.Phones.Telex, null),
                new AddressBookField(Descriptors.Phones.TtyTddPhone, null),
                new AddressBookField(Descriptors.Emails.Email1, null),
                new AddressBookField(Descriptors.Emails.Email2, null),
                new AddressBookField(Descriptors.Emails.Email3, null),
                new AddressBookField(AddressBookFieldDescriptor.ContactType, null),
                new AddressBookField(AddressBookFieldDescriptor.Notes, null),
                new AddressBookField(AddressBookFieldDescriptor.Website, null),
                new AddressBookField(AddressBookFieldDescriptor.Street, null),
                new AddressBookField(AddressBookFieldDescriptor.Country, null),
                new AddressBookField(AddressBookFieldDescriptor.State, null),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode, null),
                new AddressBookField(AddressBookFieldDescriptor.Picture, null),
            });
        }

        /// <summary>
        /// An empty or missing value leaves the contact's existing number untouched, so Save cannot
        /// clear a phone number this way.
        /// </summary>
        private static void SetContactPhoneNumberIfAbrTelExists(AddressBookRecord abr, AddressBookFieldDescriptor tel, Contact contact, PhoneNumberKey key)
        {
            var val = abr.GetValue<string>(tel);

            if (val.IsNullOrEmpty())
                return;

            contact.PhoneNumbers[key] = val;
        }

        /// <summary>
        /// Name, company, phones, notes and address are written only when non-empty, so blanks keep
        /// the old values. Empty email, website and contact type values, by contrast, remove the
        /// stored value, and a null picture removes an existing one.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            await UpdateEwsAccessTokenAsync().ConfigureAwait(false);

            var id = addressBookRecord?.Id;

            Contact contact;

            // A new contact is saved empty first so the server assigns an id; the bind below then
            // treats both new and existing contacts alike.
            if (id.IsNullOrEmpty())
            {
                contact = new Contact(_ewsClient);

                await contact.Save(CancellationToken.None).ConfigureAwait(false);
                id = contact.Id.ToString();
            }

            // The extra properties are loaded so the email groups, attachments, body text and home
            // page can be read and changed before the update.
            var propList = new List<PropertyDefinitionBase>();

            propList.AddRange(ContactExtensions.Email1PropertyGroup);
            propList.AddRange(ContactExtensions.Email2PropertyGroup);
            propList.AddRange(ContactExtensions.Email3PropertyGroup);
            propList.Add(ItemSchema.Attachments);
            propList.Add(ItemSchema.Body);
            propList.Add(ItemSchema.TextBody);
            propList.Add(ContactExtensions.PidTagBusinessHomePage);

            // Binding reloads the contact from the server even when it was just created, so the
            // following edits apply to the server's current state.
            contact = await Contact.Bind(_ewsClient, id, new PropertySet(BasePropertySet.FirstClassProperties, propList.ToArray())).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(addressBookRecord.ContactName))
            {
                contact.DisplayName = addressBookRecord.ContactName;
            }

            if (!string.IsNullOrEmpty(addressBookRecord.CompanyName))
            {
                contact.CompanyName = addressBookRecord.CompanyName;
            }

            // Phone Numbers
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.PrimaryPhone, contact, PhoneNumberKey.PrimaryPhone);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.MobilePhone, contact, PhoneNumberKey.MobilePhone);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.BusinessPhone, contact, PhoneNumberKey.BusinessPhone);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.HomePhone, contact, PhoneNumberKey.HomePhone);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.HomePhone2, contact, PhoneNumberKey.HomePhone2);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.BusinessPhone2, contact, PhoneNumberKey.BusinessPhone2);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.OtherTelephone, contact, PhoneNumberKey.OtherTelephone);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.BusinessFax, contact, PhoneNumberKey.BusinessFax);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.Callback, contact, PhoneNumberKey.Callback);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.CarPhone, contact, PhoneNumberKey.CarPhone);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.CompanyMainPhone, contact, PhoneNumberKey.CompanyMainPhone);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.HomeFax, contact, PhoneNumberKey.HomeFax);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.Isdn, contact, PhoneNumberKey.Isdn);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.OtherFax, contact, PhoneNumberKey.OtherFax);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.Pager, contact, PhoneNumberKey.Pager);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.RadioPhone, contact, PhoneNumberKey.RadioPhone);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.Telex, contact, PhoneNumberKey.Telex);
            SetContactPhoneNumberIfAbrTelExists(addressBookRecord, Descriptors.Phones.TtyTddPhone, contact, PhoneNumberKey.TtyTddPhone);

            // Both the plain-text and the regular body are set, so the notes are written to the
            // body in both forms.
            if (!string.IsNullOrEmpty(addressBookRecord.Notes))
            {
                contact.TextBody.Text = addressBookRecord.Notes;
                contact.Body.Text = addressBookRecord.Notes;
            }

            // Email Address 1
            addressBookRecord.GetValue<string>(Descriptors.Emails.Email1)
              .If(s => s.IsNullOrEmpty(), s => contact.RemoveEmail1(),
                  s => contact.EmailAddresses[EmailAddressKey.EmailAddress1] = new EmailAddress(s));

            // Email Address 2
            addressBookRecord.GetValue<string>(Descriptors.Emails.Email2)
              .If(s => s.IsNullOrEmpty(), s => contact.RemoveEmail2(),
                  s => contact.EmailAddresses[EmailAddressKey.EmailAddress2] = new EmailAddress(s));

            // Email Address 3
            addressBookRecord.GetValue<string>(Descriptors.Emails.Email3)
              .If(s => s.IsNullOrEmpty(), s => contact.RemoveEmail3(),
                  s => contact.EmailAddresses[EmailAddressKey.EmailAddress3] = new EmailAddress(s));

            // Website
            addressBookRecord.GetValue<string>(AddressBookFieldDescriptor.Website)
              .If(s => string.IsNullOrEmpty(s), s => contact.RemoveExtendedProperty(ContactExtensions.PidTagBusinessHomePage),
                               s => contact.SetExtendedProperty(ContactExtensions.PidTagBusinessHomePage, s));

            // Contact Type
            addressBookRecord.GetValue<string>(AddressBookFieldDescriptor.ContactType)
              .If(s => string.IsNullOrEmpty(s), _ => { contact.Categories?.Clear(); }, s => contact.Categories = new StringList(new string[] { s }));

            // Physical Address
            var pae = new PhysicalAddressEntry();
            // The address entry is assigned only if at least one part is non-empty; when it is
            // assigned it replaces the whole Other address, so parts left empty in the record end
            // up unset.
            var anyAddressFieldsSet = false;

            if (!string.IsNullOrEmpty(addressBookRecord.City))
            {
                pae.City = addressBookRecord.City;
                anyAddressFieldsSet = true;
            }

            if (!string.IsNullOrEmpty(addressBookRecord.State))
            {
                pae.State = addressBookRecord.State;
                anyAddressFieldsSet = true;
            }

            if (!string.IsNullOrEmpty(addressBookRecord.Country))
            {
                pae.CountryOrRegion = addressBookRecord.Country;
                anyAddressFieldsSet = true;
            }

            if (!string.IsNullOrEmpty(addressBookRecord.PostalCode))
            {
                pae.PostalCode = addressBookRecord.PostalCode;
                anyAddressFieldsSet = true;
            }

            if (!string.IsNullOrEmpty(addressBookRecord.Street))
            {
                pae.Street = addressBookRecord.Street;
                anyAddressFieldsSet = true;
            }

            if (anyAddressFieldsSet)
            {
                contact.PhysicalAddresses[PhysicalAddressKey.Other] = pae;
            }

            // Picture
            var hasPicture = contact.GetContactPictureAttachment() != null;
            // A record picture overwrites the stored one; a null picture removes an existing
            // picture, and with neither, nothing changes.
            if (addressBookRecord.Picture != null)
            {
                contact.SetContactPicture(addressBookRecord.Picture.Buffer);
            }
            else if (hasPicture)
            {
                contact.RemoveContactPicture();
            }

            // AlwaysOverwrite writes the changes even if the contact was changed elsewhere since
            // it was bound.
            await contact.Update(ConflictResolutionMode.AlwaysOverwrite).ConfigureAwait(false);

            // Returns the record carrying the server id, which matters for a new contact whose
            // incoming id was empty.
            return addressBookRecord.AssignId(contact.Id.ToString());
        }

        /// <summary>
        /// Needs a record with an id from this add-in; anything else throws before any server call.
        /// </summary>
        public async Task Delete(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            if (string.IsNullOrEmpty(addressBookRecord.Id))
                throw new ArgumentException("Address book record id is not set");

            await UpdateEwsAccessTokenAsync().ConfigureAwait(false);

            var contact = await Contact.Bind(_ewsClient, addressBookRecord.Id).ConfigureAwait(false);

            // The contact is moved to Deleted Items rather than deleted permanently.
            await contact.Delete(DeleteMode.MoveToDeletedItems).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns two actions for every record, showing and editing, both using the same image set
        /// from this assembly's resources.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            return new[]
            {
                new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default)
                {
                    DisplayText = "Show Contact",
                    ImageSet = ImageSet.FromResourcesOfCallingAssembly("ExchangeAddin")
                },
                new AddinAction(addinRecord, "ShowRecordInEditMode", AddinActionKind.Default)
                {
                    DisplayText = "Edit Contact",
                    ImageSet = ImageSet.FromResourcesOfCallingAssembly("ExchangeAddin")
                },
            };
        }

        public Task DoAction(AddinAction addinAction)
        {
            return Task.CompletedTask;
        }
    }
}
