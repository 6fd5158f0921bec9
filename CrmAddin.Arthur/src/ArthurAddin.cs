/*
 * Connects the desktop CRM add-in framework to a remote property-management API over OAuth,
 * exposing address-book record types, actions, a cursor, record creation and related data. Load
 * must run first: it reads and upgrades settings, builds the OAuth client and the authorizing HTTP
 * client, then resolves the enabled record types. Every record id is read as
 * "Type/CompanyEntityId/EntityId", for example "Applicant/12/345", and each feature splits it to
 * choose the company, the endpoint and the browser URL. Newly created and related records get a
 * CompanyEntityId field injected into their JSON before they are built, so their ids carry the
 * company as well.
 */
using CrmAddin.Arthur.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Arthur
{
    /// <summary>
    /// Creating activities and showing records are enabled but showing activities is not, and
    /// contacts can be added but not edited, which matches Save rejecting records that already have
    /// an id.
    /// </summary>
    [CrmAddinDescription(Author = "TM", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class ArthurAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, IRelatedDataFeature
    {
        #region Constructor

        public ArthurAddin(string id) : base(id)
        {
        }

        #endregion Constructor

        #region Core

        private const string AddinDescription = "Arthur";
        public override string Description => AddinDescription;

        /// <summary>
        /// Static, so all add-in instances share one cache keyed by image name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        /// <summary>
        /// Null until Load has run; every feature below reads it.
        /// </summary>
        internal ArthurSettings Settings { get; private set; }

        /// <summary>
        /// Also null until Load has run, so features that call the API must not be used before
        /// loading.
        /// </summary>
        internal Api.Client Client { get; private set; }

        public override ICrmConfiguration CreateConfiguration() => new ArthurConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist before the upgrade and the OAuth client can read them.
            await InitializeSettingsAsync(storage).ConfigureAwait(continueOnCapturedContext: false);

            await UpgradeSettingsAsync().ConfigureAwait(continueOnCapturedContext: false);

            var oauth = CreateOAuthClient(Settings);

            Client = CreateApiClient(oauth);

            // The query is deferred, so each enumeration of RecordTypes builds fresh record type
            // objects. Names are matched case-insensitively against each type's plural name, and
            // unknown names map to null and are filtered out.
            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
            {
                if (etn.Equals(TenantRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new TenantRecordType(this);
                }
                if (etn.Equals(ApplicantRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new ApplicantRecordType(this);
                }
                if (etn.Equals(ApplicantManagerRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new ApplicantManagerRecordType(this);
                }
                if (etn.Equals(EntityRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new EntityRecordType(this);
                }
                if (etn.Equals(EntityContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new EntityContactRecordType(this);
                }
                return null;
            }).Where(rt => rt != null);

            // Lists vat_codes of the first configured company with zero offset and limit; any
            // exception from it propagates out of Load, and First throws when no company is
            // configured.
            await Client.ListAsync(Settings.Companies.First().EntityId, "vat_codes", 0, 0).ConfigureAwait(false);
        }

        internal Api.Client CreateApiClient(OAuthClient oauth)
        {
            // Requests pass through the authorizing handler, then the logging handler, then the
            // inner handler; the authorizing handler gets tokens from the OAuth client and uses
            // its retry check.
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => new AuthorizingHandler(CreateLoggingHttpHandler(inner), oauth.RetryRequired, oauth.GetAccessTokenAsync, "Bearer"));
            // The trailing slash matters: relative endpoint paths resolve beneath v2/, whereas
            // without it the last segment would be replaced.
            httpClient.BaseAddress = new Uri("https://api.arthuronline.co.uk/v2/"); //V2
            return new Api.Client(httpClient);
        }

        internal static OAuthClient CreateOAuthClient(ArthurSettings settings)
        {
            // The retry predicate treats only a 401 response as needing re-authorization.
            var oauth = new OAuthClient(AddinDescription, GetImage("Addin"), (hrm, t) => Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized))
            {
                AuthorizationEndpoint = new Uri("https://auth.arthuronline.co.uk/oauth/authorize"),  // V2
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                GrantType = "authorization_code",
                RedirectEndpoint = new Uri("https://www.localhost:10443/Arthur", UriKind.Absolute), // V2
                ResponseMethod = OAuthResponseMethod.FormPost,
                TokenEndpoint = new Uri("https://auth.arthuronline.co.uk/oauth/token"),         // V2
                Tokens = string.IsNullOrEmpty(settings.OAuthTokens) ? null : new OAuthResult(null, JObject.Parse(settings.OAuthTokens), null),
            };
            // Persists token changes only when the settings came from storage; when tokens are
            // cleared the stored value becomes null.
            oauth.TokensChanged += (sender, e) =>
            {
                if (settings.Storage != null)
                {
                    settings.OAuthTokens = oauth.Tokens?.Json?.ToString();
                    settings.Save();
                }
            };
            return oauth;
        }

        internal static ImageSet GetImage(string type)
        {
            // Looks up "Arthur" plus the key; a set that loads but holds no images falls back to
            // the set named after the add-in class, while a null set or null Images list is cached
            // as returned.
            return _cachedImages.GetOrAdd(type, key =>
            {
                var image = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                if (image?.Images?.Any() == false)
                {
                    image = ImageSet.FromResourcesOfCallingAssembly(nameof(ArthurAddin));
                }
                return image;
            });
        }

        /// <summary>
        /// A null storage gives default, unsaved settings, which also keeps the token handler from
        /// saving.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new ArthurSettings();
            }
            else
            {
                Settings = await ArthurSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 are stamped as version 1 and saved once; later loads skip
            // this.
            if (Settings.Version < 1)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload() => Task.CompletedTask;

        #endregion Core

        #region IActionFeature Members

        /// <summary>
        /// A null record, or an address-book record whose type is not a CrmRecordType, yields an
        /// empty array. URLs are built up front, so an action may carry a null URL, as for
        /// ApplicantManager records.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    if (!(abr.Type is CrmRecordType rt))
                    {
                        return actions.ToArray();
                    }
                    if (rt.SupportsShowRecord)
                    {
                        actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record, false))
                        {
                            DisplayText = "Show " + rt.Name,
                            ImageSet = GetImage(rt.Name),
                        });
                    }
                    if (rt.SupportsShowRecordInEditMode)
                    {
                        actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record, editMode: true))
                        {
                            DisplayText = "Show " + rt.Name + " in edit mode",
                            ImageSet = GetImage(rt.Name),
                        });
                    }

                    if (rt.SupportsCreatePhoneActivity)
                    {
                        // No URL here; this action is carried out through DoActivityAction, not
                        // DoAction.
                        actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create phone activity",
                            ImageSet = GetImage("Call"),
                        });
                    }
                }
                else if (record is RelatedDataRecord rdr)
                {
                    // Related data records get only a show action, and use their own icon rather
                    // than a cached image.
                    if (rdr.Type is ArthurRelatedDataType rdrType && rdrType.SupportsShow)
                    {
                        actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record, false))
                        {
                            DisplayText = "Show " + rdrType.Name,
                            ImageSet = rdr.Icon,
                        });
                    }
                }
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // A null action, CreatePhoneActivity or any other name falls through to
            // NotImplementedException.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            else if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record, showInEditMode: true);
            }
            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            // A null URL comes from an empty id or an unmatched type, and is reported instead of
            // opening an empty page.
            var popUrl = GetPopUrl(addinRecord, showInEditMode);
            if (popUrl == null)
            {
                throw new NotSupportedException("Cannot determine url to show " + addinRecord.GetType().Name + " record with id " + addinRecord.Id);
            }
            Platform.Current.OpenUrlInBrowser(popUrl);
            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord, bool editMode)
        {
            //Can onlye build a valid URL if we have an Id to reference!
            if (string.IsNullOrEmpty(addinRecord.Id))
            {
                return null;
            }

            // Ids with fewer than three slash-separated parts throw IndexOutOfRangeException here.
            // For "Tenant/12/345" the id is "345" and the company "12".
            var id = addinRecord.Id.Split('/')[2];
            var companyEntityId = addinRecord.Id.Split('/')[1];
            var viewEdit = editMode ? "edit" : "view";
            var system = "system";
            var systemCompany = Settings.Companies.FirstOrDefault(x => x.EntityId == companyEntityId);
            // The initial "system" value is always replaced; when no company matches, PopPath is
            // null and concatenates as an empty string.
            system = systemCompany?.PopPath;
            if (addinRecord is AddressBookRecord abr)
            {
                // Address-book records switch on the record type id, while related data records
                // below switch on the first id segment.
                switch (abr.Type.Id)
                {
                    case "ApplicantManager":
                        return null;
                    case "Applicant":
                        return "https://system.arthuronline.co.uk//" + system + "/applicants/" + viewEdit + "/" + id;
                    case "EntityContact":
                        return "https://system.arthuronline.co.uk//" + system + "/people/" + viewEdit + "/" + id;
                    case "Entity":
                        return "https://system.arthuronline.co.uk//" + system + "/entities/" + viewEdit + "/" + id;
                    case "Tenant":
                        return "https://system.arthuronline.co.uk//" + system + "/renters/" + viewEdit + "/" + id;
                }
            }
            else if (addinRecord is RelatedDataRecord)
            {
                switch (addinRecord.Id.Split('/')[0])
                {
                    case "Conversation":
                        return "https://system.arthuronline.co.uk//" + system + "/conversations/view/" + id;
                    case "Note":
                        // Notes always open in edit form and conversations always in view form,
                        // regardless of editMode.
                        return "https://system.arthuronline.co.uk//" + system + "/notes/edit/" + id;
                    case "Viewing":
                        return "https://system.arthuronline.co.uk//" + system + "/viewings/" + viewEdit + "/" + id;
                }
            }
            return null;
        }

        #endregion IActionFeature Members

        #region IActivityActionFeature Members

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            var phoneCall = call as CallActivityObject;
            // Both a call activity and an address-book record are required; anything else is
            // rejected before the action name is checked.
            if (phoneCall == null || !(addinAction?.Record is AddressBookRecord record))
            {
                throw new NotSupportedException();
            }

            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(record, phoneCall);
            }

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
        {
            var entityId = record.Id.Split('/')[2];
            var companyEntityId = record.Id.Split('/')[1];
            var type = record.Id.Split('/')[0];

            // Only applicants accept notes; for "Tenant/12/345" the user sees "Cannot create
            // activities for Tenant.".
            if (type != "Applicant")
            {
                throw new UserFriendlyException("Cannot create activities for " + type + ".");
            }

            var data = new { note = call.Description };
            // Posts the call description as a note to applicants/{id}/notes under the record's
            // company, and the new note's data.id becomes the returned record's id.
            var newNote = await Client.CreateEntity(companyEntityId, "applicants/" + entityId + "/notes", JObject.FromObject(data)).ConfigureAwait(false);
            return new ActivityRecordType(this, (string)newNote["data"]["id"]);
        }

        #endregion IActivityActionFeature Members

        #region IModifyFeature Members

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // A type that is not a CrmRecordType makes the as-cast yield null and the call throw a
            // NullReferenceException.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }
            // Only new records can be saved; records with an id are not updated.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }

            var recType = addressBookRecord.Type as CrmRecordType;
            if (recType is ApplicantRecordType artType)
            {
                // Required fields are checked before serializing, so incomplete records fail
                // before any request is sent.
                recType.EnsureRequiredFieldsAreSet(addressBookRecord);
                var jobpayload = recType.GetJsonFromAddressBookRecord(addressBookRecord);
                // New records go to the first configured company, as Load's check does.
                var companyId = Settings.Companies.First().EntityId;
                var response = await Client.CreateEntity(companyId, artType.EntityApiEndPoint, JObject.FromObject(jobpayload)).ConfigureAwait(false);
                // The record is rebuilt from the API response, so the returned record carries the
                // server-assigned id and values; its id holds the company as the cursor's do.
                response["data"]["CompanyEntityId"] = companyId;
                addressBookRecord = recType.GetAddressBookRecordFromJson((JObject)response["data"]);
            }
            else
            {
                // Every type other than applicants is rejected, even though other types are
                // enabled in Load.
                throw new Exception($"Cannot create contact of type {recType}");
            }
            return addressBookRecord;
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

        #endregion IModifyFeature Members

        #region ICursorFeature Members

        public bool SupportsDelta => false;

        /// <summary>
        /// Null parameters are rejected when the cursor is requested instead of when it is used.
        /// </summary>
        public ICursor GetCursor(CursorParameters p) => new ArthurCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        #endregion ICursorFeature Members

        #region IRelatedDataValueProvider Members

        /// <summary>
        /// Holds the same five plural names that Load matches, in the same order.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } =
        {
            TenantRecordType.PluralName,
            ApplicantRecordType.PluralName,
            ApplicantManagerRecordType.PluralName,
            EntityRecordType.PluralName,
            EntityContactRecordType.PluralName,
        };

        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var reltype = record.Id.Split('/')[0];
            var companyEntityId = record.Id.Split('/')[1];
            var entityId = record.Id.Split('/')[2];

            // Casts assume an address-book record whose type is an ArthurRecordType; other records
            // throw InvalidCastException. For an applicant with id 345 this gives the applicant
            // endpoint followed by "/345".
            var relDestination = ((ArthurRecordType)((AddressBookRecord)record).Type).EntityApiEndPoint + "/" + entityId;

            var list = new List<RelatedDataRecord>();

            // Each related type's Id is a path template whose ":id" placeholder is replaced with
            // that record path.
            foreach (ArthurRelatedDataType rdrType in relatedDataTypes)
            {
                var rel = await Client.GetRelatedAsync(companyEntityId, (rdrType.Id).Replace(":id", relDestination)).ConfigureAwait(false);
                var data = (JArray)rel["data"];
                // Takes only as many items as are still needed to reach offset + limit. With
                // offset 5 and limit 10, a first type with 8 items gives 8, a second with 20 gives
                // 7, reaching 15 and stopping.
                list.AddRange(data.Take(offset + limit - list.Count).Select(json =>
                {
                    // Injects the company so each related record's id carries it, as Save does for
                    // new applicants.
                    json["CompanyEntityId"] = companyEntityId;
                    return rdrType.GetRelatedDataRecordFromJson((JObject)json);
                }));
                if (list.Count >= offset + limit)
                {
                    break;
                }
            }

            // Pages only after collecting, so the example above returns items 6 to 15 across both
            // types, in the order the types were passed.
            return list.Skip(offset).Take(limit).ToArray();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(IXRIRIX.Common.Core.RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            // Search-based lookup always returns an empty array without calling the API.
            return Task.FromResult(Array.Empty<AddinRecord>());
        }

        #endregion IRelatedDataValueProvider Members
    }
}
