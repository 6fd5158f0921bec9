/*
 * Forwards telephony call-state changes from the add-in host to an HTTP endpoint as JSON posts.
 * Load reads settings, starts one background thread that drains a blocking queue, and subscribes
 * Telephony_Event, which only enqueues. The thread processes each CallsChangedModel in arrival
 * order and waits for each to finish, so the in-progress call list is only touched by that thread.
 * ProcessChangedCallsAsync maps host call states to three API states and posts when a call's
 * mapped state changes. It also sends "ended" for tracked calls missing from the latest event.
 * Unload unsubscribes, completes the queue to stop the thread and disposes the HTTP client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.AddinHost;
using static IXRIRIX.AddinHost.Models.CallsChangedEventModel;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Threading;
using IXRIRIX.Domain.Models;

namespace CrmAddin.RedSpotInteractive;

/// <summary>
/// Plugin for sending call event data to Red Spot Interactive
/// </summary>
[CrmAddinDescription(Author = "JD", Description = AddinDescription)]
[CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = false)]
public sealed class RedSpotInteractiveAddin : CrmAddinBase
{
    /// <summary>
    /// Shared by all add-in instances and keyed by the type suffix. GetImage builds the resource
    /// name "RedSpotInteractive" + type. If that resource yields no images, it caches the
    /// "RedSpotInteractiveAddin" set under that key instead, so each type is resolved once per
    /// process. ConcurrentDictionary may still run the factory more than once when callers race on
    /// the first lookup.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

    private const string AddinDescription = "Red Spot Interactive";

    private readonly IAddinHost _telephony;
    private HttpClient _httpClient;
    /// <summary>
    /// Queue between the host's event thread and the single consumer thread started in Load. It
    /// stays null when there is no telephony host, which Telephony_Event tolerates through
    /// null-conditional access.
    /// </summary>
    private BlockingCollection<AddinHostEventEventArgs> _events;

    /// <summary>
    /// Returns the cached image set for the given type,
    /// falling back to the addin's default images
    /// </summary>
    internal static ImageSet GetImage(string type)
        => _cachedImages.GetOrAdd(type,
            key => ImageSet.FromResourcesOfCallingAssembly("RedSpotInteractive" + key) is { Images: { } image } && image.Any()
                ? ImageSet.FromResourcesOfCallingAssembly("RedSpotInteractive" + key)
                : ImageSet.FromResourcesOfCallingAssembly("RedSpotInteractiveAddin"));

    public override string Description => AddinDescription;

    internal RedSpotInteractiveSettings Settings { get; private set; }

    /// <summary>
    /// Filled from the host user profile in the constructor and sent with every notification; a
    /// missing profile leaves these null rather than empty.
    /// </summary>
    private string _userId = "";
    private string _userName = "";
    /// <summary>
    /// Calls currently tracked, each with the last API state sent. Entries are added when a call
    /// passes the event filter and removed when it disconnects, transfers or disappears from an
    /// event.
    /// </summary>
    private List<RedSpotInteractiveCall> lCallsInProgress = new List<RedSpotInteractiveCall>();

    /// <summary>
    /// Constructor of the RedSpotInteractive plugin
    /// Instantiate the telephony object received by the AddinHost
    /// </summary>
    /// <param name="telephony">the Telephony service</param>
    public RedSpotInteractiveAddin(string id, IAddinHost telephony) : base(id)
    {
        _telephony = telephony;
        _userId = _telephony.UserProfile?.UserId;
        _userName = _telephony.UserProfile?.Name;
    }

    public override ICrmConfiguration CreateConfiguration()
    {
        return new RedSpotInteractiveConfig(this);
    }

    /// <summary>
    /// Action to perform when loading the RedSpotInteractive addin
    /// </summary>
    public override async Task Load(IKeyValueStorage storage)
    {
        // Settings must exist before the upgrade check and before the headers below read ApiToken
        // and ClientId.
        await InitializeSettingsAsync(storage).ConfigureAwait(false);
        await UpgradeSettingsAsync().ConfigureAwait(false);

        if (_telephony is not null)
        {
            _events = new BlockingCollection<AddinHostEventEventArgs>();
            // Started before subscribing so that queued events have a consumer; as a background
            // thread it does not keep the process alive.
            new Thread(SynchronousEventHandler) { IsBackground = true }.Start();
            _telephony.Event += Telephony_Event;
        }

        _httpClient = HttpClientFactory.Default.CreateHttpClient(hch => CreateLoggingHttpHandler(hch));
        // Token and client id are copied into the default headers when Load runs, so later changes
        // to Settings do not reach requests sent by this client.
        _httpClient.DefaultRequestHeaders.Add("x-rsi-api-token", Settings.ApiToken);
        _httpClient.DefaultRequestHeaders.Add("X-RSI-CLIENT-ID", Settings.ClientId);
    }

    private async Task InitializeSettingsAsync(IKeyValueStorage storage)
    {
        if (storage == null)
        {
            Settings = new RedSpotInteractiveSettings();
        }
        else
        {
            Settings = await RedSpotInteractiveSettings.LoadAsync(storage).ConfigureAwait(false);
        }
    }

    private async Task UpgradeSettingsAsync()
    {
        // Settings made without storage, or loaded from JSON that lacks Version, keep the
        // initializer value CurrentVersion. This branch, whose Save needs the loaded Storage,
        // therefore runs only for a stored lower version.
        if (RedSpotInteractiveSettings.CurrentVersion > Settings.Version)
        {
            Logger.Info("Settings need to be upgraded, this may take a few seconds...");
            Settings.Version = RedSpotInteractiveSettings.CurrentVersion;
            await Settings.Save().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Action to perform when unloading the RedSpotInteractive addin
    /// Stops the event queue and disposes the HTTP client
    /// </summary>
    public override Task Unload()
    {
        if (_telephony is not null)
        {
            _telephony.Event -= Telephony_Event;
            // Completing the queue makes Take throw once it is empty, which ends the consumer
            // loop.
            _events?.CompleteAdding();
            _events?.Clear();
        }

        if (_httpClient != null)
        {
            _httpClient?.Dispose();
            _httpClient = null;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Called when a telephony event occurs on the CTI system
    /// </summary>
    /// <param name="sender">object which raised the event</param>
    /// <param name="e">The Event triggered</param>
    private void Telephony_Event(object sender, AddinHostEventEventArgs e)
    {
        try
        {
            // Unload can complete the queue between this check and Add, in which case Add throws
            // the InvalidOperationException caught below.
            if (_events?.IsAddingCompleted == false)
            {
                _events?.Add(e);
            }
            else
            {
                Logger.Debug("Not adding telephony event, addin is unloading");
            }
        }
        catch (InvalidOperationException) // IsCompleted, disposed
        {
            Logger.Debug("Failed to add telephony event, addin is unloading");
        }
    }

    private void SynchronousEventHandler()
    {
        // Take blocks until an event arrives, and events whose payload is not a CallsChangedModel
        // are dropped. Each calls-changed event is processed to completion before the next is
        // taken.
        while (!_events.IsCompleted)
        {
            try
            {
                if (_events.Take().Event.Payload is CallsChangedModel changedEvent)
                {
                    ProcessChangedCallsAsync(changedEvent).Wait();
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException or OperationCanceledException)
            {
                // Take throws InvalidOperationException once the queue is completed and empty,
                // which is the normal stop path.
                break;
            }
        }
    }

    private async Task ProcessChangedCallsAsync(CallsChangedModel callsChanged)
    {

        //-------------------------------------------------------------------------
        //Step 0: mark all calls as no longer valid. (Any valid calls will be seen and marked later in method).
        foreach (RedSpotInteractiveCall aCall in lCallsInProgress)
        {
            aCall.IsValid = false;
        }

        foreach (MergedCallModel mergedCall in callsChanged.Calls)
        {
            //-------------------------------------------------------------------------
            //Step 1: get call if exist, if it does mark valid.
            RedSpotInteractiveCall redSpotCall = lCallsInProgress.FirstOrDefault(x => x.CallId == mergedCall.Id);
            // A tracked call is marked valid here even if it fails the filter below, so it is then
            // neither updated nor swept as ended.
            if (redSpotCall != null) { redSpotCall.IsValid = true; }

            // Calls that fail the event filter built from Settings are neither tracked nor
            // notified.
            if (CrmAddin.Common.Events.EventHelper.PassesEventConfig(Settings, mergedCall) == true)
            {
                //-------------------------------------------------------------------------
                //Step 2: if it doesn't exist. add it and mark as valid.
                if (redSpotCall == null)
                {
                    // LastStatus starts empty, so a new call whose state maps to no API state
                    // sends nothing until it reaches Ringing, Connected or Disconnected.
                    redSpotCall = new RedSpotInteractiveCall()
                    {
                        CallId = mergedCall.Id,
                        LastStatus = ""
                    };
                    lCallsInProgress.Add(redSpotCall);
                }
                // Keeps the latest model so that the ended notification in step 4 can use it.
                redSpotCall.Call = mergedCall;

                //-------------------------------------------------------------------------
                //Step 3: for all valid represent call state as Red Spot api. Compare to record, if state different fire event.
                String apiCallState = "";
                // Example: Dialing maps to Ringing and posts once. A later Connected event differs
                // from LastStatus and posts once more, while repeated Connected events post
                // nothing.
                switch (mergedCall.CallState)
                {
                    case CallState.Dialtone:
                    case CallState.Dialing:
                    case CallState.Ringing:
                    case CallState.Ringback:
                        apiCallState = "Ringing";
                        break;

                    case CallState.Connected:
                        apiCallState = "Connected";
                        break;

                    case CallState.Disconnected:
                    case CallState.Transferred:
                        apiCallState = "Disconnected";
                        break;

                    // Held, Park, Conferenced and any other state leave apiCallState empty, which
                    // is then compared against LastStatus like any other value.
                    case CallState.Held:
                        break;

                    case CallState.Park:
                        break;

                    case CallState.Conferenced:
                        break;

                    default:
                        //All unrecognized cases do nothing
                        break;
                }

                if (apiCallState != redSpotCall.LastStatus)
                {
                    //Notfiy RedSport and set state: Disconnected will clear any allocated markers.
                    redSpotCall.LastStatus = apiCallState;
                    // The state is recorded before posting, so a failed post is not repeated on
                    // the next event.
                    await CallNotifyAsync(apiCallState, mergedCall).ConfigureAwait(false);
                }

                // Removing the call here, after the Disconnected post, keeps it out of the step 4
                // sweep, so no second ended notification is sent.
                if (mergedCall.CallState == CallState.Transferred || mergedCall.CallState == CallState.Disconnected)
                {
                    lCallsInProgress.RemoveWhere(x => x.CallId == mergedCall.Id);
                }
            }
        }
        //-------------------------------------------------------------------------
        //Step 4: for all calls that are stale, notify red spot call has ended
        List<RedSpotInteractiveCall> lInvalidCalls = lCallsInProgress.Where(bgCall => !bgCall.IsValid).ToList();

        // Calls tracked earlier but absent from this event's Calls list end up here.
        foreach (RedSpotInteractiveCall bCall in lInvalidCalls)
        {
            // The ended notification carries the stale call's data as last seen.
            await CallNotifyAsync("ended", bCall.Call).ConfigureAwait(false);
            lCallsInProgress.Remove(bCall);
        }
    }

    public string CallSubject(MergedCallModel call)
    {
        string subject = call.Direction switch
        {
            CallDirection.Incoming => "Incoming call",
            CallDirection.Outgoing => "Outgoing call",
            CallDirection.Internal => "Internal call",
            CallDirection.Meeting => "Meeting",
            _ => "Call"
        };

        // The English label is cast through TranslatedString to obtain the localised text before
        // the parties are appended.
        var sb = new System.Text.StringBuilder((string)(TranslatedString)subject);
        sb.Append(": ");

        // Example: an incoming call from 100 named Reception to 200 with no name gives "Incoming
        // call: 100 [Reception] -> 200". A missing contact leaves its side blank but keeps the
        // arrow.
        if (call.CallerContact != null)
        {
            sb.Append(call.CallerContact.DisplayTel);
            if (!call.CallerContact.DisplayName.IsNullOrEmpty())
            {
                sb.Append(" [" + call.CallerContact.DisplayName + "]");
            }
        }
        sb.Append(" -> ");

        if (call.CalledContact != null)
        {
            sb.Append(call.CalledContact.DisplayTel);
            if (!call.CalledContact.DisplayName.IsNullOrEmpty())
            {
                sb.Append(" [" + call.CalledContact.DisplayName + "]");
            }
        }

        return sb.ToString();
    }

    private async Task CallNotifyAsync(string apiCallState, MergedCallModel callData)
    {
        // Exceptions here are caught below and logged, so one failed notification does not stop
        // processing of later events.
        try
        {

            var jsonContent = new
            {
                callId = callData.Id,
                date = callData.StartTimeUtc.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                length = (int)callData.Duration.TotalSeconds,
                callState = apiCallState,
                ActivitySubject = CallSubject(callData),
                Title = CallSubject(callData),
                direction = callData.Direction == CallDirection.Outgoing ? "O" : "I",
                receiverPhoneNumber = callData.CalledContact.DialString,
                callerPhoneNumber = callData.CallerContact.DialString,
                createActivity = callData.Direction != CallDirection.Internal ? 1 : 0,
                showRecord = 0,
                userName = _userName,
                userId = _userId
            };

            using var httpContent = new StringContent(
                JObject.FromObject(jsonContent).ToString(),
                System.Text.Encoding.UTF8, "application/json");

            // Posts to the configured ApiUrl with the token and client id headers set in Load.
            using (HttpResponseMessage response = await _httpClient.PostAsync(Settings.ApiUrl, httpContent))
            {
                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode.ToString());
                    string resContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    Logger.Debug("Call notify succeeded: " + resContent);
                }
                else
                {
                    // On failure, the response's ToString, which holds status and headers, is
                    // logged instead of the body.
                    string resContent = response.ToString();
                    Logger.Error("Call notify failed: " + resContent);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Exception(ex);
        }
    }
}

/// <summary>
/// Per-call tracking record used only by ProcessChangedCallsAsync.
/// </summary>
internal class RedSpotInteractiveCall
{
    public string CallId;
    /// <summary>
    /// Mark-and-sweep flag, cleared for every tracked call at the start of each event and set again
    /// for calls present in it.
    /// </summary>
    public bool IsValid = true;
    /// <summary>
    /// Last API state posted for the call, compared with the newly mapped state to decide whether
    /// to post.
    /// </summary>
    public string LastStatus;
    public MergedCallModel Call;
}
