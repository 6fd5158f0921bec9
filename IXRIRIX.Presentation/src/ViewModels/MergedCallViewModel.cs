/*
 * Presents one merged call to the UI from a MergedCallModel. Update copies the model into
 * change-notifying properties, keeps Participants in step with the model, creates or refreshes the
 * caller, called, local, remote and ACD-group contact view models, and turns CallActions bits into
 * Can* flags. InnerActivate starts a one-second timer that refreshes Duration and re-arms itself
 * after each tick, and subscribes to configuration, CRM contact-info and custom-action events.
 * InnerDeactivate removes those subscriptions and releases every contact view model this instance
 * owns. CRM events are sent to the UI context before UpdateCrmContact applies CRM data to the
 * caller, the called party and the participants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Services;
using Timer = System.Timers.Timer;

namespace IXRIRIX.Presentation.ViewModels
{
    /// <summary>
    /// Every contact view model it holds is activated with ActivateInline(this) and later released
    /// with Deactivate(this), so this instance is their lifecycle owner.
    /// </summary>
    public class MergedCallViewModel : TranslatableViewModel, ViewModelWithLifecycle.IOwner
    {
        /// <summary>
        /// Update fills this collection with Synchronize2, matching entries to model participants
        /// by Id, so existing view models are reused and not rebuilt.
        /// </summary>
        public ObservableCollectionEx<ContactViewModel> Participants { get; } = new ObservableCollectionEx<ContactViewModel>();
        /// <summary>
        /// Id comes from the first model only, and later Update calls do not change it. HangupName
        /// gets its default before Update so that Update can replace it with a custom name.
        /// </summary>
        public MergedCallViewModel(MergedCallModel mc, ContactViewModel.IServices services)
        {
            _services = services;
            this.Id = mc.Id;
            HangupName = DefaultHangupName;
            Update(mc);
            Translate();
        }

        public MergedCallModel MergedCall { get; private set; }

        /// <summary>
        /// Reverses InnerActivate. The timer and all three event subscriptions are dropped, then
        /// this owner lets go of each contact view model. Called, Local, Remote and AcdGroup are
        /// null-checked because Update creates them only when the model supplies those parties.
        /// </summary>
        protected override void InnerDeactivate()
        {
            base.InnerDeactivate();

            _timer.Elapsed -= TimerOnElapsed;
            _timer?.Dispose();
            // With the field cleared, the null-conditional restart in TimerOnElapsed has nothing
            // to start.
            _timer = null;
            _services.Session.ConfigurationUpdated -= OnSessionConfigurationUpdated;

            _services.CrmAddinManager.MergedCallContactInfoUpdated -= CrmAddinManagerOnCrmContactInfoUpdated;
            _services.MergedCallHubManager.CustomCallActionsChanged -= MergedCallHubManagerCustomCallActionsChanged;
            
            Participants.ForEach(f => f.Deactivate(this));
            Called?.Deactivate(this);
            Caller?.Deactivate(this);
            Local?.Deactivate(this);
            Remote?.Deactivate(this);
            AcdGroup?.Deactivate(this);
        }

        protected override void InnerActivate()
        {
            base.InnerActivate();
            // AutoReset is false, so each start fires only once after 1000 ms. Further ticks come
            // from the restart in TimerOnElapsed, which comes after the duration refresh, so ticks
            // never overlap.
            _timer = new Timer { Interval = 1000, AutoReset = false, Enabled = true };
            _timer.Elapsed += TimerOnElapsed;
            _timer.Start();

            _services.Session.ConfigurationUpdated += OnSessionConfigurationUpdated;
            _services.CrmAddinManager.MergedCallContactInfoUpdated += CrmAddinManagerOnCrmContactInfoUpdated;

            _services.MergedCallHubManager.CustomCallActionsChanged += MergedCallHubManagerCustomCallActionsChanged;
        }

        /// <summary>
        /// Changing the custom actions changes what each contact is given, so the CRM data is
        /// applied again on the UI context.
        /// </summary>
        private void MergedCallHubManagerCustomCallActionsChanged(object sender, System.EventArgs e)
        {
            UiContext.Execute(UpdateCrmContact);
        }

        /// <summary>
        /// Endpoint display names come from the session configuration blob, so a configuration
        /// change rebuilds EndpointName.
        /// </summary>
        private void OnSessionConfigurationUpdated(object sender, System.EventArgs e)
        {
            UpdateEndpointName();
        }

        /// <summary>
        /// This runs on a timer thread. The refresh and the restart are both inside
        /// ExecuteIfActivated, so the restart happens only when that callback runs.
        /// </summary>
        private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            ExecuteIfActivated(() =>
            {
                UpdateDuration();
                _timer?.Start();
            });
        }

        private void CrmAddinManagerOnCrmContactInfoUpdated(object sender, System.EventArgs e)
        {
            UiContext.Execute(UpdateCrmContact);
        }

        /// <summary>
        /// Asks the CRM add-in manager to split the CRM data into caller, called and unknown
        /// participants, then applies each part along with the current custom call actions. Update
        /// calls it directly, and the event handlers call it through UiContext.Execute.
        /// </summary>
        private void UpdateCrmContact()
        {
            _services.CrmAddinManager.GetMergedCallContactInfo(this.MergedCall, out CrmContactInfoModel caller, out CrmContactInfoModel called, out var unknownParticipants);
            var customCallActions = _services.MergedCallHubManager.GetCustomCallActions(this.MergedCall);
            Caller?.UpdateFromCrmContact(caller, null, customCallActions);
            Called?.UpdateFromCrmContact(called, null, customCallActions);
            foreach (CrmContactInfoModel crmContactInfo in unknownParticipants)
            {
                // A participant matches if its Number equals the CRM entry's CreatedFromNumber, or
                // else if its Email equals CreatedFromEmail. The first match wins, and an entry
                // with no match is skipped.
                var contactViewModel = Participants.ToEnumerableWithNullCheck()
                    .FirstOrDefault(f => (f.Number != null && f.Number.Equals(crmContactInfo.CreatedFromNumber)) ||
                    (f.Email != null && f.Email.Equals(crmContactInfo.CreatedFromEmail)));
                contactViewModel?.UpdateFromCrmContact(crmContactInfo, null, customCallActions);
            }
        }

        /// <summary>
        /// Any direction other than Incoming or Outgoing keeps the "?" arrow. Caller and Called are
        /// formatted by their own ToString.
        /// </summary>
        public override string ToString()
        {
            string arrow = "?";
            if (Direction == CallDirection.Incoming) arrow = "<-";
            if (Direction == CallDirection.Outgoing) arrow = "->";
            return $"{TranslatedCallState}: {Caller} {arrow} {Called}";
        }
        
        /// <summary>
        /// Start is stored in local time, so it is converted back to UTC before being subtracted
        /// from UtcNow. For example, a start at 10:00:00 UTC and a current time of 10:01:05 UTC
        /// give 65 seconds.
        /// </summary>
        private void UpdateDuration()
        {
            Duration = DateTime.UtcNow - Start.ToUniversalTime();
        }

        /// <summary>
        /// The order matters here. MergedCall is set first because UpdateEndpointName and
        /// UpdateCrmContact read it, and UpdateCrmContact runs last so that the contact view models
        /// created above already exist.
        /// </summary>
        public void Update(MergedCallModel mergedCall)
        {
            MergedCall = mergedCall;
            // Device types are de-duplicated before joining, so calls on types A, A and B give
            // "A+B".
            Device = string.Join("+", mergedCall.Calls.Select(s => s.DeviceType.ToString()).Distinct());
            // The Start setter also recomputes Duration from the new value.
            Start = mergedCall.StartTimeUtc.ToLocalTime();
            AcdGroupId = mergedCall.AcdGroupId;
            UpdateDuration();
            UpdateEndpointName();
            CallState = mergedCall.CallState;
            Direction = mergedCall.Direction;
            Outcome = mergedCall.Outcome; 

            // The first two lambdas pick the keys for matching. New participants are activated
            // under this owner, and their avatar and CRM lookups are started on background tasks
            // so Update does not wait for them. Removed participants are deactivated, and matched
            // ones are updated with the current model.
            Participants.Synchronize2(mergedCall.Participants, vm => vm.Id, m => m.Id,
                m =>
                {
                    var res = new ContactViewModel(m, _services, mergedCall).ActivateInline(this);
                    Task.Run(() => res.FetchAvatar());
                    Task.Run(() => res.FetchCrmInfo());
                    return res;
                }, true, m => m.Deactivate(this),
                (vm, m) => vm.Update(m, mergedCall));

            // When the model has no CalledContact, the existing Called view model is left
            // unchanged.
            if (mergedCall.CalledContact != null)
            {
                if (Called == null)
                {
                    Called = new ContactViewModel(mergedCall.CalledContact, _services, mergedCall).ActivateInline(this);
                    // A local copy is captured so the background fetch works on this instance even
                    // if Called is replaced later.
                    var copyOfCalled = Called;
                    Task.Run(() => copyOfCalled.FetchAvatar());
                }
                else
                {
                    Called.Update(mergedCall.CalledContact, mergedCall);
                }
            }


            // Unlike Called, a missing CallerContact deactivates the current Caller and installs a
            // fresh unknown-caller placeholder. This happens on every Update that has no caller.
            if (mergedCall.CallerContact != null)
            {
                if (Caller == null)
                {
                    Caller = new ContactViewModel(mergedCall.CallerContact, _services, mergedCall).ActivateInline(this);
                    var copyOfCaller = Caller;
                    Task.Run(() => copyOfCaller.FetchAvatar());
                }
                else
                {
                    Caller.Update(mergedCall.CallerContact);
                }
            }
            else
            {
                Caller?.Deactivate(this);
                Caller = ContactViewModel.Unknown("Unknown caller", _services, mergedCall).ActivateInline(this);
            }

            // Local, Remote and AcdGroup follow the same pattern: created on first appearance,
            // updated afterwards, and kept unchanged while the model has no such party.
            if (mergedCall.LocalParty != null)
            {
                if (Local == null) Local = new ContactViewModel(mergedCall.LocalParty, _services, mergedCall).ActivateInline(this);
                else Local.Update(mergedCall.LocalParty, mergedCall);
            }

            if (mergedCall.RemoteParty != null)
            {
                if (Remote == null) Remote = new ContactViewModel(mergedCall.RemoteParty, _services, mergedCall).ActivateInline(this);
                else Remote.Update(mergedCall.RemoteParty, mergedCall);
            }

            if (mergedCall.AcdGroup != null)
            {
                if (AcdGroup == null) AcdGroup = new ContactViewModel(mergedCall.AcdGroup, _services, mergedCall).ActivateInline(this);
                else AcdGroup.Update(mergedCall.AcdGroup, mergedCall);
            }

            // Each Can* flag mirrors a single CallActions bit and is true only when that bit is
            // set.
            CanAnswer = mergedCall.CallActions.HasFlag(CallAction.Answer);
            // Uses the first custom name registered for the Hangup action. It falls back to
            // DefaultHangupName when the name map is null, has no Hangup key, or holds an empty
            // list.
            HangupName = mergedCall.CustomCallActionsNames?.GetValueOrDefault(CallAction.Hangup)?.FirstOrDefault() ?? DefaultHangupName;
            CanHangup = mergedCall.CallActions.HasFlag(CallAction.Hangup);
            CanHold = mergedCall.CallActions.HasFlag(CallAction.Hold);
            CanUnhold = mergedCall.CallActions.HasFlag(CallAction.Unhold);
            CanMute = mergedCall.CallActions.HasFlag(CallAction.Mute);
            CanUnmute = mergedCall.CallActions.HasFlag(CallAction.Unmute);
            CanTransferCancel = mergedCall.CallActions.HasFlag(CallAction.TransferCancel);
            CanTransferComplete = mergedCall.CallActions.HasFlag(CallAction.TransferComplete);

            // Both conference flags also need the session's Conference feature to be enabled, in
            // addition to the action bit.
            CanConference = mergedCall.CallActions.HasFlag(CallAction.Conference) && _services.Session.CheckFeature(ControlledFeature.Conference);
            CanConferenceStart = mergedCall.CallActions.HasFlag(CallAction.ConferenceStart) && _services.Session.CheckFeature(ControlledFeature.Conference);
            CanTransferConsult = mergedCall.CallActions.HasFlag(CallAction.TransferConsult);
            CanTransferBlind = mergedCall.CallActions.HasFlag(CallAction.TransferBlind);
            CanDeflect = mergedCall.CallActions.HasFlag(CallAction.Deflect);
            CanSendDigits = mergedCall.CallActions.HasFlag(CallAction.SendDigits);
            // CallsCount and AnswerDevices are plain auto-properties and raise no change
            // notification. Unlike Device, AnswerDevices keeps one entry per call, including
            // repeats.
            CallsCount = mergedCall.Calls.Length;
            AnswerDevices = mergedCall.Calls.Select(s => s.DeviceType.ToString()).ToArray();
            СallDetailsSectionVisible = mergedCall.HasCallDetails;
            // Runs last so that contact view models created in this pass also get CRM data.
            UpdateCrmContact();
        }

        public ContactViewModel AcdGroup { get => _acdGroup; set => SetField(ref _acdGroup, value); }
        public ContactViewModel Local { get => _local; set => SetField(ref _local, value); }
        public ContactViewModel Remote { get => _remote; set => SetField(ref _remote, value); }
        public int CallsCount { get; private set; }
        public string[] AnswerDevices { get; private set; }
        public string AcdGroupId { get => _acdGroupId; private set { SetField(ref _acdGroupId, value); } }
        public string StartStr { get => _startStr; private set { SetField(ref _startStr, value); } }
        public string TranslatedHangupName { get => _translatedHangupName; private set { SetField(ref _translatedHangupName, value); } }

        /// <summary>
        /// Marked for translation into TranslatedHangupName.
        /// </summary>
        [Translatable(nameof(TranslatedHangupName))]
        public string HangupName { get => _hangupName; private set { SetField(ref _hangupName, value); } }
        /// <summary>
        /// UpdateDuration runs after SetField whether or not the value changed, so Duration always
        /// follows the stored Start.
        /// </summary>
        public DateTime Start { get => _start; private set { SetField(ref _start, value); UpdateDuration(); } }
        public string TranslatedDuration { get => _translatedDuration; private set { SetField(ref _translatedDuration, value); } }
        /// <summary>
        /// TranslatedDuration is rebuilt only when Duration really changes. It shows hours and
        /// minutes once reached, so 65 seconds shows as "1m 5s".
        /// </summary>
        public TimeSpan Duration { get => _duration; private set { if (SetField(ref _duration, value)) TranslatedDuration = TranslateDuration(value); } }

        public string CallerStr { get => _callerStr; private set { SetField(ref _callerStr, value); } }
        public string CalledStr { get => _calledStr; private set { SetField(ref _calledStr, value); } }
        /// <summary>
        /// Only a real change subscribes to the new contact's PropertyChanged, so that CallerStr
        /// keeps tracking that contact's ToString.
        /// </summary>
        public ContactViewModel Caller { get => _caller;
            private set {
                if (!SetField(ref _caller, value)) return;
                value.PropertyChanged += (sender, args) => CallerStr = sender.ToString();
                CallerStr = value?.ToString();
            } }
        /// <summary>
        /// Called follows the same rule as Caller: only a real change subscribes the new contact,
        /// which keeps CalledStr up to date.
        /// </summary>
        public ContactViewModel Called
        {
            get => _called; private set
            {
                if (!SetField(ref _called, value)) return;
                value.PropertyChanged += (sender,args)=> CalledStr = sender.ToString();
                CalledStr = value?.ToString();
            }
        }

        public bool СallDetailsSectionVisible { get => _callDetailsSectionVisible; private set { SetField(ref _callDetailsSectionVisible, value); } }
        public bool CanTransferBlind { get => _canTransferBlind; private set { SetField(ref _canTransferBlind, value); } }
        public bool CanTransferConsult { get => _canTransferConsult; private set { SetField(ref _canTransferConsult, value); } }
        public bool CanTransferCancel { get => _canTransferCancel; private set { SetField(ref _canTransferCancel, value); } }
        public bool CanTransferComplete { get => _canTransferComplete; private set { SetField(ref _canTransferComplete, value); } }
        public string Device { get => _device; private set { SetField(ref _device, value); } }

        /// <summary>
        /// This value has no backing field, so the CanHold and CanUnhold setters raise its change
        /// notification themselves.
        /// </summary>
        public bool CanHoldOrUnhold => CanHold || CanUnhold;
        public bool CanDeflect { get => _canDeflect; private set { SetField(ref _canDeflect, value); } }
        public bool CanHold { get => _canHold; private set { SetField(ref _canHold, value); OnPropertyChanged(nameof(CanHoldOrUnhold)); } }
        public bool CanMute { get => _canMute; private set { SetField(ref _canMute, value); } }
        public bool CanUnmute { get => _canUnmute; private set { SetField(ref _canUnmute, value); } }
        public bool CanConferenceStart { get => _canConferenceStart; set => SetField(ref _canConferenceStart, value); }
        public bool CanConference { get => _canConference; set => SetField(ref _canConference, value); }
        public bool CanSendDigits { get => _canSendDigits; set => SetField(ref _canSendDigits, value); }
        public bool CanUnhold { get => _canUnhold; private set { SetField(ref _canUnhold, value); OnPropertyChanged(nameof(CanHoldOrUnhold)); } }
        public bool CanHangup { get => _canHangup; private set { SetField(ref _canHangup, value); } }
        public bool CanAnswer { get => _canAnswer; private set { SetField(ref _canAnswer, value); } }
        public string TranslatedCallState { get => _translatedCallState; private set { SetField(ref _translatedCallState, value); } }


        /// <summary>
        /// A state change also notifies CallStateIcon, because the icon is computed from CallState.
        /// </summary>
        [Translatable(nameof(TranslatedCallState))]
        public CallState CallState
        {
            get => _callState;
            private set { if (SetField(ref _callState, value)) { OnPropertyChanged(nameof(CallStateIcon)); } }
        }

        public IXRIRIX.Common.Graphics.RawImage CallStateIcon => ImageService.Default.GetImageForNotification(CallState);
        [Translatable(nameof(TranslatedDirection), FormattedString = "{Direction}")]
        public CallDirection Direction { get => _direction; private set { SetField(ref _direction, value); } }







        /// <summary>
        /// Maps each endpoint's UniqueId to its configured name and falls back to the endpoint's
        /// own Name. For example, an endpoint configured as "Desk" and an unconfigured one named
        /// "Mobile" give "Desk / Mobile". A null MergedCall gives an empty string.
        /// </summary>
        private void UpdateEndpointName()
        {
            var cfg = _services.Session.GetConfigurationBlob();
            EndpointName = string.Join(" / ", MergedCall?.Endpoints.ToEnumerableWithNullCheck().Select(s => cfg.EndpointsNames.GetValueOrDefault(s.UniqueId, s.Name)) ?? Array.Empty<string>());
        }

        public string EndpointName { get => _endpointName; private set { SetField(ref _endpointName, value); } }
        public string TranslatedDirection { get => _translatedDirection; private set { SetField(ref _translatedDirection, value); } }
        public string Type { get => _type; private set { SetField(ref _type, value); } }
        public string Outcome { get => _outcome; private set { SetField(ref _outcome, value); } }

        /// <summary>
        /// Passed to every contact view model created here.
        /// </summary>
        private readonly ContactViewModel.IServices _services;
        private string _endpointName;
        private string _translatedDirection;
        private CallDirection _direction;
        private string _type;
        private string _outcome;
        /// <summary>
        /// Used until Update finds a custom Hangup name, and again whenever none is present.
        /// </summary>
        private const string DefaultHangupName = "Hangup";
        private Timer _timer;
        private string _acdGroupId;
        private string _startStr;
        private string _translatedHangupName;
        private string _hangupName;
        private DateTime _start;
        private string _translatedDuration;
        private TimeSpan _duration;
        private string _callerStr;
        private string _calledStr;
        private ContactViewModel _caller;
        private ContactViewModel _called;
        private bool _callDetailsSectionVisible;
        private bool _canTransferBlind;
        private bool _canTransferConsult;
        private bool _canTransferCancel;
        private bool _canTransferComplete;
        private string _device;
        private bool _canDeflect;
        private bool _canHold;
        private bool _canMute;
        private bool _canUnmute;
        private bool _canConferenceStart;
        private bool _canUnhold;
        private bool _canHangup;
        private bool _canAnswer;
        private string _translatedCallState;
        private CallState _callState;
        private ContactViewModel _remote;
        private ContactViewModel _local;
        private ContactViewModel _acdGroup;
        private bool _canConference;
        private bool _canSendDigits;
    }
}
