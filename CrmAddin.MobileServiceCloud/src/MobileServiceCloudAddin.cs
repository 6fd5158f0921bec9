/*
 * Connects host call events to a web endpoint by posting one JSON event when a call is answered
 * and another when it ends. Load must run first: it reads settings and the user's extension
 * number, then builds the HTTP client, the call table and the event subscriptions that both
 * handlers use. CallChanged and CallRemoved share _knownCalls, keyed by call id, to keep per-call
 * state between events. A call gets at most one connected event, and a disconnected event is sent
 * only after a connected one. Unload stops the event handler.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using CrmAddin.Common.Settings;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.MobileServiceCloud
{
	[CrmAddinDescription(Author = "DEV", Description = AddinDescription, WithEvents = true)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = false)]
	public sealed class MobileServiceCloudAddin : CrmAddinBase
	{
		private const string AddinDescription		= "Mobile Service Cloud";
		private readonly IAddinHost _host;

		/// <summary>
		/// Shared by all instances and filled lazily, so each image type is looked up in resources
		/// only once.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages	= new ConcurrentDictionary<string, ImageSet>();

		internal static ImageSet GetImage(string type)
			=> _cachedImages.GetOrAdd(type, key =>
			{
				ImageSet set = ImageSet.FromResourcesOfCallingAssembly(nameof(MobileServiceCloud) + key);
				// When no images are found under the type-specific name, the addin's default image
				// set is used instead.
				if (set?.Images?.Any() != true)
				{
					set = ImageSet.FromResourcesOfCallingAssembly(nameof(MobileServiceCloudAddin));
				}
				return set;
			});

		private HttpClient _httpClient;
		private AddinHostEventHandler _events;
		/// <summary>
		/// Holds each tracked call between events; an entry is created by CallChanged and removed
		/// on disconnect or removal.
		/// </summary>
		private ConcurrentDictionary<string, MobileServiceCloudCall> _knownCalls;
		private string _myExtensionNumber;

		public override string Description
		{
			get { return AddinDescription; }
		}

		internal MobileServiceCloudSettings Settings { get; private set; }

		public MobileServiceCloudAddin(string id, IAddinHost host)
			: base(id)
		{
			_host = host;
		}

		public override ICrmConfiguration CreateConfiguration()
		{
			return new MobileServiceCloudConfig(this);
		}

		public override async Task Load(IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage)
				.ConfigureAwait(false);

			// The internal contact's dial string wins over the external one; without either the
			// addin refuses to load.
			_myExtensionNumber = _host?.OwnerContactInt?.DialString ?? _host?.OwnerContactExt?.DialString;
			if (String.IsNullOrEmpty(_myExtensionNumber))
			{
				throw new UserFriendlyException("Addin cannot be loaded because your user's extension number could not be determined.");
			}

			Logger.Info($"Using extension number: {_myExtensionNumber}");

			_httpClient = HttpClientFactory.Default.CreateHttpClient(hch => CreateLoggingHttpHandler(hch));
			// The API key is part of the base address, so RegisterEventAsync posts to an empty
			// relative path, which is the base address itself.
			_httpClient.BaseAddress = new Uri("https://api.robinhq.com/voip/registerevent/" + Settings.ApiKey);

			_knownCalls = new ConcurrentDictionary<string, MobileServiceCloudCall>();

			_events = new AddinHostEventHandler(Description, _host);
			_events.CallChanged += CallChanged;
			_events.CallRemoved += CallRemoved;
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			if (storage == null)
			{
				Settings = new MobileServiceCloudSettings();
				return;
			}

			Settings = await SettingsBase.LoadAsync<MobileServiceCloudSettings>(storage)
				.ConfigureAwait(false);
		}

		/// <summary>
		/// Runs as async void, so no caller can observe a failure; every exception is caught and
		/// logged here.
		/// </summary>
		private async void CallChanged(object sender, MergedCallModel mergedCall)
		{
			try
			{
				// Calls in unwanted directions are dropped before any tracking, so they never
				// reach _knownCalls.
				if (!Settings.EventSettings.CallDirections.DirectionWantedEx(mergedCall.Direction))
				{
					Logger.Debug($"Ignoring call {mergedCall.Id} because direction {mergedCall.Direction} is not wanted.");
					return;
				}

				// The first event for an id fixes the number, referrer, direction and extension;
				// later events for that id reuse the stored object.
				MobileServiceCloudCall call = _knownCalls.GetOrAdd(mergedCall.Id, new MobileServiceCloudCall(mergedCall)
				{
					PhoneExtension = _myExtensionNumber,
				});
				// For example, Connected then Held both map to the connected type, so going on
				// hold sends nothing new.
				call.EventType = CallStateToEventType(mergedCall.CallState);

				if (call.EventType == MobileServiceCloudCall.ConnectedEventType)
				{
					if (call.SentConnectedEvent)
					{
							Logger.Debug("Not sending another connected event for call " + mergedCall.Id + ".");
						return;
					}

					call.SentConnectedEvent = true;
				}
				else if (call.EventType == MobileServiceCloudCall.DisconnectedEventType)
				{
					Logger.Debug("Forgetting call " + mergedCall.Id + ".");
					// Removing the entry before sending means a later CallRemoved for this id
					// finds nothing and cannot send a second disconnect.
					_knownCalls.TryRemove(mergedCall.Id, out _);

					if (!call.SentConnectedEvent)
					{
						Logger.Debug("Not sending disconnected event for call " + mergedCall.Id + " that had no connected event.");
						return;
					}
				}
				else if (String.IsNullOrEmpty(call.EventType))
				{
					Logger.Debug($"Ignoring unsupported event of {mergedCall.CallState} call {mergedCall.Id}.");
					return;
				}

				await RegisterEventAsync(call)
					.ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
		}

		/// <summary>
		/// Handles calls that disappear without first reaching Disconnected or Busy, so a connected
		/// call still gets its disconnected event.
		/// </summary>
		private async void CallRemoved(object sender, MergedCallModel mergedCall)
		{
			try
			{
				if (_knownCalls.TryRemove(mergedCall.Id, out MobileServiceCloudCall call))
				{
					Logger.Debug("Forgot call " + mergedCall.Id + ".");

					call.EventType = MobileServiceCloudCall.DisconnectedEventType;
					if (!call.SentConnectedEvent)
					{
						Logger.Debug("Not sending disconnected event for call " + mergedCall.Id + " that had no connected event.");
						return;
					}

					await RegisterEventAsync(call)
						.ConfigureAwait(false);
				}
				else
				{
					Logger.Debug("Ignoring removal of unknown call " + mergedCall.Id + ".");
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
		}

		public override Task Unload()
		{
			// The null check lets Unload run before Load or more than once.
			_events?.Shutdown();
			_events = null;

			return Task.CompletedTask;
		}

		/// <summary>
		/// Held counts as connected and Busy as disconnected; any other state returns null, which
		/// CallChanged ignores.
		/// </summary>
		private static string CallStateToEventType(CallState state)
		{
			if (state == CallState.Connected || state == CallState.Held)
			{
				return MobileServiceCloudCall.ConnectedEventType;
			}

			if (state == CallState.Disconnected || state == CallState.Busy)
			{
				return MobileServiceCloudCall.DisconnectedEventType;
			}

			return null;
		}

		/// <summary>
		/// Failures are only logged, so one failed post doesn't stop later events for the same
		/// call.
		/// </summary>
		private async Task RegisterEventAsync(MobileServiceCloudCall call)
		{
			try
			{
				Logger.Info("Registering " + call.Id + " " + call.EventType + "...");
				string response = await _httpClient.PostJsonForResultAsString("", call)
					.ConfigureAwait(false);
				Logger.Info("Result of registering " + call.Id + " " + call.EventType + ": " + response + ".");
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
		}
	}
}
