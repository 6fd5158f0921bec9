/*
 * Listens for merged call events from the host, filters them by the configured call state,
 * direction and scope, and writes the remote party's E.164 number to phone_call.txt in the user's
 * local application data folder. Load must run first: it loads or creates the settings, raises
 * their version if needed, and only then subscribes CallChanged and CallRemoved on a new
 * AddinHostEventHandler. Unload detaches both handlers and shuts that handler down. A per-call
 * dictionary remembers the last number written for each call, so repeated change events rewrite
 * the file only when the number changes. Image sets are cached process-wide by type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

#pragma warning disable 1591, 67

namespace CrmAddin.Beldaro
{
    [CrmAddinDescription(Author = "XY", Description = AddinDescription, WithEvents = true)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = false)]
    public sealed class BeldaroAddin : CrmAddinBase
    {
        private const string AddinDescription = "Beldaro";

        public override string Description { get { return AddinDescription; } }
        internal BeldaroSettings Settings { get; private set; }

        /// <summary>
        /// Maps a merged call id to the E.164 number last written for it. CallChanged uses it to
        /// skip duplicate writes, and CallRemoved, Load and Unload shrink or empty it.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _mergedCallIdWritten = new ConcurrentDictionary<string, string>();
        private readonly IAddinHost _host;
        private AddinHostEventHandler _eventHandler;

        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        internal static ImageSet GetImage(string type)
        {
            // Entries are never evicted, so each distinct type resolves its resources once per
            // process; a type with no images of its own falls back to the shared "BeldaroAddin"
            // set.
            return _cachedImages.GetOrAdd(type, key =>
            {
                // The resource name is the description plus the type, so a type of "Icon" looks up
                // "BeldaroIcon".
                var set = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                return (set?.Images?.Any() != true)
                    ? ImageSet.FromResourcesOfCallingAssembly("BeldaroAddin")
                    : set;
            });
        }

        public BeldaroAddin(string id, IAddinHost host) : base(id)
        {
            _host = host;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new BeldaroConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings are assigned before the event handler is wired, because CallChanged reads
            // Settings with no null check.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Clearing drops ids kept from an earlier load, so any call seen before a reload is
            // written again on its next change.
            _mergedCallIdWritten.Clear();
            // A fresh handler is built on every Load, and Unload detaches and shuts down this same
            // instance.
            _eventHandler = new AddinHostEventHandler(Description, _host);
            _eventHandler.CallChanged += CallChanged;
            _eventHandler.CallRemoved += CallRemoved;
        }

        private async void CallChanged(object sender, MergedCallModel e)
        {
            // The filters run in order (state, direction, scope), and the first miss logs at trace
            // level and returns. Because the handler is async void, this catch keeps failures from
            // escaping the event.
            try
            {
                //Check event direction is needed
                if (!EventHelper.StateWanted(e, Settings.CallTypes))
                {
                    // A null CallTypes list is shown as an empty string in the trace message.
                    Logger.Trace($"Ignoring event. Call with state '{e.CallState}' does not match configured state filter '{(Settings.CallTypes == null ? string.Empty : string.Join(", ", Settings.CallTypes))}'.");
                    return;
                }

                if (!EventHelper.DirectionWanted(e.Direction, Settings.Direction))
                {
                    Logger.Trace($"Ignoring event. Call with direction '{e.Direction}' does not match configured direction filter '{Settings.Direction}'.");
                    return;
                }

                // The scope filter is evaluated from the call direction alone.
                if (!EventHelper.ScopeWanted(e.Direction, Settings.Scope))
                {
                    Logger.Trace($"Ignoring event. Call with direction '{e.Direction}' does not match configured scope filter '{Settings.Scope}'.");
                    return;
                }

                // For example, the first event for id "A" with number +4930123 adds an entry and
                // writes. A later event with the same number writes nothing, and a change to
                // +4930999 updates the entry and writes again.
                var writeEvent = false;
                if (_mergedCallIdWritten.ContainsKey(e.Id))
                {
                    if (_mergedCallIdWritten[e.Id] != e.RemoteParty.E164)
                    {
                        _mergedCallIdWritten[e.Id] = e.RemoteParty.E164;
                        writeEvent = true;
                    }
                }
                else
                {
                    _mergedCallIdWritten.TryAdd(e.Id, e.RemoteParty.E164);
                    writeEvent = true;
                }
                if (writeEvent)
                {
                    await WriteCallAsync(e).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Once the entry is gone, any later change event with this id counts as a new call and is
        /// written.
        /// </summary>
        private void CallRemoved(object sender, MergedCallModel e)
        {
            try
            {
                _mergedCallIdWritten.TryRemove(e.Id, out _);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// The folder is LocalApplicationData, with "Low" appended on Windows (Local becomes
        /// LocalLow). Each call replaces the file, so it holds only the latest number on one line.
        /// </summary>
        private async Task WriteCallAsync(MergedCallModel e)
        {
            var directory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (Platform.Current.Kind == RuntimePlatformKind.Windows)
            {
                directory += "Low";
            }
            var filePath = $"{directory}{Path.DirectorySeparatorChar}{"phone_call.txt"}";

            try
            {
                var phoneNumber = e.RemoteParty.E164;
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                // FileShare.ReadWrite lets other processes keep the file open for reading or
                // writing while this write is in progress.
                using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                using (var sw = new StreamWriter(stream))
                {
                    await sw.WriteLineAsync(phoneNumber);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. CallChanged has already stored the number, so the same
                // number is not retried for this call.
                Logger.Exception(ex, "Failed to write to " + filePath);
            }
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // With no storage, defaults are used and no storage is attached for a later Save.
            this.Settings = storage == null
                ? new BeldaroSettings()
                : await BeldaroSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // A fresh default instance already carries CurrentVersion, so only settings loaded
            // with a lower stored version reach this Save.
            if (BeldaroSettings.CurrentVersion > this.Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                this.Settings.Version = BeldaroSettings.CurrentVersion;
                await this.Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            // Order: clear the tracking, detach both handlers, then shut the handler down.
            _mergedCallIdWritten.Clear();

            _eventHandler.CallChanged -= CallChanged;
            _eventHandler.CallRemoved -= CallRemoved;

            _eventHandler.Shutdown();

            return Task.CompletedTask;
        }
    }
}
