/*
 * Reports the host's telephony call changes to the remote SIP callback endpoint. Telephony_Event
 * queues host events on the host's thread, and a dedicated background thread drains them one at a
 * time, so _knownCalls is processed by that thread. Each calls-changed snapshot refreshes the
 * known calls and marks those missing from it as gone. A status is then posted for each call whose
 * mapped status changed, and the gone calls are dropped. Deactivation discards queued events and
 * clears the list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using static IXRIRIX.AddinHost.Models.CallsChangedEventModel;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Trengo
{
    /// <summary>
    /// Tracks one call between snapshots: its latest values, when they were last set, whether it
    /// appeared in the latest snapshot, and the last status posted for it, which stops the same
    /// status from being posted twice.
    /// </summary>
    internal class KnownCall
    {
        private MergedCallModel _call;

        internal bool Exists { get; set; }

        internal DateTimeOffset EventTime { get; private set; }

        internal string LastStatus { get; set; }

        /// <summary>
        /// Setting Values also stamps EventTime and marks the call as existing, so every snapshot
        /// that contains the call refreshes both.
        /// </summary>
        internal MergedCallModel Values { get => _call; set { EventTime = DateTimeOffset.UtcNow; Exists = true;  _call = value; } }

        internal KnownCall(MergedCallModel call)
        {
            Values = call;
        }
    }

    public sealed partial class TrengoAddin
    {
        private List<KnownCall> _knownCalls;

        private BlockingCollection<AddinHostEventEventArgs> _events;

        private bool _active;

        private void ActivateEventHandling()
        {
            _knownCalls = new List<KnownCall>();
            _events = new BlockingCollection<AddinHostEventEventArgs>();
            // A single consumer thread keeps events in arrival order and lets the host's thread
            // return at once; as a background thread it does not keep the process alive.
            var thread = new Thread(SynchronousEventHandler) { IsBackground = true };
            thread.Start();
            // The subscription comes after the queue and the list are created, so no event can
            // arrive before they exist.
            Host.Event += Telephony_Event;
            _active = true;
        }

        private void DeactivateEventHandling()
        {
            if (_active)
            {
                _active = false;
                Host.Event -= Telephony_Event;
                // Once the queue is marked complete and empty, Take in the worker throws
                // InvalidOperationException, which the worker treats as a signal to stop.
                _events.CompleteAdding(); // inhibit further events
                int skipped = 0;
                // Events that were queued but not yet taken are never posted; only their count is
                // logged.
                while (_events.TryTake(out _))
                {
                    // Skip all the events that have not yet been processed, but should be.
                    skipped++;
                }
                if (skipped > 0)
                {
                    Logger.Trace($"Skipped handling {skipped} event(s).");
                }
                _events.Dispose();
                _events = null;
                _knownCalls.Clear();
            }
        }

        /// <summary>
        /// This is called from a high priority thread that is not the UI thread.
        /// </summary>
        private void Telephony_Event(object sender, AddinHostEventEventArgs e)
        {
            try
            {
                // Events arriving after CompleteAdding are dropped with a debug message, and an
                // Add that coincides with completion throws InvalidOperationException, which is
                // caught below.
                if (_events?.IsAddingCompleted == false)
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
                Logger.Debug("Failed to add telephony event, addin is unloading");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, nameof(Telephony_Event));
            }
        }

        private void SynchronousEventHandler()
        {
            // The loop ends when the queue is completed and empty, or when _events has been set to
            // null.
            while (_events?.IsCompleted == false)
            {
                try
                {
                    AddinHostEventEventArgs eventArgs = _events?.Take();
                    if (eventArgs == null)
                    {
                        return;
                    }
                    if (eventArgs.Event?.Payload is CallsChangedModel callsChanged)
                    {
                        // Waiting synchronously keeps snapshots strictly sequential: the posts for
                        // one snapshot finish before the next snapshot's bookkeeping starts.
                        ProcessChangedCallsAsync(callsChanged).Wait();
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is OperationCanceledException || ex is ArgumentNullException)
                {
                    // The collection has been marked as completed for adding
                    return;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged, and the loop continues with the next event.
                    Logger.Exception(ex, nameof(SynchronousEventHandler));
                }
            }
        }

        private async Task ProcessChangedCallsAsync(CallsChangedModel callsChanged)
        {
            // Assume all known calls no longer exist until they do
            foreach (KnownCall knownCall in _knownCalls)
            {
                // Every call is cleared first, so any call missing from this snapshot stays marked
                // as gone and is reported as completed below.
                knownCall.Exists = false;
            }

            foreach (MergedCallModel mergedCall in callsChanged.Calls)
            {
                // Calls are matched by Id using an ordinal comparison. A new id adds an entry,
                // while a known id has its values and EventTime refreshed.
                KnownCall knownCall = _knownCalls.FirstOrDefault(c => c.Values.Id.Equals(mergedCall.Id, StringComparison.Ordinal));
                if (knownCall == null)
                {
                    knownCall = new KnownCall(mergedCall);
                    _knownCalls.Add(knownCall);
                }
                else
                {
                    knownCall.Values = mergedCall;
                }
            }

            try
            {
                // Every known call is handled, gone ones included, and their posts run
                // concurrently. A failure in any of them is logged here and does not stop the
                // removal below.
                await Task.WhenAll(_knownCalls.Select(c => HandleCallChangeAsync(c))).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, nameof(ProcessChangedCallsAsync));
            }
            // The list is built first so that _knownCalls is not modified while it is being
            // enumerated.
            var goneCalls = _knownCalls.Where(c => !c.Exists).ToList();
            for (int index = goneCalls.Count; index > 0; index--)
            {
                _knownCalls.Remove(goneCalls[index - 1]);
            }
        }

        private async Task HandleCallChangeAsync(KnownCall call)
        {
            // An empty status means the state maps to nothing that should be posted, and the call
            // is skipped further down.
            string status = "";
            if (!call.Exists)
            {
                // A call that vanished from the snapshot counts as completed, whatever its last
                // known state was.
                status = "completed";
            }
            else
            {
                switch (call.Values.CallState)
                {
                    // Setup and transfer states post nothing; for example, a Dialing outgoing call
                    // posts no status until it rings, connects or disconnects.
                    case IXRIRIX.Common.CallState.Dialtone:
                    case IXRIRIX.Common.CallState.Dialing:
                    case IXRIRIX.Common.CallState.Network:
                    case IXRIRIX.Common.CallState.Ringback:
                    case IXRIRIX.Common.CallState.None:
                    case IXRIRIX.Common.CallState.Transfering:
                        break;
                    case IXRIRIX.Common.CallState.Ringing:
                        status = "ringing";
                        break;
                    case IXRIRIX.Common.CallState.Connected:
                    case IXRIRIX.Common.CallState.Conferenced:
                        status = "in-progress";
                        break;
                    case IXRIRIX.Common.CallState.Disconnected:
                        status = "completed";
                        break;
                    default:
                        Logger.Warning($"Ignoring unrecognized call state: {call.Values.CallState}");
                        break;
                }
            }
            // Only incoming and outgoing calls are reported; any other direction returns before
            // LastStatus is touched.
            string direction = GetDirection(call.Values.Direction);
            if (direction == null)
            {
                Logger.Debug($"Ignoring call with direction of: {call.Values.Direction}");
                return;
            }
            if (string.IsNullOrEmpty(status))
            {
                Logger.Debug($"Ignoring call with state of: {call.Values.CallState}");
                return;
            }
            // For example, a call seen as Connected in two snapshots posts "in-progress" once, and
            // "completed" when it then disappears. A call already posted as completed posts
            // nothing more when it vanishes.
            if (status == call.LastStatus)
            {
                Logger.Debug($"Not sending another {status} event");
                return;
            }
            GetTels(call.Values, out string local, out string called, out string extension);
            if (string.IsNullOrEmpty(called) && call.Values.Direction == IXRIRIX.Common.CallDirection.Outgoing)
            {
                Logger.Debug($"Ignoring outgoing call without a valid E.164 called contact");
            }
            // LastStatus is recorded before the request, so a post that fails is not retried for
            // the same status.
            call.LastStatus = status;
            // The timestamp is the time the call's values were last set, written with its offset;
            // a time of 14:05:09 at offset zero ends in "T14:05:09+00:00".
            await ApiClient.PostSipCallStatusAsync(origin: local,
                                                   destination: called,
                                                   direction: direction,
                                                   status: status,
                                                   extensions: new[] { extension },
                                                   call_id: call.Values.Id,
                                                   channel_token: Settings.SipChannelToken,
                                                   timestamp: call.EventTime.ToString("yyyy-MM-dd'T'HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture),
                                                   additional_info: null).ConfigureAwait(false);
        }

        /// <summary>
        /// Determine the value of the call direction axis expected.
        /// </summary>
        private static string GetDirection(CallDirection direction)
        {
            // Maps the host's direction to the strings the callback expects, and returns null for
            // any other direction, which tells the caller to skip the call.
            switch (direction)
            {
                case IXRIRIX.Common.CallDirection.Incoming:
                    return "inbound";
                case IXRIRIX.Common.CallDirection.Outgoing:
                    return "outbound";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Determine the contact numbers and extension to use for this call.
        /// </summary>
        /// <remarks>
        /// The contact party is the caller or called person, or if direction is to or from me,
        /// the other party, which is who I called, or who called me.
        /// The direction determines which party is the origin (caller) and the destination (called) of the call.
        /// </remarks>
        private void GetTels(MergedCallModel call, out string callerTel, out string calledTel, out string extension)
        {
            // TrengoAddin assumes all extensions are internal, so pass on DialString instead of InternalNumber.
            extension = call.LocalParty?.IsInternal != true ? Settings.MyExtension : call.LocalParty.DialString ?? Settings.MyExtension;
            // Each party uses its contact's E.164 number, and the configured own number fills in
            // only for the side that is this user. For example, an outgoing call with no caller
            // contact gets MyPhoneNumber as its origin, while an incoming call with no caller
            // contact gets null.
            callerTel = call.CallerContact?.E164;
            if (string.IsNullOrEmpty(callerTel))
            {
                // We only know my number when we are making the outbound call
                callerTel = call.Direction == IXRIRIX.Common.CallDirection.Outgoing ? Settings.MyPhoneNumber : null;
            }
            calledTel = call.CalledContact?.E164;
            if (string.IsNullOrEmpty(calledTel))
            {
                // We only know my number when we are receiving an inbound call
                calledTel = call.Direction == IXRIRIX.Common.CallDirection.Incoming ? Settings.MyPhoneNumber : null;
            }
        }
    }
}
