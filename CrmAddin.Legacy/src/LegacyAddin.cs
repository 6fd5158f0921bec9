/*
 * Adapts an external addin, reached through a Shim built from an assembly path and type name, to
 * the host's CRM interfaces for actions, cursors, search and activity actions. Load must run
 * first: it reads the stored "Config" string, creates and loads the shim, publishes one
 * address-book record type and, when a host is present, starts a background consumer fed by a
 * blocking queue of host events. Events are queued on the raising thread and replayed one at a
 * time on that consumer, so the shim sees call and hook-state changes serially. Dispose
 * unsubscribes, disposes the shim, and completes and disposes the queue, which ends the consumer.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Legacy
{
    public class LegacyAddin : CrmAddinBase, IDisposable, IActionFeature,  ICursorFeature, ISearchFeature, IActivityActionFeature
    {
        private Shim _shim;
        private BlockingCollection<AddinHostEventEventArgs> _events;
        private bool _disposed;
        public string TypeAssemblyLocation { get; }
        public string TypeTypeFullName { get; }

        /// <summary>
        /// Falls back from the shim's reported name to its type name, and to a placeholder before
        /// Load has run.
        /// </summary>
        public override string Description => _shim?.GetName() ?? _shim?.TypeName ?? "(Not loaded)";
        public bool SupportsDelta => false;
        internal IAddinHost AddinHost { get; }

        /// <summary>
        /// Only captures the type's location and name; nothing is loaded until Load. A null host is
        /// allowed and turns off event forwarding.
        /// </summary>
        public LegacyAddin(string id, CrmAddinType type, IAddinHost host)
            : base(id)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            AddinHost = host;
            TypeAssemblyLocation = type.AssemblyLocation;
            TypeTypeFullName = type.TypeFullName;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new LegacyAddinConfiguration(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            string config = await storage.GetString("Config").ConfigureAwait(false);

            _shim = new Shim(TypeAssemblyLocation, TypeTypeFullName, this);
            _shim.Load(config);
            RecordTypes = new[]
            {
                new AddressBookRecordType(this, _shim.TypeName, "", false, false, null, isResidential: _shim.IsResidential),
            };

            if (AddinHost != null)
            {
                // The queue exists before the thread starts and before the subscription, so
                // neither the consumer nor Host_Event ever sees it null.
                _events = new BlockingCollection<AddinHostEventEventArgs>();
                // Background so this consumer thread does not keep the process alive.
                new Thread(SynchronousEventHandler) { IsBackground = true }.Start();
                AddinHost.Event += Host_Event;
            }
        }

        private void Host_Event(object sender, AddinHostEventEventArgs e)
        {
            try
            {
                // A null queue counts as unloading and is only logged; Add can still throw if
                // adding completes concurrently, which the catch below handles.
                if (!_events?.IsAddingCompleted ?? false)
                    _events?.Add(e);
                else
                    Logger.Error("Not adding telephony event, addin is unloading");
            }
            catch (InvalidOperationException)
            {
                Logger.Error("Failed to add telephony event, addin is unloading");
            }
        }

        private void SynchronousEventHandler()
        {
            // Take blocks until an item arrives; it throws InvalidOperationException after
            // completion, or ObjectDisposedException once the queue is disposed; both end the loop.
            while (!_events.IsCompleted)
            {
                try
                {
                    var e = _events.Take();
                    // The two checks are independent, so one event can trigger both shim calls,
                    // the connection call first.
                    if (e.Event.Payload is CallsChangedEventModel.CallsChangedModel c)
                        _shim.ConnectionEvent(c);
                    if (e.Event is HookStateChangedEventModel h)
                        _shim.HookStateEvent(h);
                }
                catch (Exception x) when (x is InvalidOperationException || x is OperationCanceledException || x is ObjectDisposedException)
                {
                    break;
                }
            }
        }

        public override Task Unload()
        {
            return Task.Run(() =>
            {
                _shim?.Unload();
                _shim?.Dispose();
            });
        }

        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            return _shim.GetActions(addinRecord ?? throw new ArgumentNullException(nameof(addinRecord))).ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Runs on the thread pool with no activity object; DoActivityAction is the variant
            // that passes a call.
            return Task.Run(() => _shim.DoAction(addinAction ?? throw new ArgumentNullException(nameof(addinAction)), null));
        }

        public ICursor GetCursor(CursorParameters p)
        {
            return _shim.CacheStart(p);
        }

        public Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A non-empty Id turns the search into a single-contact lookup, where a
            // LegacyAddinException is logged and yields an empty array instead of faulting the
            // task; otherwise the shim's free search runs.
            if (!string.IsNullOrEmpty((searchParameters ?? throw new ArgumentNullException(nameof(searchParameters))).Id))
                return Task.Run(() =>
                {
                    try
                    {
                        return new[] { _shim.GetContactData(searchParameters.Id) };
                    }
                    catch (LegacyAddinException x)
                    {
                        Logger.Exception(x);
                        return Array.Empty<AddressBookRecord>();
                    }
                });
            return Task.Run(() => _shim.Search(searchParameters).ToArray());
        }

        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            await Task.Run(() => _shim.DoAction(addinAction ?? throw new ArgumentNullException(nameof(addinAction)), call));
            // Always completes with null once the action has run.
            return null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Unsubscribing first stops new events reaching the queue before it is
                    // completed and disposed; disposing the queue makes a blocked Take throw,
                    // ending the consumer loop.
                    if (AddinHost != null)
                        AddinHost.Event -= Host_Event;
                    _shim?.Dispose();
                    _events?.CompleteAdding();
                    _events?.Dispose();
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
