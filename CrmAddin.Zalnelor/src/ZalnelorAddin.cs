using System;
using System.Collections.Concurrent;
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

namespace CrmAddin.Zalnelor
{
    [CrmAddinDescription(Author = "JD", Description = AddinDescription, WithEvents = true)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = false)]
    public sealed class ZalnelorAddin : CrmAddinBase
    {
        private const string AddinDescription = "Zalnelor";

        /// <summary>
        /// Initializes a new instance of the <see cref="ZalnelorAddin"/> class.
        /// </summary>
        /// <param name="id">
        /// A unique identifier for this <see cref="CrmAddinBase"/>.
        /// </param>
        
        private readonly IAddinHost _host;

        public ZalnelorAddin(string id, IAddinHost host) : base(id)
        {
            _host = host;
        }

        /// <summary>
        /// Gets a short description of this addin.
        /// </summary>
        public override string Description => AddinDescription;

        /// <summary>
        /// Cache shared by every instance, keyed by image type, so each resource lookup runs once
        /// per type for the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        /// <summary>
        /// Gets an image appropriate to the given type.
        /// </summary>
        /// <param name="type">The image type appended to the addin description.</param>
        /// <returns>A matching image.</returns>
        internal static ImageSet GetImage(string type)
           => _cachedImages.GetOrAdd(
            type,
            key =>
            {
                // Try to find an image named after the addin description followed by the given type.
                var image = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
                // Only an image set found with an empty list falls back; a null result from the
                // lookup is cached and returned as is.
                if (image?.Images?.Any() == false)
                {
                    // We could not find any images of that description. Then revert to using the general "ZalnelorAddin.png" image.
                    image = ImageSet.FromResourcesOfCallingAssembly("ZalnelorAddin");
                }

                return image;
            });

        internal ZalnelorSettings Settings { get; private set; }

        /// <summary>
        /// Creates a default configuration for this addin. The first time the user adds the addin, tDl will call this factory method to create a configuration for the addin and maintain it internaly. Normally it would be a good idea to initialize the project specific settings to something meaningful when they get's created.
        /// </summary>
        /// <returns>A configuration that gets stored internaly in tDl and reloaded every time the user opens the tDl configurer.</returns>
        public override ICrmConfiguration CreateConfiguration()
        {
            return new ZalnelorConfig(this);
        }

        /// <summary>
        /// Maps each merged call id to the last number written for it, so repeated events for the
        /// same call don't rewrite the file.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _mergedCallIdWritten = new ConcurrentDictionary<string, string>();
        private AddinHostEventHandler _eventHandler;

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist before the upgrade check and before any call event reads the
            // filters.
            await InitializeSettingsAsync(storage).ConfigureAwait(continueOnCapturedContext: false);
            await UpgradeSettingsAsync().ConfigureAwait(continueOnCapturedContext: false);
            // Start each load with an empty record so a call seen before an unload is written
            // again.
            _mergedCallIdWritten.Clear();
            _eventHandler = new AddinHostEventHandler(Description, _host);
            _eventHandler.CallChanged += CallChanged;
            _eventHandler.CallRemoved += CallRemoved;   
        }

        /// <summary>
        /// Runs as an event handler, so every failure is caught and logged here; an exception
        /// escaping an async void method would not reach the caller.
        /// </summary>
        private async void CallChanged(object sender, MergedCallModel e)
        {
            try
            {
                // The three filters run in order and the first mismatch ends the event; only a
                // call passing state, direction and scope can write.
                if (!EventHelper.StateWanted(e, Settings.CallTypes))
                {
                    Logger.Trace($"Ignoring event. Call with state '{e.CallState}' does not match configured state filter '{Settings.CallTypes}'.");
                    return;
                }

                if (!EventHelper.DirectionWanted(e.Direction, Settings.Direction))
                {
                    Logger.Trace($"Ignoring event. Call with direction '{e.Direction}' does not match configured direction filter '{Settings.Direction}'.");
                    return;
                }

                if (!EventHelper.ScopeWanted(e.Direction, Settings.Scope))
                {
                    Logger.Trace($"Ignoring event. Call with direction '{e.Direction}' does not match configured scope filter '{Settings.Scope}'.");
                    return;
                }

                // The file is written on the first event for a call id, and again only when that
                // call's remote number changes; the same number never rewrites it.
                var write = false;
                if (_mergedCallIdWritten.ContainsKey(e.Id))
                {
                    if (_mergedCallIdWritten[e.Id] != e.RemoteParty.E164)
                    {
                        _mergedCallIdWritten[e.Id] = e.RemoteParty.E164;
                        write = true;
                    }
                }
                else
                {
                    _mergedCallIdWritten.TryAdd(e.Id, e.RemoteParty.E164);
                    write = true;
                }

                if (write)
                {
                    await WriteCallAsync(e).ConfigureAwait(false);
                }
            }
            catch(Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Dropping the id lets a later call reusing it write again.
        /// </summary>
        private void CallRemoved(object sender, MergedCallModel e)
        {
            try
            {
                _mergedCallIdWritten.TryRemove(e.Id, out var _);
            }
            catch(Exception ex)
            {
                Logger.Exception(ex);
            }            
        }

        private async Task WriteCallAsync(MergedCallModel e)
        {
            // Path.Combine with one argument returns it unchanged; the path is just the local
            // application data folder.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            if(Platform.Current.Kind == RuntimePlatformKind.BriaWindowsStore)
            {
                // On this platform the suffix is appended to the folder name itself, giving a
                // sibling folder ending in "Low".
                folder += "Low";
            }

            // One fixed file holds only the most recent number; each write replaces the previous
            // content.
            var filePath = $"{folder}{Path.DirectorySeparatorChar}phone_call.txt";

            try
            {
                var opticaNumber = e.RemoteParty.E164;

                if (File.Exists(filePath))
                {
                    // The delete before create keeps no old content, even though FileMode.Create
                    // would truncate anyway.
                    File.Delete(filePath);
                }

                // FileShare.ReadWrite lets the practice system keep the file open while it is
                // rewritten.
                using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                using (var sw = new StreamWriter(stream))
                {
                    await sw.WriteLineAsync(opticaNumber);
                }
            }
            catch (Exception e1)
            {
                Logger.Exception(e1, "Failed to write to " + filePath);
                _mergedCallIdWritten.TryRemove(e.Id, out var _);
            }
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            Settings = storage == null ? new ZalnelorSettings() : await ZalnelorSettings.LoadAsync(storage).ConfigureAwait(continueOnCapturedContext: false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // A stored version below CurrentVersion is raised to 1 and saved back; a missing
            // version is filled with CurrentVersion on load.
            if (ZalnelorSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = 1;

                // Save uses the storage recorded at load; settings made without storage have none,
                // and SaveTo then throws.
                await Settings.Save().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        public override Task Unload()
        {
            _mergedCallIdWritten.Clear();
            // Unsubscribe before shutdown so no late event reaches a handler whose state was just
            // cleared.
            _eventHandler.CallChanged -= CallChanged;
            _eventHandler.CallRemoved -= CallRemoved;
            _eventHandler.Shutdown();
            return Task.CompletedTask;
        }
    }
}
