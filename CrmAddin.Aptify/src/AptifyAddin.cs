/*
 * Turns host telephony call events into Aptify screen pops. Load reads and upgrades the settings,
 * then creates a blocking queue and one background worker thread, and only then subscribes to host
 * events, so the handler always has a queue to fill. The worker takes events one at a time and
 * waits on each before the next, so calls are handled in arrival order on that single thread. A
 * call that passes the event filters is popped once: its id is remembered until the call is
 * disconnected or transferred. Unload unsubscribes and completes the queue, which ends the worker.
 */
using CrmAddin.Common.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Aptify.Api;
using IXRIRIX.AddinHost;
using static IXRIRIX.AddinHost.Models.CallsChangedEventModel;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Aptify
{
    [CrmAddinDescription(Author = Author, Description = AddinDescription, WithEvents = true)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = false)]
    public sealed class AptifyAddin : CrmAddinBase
    {
	    private const string Author = "Example Author";
	    private const string AddinDescription = "Aptify";
	    internal AptifyClient Client;
        private readonly IAddinHost _telephony;
        private BlockingCollection<AddinHostEventEventArgs> _events;
		internal AddressBookRecordType ContactRecordType { get; private set; }
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

		/// <summary>
		/// Caches one image set per type, built from the resource named "Aptify" plus the type, so
		/// "Contact" loads "AptifyContact". If that set comes back with an empty image list, the
		/// "AptifyAddin" resource is used instead.
		/// </summary>
		internal static ImageSet GetImage(string type)
		{
			return _cachedImages.GetOrAdd(type, key =>
				{
					var image = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
					if (image?.Images?.Any() == false)
						image = ImageSet.FromResourcesOfCallingAssembly("AptifyAddin");

					return image;
				});
		}

		public override string Description => AddinDescription;
	    internal AptifySettings Settings { get; private set; }

		public AptifyAddin(string id, IAddinHost telephony) : base(id)
        {
	        _telephony = telephony;
        }

		public override ICrmConfiguration CreateConfiguration()
        {
            return new AptifyConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
		{
			// Settings must exist before the upgrade step reads their Version.
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);

			if (_telephony != null)
			{
				// The queue is created before the handler is attached so that the first event
				// already has somewhere to go.
				_events = new BlockingCollection<AddinHostEventEventArgs>();
				new Thread(SynchronousEventHandler) { IsBackground = true }.Start();
				_telephony.Event += Telephony_Event;
			}

			RecordTypes = new[]
			{
				ContactRecordType = new ContactRecordType(this)
			};

            HttpClient httpClient = HttpClientFactory.Default.CreateHttpClient(handler => this.CreateLoggingHttpHandler(handler));

			Client = new AptifyClient(httpClient);
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			// With no storage the defaults are used and no storage is remembered, so a later Save
			// has nowhere to write.
			Settings = storage == null ? new AptifySettings() : await AptifySettings.LoadAsync(storage).ConfigureAwait(false);
		}

		private async Task UpgradeSettingsAsync()
		{
			// Runs only when the loaded Version is below CurrentVersion; it just stamps the new
			// number and writes the settings back to the storage they came from.
			if (AptifySettings.CurrentVersion > Settings.Version)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");

				// Update current version number and save
				Settings.Version = AptifySettings.CurrentVersion;
				await Settings.Save().ConfigureAwait(false);
			}
		}

		public override Task Unload()
        {
	        if (_telephony != null)
	        {
		        // Unsubscribing first stops new events; completing the queue then makes the
		        // worker's Take throw once the queue is empty, which ends its loop.
		        _telephony.Event -= Telephony_Event;
		        _events?.CompleteAdding();
		        _events?.Clear();
			}

			return Task.CompletedTask;
		}

		private void Telephony_Event(object sender, AddinHostEventEventArgs e)
        {
	        try
	        {
		        // If the queue was never created, the null-conditional yields null, then false, so
		        // the event is logged and dropped.
		        if (!_events?.IsAddingCompleted ?? false)
		        {
			        _events?.Add(e);
		        }
		        else
		        {
			        Logger.Debug("Not adding telephony event, addin is unloading");
		        }
	        }
	        catch (InvalidOperationException)
	        {
				// BlockingCollection<AddinHostEventEventArgs>._events possibly unloaded 
				// InvalidOperationException: The collection has been marked as complete with regards to additions.

				Logger.Debug("Failed to add telephony event, addin is unloading");
	        }
        }

		private void SynchronousEventHandler()
        {
	        // Take blocks until an event arrives; events without a CallsChangedModel payload are
	        // discarded.
	        while (!_events.IsCompleted)
	        {
		        try
		        {
			        var @event = _events.Take().Event;

			        if (@event.Payload is CallsChangedModel callsChanged)
			        {
				        // Blocking here keeps processing sequential, which is what lets lCalls be
				        // used without locking.
				        ProcessChangedCallsAsync(callsChanged).Wait();
			        }
		        }
		        catch (Exception e) when (e is InvalidOperationException || e is OperationCanceledException)
		        {
					// BlockingCollection<AddinHostEventEventArgs>._events possibly unloaded 
					// InvalidOperationException: The collection has been marked as complete with regards to additions.

					// Don't throw the exception.

					break;
		        }
	        }
        }

        /// <summary>
        /// Ids of calls already popped; only the worker thread reads or changes it.
        /// </summary>
        private List<string> lCalls = new List<string>();

		private async Task ProcessChangedCallsAsync(CallsChangedModel callsChanged)
        {
	        foreach (MergedCallModel callData in callsChanged.Calls)
	        {
                await CallNotifyAsync(callData).ConfigureAwait(false);
            }	
		}

		private async Task CallNotifyAsync(MergedCallModel callData)
		{
			try {
                // The id is recorded before the request, so a call whose pop fails is not tried
                // again while it lasts.
                if (EventHelper.PassesEventConfig(Settings, callData) && !lCalls.Contains(callData.Id))
                {
                    lCalls.Add(callData.Id);

				    try
				    {
                        // The pipe-separated value is provider id, remote number, user id, then
                        // four empty slots. Provider 7, digits 15551234 and user 42 give
                        // "7|15551234|42||||".
                        var Params = new
                        {
                            KeyValueList = Settings.ScreenPopProviderID + "|" + callData?.RemoteParty?.E164.DigitsOnly().Replace("+", "") + "|" + Settings.UserId + "||||"
                        };
                        // Instance is used directly as the URL the entity is posted to.
                        string Result = await Client.CreateEntity(Settings.Instance, Newtonsoft.Json.Linq.JObject.FromObject(Params)).ConfigureAwait(false);
                        // Any non-empty reply, including null, is logged as a failure.
                        if (Result != "")
                        {
                            Logger.Info("Screen pop failed = " + Result);
					    } else {
                            Logger.Info("Screen pop result ok = " + Result);
                        }
                    }
				    catch (Exception exception)
				    {
					    Logger.Exception(exception);
                    }
                }
                
                // This check also runs for calls that failed the filter, so a call's id is always
                // dropped when it ends.
                if (callData.CallState == CallState.Disconnected || callData.CallState == CallState.Transferred)
				{
                    lCalls.Remove(callData.Id);
                }

            }
			catch (Exception exception)
			{
				Logger.Exception(exception);
			}
		}

	}
}
