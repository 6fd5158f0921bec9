/*
 * Connects the host to an Act! database, exposing Act! contacts and companies for search, record
 * popping, related data and call logging. Load must run first: it hooks assembly resolution, reads
 * settings, checks the Act! plugin, logs on and builds the contact and company record types, which
 * the other methods then use through Settings, Act and the entity fields. Record ids carry a
 * one-letter prefix before a GUID, and a leading 'c' selects the company path everywhere, with any
 * other letter taken as a contact. Popping records goes through a remote call to the Act! plugin,
 * while call activities are written directly as Act! notes or histories. Unload undoes what Load
 * set up.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text;
using System.Threading.Tasks;

using Act.Framework;
using Act.Framework.Histories;
using Act.Framework.Lookups;
using Act.Framework.Notes;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Windows.Native;

using ImageSet = IXRIRIX.Common.Graphics.ImageSet;

namespace CrmAddin.Act
{
    [CrmAddinDescription(Author = "JQD", Description = ActAddin.AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = false, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public class ActAddin : CrmAddinBase, ICursorFeature, ISearchFeature, IActivityActionFeature, IActionFeature, IRelatedDataFeature
    {
        internal const string AddinDescription = "Act!";

        /// <summary>
        /// Shared by all instances and keyed by the type string passed to GetImage; under
        /// concurrent first use the factory may run more than once for a key, but only one result
        /// is stored.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        /// <summary>
        /// Set in InitializeRecordTypes and left null when the matching Use setting is off, so code
        /// reaching them for a disabled type gets null.
        /// </summary>
        private ActEntity _companies, _contacts;
        /// <summary>
        /// One instance each is shared by the contact and company types and also turns newly
        /// created notes and histories into records in CreateCallActivity.
        /// </summary>
        private RelatedNote _notes;
        private RelatedHistory _histories;

        public bool SupportsDelta => false;

        public override string Description => AddinDescription;

        #region Image Handling

        /// <summary>
        /// Looks up an image set named "Act" plus the key, so "Call" loads "ActCall"; only a loaded
        /// set whose image list is empty falls back to the set named after this class, and whatever
        /// results, null included, is cached for that key.
        /// </summary>
        internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
        {
            ImageSet im = ImageSet.FromResourcesOfCallingAssembly("Act" + key);
            if (im?.Images?.Any() == false)
                im = ImageSet.FromResourcesOfCallingAssembly(typeof(ActAddin).Name);
            return im;
        });

        #endregion Image Handling

        /// <summary>
        /// Assigned in InitializeAct during Load and reset to null in Unload.
        /// </summary>
        internal global::Act.Framework.ActFramework Act { get; private set; }
        internal ActSettings Settings { get; private set; }
        internal Area MyArea { get; }

        public ActAddin(string id, IAddinHost host) : base(id)
        {
            // The area comes from whatever the host makes of this fixed number when parsing it.
            MyArea = host.ParseNumber("+12025551234").FormattingArea;
        }

        public override ICrmConfiguration CreateConfiguration() => new ActConfig(this);

        #region ICursorFeature Members

        /// <summary>
        /// Ids are comma separated and shown one after another, so the first failing id stops the
        /// rest. The pop tab is found by looking up Settings.PopTab in the company or contact tab
        /// table, chosen by the 'c' prefix; an unknown or null setting yields an empty tab name.
        /// </summary>
        private void ShowRecord(string idsToPop, bool manuallyCreateCallActivity)
        {
            try
            {
                foreach (string id in idsToPop.Split(','))
                {
                    // Select a "popped" tab name based on the entity type.
                    string popTab = id.StartsWith("c") ? ActSettings.CompanyTabs.TryGetValue(Settings.PopTab ?? "", out string ptc) ? ptc : "" :
                                    ActSettings.ContactTabs.TryGetValue(Settings.PopTab ?? "", out string ptp) ? ptp : "";

                    // Decide whether an activity should be created. There is already a setting for that, so re-use it here.
                    string createActivity = manuallyCreateCallActivity ? Settings.CallActivityType : "";
                    Logger.Debug($"Showing {id} tab '{popTab}', create '{createActivity}'.");

                    // The plugin answers with a string that HandleShowResult reads: null or empty
                    // means success, anything else is an error.
                    string result = PluginHelper.Remote.ShowContact(Act.CurrentDatabase, id, popTab, createActivity);

                    HandleShowResult(result);
                }
            }
            catch (RemotingException reex)
            {
                Logger.Exception(reex);

                // A remoting failure usually means nothing is listening on the plugin side, so the
                // user gets a readable message with the original exception kept inside.
                throw new UserFriendlyException("Act! may not be running.", reex);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);

                throw;
            }
        }

        /// <summary>
        /// Two error forms are handled: text starting with "EXCEPTION:" is logged in full and
        /// replaced by a generic message, while any other non-empty text is shown to the user as it
        /// stands. Success still throws when no process named like AddinDescription is found to
        /// focus.
        /// </summary>
        private void HandleShowResult(string result)
        {
            if (result?.StartsWith("EXCEPTION:") == true)
            {
                Logger.Error(result);

                throw new UserFriendlyException("Failed to show record.");
            }
            else if (!string.IsNullOrEmpty(result))
            {
                throw new UserFriendlyException(result);
            }

            // Shove Act-Outlook edit window forward.
            if (Process.GetProcessesByName(AddinDescription) is Process[] acts && acts.Length > 0)
            {
                // Only the first matching process is focused when several are running.
                Utils.FocusWindow(acts[0].MainWindowHandle);
            }
            else
            {
                throw new UserFriendlyException("Could not bring Act! to front.");
            }
        }
        #endregion ICursorFeature Members

        #region IActionFeature Members

        /// <summary>
        /// Address book records get both the show and the call actions, with icons chosen by their
        /// type name. Related data records follow their own type's SupportsShow and
        /// SupportsCallActivity flags. Any other record sets both flags to false, so the
        /// placeholder name and icon go unused and an empty array is returned.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            var actions = new List<AddinAction>();

            // We need a type name, an icon set, and two "supports" toggles.
            string typeName;
            ImageSet typeImages;
            bool supportsShow;
            bool supportsCall;

            if (addinRecord is AddressBookRecord abr)
            {
                typeName = abr.Type.Name;
                typeImages = GetImage(typeName);
                supportsShow = true;
                supportsCall = true;
            }
            else if (addinRecord is RelatedDataRecord related)
            {
                if (related.Type is ActRelatedDataRecordType type)
                {
                    typeName = related.Type.Name;
                    typeImages = related.Icon;
                    supportsShow = type.SupportsShow;
                    supportsCall = type.SupportsCallActivity;
                }
                else // Pop to.
                {
                    typeName = "Record";
                    typeImages = GetImage("Addin");
                    supportsShow = false;
                    supportsCall = false;
                }
            }
            else // Pop to in a call.
            {
                typeName = "Record";
                typeImages = GetImage("Addin");
                supportsShow = false;
                supportsCall = false;
            }

            if (supportsShow)
            {
                // Handled by DoAction, which shows the record without asking the plugin to create
                // an activity.
                actions.Add(new AddinAction(addinRecord, "ShowRecordInEditMode", AddinActionKind.Default)
                {
                    DisplayText = $"Show {typeName} in edit mode",
                    ImageSet = typeImages,
                });
            }

            if (supportsCall)
            {
                // Both call actions are of the CallAction kind and come back through
                // DoActivityAction with the live call, not through DoAction.
                actions.Add(new AddinAction(addinRecord, "CreatePhoneActivity", AddinActionKind.CallAction)
                {
                    DisplayText = $"Create {Settings.CallActivityType}",
                    ImageSet = GetImage("Call"),
                });

                actions.Add(new AddinAction(addinRecord, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction)
                {
                    DisplayText = $"Create and edit {Settings.CallActivityType}",
                    ImageSet = GetImage("Call"),
                });
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Only the show action is accepted here; every other action name throws
        /// NotSupportedException.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecordInEditMode" == addinAction.Action)
            {
                ShowRecord(addinAction.Record.Id, false);
                return Task.CompletedTask;
            }

            throw new NotSupportedException();
        }
        #endregion IActionFeature Members

        #region ICursorFeature Members

        public ICursor GetCursor(CursorParameters p) => new ActCursor(p, this);
        #endregion ICursorFeature Members

        #region ISearchFeature Members

        /// <summary>
        /// A non-empty Id bypasses the text search and returns zero or one record. Otherwise each
        /// enabled record type is searched in RecordTypes order, contacts before companies. Offset
        /// and Count apply across all types together and only to matches that pass
        /// MatchesSearchParameters: with Offset 2 and Count 3, the first two accepted matches are
        /// skipped and the next three are kept.
        /// </summary>
        public Task<AddressBookRecord[]> Search(SearchParameters search)
        {
            const AddressBookRecordExtensions.NameMatchFlags contactFlags = AddressBookRecordExtensions.NameMatchFlags.PersonName;
            const AddressBookRecordExtensions.NameMatchFlags companyFlags = AddressBookRecordExtensions.NameMatchFlags.CompanyName;

            var records = new List<AddressBookRecord>();

            // Do lookup by id.
            if (!string.IsNullOrEmpty(search?.Id))
            {
                AddressBookRecord addressBookRecord = GetContactData(search.Id);
                return Task.FromResult(addressBookRecord != null
                    ? new[] { addressBookRecord }
                    : Array.Empty<AddressBookRecord>());
            }

            // Do string search.

            int skipped = 0;
            foreach (ActEntity recordType in RecordTypes.Cast<ActEntity>())
            {
                Criteria[] criteria = recordType.MakeCriteria(search);

                // A type for which the search yields no criteria is skipped entirely and adds
                // nothing to the results.
                if (criteria.Length != 0)
                {
                    // Perform the search.
                    MutableEntityList matches;
                    AddressBookRecordExtensions.NameMatchFlags matchFlags;

                    if (recordType == _contacts)
                    {
                        TraceCriteria("LookupContactsReplace", criteria);

                        // Unlikely to ever search always hidden contacts.
                        matches = Act.Lookups.LookupContactsReplace(criteria, true, true).GetContacts(null);
                        matchFlags = contactFlags;
                    }
                    else
                    {
                        TraceCriteria("LookupCompaniesReplace", criteria);

                        matches = Act.Lookups.LookupCompaniesReplace(criteria).GetCompanies(null);
                        matchFlags = companyFlags;
                    }

                    // Add the matches to our result list.
                    for (int i = 0; i < matches?.Count && records.Count < search.Count; i++)
                    {
                        MutableEntity match = matches.GetMutableEntity(i);
                        AddressBookRecord record = recordType.GetRecord(match);

                        if (record?.MatchesSearchParameters(search, matchFlags) == true)
                        {
                            if (skipped < search.Offset)
                            {
                                ++skipped;
                            }
                            else
                            {
                                records.Add(record);
                            }
                        }
                    }
                }
            }

            return Task.FromResult(records.ToArray());
        }

        /// <summary>
        /// The cast assumes every registered type is an ActEntity, as InitializeRecordTypes builds
        /// them.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId) => ((ActEntity)FindAddressBookRecordTypeById(typeId)).GetEmptyRecord();

        public Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            ActEntity recordType = (ActEntity)FindAddressBookRecordTypeById(addressBookRecord.Type.Id);
            // Only companies are checked for a required field before the entity is written.
            if (addressBookRecord.Type.Id == "TBL_COMPANY" && string.IsNullOrWhiteSpace(addressBookRecord.CompanyName))
                throw new UserFriendlyException("Company name is required.");

            MutableEntity entity = recordType.CreateEntity(addressBookRecord);

            // The answer is built from the stored entity, not from the record passed in.
            return Task.FromResult(recordType.GetRecord(entity));
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();
        #endregion ISearchFeature Members

        #region IActivityActionFeature Members

        /// <summary>
        /// "CreatePhoneActivity" writes the note or history at once. "CreatePhoneActivityAndEdit"
        /// instead pops the record and has the plugin create the activity, then returns the
        /// incoming record unchanged.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            Logger.Debug($"DoActivityAction: {addinAction.Action} for record: {addinAction.Record.Id}.");

            if ("CreatePhoneActivity" == addinAction.Action)
            {
                return Task.FromResult(CreateCallActivity(addinAction.Record.Id, (CallActivityObject)call));
            }
            else if ("CreatePhoneActivityAndEdit" == addinAction.Action)
            {
                ShowRecord(addinAction.Record.Id, true);
                return Task.FromResult(addinAction.Record);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// The prefix letter is dropped and the rest parsed as a GUID; a malformed id throws, and
        /// like any other failure here it is logged and rethrown. A CallActivityType of "Note"
        /// creates a note, and every other value creates a history.
        /// </summary>
        private AddinRecord CreateCallActivity(string recordId, CallActivityObject call)
        {
            try
            {
                Logger.Debug($"Creating call activity for record {recordId} and call {call.CallId}.");

                System.Guid acId = System.Guid.Parse(recordId.Substring(1));

                // Only one of these will be set:
                global::Act.Framework.Companies.CompanyList acCompanies = null;
                global::Act.Framework.Contacts.ContactList acContacts = null;

                // Only one list is filled, so the new note or history is linked to either the
                // company or the contact and the other list stays null.
                if (recordId[0] == 'c')
                {
                    acCompanies = Act.Companies.GetCompaniesByID(Array.Empty<SortCriteria>(), new[] { acId });
                    Logger.Debug($"Got {acCompanies.Count} companies for call activity.");
                }
                else
                {
                    acContacts = Act.Contacts.GetContactsByID(Array.Empty<SortCriteria>(), new[] { acId });
                    Logger.Debug($"Got {acContacts.Count} contacts for call activity.");
                }

                if (Settings.CallActivityType == "Note") // Note
                {
                    Logger.Debug("Creating note...");
                    Note acn = Act.Notes.CreateNote();
                    // Notes from calls always get custom type A and are dated at the call start.
                    acn.NoteType = new global::Act.Framework.Notes.NoteType(SystemNoteType.CustomTypeA);
                    acn.NoteText = call.Description;
                    acn.DisplayDate = call.Start;
                    acn.CompanyList = acCompanies;
                    acn.ContactList = acContacts;
                    acn.CreateUserID = Act.CurrentUser.ID;

                    Logger.Debug("Updating note...");
                    acn.Update();

                    Logger.Debug($"Returning new note {acn.ID:B}.");
                    return _notes.GetRecord(acn);
                }

                // History
                HistoryType acht = new HistoryType(call.Direction == CallDirection.Incoming ?
                    SystemHistoryType.OpenPhoneCallIn : SystemHistoryType.OpenPhoneCallOut);

                Logger.Debug("Creating history...");
                // The history spans the call, so a call starting at 10:00 that lasts 5 minutes
                // ends at 10:05.
                History ach = Act.Histories.CreateHistory(acContacts, null, acCompanies, default(System.Guid),
                                                          acht, false, call.Start, call.Start + call.Duration,
                                                          call.Subject, call.Description, null);

                Logger.Debug($"Returning new history {ach.ID:B}.");
                return _histories.GetRecord(ach);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                throw;
            }
        }
        #endregion IActivityActionFeature Members

        #region Related Data

        /// <summary>
        /// Offset and limit apply across all requested types in the given order. Each type is asked
        /// for the number of records still needed plus those still to be skipped. With limit 0,
        /// the countdown never reaches zero and no limit is applied.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var result = new List<AddinRecord>();

            int skipped = 0;
            int need = limit;

            foreach (ActRelatedDataRecordType type in relatedDataTypes.Cast<ActRelatedDataRecordType>())
            {
                // Each type is asked for need plus the skips still outstanding. With offset 2 and
                // limit 3 the first type is asked for 5; if it returns 4, two are skipped and two
                // kept, leaving need 1, so the next type is asked for 1 + 2 - 2 = 1.
                foreach (RelatedDataRecord related in type.GetRecords(record.Id, limit > 0 ? need + offset - skipped : need))
                {
                    if (skipped < offset)
                    {
                        ++skipped;
                    }
                    else
                    {
                        result.Add(related);
                        if (--need == 0)
                        {
                            return Task.FromResult(result.ToArray());
                        }
                    }
                }
            }

            return Task.FromResult(result.ToArray());
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            throw new NotSupportedException();
        }

        #endregion Related Data

        #region Features

        /// <summary>
        /// The resolver is hooked first so Act! assemblies can be found by every later step.
        /// Settings are loaded before logon because logon reads the database and credentials from
        /// them, and record types are built last from the same settings. Any failure unhooks the
        /// resolver and rethrows, so a failed load leaves no handler behind.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            AppDomain.CurrentDomain.AssemblyResolve += ActAssemblyResolver;

            try
            {
                // A null storage fails at once with ArgumentNullException.
                ActSettings settings = await ActSettings.LoadAsync(storage ?? throw new ArgumentNullException(nameof(storage))).ConfigureAwait(false);
                Settings = settings;

                // Plugin problems are only logged here; Load carries on, and only popping is
                // affected.
                await TryInstallActPluginAsync().ConfigureAwait(false);

                InitializeAct();

                InitializeRecordTypes();
            }
            catch
            {
                AppDomain.CurrentDomain.AssemblyResolve -= ActAssemblyResolver;
                throw;
            }
        }

        /// <summary>
        /// The simple name is taken from the part before the first comma, so "Act.Framework,
        /// Version=..." becomes "Act.Framework.dll". Satellite resource assemblies return null so
        /// the default lookup handles them. Folders are tried in order: the requesting assembly's
        /// folder, the ACT install folders under both Program Files roots, the running Act!
        /// process's folder, then the entry assembly's folder. Duplicates are removed and the first
        /// existing file is loaded.
        /// </summary>
        private Assembly ActAssemblyResolver(object sender, ResolveEventArgs args)
        {
            string name = args.Name.Split(',')[0];
            if (name.EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
                return null;
            name += ".dll";

            IEnumerable<string> locations = new[]
            {
                Path.GetDirectoryName(args.RequestingAssembly?.Location ?? Assembly.GetCallingAssembly().Location),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "ACT", "Act For Windows"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "ACT", "Act For Windows"),
                Path.GetDirectoryName((Process.GetProcessesByName(AddinDescription)).FirstOrDefault()?.MainModule?.FileName ?? Assembly.GetEntryAssembly().Location),
                Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
            }.Distinct();

            foreach(string loc in locations)
            {
                string file = Path.Combine(loc, name);
                if (File.Exists(file))
                {
                    Logger.Trace($"{args.Name} (for {args.RequestingAssembly?.FullName.OrDefaultIfNullOrEmpty("none")}) found in {loc}.");

                    return Assembly.LoadFile(file);
                }
            }

            Logger.Trace($"{args.Name} (for {args.RequestingAssembly?.FullName.OrDefaultIfNullOrEmpty("none")}) not found.");

            return null;
        }

        /// <summary>
        /// Maps each plugin state to a log entry, and only the Missing and Outdated states attempt
        /// an install. A fresh install still needs Act! to restart before popping can work.
        /// </summary>
        private async Task TryInstallActPluginAsync()
        {
            switch (PluginHelper.State)
            {
                case PluginHelper.PluginStates.Unknown:
                case PluginHelper.PluginStates.Unavailable:
                    Logger.Error("The Act! plugin is not available. Popping will not work.");
                    break;

                case PluginHelper.PluginStates.Missing:
                case PluginHelper.PluginStates.Outdated:
                    if (await PluginHelper.TryInstallAsync(true).ConfigureAwait(false))
                    {
                        Logger.Warning("The Act! plugin was just installed. Popping cannot work until Act! is restarted.");
                    }
                    else
                    {
                        Logger.Error("Could not install the Act! plugin. Popping will not work.");
                    }
                    break;

                case PluginHelper.PluginStates.RestartRequired:
                    Logger.Warning("Popping cannot work until Act! is restarted.");
                    break;

                case PluginHelper.PluginStates.Broken:
                    Logger.Error("The Act! plugin is broken. Popping will not work.");
                    break;

                case PluginHelper.PluginStates.Working:
                    Logger.Info("The Act! plugin is up-to-date and ready.");
                    break;
            }
        }

        private void InitializeAct()
        {
            Logger.Debug("Logging on to Act! database...");
            Act = new ActFramework();
            // Null credentials are sent as empty strings.
            Act.LogOn(Settings.Database, Settings.Username ?? "", Settings.Password ?? "");

            Logger.Debug($"Logged on to {Act.CurrentDatabase} as {Act.CurrentUser}.");
        }

        /// <summary>
        /// The contact type comes before the company type in RecordTypes, which sets the order
        /// Search uses. Each type gets the default field maps unless UseCustomFieldMaps is set,
        /// plus its own related types; disabled types stay null and are filtered out.
        /// </summary>
        private void InitializeRecordTypes()
        {
            _notes = new RelatedNote(this);
            _histories = new RelatedHistory(this);

            _contacts = !Settings.UseContacts ? null : new ActEntity(this, "TBL_CONTACT", "Contact", Settings.UseCustomFieldMaps ? Settings.ContactMappings : ActSettings.DefaultContactFieldMappings,
                // Supports
                new RelatedActivity(this), new RelatedOpportunity(this), _histories, _notes,
                // Lookups
                new RelatedContact(this, "Secondary Contact", false)
            );

            _companies = !Settings.UseCompanies ? null : new ActEntity(this, "TBL_COMPANY", "Company", Settings.UseCustomFieldMaps ? Settings.CompanyMappings : ActSettings.DefaultCompanyFieldMappings,
                // Supports
                new RelatedContact(this, "Contact", true), new RelatedActivity(this), new RelatedOpportunity(this), _histories, _notes,
                // Lookups
                new RelatedDivision(this)
            );

            RecordTypes = new[] { _contacts, _companies }.Where(rt => rt != null);
        }

        /// <summary>
        /// Reverses Load: unhooks the resolver, logs off only when a logon is active, and drops the
        /// framework reference. Errors while unregistering the IPC channel are swallowed so Unload
        /// always completes.
        /// </summary>
        public override Task Unload()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= ActAssemblyResolver;

            if (Act != null && Act.IsLoggedOn)
            {
                Act.LogOff();
            }

            Act = null;

            try { ChannelServices.UnregisterChannel(new IpcClientChannel()); }
            catch { }

            return Task.CompletedTask;
        }
        #endregion Features

        /// <summary>
        /// Writes one line per criterion, showing its parentheses as repeated characters, the
        /// column, operator, both values (or "null") and the logical operator. Any error is logged
        /// and swallowed, so tracing can never stop a search.
        /// </summary>
        private void TraceCriteria(string methodName, Criteria[] criteria)
        {
            try
            {
                var sb = new StringBuilder(methodName).Append(':').AppendLine();
                foreach (Criteria cr in criteria)
                {
                    sb.AppendFormat("    Criterion: {0}\"{1}\" {2} [{3},{4}]{5} {6}",
                        new string('(', cr?.LeftParentheses ?? 0), cr?.Column?.DisplayName, cr?.Operator,
                        cr?.Value ?? "null", cr?.Value2 ?? "null",
                        new string(')', cr?.RightParentheses ?? 0), cr?.LogicalOperator)
                      .AppendLine();
                }

                Logger.Debug(sb.ToString());
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// The 'c' prefix selects the company lookup and any other first letter selects contacts;
        /// the rest of the id must parse as a GUID. A null id throws ArgumentNullException, and an
        /// id matching no entity returns null rather than throwing.
        /// </summary>
        private AddressBookRecord GetContactData(string id)
        {
            // Retrieve main contact data.
            MutableEntity about = null;
            ActEntity recordType;

            if (id == null)
            {
                Logger.Error("No id specified.");
                throw new ArgumentNullException(nameof(id));
            }
            else if (id[0] == 'c')
            {
                // Create company.
                recordType = _companies;
                global::Act.Framework.Companies.CompanyList c = Act.Companies.GetCompaniesByID(null, new[] { new Guid(id.Substring(1)) });
                about = c.Count > 0 ? c[0] : null;
            }
            else
            {
                // Create contact.
                recordType = _contacts;
                global::Act.Framework.Contacts.ContactList c = Act.Contacts.GetContactsByID(null, new[] { new Guid(id.Substring(1)) });
                about = c.Count > 0 ? c[0] : null;
            }

            // Only the first entity in the returned list is used.
            return about != null ? recordType.GetRecord(about) : null;
        }
    }
}
