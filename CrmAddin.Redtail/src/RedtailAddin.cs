/*
 * Connects the CRM add-in host to the Redtail REST API. Load must run first, because it reads the
 * settings, upgrades their version and builds the record types from the enabled names; it then
 * creates Client and authenticates to get the user key that all later calls need. Search sends the
 * query to every record type at once, pages the combined results and can resolve pending photos.
 * GetActions and DoAction show contacts and activities in the browser through a redirect URL.
 * DoActivityAction creates phone activities. Save creates a new contact first, then attaches its
 * phones, emails, address and photo by the id the server returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Redtail.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using Result = Newtonsoft.Json.Linq.JObject;

namespace CrmAddin.Redtail
{
    /// <summary>
    /// These attributes enable creating and showing activities, showing records and adding
    /// contacts; editing contacts is turned off, which matches Save rejecting records that already
    /// have an Id.
    /// </summary>
    [CrmAddinDescription(Author = "QZ", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters( CanAddContact = true , CanEditContact = false )]
    public sealed class RedtailAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "Redtail";

        internal RedtailRestClient Client { get; private set; }
        internal RedtailSettings Settings { get; private set; }

        /// <summary>
        /// Caches one image set per type key. The first lookup for "Call" tries resources named
        /// "RedtailCall" and falls back to "RedtailAddin". The fallback result is also cached, so a
        /// missing resource is looked up only once per key.
        /// </summary>
        internal static IXRIRIX.Common.Graphics.ImageSet GetImage(string type) =>
            _cachedImages.GetOrAdd(type, key =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                // The "!= true" test takes the fallback when the set is null, its Images is null,
                // or it holds no images.
                if (imageSet?.Images?.Any() != true)
                    imageSet = ImageSet.FromResourcesOfCallingAssembly("RedtailAddin");
                return imageSet;
            });
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, IXRIRIX.Common.Graphics.ImageSet>();

        public RedtailAddin ( string id ) : base( id ) { }

        public override string Description => AddinDescription;

        public override ICrmConfiguration CreateConfiguration() => new RedtailConfig(this);

	    public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Keeps only enabled names that match ContactRecordType.PluralName, ignoring case; any
            // other name maps to null and the Where drops it.
            RecordTypes = Settings.EnabledRecordTypeNames.Select(etn =>
            {
                if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new ContactRecordType(this);
                }
                return null;
            }).Where(rt => rt != null);
            // The client is created last, so an authentication failure throws out of Load after
            // Settings and RecordTypes are already set.
            await InitializeClientAsync().ConfigureAwait(false);
        }
        
        /// <summary>
        /// Authenticates with the stored username and password, using the base URL and API key that
        /// the settings supply. The response must contain authenticated_user; its user_key is kept
        /// on Client for later requests. Otherwise the whole response text goes into the exception.
        /// </summary>
        private async Task InitializeClientAsync()
        {
            var httpClient = HttpClientFactory.Default.CreateHttpClient(hch => CreateLoggingHttpHandler(hch));
            Client = new RedtailRestClient(httpClient, Settings.GetDefaultBaseUrl(), Settings.GetDefaultApiKey());
            var res = await Client.GetUserKey(Settings.Username, Settings.Password).ConfigureAwait(false);
            if (res.SelectToken("authenticated_user") != null)
            {
                Client.UserKey = (string)res.SelectToken("authenticated_user").SelectToken("user_key");
            }
            else
            {
                throw new Exception("Failed to authenticate and get userkey from RedTail api : "+res.ToString());
            }
        }

        /// <summary>
        /// With no storage, default settings are used and nothing is read.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new RedtailSettings();
            }
            else
            {
                Settings = await RedtailSettings.LoadAsync(storage).ConfigureAwait(false);              
            }
        }
        /// <summary>
        /// Any version below 1 (for example 0) is set to 1 and saved. Version 1 or higher is left
        /// as it is and not saved.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {           
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload() => Task.CompletedTask;

        /// <summary>
        /// Image fields may hold a Task&lt;RawImage&gt; instead of an image; each such task is
        /// awaited and its result replaces the task in the field. Other values are left as they
        /// are. If a task fails, the exception is swallowed and the field keeps the failed task, so
        /// one bad photo does not stop the others.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                try
                {
                    var imageTask = field.Value as Task<RawImage>;
                    if (imageTask != null)
                    {
                        var image = await imageTask.ConfigureAwait(false);
                        field.Value = image;
                    }
                }
                catch (Exception)
                {
                    // ignore exceptions
                }
            }
        }

        /// <summary>
        /// Returns an empty array for null parameters. All record types are searched at the same
        /// time and their results are joined in RecordTypes order before paging. For example,
        /// Offset 10 and Count 5 over results of 8 and 12 records return combined items 10 to 14,
        /// which are the 3rd to 7th records of the second type.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();


            var results = await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters))).ConfigureAwait(false);
            // records is a deferred query over results; it is run once by the photo step and again
            // by ToArray.
            var records = results.SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count);

            if (searchParameters.WithPictures)
            {
                // load images awaiting them (runs in parallel)
                await Task.WhenAll(records.Select(abr =>
                {
                    try
                    {
                        return AwaitPhotosAsync(abr);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                        return Task.CompletedTask;
                    }
                })).ConfigureAwait(false);
            }
            return records.ToArray();
        }



        /// <summary>
        /// Returns an empty array for null and for any record that is neither an AddressBookRecord
        /// with a CrmRecordType nor a ContactActivityRecord.
        /// </summary>
        public AddinAction[] GetActions( AddinRecord record )
        {
            var list = new List<AddinAction>();
            if (record != null)
            {
                switch (record)
                {
                    case AddressBookRecord abr:
                        var recType = abr.Type as CrmRecordType;
                        if (recType == null)
                            break;
                        if (recType.SupportsShowRecord)
                        {
                            // The redirect URL is fetched at once so the action carries it, which
                            // costs one API call per record that has an Id; a record without an Id
                            // gets a null URL. Task.Run runs the call off the caller's context
                            // while this method blocks on it.
                            var url = string.IsNullOrEmpty(abr.Id) ? null : Task.Run(() => GetPopUrlAsync(record)).ConfigureAwait(false).GetAwaiter().GetResult();
                            list.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, url)
                            {
                                DisplayText = "Show " + recType.Name,
                                ImageSet = GetImage(recType.Name),
                            });
                        }
                        // Each of these three action names maps to one branch of DoActivityAction.
                        if (recType.SupportsCreatePhoneActivity)
                        {
                            list.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction)
                            {
                                DisplayText = "Create phone activity",
                                ImageSet = GetImage("Call"),
                            });
                        }
                        if (recType.SupportsCreatePhoneActivityAndShow)
                        {
                            list.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction)
                            {
                                DisplayText = "Create and show phone activity",
                                ImageSet = GetImage("Call"),
                            });
                        }
                        if (recType.SupportsCreatePhoneActivityAndEdit)
                        {
                            list.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction)
                            {
                                DisplayText = "Create and edit phone activity",
                                ImageSet = GetImage("Call"),
                            });
                        }
                        break;
                    // Activity records get a single ShowRecord action whose URL comes from the
                    // contactactivities namespace.
                    case ContactActivityRecord car:
                        {
                            var url = string.IsNullOrEmpty(record.Id)
                                ? null
                                : Task.Run(() => GetPopUrlAsync(record)).ConfigureAwait(false).GetAwaiter().GetResult();
                            list.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default,
                                url)
                            {
                                DisplayText = "Show phone activity",
                                ImageSet = GetImage("Call")
                            });
                            break;
                        }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Only "ShowRecord" is handled; any other action, and a null action, throws
        /// NotImplementedException.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            switch (addinAction?.Action)
            {
                case "ShowRecord":
                    return ShowRecord(addinAction.Record);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Asks the API for a fresh redirect URL each time and opens it in the browser, rather than
        /// using the URL stored on the action.
        /// </summary>
        public async Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            var win = await GetPopUrlAsync(addinRecord).ConfigureAwait(false);
            Platform.Current.OpenUrlInBrowser(win);
        }

        /// <summary>
        /// Contacts use the contactoverview namespace with their own Id. Every other record uses
        /// contactactivities with the second '/'-separated part of its Id, so "123/456" sends
        /// "456". An Id without a '/' throws IndexOutOfRangeException.
        /// </summary>
        private async Task<string> GetPopUrlAsync(AddinRecord addinRecord)
        {
           string ns = (addinRecord is AddressBookRecord) ? "contactoverview" : "contactactivities";
           string recId= addinRecord?.Id;
           if(ns == "contactactivities")
            {
                recId = addinRecord.Id.Split('/')[1];
            }

            var res = await Client.GetPopData(ns, recId).ConfigureAwait(false);
            // Newtonsoft returns null here when the response has no redirect_url.
            return res.Value<string>("redirect_url");
        }

        /// <summary>
        /// Only a call activity together with an address-book record is accepted. The plain action
        /// creates the activity only, AndShow also opens it, and AndEdit passes true for both
        /// showAfterCreate and showInEditMode.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (!(call is CallActivityObject) || !(addinAction?.Record is AddressBookRecord record))
                throw new NotSupportedException();

            switch (addinAction?.Action)
            {
                case "CreatePhoneActivity":
                    return CreatePhoneActivity(record, call as CallActivityObject, false, false);
                case "CreatePhoneActivityAndShow":
                    return CreatePhoneActivity(record, call as CallActivityObject, true, false);
                case "CreatePhoneActivityAndEdit":
                    return CreatePhoneActivity(record, call as CallActivityObject, true, true);
            }
            throw new NotSupportedException();
        }
    
        /// <summary>
        /// The start time and the due time (start plus duration) are converted to UTC and written
        /// in the "u" format; a 10:00 start with 15 minutes duration gives a 10:15 due time. The
        /// contact Id must parse as an int, and Convert.ToInt32 turns a null Id into 0. The
        /// returned record links the new activity id to the contact id.
        /// </summary>
        internal  async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate=false, bool showInEditMode=false)
        {
            var payload = new
            {
                activity_type_id = 3, // phone
                status_id = 2, //not started
                subject = call.Subject,
                  all_day_event = false,
                start_date_utc = call.Start.ToUniversalTime().ToString("u"),
                   due_date_utc = call.Start.Add(call.Duration).ToUniversalTime().ToString("u"),
                description = call.Description,            
                is_private = 2,
                activity_attempt = 100,
                recurring_interval = "never",
                contacts = new[] { new { id = Convert.ToInt32(record.Id) } }
            };
            var res = await Client.CreateActivity(Newtonsoft.Json.Linq.JObject.FromObject(payload)).ConfigureAwait(false);
            // If the response has no activity object, this line throws NullReferenceException.
            var activityId = (string)res["activity"]["id"];

            var newRecord = new ContactActivityRecord(this, activityId, record.Id);
            if (showAfterCreate)
            {
                await  ShowRecord(newRecord).ConfigureAwait(false);
            }
            return newRecord;
        }


		/// <summary>
		/// Builds a blank record by converting an empty JSON object through the type's converter.
		/// The id must resolve to a CrmRecordType; otherwise recType is null and the call throws.
		/// </summary>
		public AddressBookRecord CreateEmptyRecord( string typeId )
		{
            var recType =  FindAddressBookRecordTypeById(typeId) as CrmRecordType;
            return recType.GetAddressBookRecordFromJson(new Result());           
        }



        /// <summary>
        /// Handles only new records: null throws ArgumentNullException and a non-empty Id throws
        /// NotSupportedException. The contact must be created first, because phones, emails,
        /// address and photo are posted against the id the server returns.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));
            if (string.IsNullOrEmpty(addressBookRecord.Id) == false)
                throw new NotSupportedException();


            var recType = (addressBookRecord.Type as CrmRecordType);
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            // The picture is taken off the record so it is not serialized into the contact JSON;
            // it is uploaded separately and put back on the returned record.
            var picture = addressBookRecord.GetValue<RawImage>(FieldWellKnownName.Picture);            
            addressBookRecord.SetValue(FieldWellKnownName.Picture, null);
            var payload = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            payload["type"] = new JValue("Crm::Contact::Individual");

            var newContact = await Client.CreateContact(payload).ConfigureAwait(false);

            // The default country code comes from branding and falls back to "44" when the key is
            // missing or its value is empty.
            var countryCode = IXRIRIX.Common.Branding.Branding.Current.TryGetStringOrDefault("GeneralDefaultCountryCodeString", "44");
            if (string.IsNullOrEmpty(countryCode))
                countryCode = "44";
            // Each number is parsed by the area provider, and all leading zeros are trimmed from
            // its dial string. The country code comes from the recognised area, or from the
            // default when the area is "Unknown". For example, "02071234567" in an unknown area is
            // sent as "2071234567" with "44".
            foreach (var number in addressBookRecord.TelephoneNumbers)
            {
                var telephoneNumber = IXRIRIX.Common.Localization.AreaProvider.Default.CreateNumber(number);
                var converted = telephoneNumber.DialString;
                if (converted.StartsWith("0"))
                    converted = converted.TrimStart('0');
                var countryPhoneCode = (telephoneNumber.Area.Name != "Unknown") ? telephoneNumber.Area.Country.PhoneCode : countryCode;
                var phonePayload = new
                {
                    phone = converted,
                    location_id = 2, //other                 
                    country_code = countryPhoneCode
                };
                var resPhone = await Client.CreatePhone((string)newContact["contact"]["id"], Newtonsoft.Json.Linq.JObject.FromObject(phonePayload)).ConfigureAwait(false);
            }

            foreach (var email in addressBookRecord.EmailAddresses)
            {

                var emailPayload = new
                {
                    email = email,

                    location_id = 1, //personal address
                };

                var resEmail = await Client.CreateEmail((string)newContact["contact"]["id"], Newtonsoft.Json.Linq.JObject.FromObject(emailPayload)).ConfigureAwait(false);

            }

            // An address is posted only if at least one of its parts is non-empty. The record must
            // have a field named AddressStreet2, because FirstOrDefault returns null without it
            // and reading .Value then throws.
            if (!string.IsNullOrEmpty(addressBookRecord.Street) || !string.IsNullOrEmpty(Convert.ToString(addressBookRecord.Fields.FirstOrDefault(x => x.Descriptor.Name== "AddressStreet2").Value)) || !string.IsNullOrEmpty(addressBookRecord.City) ||
                !string.IsNullOrEmpty(addressBookRecord.State) || !string.IsNullOrEmpty(addressBookRecord.PostalCode) || !string.IsNullOrEmpty(addressBookRecord.Country))
            {
                var addressPayload = new
                {
                    street1 = addressBookRecord.Street,
                    street2 = addressBookRecord.Fields.FirstOrDefault(x => x.Descriptor.Name == "AddressStreet2").Value,
              
                    city = addressBookRecord.City,
                    state = addressBookRecord.State,
                    zip = addressBookRecord.PostalCode,
                    country = addressBookRecord.Country,
                    location_id = 2,
                };

                var resAddress = await Client.CreateAddress((string)newContact["contact"]["id"], Newtonsoft.Json.Linq.JObject.FromObject(addressPayload)).ConfigureAwait(false);
            }
            // The photo is uploaded last, after all the contact's detail rows exist.
            if (picture!=null)
            {
                 await Client.UploadPhoto((string)newContact["contact"]["id"], picture).ConfigureAwait(false);

            }
                // The returned record is built from the create-contact response, not from the
                // input, and then gets the original picture back.
                var record = recType.GetAddressBookRecordFromJson(newContact["contact"] as Result);
            record.SetValue(FieldWellKnownName.Picture, picture);
            return record;
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();
        public bool SupportsDelta => false;
        /// <summary>
        /// The cursor needs non-null parameters and throws ArgumentNullException before it is
        /// built.
        /// </summary>
        public ICursor GetCursor(CursorParameters p) => new RedtailCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        /// <summary>
        /// The names offered in the configuration grid, which are also the default selection when
        /// no names are stored.
        /// </summary>
        internal static readonly string[] SupportedRecordTypeNames = {
            ContactRecordType.PluralName
        };
    }
}
