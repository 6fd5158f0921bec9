/*
 * Connects the CRM add-in host to a Rev.io account. Load reads and upgrades the stored settings,
 * builds the enabled record types and creates an HTTP client that sends Basic credentials. The
 * add-in then serves search, record actions and a full-listing cursor. Load must run before any
 * other member, because Settings, RecordTypes and Client are only assigned there. Search runs
 * every record type's search, merges the results and pages them. The action methods route an
 * action name string to ShowRecord or CreatePhoneActivity, and both take the customer id from the
 * record id and the web host from the username.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;
using IXRIRIX.Common.Crm;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Diagnostics;
using CrmAddin.RevIO.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;

namespace CrmAddin.RevIO
{
    [CrmAddinDescription(Author = "XY", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class RevIOAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ISearchFeature, ICursorFeature
    {
        private const string AddinDescription = "Rev.io";

        /// <summary>
        /// Static, so the cache is shared by every add-in instance and keyed by the type name
        /// passed to GetImage; the fallback image set is cached under the same key.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal RevIORestClient Client { get; private set; }

        /// <summary>
        /// Only the contact plural name is listed; it is the default for the enabled names in
        /// settings and for the configuration options.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new[] { ContactRecordType.PluralName };

        internal static ImageSet GetImage(string type)
        {
            // Looks for resources named "RevIO" plus the key, e.g. GetImage("Call") tries
            // "RevIOCall", and uses the "RevIOAddin" images when that set is null or empty;
            // resources are then loaded only once per key.
            return _cachedImages.GetOrAdd(type, key =>
            {
                var images = ImageSet.FromResourcesOfCallingAssembly("RevIO" + key);
                if (images?.Images?.Any() != true)
                {
                    images = ImageSet.FromResourcesOfCallingAssembly("RevIOAddin");
                }
                return images;
            });
        }

        public override string Description => AddinDescription;

        internal RevIOSettings Settings { get; private set; }

        public RevIOAddin(string id) : base(id) { }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new RevIOConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist before the upgrade check, which compares their Version.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Names are compared case-insensitively; any other name maps to null and is filtered
            // out, so unknown names in stored settings are ignored.
            RecordTypes = Settings.EnabledRecordTypeNames
                .Select(etn =>
                {
                    if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return (CrmRecordType)new ContactRecordType(this);
                    }
                    return null;
                })
                .Where(rt => rt != null);

            // The logging handler is wrapped in an AuthorizingHandler that is given
            // GetBasicAuthString for the "Basic" scheme and RetryRequired as its retry check.
            var http = HttpClientFactory.Default.CreateHttpClient(hch => new AuthorizingHandler(CreateLoggingHttpHandler(hch), RetryRequired, GetBasicAuthString, "Basic"));
            Client = new RevIORestClient(http, RevIOSettings.APIBase);
        }

        public Task<string> GetBasicAuthString(CancellationToken cancel)
        {
            // Settings are read on each call, so changed credentials apply to the next request;
            // e.g. username "a" and password "b" become "a:b" in ISO-8859-1 bytes, which is "YTpi"
            // in Base64.
            return Task.FromResult(Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes($"{Settings.Username}:{Settings.Password}")));
        }

        public Task<bool> RetryRequired(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // Always false, so no response is retried through this callback.
            return Task.FromResult(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Defaults built here carry no Storage, so Save cannot write them anywhere; the
            // upgrade step does not try, because a new instance already has CurrentVersion.
            if (storage == null)
            {
                Settings = new RevIOSettings();
            }
            else
            {
                Settings = await RevIOSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Older stored settings, e.g. Version 0 against CurrentVersion 1, are stamped with the
            // current version and written back; there is no other migration step.
            if (RevIOSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = RevIOSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            // Image fields may hold a pending Task<RawImage>; each one is awaited in turn and
            // replaced by the finished image, while fields that already hold a value are left
            // unchanged; a faulted task rethrows to the caller.
            var photoFields = abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image);
            foreach (var photo in photoFields)
            {
                if (photo.Value is Task<RawImage> imageTask)
                {
                    var image = await imageTask.ConfigureAwait(false);
                    photo.Value = image;
                }
            }
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null request gives an empty result instead of an exception.
            if (searchParameters == null) return Array.Empty<AddressBookRecord>();

            // The searches run concurrently; Task.WhenAll keeps the results in record-type order.
            var searchtasks = RecordTypes.Select(rt =>
            {
                var crt = rt as CrmRecordType;
                return crt.SearchAsync(searchParameters);
            });
            // Offset and Count apply to the merged list, e.g. with 8 and then 12 results, Offset
            // 10 and Count 5 give the third to seventh result of the second type.
            var records = (await Task.WhenAll(searchtasks).ConfigureAwait(false))
                .SelectMany(rec => rec)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count);
            // The catch logs any photo task that faults, so one failed photo does not make WhenAll
            // throw.
            if (searchParameters.WithPictures)
            {
                await Task.WhenAll(records.Select(async abr =>
                {
                    try
                    {
                        await AwaitPhotosAsync(abr).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                    }
                })).ConfigureAwait(false);
            }
            // Enumerating the query again reads the already awaited result arrays, so it yields
            // the same record objects whose photo fields were just resolved.
            return records.ToArray();
        }

        public Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord == null) { throw new ArgumentNullException(nameof(addinRecord)); }

            // The record id is cut at the first ';' and the first part is split at the first ':';
            // the text after the colon is the customer id, e.g. "Contact:123;x" gives "123".
            var parts = addinRecord.Id.Split(new char[] { ';' }, 2)[0].Split(
                new char[] { ':' }, 2);
            // The web host is the username's text after '@', e.g. "user@acme" gives acme.rev.io;
            // without '@', IndexOf gives -1 and the whole username is used.
            var host = Settings.Username.Substring(Settings.Username.IndexOf('@') + 1);
            var url = $"https://{host}.rev.io/Customers/Customer_Profile.aspx?Customer_ID={parts[1]}";
            Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var list = new List<AddinAction>();
            // Null records, records that are not AddressBookRecord and types that are not
            // CrmRecordType all give an empty array.
            if (record != null)
            {
                if (record is AddressBookRecord cmabr)
                {
                    var rt = cmabr.Type as CrmRecordType;
                    if (rt == null)
                    {
                        return list.ToArray();
                    }
                    if (rt.SupportsShowRecord)
                    {
                        // Action names built here must match the strings compared in DoAction and
                        // DoActivityAction.
                        list.Add(new AddinAction(record, nameof(ShowRecord))
                        {
                            DisplayText = $"Show {rt.Name}",
                            ImageSet = GetImage(rt.Name),
                        });
                    }
                    if (rt.SupportsShowRecordInEditMode)
                    {
                        list.Add(new AddinAction(record, $"{nameof(ShowRecord)}InEditMode")
                        {
                            DisplayText = $"Show {rt.Name} in edit mode",
                            ImageSet = GetImage(rt.Name),
                        });
                    }
                    // Phone-activity actions are CallActions and use the "Call" image set; they
                    // are carried out through DoActivityAction.
                    if (rt.SupportsCreatePhoneActivity)
                    {
                        list.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create phone activity",
                            ImageSet = GetImage("Call"),
                        });
                    }
                    if (rt.SupportsCreatePhoneActivityAndShow)
                    {
                        list.Add(new AddinAction(record, $"{nameof(CreatePhoneActivity)}AndShow", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create and show phone activity",
                            ImageSet = GetImage("Call"),
                        });
                    }
                    if (rt.SupportsCreatePhoneActivityAndEdit)
                    {
                        list.Add(new AddinAction(record, $"{nameof(CreatePhoneActivity)}AndEdit", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create and edit phone activity",
                            ImageSet = GetImage("Call"),
                        });
                    }
                }
            }
            return list.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Names are matched ordinally; a null action or any other name, including the
            // phone-activity names, reaches the final branch and throws.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            else if ($"{nameof(ShowRecord)}InEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record, true);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both the call type and the record type are checked before the name, so any other
            // combination throws NotSupportedException.
            if (!(call is CallActivityObject cac)
                || !(addinAction?.Record is AddressBookRecord abr))
            {
                throw new NotSupportedException();
            }
            // A plain name only creates the note, "AndShow" also opens the notes page, and
            // "AndEdit" passes the edit flag as well.
            if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return await CreatePhoneActivity(abr, cac).ConfigureAwait(false);
            }
            else if ($"{nameof(CreatePhoneActivity)}AndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return await CreatePhoneActivity(abr, cac, true).ConfigureAwait(false);
            }
            else if ($"{nameof(CreatePhoneActivity)}AndEdit".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return await CreatePhoneActivity(abr, cac, true, true).ConfigureAwait(false);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
        {
            // The customer id is taken from the record id in the same way as in ShowRecord.
            var idparts = record.Id.Split(new char[] { ';' }, 2);
            var customerIdParts = idparts[0].Split(new[] { ':' }, 2);
            var @new = new
            {
                note_type = "Phone Call",
                note = call.Description,
                customer_id = customerIdParts[1],
            };
            // Posts a "Notes" entity with type "Phone Call" and the call description to the REST
            // client, then reads "id" from the returned object.
            var result = (string)(await Client.CreateEntity("Notes", JObject.FromObject(@new)).ConfigureAwait(false))["id"];

            if (showAfterCreate)
            {
                var host = Settings.Username.Substring(Settings.Username.IndexOf('@') + 1);
                // Opens the customer's notes list on the host derived from the username.
                var url = $"https://{host}.rev.io/Customers/List_Notes.aspx?Customer_ID={customerIdParts[1]}";
                Platform.Current.OpenUrlInBrowser(url);
            }

            return null;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // The record type is found by id and asked to build a record from an empty JSON
            // object.
            var rt = FindAddressBookRecordTypeById(typeId) as CrmRecordType;
            return rt.GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null) throw new ArgumentNullException(nameof(addressBookRecord));

            if (!String.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// False, so the cursor reports each record as an Added operation in a full listing rather
        /// than as changes.
        /// </summary>
        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p)
        {
            if (p == null) throw new ArgumentNullException(nameof(p));
            // Loading starts as soon as the cursor is built, so the caller owns it and should
            // dispose it.
            return new RevIOCursor(this, p);
        }
    }
}
