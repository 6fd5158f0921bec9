using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CrmAddin.BridgeIt.BridgeItApi;
using CrmAddin.Common.Events;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;
using static CrmAddin.BridgeIt.BridgeItApi.BridgeItApiClient;
using static IXRIRIX.Domain.Models.ContactModel;

namespace CrmAddin.BridgeIt
{
	[CrmAddinDescription(Author = "QRS", Description = AddinDescription, WithEvents = true)]
	[CrmAddinActionFeatureParameters(CanShowRecord = true, CanCreateActivity = false, CanShowActivity = false)]
	public sealed class BridgeItAddin : CrmAddinBase, ISearchFeature, IActionFeature, ICursorFeature
	{
		private const string AddinDescription = "Bridge-IT";

		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
		private readonly IAddinHost _host;
		private readonly ConcurrentDictionary<string, Call> _mergedCallIdToBridgeItCall = new ConcurrentDictionary<string, Call>();
		private AddinHostEventHandler _eventHandler;
		/// <summary>
		/// Images are cached per type across all instances; a type with no image falls back to the
		/// add-in's own image.
		/// </summary>
		internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
		{
			var img = ImageSet.FromResourcesOfCallingAssembly("BridgeIt" + key);
			return (img == null || !img.Images.Any()) ? ImageSet.FromResourcesOfCallingAssembly(nameof(BridgeItAddin)) : img;
		});
		public override string Description => BridgeItAddin.AddinDescription;
		internal BridgeItSettings Settings { get; private set; }
		internal BridgeItApiClient Client { get; private set; }
		public bool SupportsDelta => true;
		internal BridgeItContactRecordType ContactRecordType { get; private set; }
		internal BridgeItContactRecordType PatientRecordType { get; private set; }

		public BridgeItAddin(string id, IAddinHost host) : base(id) => _host = host;

		public override ICrmConfiguration CreateConfiguration() => new BridgeItConfig(this);
		public override async Task Load(IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await InitializeClientAsync().ConfigureAwait(false);

			// Calls tracked before a reload are forgotten, so each call reported afterwards is
			// sent as a new entry.
			_mergedCallIdToBridgeItCall.Clear();
			// Call events are wired up only in events mode; otherwise calls reach the service
			// through DoAction.
			if (Settings.UseEvents)
			{
				_eventHandler = new AddinHostEventHandler(Description, _host);
				_eventHandler.CallChanged += CallChanged;
				_eventHandler.CallRemoved += CallRemoved;
			}

			ContactRecordType = new BridgeItContactRecordType(this, "Contact");
			PatientRecordType = new BridgeItContactRecordType(this, "Patient", true);
			RecordTypes = new[] { ContactRecordType, PatientRecordType };
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			if (storage == null)
			{
				Settings = new BridgeItSettings();
				return;
			}

			Settings = await global::CrmAddin.Common.Settings.SettingsBase.LoadAsync<BridgeItSettings>(storage).ConfigureAwait(false);
		}
		private async Task InitializeClientAsync()
		{
			var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
			// The trailing slash is required because a base address without it drops its last path
			// segment when relative paths are combined with it.
			httpClient.BaseAddress = new Uri(Settings.Url.AddSuffix("/", StringComparison.OrdinalIgnoreCase)); // All folder/api path combos work when the trailing slash on the base address makes it through to the endpoint.
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.ApiKey);
			Client = new BridgeItApiClient(httpClient);

			// A throwaway search at load checks the URL and key, so a bad setting fails Load
			// instead of the first real lookup.
			await Client.SearchContactsAsync("contains(toupper(firstName), 'daldevan-test')").ConfigureAwait(false);
		}
		private void CallRemoved(object sender, MergedCallModel e)
		{
			try
			{
				CreateAndSendEvent(e, true);
				// The entry is removed only after the disconnect has been sent, because
				// CreateAndSendEvent needs it to choose between an update and a skip.
				_mergedCallIdToBridgeItCall.TryRemove(e.Id, out _);
				Logger.Trace($"Removed call. There are now {_mergedCallIdToBridgeItCall.Count}.");
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
		}
		private void CallChanged(object sender, MergedCallModel call)
		{
			try
			{
				// Apply direction & scope to events
				if (!EventHelper.DirectionWanted(call.Direction, Settings.EventSettings.Direction))
				{
					Logger.Trace(string.Format("Ignoring event. Call with direction '{0}' does not match configured direction filter '{1}'.",
						call.Direction, Settings.EventSettings.Direction));
					return;
				}
				else if (!EventHelper.ScopeWanted(call.Direction, Settings.EventSettings.Scope))
				{
					Logger.Trace(string.Format("Ignoring event. Call with direction '{0}' does not match configured scope filter '{1}'.",
						call.Direction, Settings.EventSettings.Scope));
					return;
				}

				// Actually send the event now
				CreateAndSendEvent(call, false);
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
		}
		private void CreateAndSendEvent(MergedCallModel ucCall, bool forceDisconnect)
		{
			// Transform the call as UC sees it to something that Bridge-IT can understand
			var bridgeItCall = new Call
			{
				CallDestination = GetContactDisplayString(ucCall.CalledContact),
				CallId = ucCall.Id,
				CallOrigin = GetContactDisplayString(ucCall.CallerContact),
				ClientId = Settings.ClientId,
				Direction = ucCall.Direction == IXRIRIX.Common.CallDirection.Outgoing ? "OUTBOUND" : "INBOUND",
				DisconnectReason = CallDisconnectReason.GetDisconnectReason(ucCall),
				External = ucCall.Participants.Any(p => p.Type == ContactType.External),
				OccurredAt = DateTime.UtcNow,
				Provider = "galnotec",
				Status = CallStatus.GetStatus(forceDisconnect ? CallState.Disconnected : ucCall.CallState),
				Answered = ucCall.CallState == CallState.Connected || ucCall.CallState == CallState.Held,
			};
			// Only states that map to a service status are sent. A removal is still sent even when
			// the current state has no status.
			if (bridgeItCall.Status == null && !forceDisconnect) // UC call has a non-event state
			{
				Logger.Trace($"Ignoring event for call {ucCall.Id}. State {ucCall.CallState} is not supported by Bridge-IT API.");
				return; // Skip this event
			}

			// See if we've already reported this call, either to flag a sync call as answered, to send an update, or to remove a call that was short
			Task task;
			if (_mergedCallIdToBridgeItCall.TryGetValue(ucCall.Id, out var prev))
			{
				// Once a call has been answered it stays answered, so a later disconnect is not
				// reported as missed.
				bridgeItCall.Answered |= prev.Answered;
				// Example: a call that went ringing then disconnected without ever being connected
				// or on hold is sent with the reason NO_ANSWER.
				if (bridgeItCall.Status == "DISCONNECTED" && !bridgeItCall.Answered)
					bridgeItCall.DisconnectReason = "NO_ANSWER";

				// Don't bother sending anything unless a relevant property has changed. No tracking of duration within UC.
				if (bridgeItCall.CallId == prev.CallId &&
					 bridgeItCall.CallDestination == prev.CallDestination &&
					 bridgeItCall.CallOrigin == prev.CallOrigin &&
					 bridgeItCall.Direction == prev.Direction &&
					 bridgeItCall.DisconnectReason == prev.DisconnectReason &&
					 bridgeItCall.External == prev.External &&
					 bridgeItCall.Status == prev.Status)
				{
					Logger.Trace($"Ignoring event for call {ucCall.Id}. Nothing relevant has changed.");
					return; // Skip this event
				}

				// Changed, so post an update
				_mergedCallIdToBridgeItCall[ucCall.Id] = bridgeItCall;
				Logger.Trace($"Sending update of call {ucCall.Id}.");
				task = Client.SendEventAsync(bridgeItCall);
			}
			else
			{
				// A removal for a call that was never reported, for example one filtered out by
				// direction or scope, sends nothing.
				if (forceDisconnect)
				{
					Logger.Trace($"Ignoring removal of unhandled call {ucCall.Id}.");
					return; // Skip this event
				}

				// New entry
				_mergedCallIdToBridgeItCall[ucCall.Id] = bridgeItCall;
				Logger.Trace($"Added call {_mergedCallIdToBridgeItCall.Count}: {bridgeItCall.CallId}");
				task = Client.SendEventAsync(bridgeItCall, post: true);
			}
			// This event handler is a little funky, but no exceptions should ever be thrown
			task.GetAwaiter().GetResult();
		}
		/// <summary>
		/// Internal contacts are shown as "tel: name" when both exist, otherwise as whichever one
		/// is present. External contacts use E164, then DisplayTel, then "".
		/// </summary>
		private static string GetContactDisplayString(ContactModel contact)
		{
			if (contact?.IsInternal == true)
			{
				if (!string.IsNullOrEmpty(contact.DisplayTel))
					return string.IsNullOrEmpty(contact.DisplayName) ? contact.DisplayTel : contact.DisplayTel + ": " + contact.DisplayName;
				return string.IsNullOrEmpty(contact.DisplayName) ? "" : contact.DisplayName;
			}
			else
			{
				return contact?.E164 ?? contact?.DisplayTel ?? "";
			}
		}

		public override Task Unload()
		{
			if (_eventHandler != null)
			{
				_eventHandler.CallChanged -= CallChanged;
				_eventHandler.CallRemoved -= CallRemoved;
				_eventHandler.Shutdown();
				_eventHandler = null;
			}
			_mergedCallIdToBridgeItCall.Clear();
			return Task.CompletedTask;
		}

		public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
		{
			// Strip out any personal/used extension records. Returning any personal contact records would mean matches on them always stop higher level searching.
			// Returning any again as well would make for multiple matches. The IDs of any non-personal results are tweaked to include the number being searched
			// for. This is used to tell whether we have returned a different number as a better match when "prevent multiple matches" is ticked.
			var records = (await ContactRecordType.SearchAsync(searchParameters).ConfigureAwait(false)).ToArray();
			// The suffix is added only for number lookups outside events mode, for example
			// "|+441234567890". DoAction later reads it back from the record ID.
			var idSuffix = !Settings.UseEvents
				&& string.IsNullOrEmpty(searchParameters.Query)
				? "|" + searchParameters.TelephoneNumber.E164
				: "";
			records = FixUpSearchResults(records, idSuffix);

			// Return the empty record if we're in live mode, return an unspecified result, but nothing else was found
			if (!Settings.UseEvents && string.IsNullOrEmpty(searchParameters.Query) && records.Length == 0)
			{
				// The placeholder ID is just the suffix, so DoAction can still split out the
				// searched number when nothing matched.
				records = new[] { new AddressBookRecord(
					type: ContactRecordType,
					id: idSuffix,
					fields: new[] { new AddressBookField(AddressBookFieldDescriptor.ContactName, "Contact") }) };
			}

			return records;
		}
		private AddressBookRecord[] FixUpSearchResults(AddressBookRecord[] records, string idSuffix)
		{
			var rv = new System.Collections.Generic.List<AddressBookRecord>();
			foreach (var r in records)
			{
				// Records whose type is Patient are rebuilt under the patient record type, and the
				// ContactType field is dropped.
				if ("Patient".Equals(r.ContactType, StringComparison.OrdinalIgnoreCase))
				{
					rv.Add(new AddressBookRecord(
						type: PatientRecordType,
						id: r.Id + idSuffix,
						fields: r.Fields.Where(f => f.Descriptor != AddressBookFieldDescriptor.ContactType).ToArray()));
				}
				else
				{
					rv.Add(r.AssignId(r.Id + idSuffix));
				}
			}
			return rv.ToArray();
		}

		public AddinAction[] GetActions(AddinRecord addinRecord)
		{
			if (addinRecord is AddressBookRecord record && record.Type is BridgeItContactRecordType)
			{
				return new AddinAction[]
				{
					new AddinAction(addinRecord, AddinAction.CommonActions.ShowRecord, Settings.UseEvents ? AddinActionKind.Default /* AW can click this */ : AddinActionKind.ApplicationToPerform /* blocks an AW doubleclick from showing the contact */ )
					{
						DisplayText = Settings.UseEvents ? "Show Contact" : "Send to Bridge-IT",
						ImageSet = GetImage("Contact")
					}
				};
			}
			return Array.Empty<AddinAction>();
		}
		public async Task DoAction(AddinAction addinAction)
		{
			// In events mode real call events are sent, so a simulated call is never pushed.
			if (Settings.UseEvents)
				throw new NotSupportedException();

			// Concoct a fake call that will be treated like a cached search on entry to a page
			var fields = addinAction.Record.Id.Split(new char[] { '|' });
			var fakeCall = new Call
			{
				CallDestination = _host.OwnerContactInt?.DisplayTel ?? "User",
				CallId = addinAction.Record.Id,
				ClientId = Settings.ClientId,
				CallOrigin = fields.Length > 1 ? fields[1] : "", // Assumes the search number was just added and the matched number is being used
				Direction = "INBOUND",
				External = true,
				OccurredAt = DateTime.UtcNow,
				Provider = "galnotec-fake-events",
				Status = "RINGING",
			};
			await Client.SendEventAsync(fakeCall, post: true).ConfigureAwait(false);
		}

		/// <summary>
		/// A null argument throws here, before the cursor starts its background cache task.
		/// </summary>
		public ICursor GetCursor(CursorParameters cursorParameters) => new BridgeItCursor(this, cursorParameters ?? throw new ArgumentNullException(nameof(cursorParameters)));
	}
}
