/*
 * Mirrors telephone hook state into the Skype for Business client's published presence. Load
 * subscribes to the host's event and Unload unsubscribes; each hook-state event is then handled on
 * a thread-pool task. Going off hook saves the current activity and availability and publishes
 * Busy with "on-the-phone", and going back on hook restores the saved pair. The saved pair lives
 * in two fields shared between events and guarded by a lock.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Lync.Model;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Logging;
using ContactAvailability = Microsoft.Lync.Model.ContactAvailability;
using ContactInformationType = Microsoft.Lync.Model.ContactInformationType;
using PublishableContactInformationType = Microsoft.Lync.Model.PublishableContactInformationType;

namespace Addin.Lync;

[AddinDescription(AddinId, Description = AddinDescription)]
public class LyncAddin : AddinBase
{
    private readonly IAddinHost _addinHost;
    private const string OnThePhoneState = "on-the-phone";
    private const string OutOfOfficeState = "out-of-office";
    private const string AwayState = "Away";
    private const string AvailableState = "Available";
    private const string AddinId = "LyncAddin";
    private const string AddinDescription = "Skype for Business";
    /// <summary>
    /// Set when the phone goes off hook and read back when it goes on hook; an availability of zero
    /// means nothing has been saved yet.
    /// </summary>
    private string _lastActivityId;
    private ContactAvailability _lastAvailabilityId;
    /// <summary>
    /// Serializes HandleHookState so a save on off-hook and a restore on on-hook never interleave
    /// on the shared fields.
    /// </summary>
    private readonly object _syncRoot = new();

    public LyncAddin(IAddinHost addinHost) : base(AddinId, AddinDescription)
    {
        _addinHost = addinHost;
    }

    public override Task Load(string cfg)
    {
        _addinHost.Event += AddinHostOnEvent;

        return Task.CompletedTask;
    }

    public override Task Unload()
    {
        _addinHost.Event -= AddinHostOnEvent;

        return Task.CompletedTask;
    }

    private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
    {
        var evt = e.Event;
        // Other event types are ignored; the returned task is not awaited, so the host's event
        // call returns before the presence calls run.
        if (evt is HookStateChangedEventModel hsm)
            Task.Run(() => HandleHookState(hsm.HookState));
    }

    private void OnHookStateChanged(object sender, HookStateChangedEventArgs e)
    {
    }

    private Task HandleHookState(HookState hookState)
    {
        lock (_syncRoot)
        {
            LyncClient client = null;
            try
            {
                client = LyncClient.GetClient(false);
            }
            catch (Exception ex)
            {
                // A failure only logs, leaving client null so the check below returns without
                // publishing.
                Logger.Exception(ex);
            }

            if (client?.Self?.Contact == null) return Task.CompletedTask;
            var self = client.Self;
            var stateValue =
                Convert.ToString(self.Contact.GetContactInformation(ContactInformationType.Activity));
            var availValue = (ContactAvailability)self.Contact.GetContactInformation(ContactInformationType
                .Availability);
            string nextActivityId = null;
            // Zero marks "leave unchanged": only a non-zero value is added to the published
            // dictionary.
            var nextAvailabilityId = (ContactAvailability)0;

            switch (hookState)
            {
                case HookState.OnHook:
                    // Restores only if presence still reads on-the-phone and a state was saved; if
                    // the user changed presence by hand during the call, it is left alone.
                    if (stateValue.Equals(OnThePhoneState, StringComparison.OrdinalIgnoreCase) &&
                        _lastAvailabilityId != 0)
                    {
                        nextActivityId = _lastActivityId;
                        nextAvailabilityId = _lastAvailabilityId;
                    }

                    // Keeps on-the-phone from being restored as the activity, replacing it with
                    // Available.
                    if (string.Equals(nextActivityId, OnThePhoneState, StringComparison.OrdinalIgnoreCase))
                        nextActivityId = AvailableState;
                    break;
                case HookState.OffHook:
                    // When presence already reads on-the-phone, for example on a second off-hook,
                    // the earlier saved state is kept rather than overwritten.
                    if (!stateValue.Equals(OnThePhoneState, StringComparison.OrdinalIgnoreCase))
                    {
                        _lastActivityId = stateValue;
                        _lastAvailabilityId = availValue;

                        // Saving Away/"Away" as Free/"Available" means the user comes back
                        // available after the call instead of away.
                        if (_lastAvailabilityId == ContactAvailability.Away &&
                            _lastActivityId.Equals(AwayState, StringComparison.OrdinalIgnoreCase))
                        {
                            _lastAvailabilityId = ContactAvailability.Free;
                            _lastActivityId = AvailableState;
                        }
                    }

                    nextAvailabilityId = ContactAvailability.Busy;
                    nextActivityId = OnThePhoneState;
                    break;
                // Ringing and Held set nothing, so an empty dictionary is published.
                case HookState.Ringing:
                    break;
                case HookState.Held:
                    break;
            }

            var dictionary = new System.Collections.Generic.Dictionary<PublishableContactInformationType, object>();

            if (nextAvailabilityId != 0)
                dictionary.Add(PublishableContactInformationType.Availability, nextAvailabilityId);

            if (!string.IsNullOrEmpty(nextActivityId))
                dictionary.Add(PublishableContactInformationType.Activity, nextActivityId);

            // Wraps the Begin/End publish pair in a task that completes when the client finishes
            // publishing.
            return Task.Factory.FromAsync(self.BeginPublishContactInformation(dictionary, null, null),
                self.EndPublishContactInformation);
        }
    }
}
