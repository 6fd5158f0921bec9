/*
 * Implements the address-book add-in: it loads and upgrades its settings, registers one record
 * type, and launches a configured external executable with a cleaned phone number. The launch
 * happens either from the "ShowRecord" action or from host call events. Call events are only
 * subscribed when the configured path has the expected executable name and the file exists.
 * Records come from a DiasCursor created per GetCursor call. Icons are looked up by type and
 * cached for the process lifetime.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Dias
{
    
    /// <summary>
    /// CanShowRecord is the only action flag set, matching the single ShowRecord action that
    /// GetActions offers and DoAction handles.
    /// </summary>
    [CrmAddinDescription(Author = "RKM", Description = AddinDescription, WithEvents = true)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    public sealed class DiasAddin : CrmAddinBase, IActionFeature, ICursorFeature
    {
        #region Statics

        private const string AddinDescription = "DIAS Assurantie";
        /// <summary>
        /// Keyed by image type and shared by all add-in instances, so each resource lookup runs
        /// once per key, including lookups that fell back to the default images.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var resourcePrefixToCheckFor = $"Dias{key}";
                var imageSet = ImageSet.FromResourcesOfCallingAssembly(resourcePrefixToCheckFor);
                // The null-conditional chain treats a null set, null image list or empty list
                // alike, so any of them triggers the fallback.
                if (imageSet?.Images?.Any() != true)
                {
                    // No images are prefixed with <DiasXXX> so will retrieve any default images for the addin
                    imageSet = ImageSet.FromResourcesOfCallingAssembly("DiasAddin");
                }

                return imageSet;
            });
        }

        #endregion

        private CrmAddin.Common.Events.AddinHostEventHandler _eventHandler;
        private readonly IAddinHost _host;

        public DiasAddin(string id, IAddinHost host) : base(id)
        {
            _host = host;
        }

        public override string Description => AddinDescription;

        internal DiasSettings Settings { get; private set; }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new DiasConfig(this);
        }

        /// <summary>
        /// The order matters: UpgradeSettingsAsync reads Settings.Version, DiasCursor.DoCache takes
        /// RecordTypes.First(), and InitializeEventHandler reads Settings.ToeDiaPath, so settings
        /// must exist before any of these.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            RecordTypes = new AddressBookRecordType[]
            {
                new AddressBookRecordType(this, "DiasRecord", "Record")
            };
            InitializeEventHandler();
        }

        private void InitializeEventHandler()
        {
            // A null path becomes an empty name and fails the check; a path such as
            // C:\x\toedia02.exe gives "toedia02", which matches because case is ignored.
            if (System.IO.Path.GetFileNameWithoutExtension(Settings.ToeDiaPath ?? "").Equals("TOEDIA02", StringComparison.OrdinalIgnoreCase) == false)
            {
                Logger.Warning($"Not using events as configured path is not TOEDIA02.EXE. Configured path = '{Settings.ToeDiaPath}'.");
                return;
            }                

            if (System.IO.File.Exists(Settings.ToeDiaPath ?? "") == false)
            {
                Logger.Warning($"Not using events as TOEDIA02.EXE does not exist at configured path. Configured path = '{Settings.ToeDiaPath}'.");
                return;
            }
                

            // The handler is created only after both checks pass, so _eventHandler stays null
            // otherwise and UnloadEventHandler skips it.
            _eventHandler = new AddinHostEventHandler(AddinDescription, _host);
            _eventHandler.CallChanged += CallChanged;
        }

        private void CallChanged(object sender, MergedCallModel e)
        {
            // Everything runs inside try so a failure in filtering, parsing or starting the
            // process is logged rather than thrown back into the host's event dispatch.
            try
            {
                if (EventHelper.PassesEventConfig(Settings, e))
                {
                    if (string.IsNullOrEmpty(e.RemoteParty?.Number?.Tel))
                    {
                        Logger.Trace($"Ignoring event. Remote party telephone number is unknown.");
                        return;
                    }

                    // The key joins call id and number, so repeated events for the same call and
                    // number launch the executable once. Only the latest key is kept, so an event
                    // for an earlier call after a different one launches again.
                    var uniqueKey = e.Id + ", tel: " + e.RemoteParty.Number.Tel;
                    if (uniqueKey == _lastPop)
                    {
                        Logger.Trace($"Ignoring event as we've already done a pop for {uniqueKey}");
                        return;
                    }
                    _lastPop = uniqueKey;

                    // Keeps only letters, digits, '+', '*' and '#'; for example "+31 (0)20-123
                    // 4567" becomes "+310201234567".
                    var number = new string(e.RemoteParty.Number.Tel.Where(c => char.IsLetterOrDigit(c) || c == '+' || c == '*' || c == '#').ToArray());
                    Logger.Trace($"Running '\"{Settings.ToeDiaPath}\" {number}'");
                    System.Diagnostics.Process.Start(Settings.ToeDiaPath, number);
                }
                else
                {
                    // The logged filter shows only the first three characters of each configured
                    // direction, scope and call type.
                    Logger.Trace($"Ignoring {e.Direction}/{e.CallState} call event because it does not match the configured filter '{Settings.Direction.Substring(0, 3)}/{Settings.Scope.Substring(0, 3)}/{string.Join("|", Settings.CallTypes.Select(ct => ct.Substring(0,3)))}'.");
                }
                
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage the settings have only property defaults and no Storage, unlike
            // LoadAsync's defaults for an empty store.
            if (storage == null)
            {
                Settings = new DiasSettings
                {
                    
                };
            }
            else
            {
                Settings = await DiasSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Only the version number changes here. The save goes through Settings.Save, which
            // writes to the storage LoadAsync attached.
            if (DiasSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = DiasSettings.CurrentVersion;

                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            UnloadEventHandler();
            return Task.CompletedTask;
        }

        private void UnloadEventHandler()
        {
            if (_eventHandler != null)
            {
                _eventHandler.CallChanged -= CallChanged;
                _eventHandler.Shutdown();
            }
        }

        /// <summary>
        /// Returns an empty array for a null record, a record of another type, or a missing
        /// executable. File.Exists returns false for a null path.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var result = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord item && item.Type.Id == "DiasRecord")
                {
                    if (!System.IO.File.Exists(Settings.ToeDiaPath))
                    {
                        Logger.Warning("Path to ToeDia has not been configured. Popping is not available.");
                    }
                    else
                    {
                        result.Add(new AddinAction(record, ActionShowRecord, AddinActionKind.Default)
                        {
                            DisplayText = "Pop DIAS Assurantie",
                            ImageSet = GetImage("Addin")
                        });
                    }
                }
            }
            return result.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // A null action compares unequal, so it falls through to NotImplementedException like
            // any unknown action.
            if (ActionShowRecord.Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            throw new NotImplementedException();
        }

        private const string ActionShowRecord = "ShowRecord";

        // Pops ToeDia on the record's first phone number, the part of its id after the separator.
        private Task ShowRecord(AddinRecord record)
        {
            // Splits at the first separator only: an id of "123:+3120" yields "+3120". An id
            // without a separator yields the whole id.
            var tel = record.Id.Split(IdSeparator, 2).Last();
            var number = new string(tel.Where(c => char.IsLetterOrDigit(c) || c == '+' || c == '*' || c == '#').ToArray());
            Logger.Trace($"Running '\"{Settings.ToeDiaPath}\" {number}'");
            System.Diagnostics.Process.Start(Settings.ToeDiaPath, number);
            return Task.CompletedTask;
        }

        public bool SupportsDelta => true;

        /// <summary>
        /// DiasCursor builds record ids as "&lt;row id&gt;:&lt;first phone&gt;" with this
        /// character, and ShowRecord splits them back apart.
        /// </summary>
        internal static readonly char[] IdSeparator = { ':' };
        private string _lastPop;

        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter throws before the cursor exists, so no reader thread is started.
            return new DiasCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
