/*
 * Bridges the session, its device and call hubs and the CRM, peer, profile, notification and call
 * history managers to add-ins. The constructor subscribes to their change events, and each handler
 * turns the change into an EventModel passed through OnEvent, which raises the single Event with
 * no recipient. HandleNewClient is the one path that raises Event for a given recipient, sending
 * an initial snapshot of calls and version. Public members mostly read state or forward requests
 * to the managers. The one shared mutable state is the live call snapshot kept by the merged-calls
 * handler and the map of sounds started by PlaySound and ended by StopSound.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Device.ProfileSettings;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;

namespace IXRIRIX.AddinHost
{
    /// <summary>
    /// Holds the request for ShowView: View picks the screen and is fixed at construction, while
    /// CustomTitle and AddressBookQuery are optional extras that only some views use.
    /// </summary>
    public class ShowViewParams
    {
        public ShowViewParams(string view)
        {
            View = view;
        }

        public string CustomTitle { get; set; }
        public string AddressBookQuery { get; set; }
        public string View { get; }
    }
    
    public class DefaultAddinHost : IAddinHost
    {
        private readonly UcSession _session;
        private readonly ICrmAddinManager _crmAddinManager;
        private readonly IDeviceHubManager _deviceHubManager;
        private readonly IMergedCallHubManager _mergedCallHubManager;
        private readonly IPeerHubManager _peerHubManager;
        private readonly INotificationManager _notificationManager;
        private readonly IProfileSettingsManager _profileSettingsManager;
        private readonly ICallHistoryManager _callHistoryManager;
        /// <summary>
        /// Last call list sent to add-ins, starting empty so the first comparison finds no ended
        /// calls; it is replaced as a whole, never edited in place.
        /// </summary>
        private MergedCallModel[] _liveCalls = new MergedCallModel[0];
        private readonly IApplication _app;
        private readonly IEventBusService _eventBusService;
        private readonly AudioAdapter _audioAdapter;
        private readonly VirtualAddinHostDevice _virtualDevice;
        /// <summary>
        /// Sounds started by PlaySound, keyed by the id returned to the caller; an entry stays here
        /// until StopSound is called with that id.
        /// </summary>
        private readonly ConcurrentDictionary<string, ISound> _playingSounds = new ConcurrentDictionary<string, ISound>();

        public DefaultAddinHost(UcSession session, ICrmAddinManager crmAddinManager, IDeviceHubManager deviceHubManager, IMergedCallHubManager mergedCallHubManager,
            IPeerHubManager peerHubManager, INotificationManager notificationManager, IProfileSettingsManager profileSettingsManager, ICallHistoryManager callHistoryManager,
            IApplication app, IEventBusService eventBusService)
        {
            _session = session;
            _audioAdapter = new AudioAdapter();

            // Every subscription below feeds one handler that forwards the change to add-ins
            // through OnEvent, so handlers must be attached before any of these sources can fire.
            session.DeviceHub.TelephonyFeature().HookStateChanged += OnHookStateChanged;
            session.DeviceHub.TelephonyFeature().DndChanged += OnDndChanged;
            session.DeviceHub.OwnerContactExtChanged += DeviceHubOnOwnerExtContactChanged;
            session.DeviceHub.OwnerContactIntChanged += DeviceHubOnOwnerIntContactChanged;
            session.ConfigurationUpdated += SessionOnConfigurationUpdated;

            _crmAddinManager = crmAddinManager;
            _crmAddinManager.LoadedAddinsChanged += CrmAddinManagerOnLoadedAddinsChanged;
            _crmAddinManager.CallInfoFetched += CrmAddinManagerOnCallInfoFetched;

            _deviceHubManager = deviceHubManager;
            _deviceHubManager.DevicesLoaded += DeviceHubManagerOnDevicesLoaded;

            _mergedCallHubManager = mergedCallHubManager;
            _peerHubManager = peerHubManager;
            _notificationManager = notificationManager;
            _profileSettingsManager = profileSettingsManager;
            _callHistoryManager = callHistoryManager;

            _app = app;

            _callHistoryManager.CallHistoryChanged += CallHistoryManagerOnCallHistoryChanged;

            _peerHubManager.AvailabilityChanged += PeerHubManagerOnAvailabilityChanged;

            _eventBusService = eventBusService;

            _eventBusService.EventPosted += EventBusServiceOnEventPosted;

            session.MergedCallHub.MergedCallsChanged += MergedCallHubOnMergedCallsChanged;

            _virtualDevice = new VirtualAddinHostDevice();

            // The virtual device is loaded on the thread pool and the task is not awaited, so the
            // constructor can return before the device has been added to the hub.
            Task.Run(async () =>
            {
                await _virtualDevice.Load(new DeviceLoadInfo
                {
                    Id = "VirtuallAddinHostDevice",
                    DeviceName = "Virtual Addin Host Device"
                });
                _session.DeviceHub.AddDevice(_virtualDevice);
            });
        }

        private void CrmAddinManagerOnCallInfoFetched(object sender, FetchCrmInfoEventArgs e)
        {
            OnEvent(new CrmLookupEventModel(e.Call, e.Result, e.Number));
        }

        /// <summary>
        /// Only three bus message types are forwarded; any other message is ignored. A quit message
        /// yields the same Unload event that Unload raises.
        /// </summary>
        private void EventBusServiceOnEventPosted(object sender, EventPostedEventArgs e)
        {
            if (e.Message is CustomCallActionEventBusMessage customCallActionEventBusMessage)
            {
                OnEvent(new CustomCallActionEventModel(customCallActionEventBusMessage.CustomCallAction));
            }
            else if (e.Message is QuitEventBusMessage)
            {
                OnEvent(new EventModel(EventType.Unload));
            }
            else if (e.Message is RestartRequiredEventBusMessage restartRequiredEventBusMessage)
            {
                OnEvent(new RestartRequiredEventModel(new RestartRequiredEventModel.RestartRequiredPayload()
                {
                    Reason = restartRequiredEventBusMessage.Reason
                }));
            }
        }

        private void OnDndChanged(object sender, DndChangedEventArgs e)
        {
            OnEvent(new DndChangedEventModel(e.NewDnd));
        }

        private void SessionOnConfigurationUpdated(object sender, System.EventArgs e)
        {
            OnEvent(new EventModel(EventType.ConfigurationChanged));
        }

        private void DeviceHubManagerOnDevicesLoaded(object sender, System.EventArgs e)
        {
            OnEvent(new EventModel(EventType.DeviceConfigurationChanged));
        }

        private void CrmAddinManagerOnLoadedAddinsChanged(object sender, System.EventArgs e)
        {
            OnEvent(new EventModel(EventType.CrmConfigurationChanged));
        }

        /// <summary>
        /// The event carries the manager's full history and missed calls as they are when the
        /// handler runs, not a diff.
        /// </summary>
        private void CallHistoryManagerOnCallHistoryChanged(object sender, System.EventArgs e)
        {
            OnEvent(new CallHistoryChangedEventModel(_callHistoryManager.CallHistory, _callHistoryManager.MissedCalls));
        }

        private void DeviceHubOnOwnerIntContactChanged(object sender, ContactChangedEventArgs e)
        {
            OnEvent(new OwnerContactChangedEventModel(EventType.OwnerContactIntChanged, ContactModel.FromContact(e.Contact)));
        }

        private void DeviceHubOnOwnerExtContactChanged(object sender, ContactChangedEventArgs e)
        {
            OnEvent(new OwnerContactChangedEventModel(EventType.OwnerContactExtChanged, ContactModel.FromContact(e.Contact)));
        }

        private void PeerHubManagerOnAvailabilityChanged(object sender, System.EventArgs e)
        {
            OnEvent(new AvailabilityChangedEventModel()
            {
                Payload = _peerHubManager.Availability
            });
        }

        private void OnHookStateChanged(object sender, HookStateChangedEventArgs e)
        {
            OnEvent(new HookStateChangedEventModel(e.NewState));
        }

        void MergedCallHubOnMergedCallsChanged(object sender, System.EventArgs e)
        {
            // The sender is expected to be a MergedCallHub; this handler is attached only to the
            // session's merged call hub.
            var hub = sender.Cast<MergedCallHub>();
            // A call that has ended is handed on completed (as the CRM manager gets it) in its Disconnected state, the
            // one end add-ins report from; one that left the hub without it is first handed on once more, completed,
            // then the calls without it.
            var calls = hub.MergedCalls.Select(s => s.CallState == CallState.Disconnected ? s.ToCompleted() : s).ToArray();
            // Exchange stores the new list and returns the previous one in one step, so each list
            // is compared against the snapshot it replaced. Example: previous [A, B], new [A], B
            // not completed, gives ended [B completed], then two events: [A, B completed] and [A].
            var ended = System.Threading.Interlocked.Exchange(ref _liveCalls, calls).Where(w => !w.Completed && calls.All(a => a.Id != w.Id)).Select(s => s.ToCompleted()).ToArray();
            // With nothing ended a single event carries the current list; otherwise the list with
            // the ended calls goes first so add-ins see the completed state before the call
            // disappears.
            foreach (var list in ended.Any() ? new[] { calls.Concat(ended).ToArray(), calls } : new[] { calls })
                OnEvent(new CallsChangedEventModel()
                {
                    Payload = new CallsChangedEventModel.CallsChangedModel()
                    {
                        Calls = list
                    }
                });
        }

        private DeviceHub DeviceHub => _session.DeviceHub;
        private MergedCallHub CallHub => _session.MergedCallHub;
        private ITelephonyFeature TelephonyFeature => DeviceHub.TelephonyFeature();
        public void RemoveDevice(IDevice device)
        {
            DeviceHub.RemoveDevice(device);
        }

        public void AddDevice(IDevice device)
        {
            DeviceHub.AddDevice(device);
        }

        /// <summary>
        /// The view name is matched without regard to case; a null name becomes empty and, like any
        /// unknown name, throws NotSupportedException. Navigation is posted on the event bus, so
        /// the returned task is already complete and does not wait for the view to open.
        /// </summary>
        public Task ShowView(ShowViewParams p)
        {
            string navParam;
            StateObject so = null;
            switch (p.View.ToStringEmptyIfNull().ToLower())
            {
                case "configuration":
                    navParam = "ViewRole.Configuration";
                    break;
                case "addressbook":
                    navParam = "ViewRole.AddressBook";
                    // The query is passed as navigation state only for the address book, and only
                    // when it is not empty; other views ignore AddressBookQuery.
                    if (!string.IsNullOrEmpty(p.AddressBookQuery))
                        so = StateObject.New().Add("#Query", p.AddressBookQuery);
                    
                    break;
                case "callhistory":
                    navParam = "ViewRole.CallHistory";
                    break;
                default:
                    throw new NotSupportedException(p.View);
            }

            _eventBusService.Post(new NavigateEventBusMessage(navParam)
            {
                State = so,
                CustomTitle = p.CustomTitle
            });

            return Task.CompletedTask;

        }

        public MergedCallModel[] Calls => CallHub.MergedCalls;

        /// <summary>
        /// Copied to a new array on each read, so callers cannot change the manager's list through
        /// it.
        /// </summary>
        public CrmAddinModel[] CrmAddins => _crmAddinManager.LoadedAddins.ToArray();

        #region GetRecordTypes
        public Task<CrmAddressBookRecordTypeModel[]> GetRecordTypesForAddin(CrmAddinModel addin)
        {
            return Task.FromResult(_crmAddinManager.GetRecordTypesForAddin(addin));
        }
        #endregion

        #region Profile Settings
        public Task<ProfileSettingModel> FetchProfileSetting<T>() where T : IProfileSetting
        {
            return _profileSettingsManager.FetchSetting(typeof(T));
        }
        #endregion

        #region Search
        /// <summary>
        /// Results arrive through the callback and are gathered in a thread-safe bag; the array
        /// returned holds whatever was collected when Search completed, in no guaranteed order.
        /// </summary>
        public async Task<CrmAddinSearchResultModel[]> SearchCrm(SearchParametersModel p, string addinId = null)
        {
            var bag = new ConcurrentBag<CrmAddinSearchResultModel>();
            await _crmAddinManager.Search(p, addinId, searchResult => bag.Add(searchResult));
            return bag.ToArray();
        }

        public Task<PeerHubPeerModel[]> SearchPeers(SearchParametersModel p)
        {
            return _peerHubManager.SearchPeers(p);
        }
        #endregion

        #region Contacts
        public ContactModel OwnerContactExt => ContactModel.FromContact(DeviceHub.OwnerContactExt);

        /// <summary>
        /// Built anew from the user profile on each read; the internal number serves as the
        /// contact's key, dial string and displayed number alike.
        /// </summary>
        public ContactModel OwnerContactInt
        {
            get
            {
                var val = _session.UserProfile;
                return new ContactModel(val.InternalTel)
                {
                    Department = val.Department,
                    DialString = val.InternalTel,
                    DisplayTel = val.InternalTel,
                    DisplayName = val.Name,
                    Email = val.Email,
                    Type = ContactModel.ContactType.Internal
                };
            }
        }
        #endregion

        #region Status
        public bool IsReady => _session.IsLoggedIn;
        public ConfigurationBlob Configuration => _session.GetConfigurationBlob();
        public UserProfile UserProfile => _session.UserProfile;
        public LoginCredentials LoginCredentials => _session.Credentials;
        /// <summary>
        /// Reads and writes go straight to the session's telephony feature; this class keeps no
        /// copy.
        /// </summary>
        public HookState HookState
        {
            get => TelephonyFeature.HookState;
            set => TelephonyFeature.HookState = value;
        }
        public bool IsDnd => TelephonyFeature.IsDnd;
        public DeviceModel[] Devices => _deviceHubManager.AllLoadedDevices;
        #endregion

        #region Availability
        public AvailabilityPair Availability => _peerHubManager.Availability;
        public Availability[] SupportedAvailabilities => _peerHubManager.SupportedAvailabilities;
        #endregion

        #region Call history
        public CallHistoryItemModel[] MissedCalls => _callHistoryManager.MissedCalls;
        #endregion

        #region Call actions
        public DeviceModel[] TelephonyDevices => _deviceHubManager.AllLoadedTelephonyDevices;

        /// <summary>
        /// Takes the first telephony call whose state is in the hangup set; with no such call it
        /// does nothing and returns a completed task.
        /// </summary>
        public Task HangupFirstCall()
        {
            var call = DeviceHub.TelephonyFeature().Calls.FirstOrDefault(w => _hangupCallStates.Contains(w.CallState));
            return call == null ? Task.CompletedTask : call.Hangup();
        }

        /// <summary>
        /// Only a ringing call addressed to the preferred dialing endpoint's line qualifies, and it
        /// is answered on that same endpoint.
        /// </summary>
        public Task AnswerRingingCall()
        {
            var call = DeviceHub.TelephonyFeature().Calls.FirstOrDefault(w => w.CallState == CallState.Ringing &&
                                                                              w.AorsOrDefault.Contains(
                                                                                  DeviceHub
                                                                                      .PreferredDialingEndpointOrDefault
                                                                                      .LineId));
            return call == null ? Task.CompletedTask : call.Answer(DeviceHub.PreferredDialingEndpointOrDefault);
        }

        /// <summary>
        /// Uses the first connected call of the telephony feature, unlike DoCallAction, which goes
        /// through the merged call hub manager.
        /// </summary>
        public Task RecordSuspend()
        {
            var call = DeviceHub.TelephonyFeature().Calls.FirstOrDefault(w => w.CallState == CallState.Connected);
            return call == null ? Task.CompletedTask : call.RecordSuspend();
        }

        public Task RecordResume()
        {
            var call = DeviceHub.TelephonyFeature().Calls.FirstOrDefault(w => w.CallState == CallState.Connected);
            return call == null ? Task.CompletedTask : call.RecordResume();
        }

        public Task ComposeCall(string text)
        {
            _notificationManager.ComposeCall(text);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns null unless the text yields exactly one number: none or two both give null. The
        /// single number is built against the device hub's area.
        /// </summary>
        public PhoneNumber ParseNumber(string text)
        {
            var nums = PreparedNumber.ParseSimpleText(text).ToArray();
            if (nums.Length != 1)
                return null;
            var num = nums.First();
            return AreaProvider.Default.CreateNumber(num.DialString, DeviceHub.Area);

        }

        /// <summary>
        /// Call states in which HangupFirstCall will end a call; the set also admits None.
        /// </summary>
        private static readonly HashSet<CallState> _hangupCallStates = new HashSet<CallState>
        {
            CallState.Connected,
            CallState.Ringing,
            CallState.Ringback,
            CallState.None,
            CallState.Dialing,
            CallState.Held,
            CallState.Connected
        };

        /// <summary>
        /// Returns the availability held before the change, even when the change fails; a failure
        /// is only logged, so callers cannot tell success from the return value.
        /// </summary>
        public async Task<Availability> ChangeAvailability(Availability availability)
        {
            var currentAvailability = _peerHubManager.Availability;
            try
            {
                await _peerHubManager.SetMyAvailability(new AvailabilityPair(availability));
            }
            catch (Exception ex)
            {
                Logger.Exception(ex,@"ChangeAvailability");
            }
            return currentAvailability.Availability;
        }

        /// <summary>
        /// Text that does not parse as a number throws InvalidOperationException.
        /// </summary>
        public Task<MergedCallModel> MakeCall(string destination, bool emitOnly = false)
        {
            if (PreparedNumber.TryParseSimpleText(destination, out var preparedNumber))
            {
                // When only emitting, or when the hub cannot place calls, no call is made: an
                // event carries the request to add-ins and a model built from the parsed number is
                // returned in place of a live call.
                if (emitOnly || !_mergedCallHubManager.MergedCallHub.CanMakeCall)
                {
                    var req = new MakeCallRequestModel(preparedNumber.DialString);
                    OnEvent(new MakeCallRequestEventModel(req));
                    return Task.FromResult(new MergedCallModel(preparedNumber));
                }
                return _mergedCallHubManager.MakeCall(preparedNumber);
            }
            throw new InvalidOperationException($"Bad phone number: {destination}");
        }

        public Task Pickup(string destination)
        {
            return _mergedCallHubManager.PickupCall(destination);
        }

        /// <summary>
        /// With emitOnly the action is only announced to add-ins as an event and nothing is done to
        /// any call.
        /// </summary>
        public Task DoCallAction(CallAction action, string callId, string destination = null, string consultCallId = null, bool emitOnly = false)
        {
            Logger.Trace($@"{$"{nameof(action)}={action}"}, {"callId=" + callId}, {"destination=" + destination}, {"consultCallId=" + consultCallId}, " +
                         $@"{$"{nameof(emitOnly)}={emitOnly}"}");
            
            if (emitOnly)
            {
                OnEvent(new CallActionEventModel(action, callId, destination, consultCallId));
                return Task.CompletedTask;
            }

            MergedCallModel mergedCall = null;
            // Record suspend and resume are the only actions allowed without a call id; they act
            // on the hub's connected call.
            if (string.IsNullOrEmpty(callId) && (action == CallAction.RecordSuspend || action == CallAction.RecordResume))
            {
                mergedCall = CallHub.ConnectedCall;
            }

            else if (!string.IsNullOrEmpty(callId))
            {
                // The id is tried as a unique id first and then as a plain call id.
                mergedCall = CallHub.GetCallByUniqueId(callId) ?? CallHub.GetCallById(callId);
            }

            // A call that cannot be found is skipped silently with a completed task rather than an
            // error.
            if (mergedCall == null)
            {
                return Task.CompletedTask;
            }

            switch (action)
            {
                case CallAction.Answer:
                    return _mergedCallHubManager.Answer(mergedCall);
                case CallAction.Hangup:
                    return _mergedCallHubManager.Hangup(mergedCall);
                case CallAction.Hold:
                    return _mergedCallHubManager.Hold(mergedCall);
                case CallAction.Unhold:
                    return _mergedCallHubManager.Unhold(mergedCall);
                case CallAction.Deflect:
                    return _mergedCallHubManager.Deflect(mergedCall, destination);
                case CallAction.TransferBlind:
                    return _mergedCallHubManager.TransferBlind(mergedCall, destination);
                case CallAction.TransferConsult:
                    return _mergedCallHubManager.TransferConsult(mergedCall, destination);
                case CallAction.TransferToVoiceMail:
                    return _mergedCallHubManager.TransferVm(mergedCall, destination);
                case CallAction.SendDigits:
                    return _mergedCallHubManager.SendDigits(mergedCall, destination);
                case CallAction.TransferCancel:
                    return _mergedCallHubManager.TransferCancel(mergedCall);
                case CallAction.TransferComplete:
                    return _mergedCallHubManager.TransferComplete(mergedCall);
                case CallAction.Conference:
                    return _mergedCallHubManager.Conference(mergedCall);
                case CallAction.Mute:
                    return _mergedCallHubManager.Mute(mergedCall);
                case CallAction.Unmute:
                    return _mergedCallHubManager.Unmute(mergedCall);
                case CallAction.RecordSuspend:
                    return _mergedCallHubManager.RecordSuspend(mergedCall);
                case CallAction.RecordResume:
                    return _mergedCallHubManager.RecordResume(mergedCall);
                // Any action not listed throws NotImplementedException.
                default:
                    throw new NotImplementedException(action.ToString());
            }
        }
        #endregion

        #region Misc
        public Task<VersionModel> GetVersion()
        {
            return Task.FromResult(Version);
        }

        /// <summary>
        /// Built fresh on each read from the branding's product name, the environment version and
        /// the session's licences.
        /// </summary>
        private VersionModel Version
        {
            get
            {
                string productName = Branding.Current.GetString(@"ProductNameString");
                return new VersionModel()
                {
                    ProductName = productName,
                    ProductVersion = UcEnvironment.Version.ToString(),
                    Licenses = _session.Licences
                };
            }
        }

        public event EventHandler<AddinHostEventEventArgs> Event;

        /// <summary>
        /// Actions of kind ApplicationToPerform are posted to the application over the event bus
        /// and return null; all others run through the CRM manager and return its record.
        /// </summary>
        public async Task<CrmAddressBookRecordModel> DoCrmAction(string actionUniqueId, ICallSourceModel callSourceModel = null)
        {
            var action = await _crmAddinManager.DecodeActionUniqueId(actionUniqueId);

            CrmAddressBookRecordModel result = null;

            if (action.SpecialKind == AddinActionKind.ApplicationToPerform)
            {
                _eventBusService.Post(new CrmActionEventBusMessage(action, callSourceModel));
            }
            else
            {
                result = await _crmAddinManager.DoAction(action, callSourceModel, true);
            }

            return result;
        }

        /// <summary>
        /// The snapshot is raised for this recipient only, unlike OnEvent, which leaves the
        /// recipient null.
        /// </summary>
        public void HandleNewClient(string recipientId)
        {
            Event?.Raise(this, new AddinHostEventEventArgs(new InitialEventModel
            {
                Payload = new InitialEventModel.PayloadModel
                {
                    Calls = _session.MergedCallHub.MergedCalls,
                    Version = Version
                }
            }, recipientId));
        }

        public void RunProgram(string program, string args)
        {
            Process.Start(program, args);
        }

        /// <summary>
        /// Each sound gets a new GUID id and is stored before playing, so StopSound can find it by
        /// that id.
        /// </summary>
        public string PlaySound(string fileName)
        {
            var id = Guid.NewGuid().ToString();
            var sound = _audioAdapter.LoadSound(AudioDeviceType.Telephony, RawSound.FromFile(fileName));
            _playingSounds[id] = sound;
            sound.Play(false);
            return id;
        }

        /// <summary>
        /// TryRemove both finds and forgets the sound, so a second stop or an unknown id does
        /// nothing.
        /// </summary>
        public void StopSound(string id)
        {
            if (_playingSounds.TryRemove(id, out var sound))
            {
                sound.Stop();
            }
        }

        public Task PushProfileSetting(ProfileSettingModel s)
        {
            return _profileSettingsManager.PushSetting(s);
        }

        /// <summary>
        /// Add-ins get the Unload event before logout; the application is ended in finally, so it
        /// ends even if logout throws.
        /// </summary>
        public async Task Unload()
        {
            try
            {
                OnEvent(new EventModel(EventType.Unload));
                if (_session.IsLoggedIn)
                {
                    await _session.Logout(true);
                }
            }
            finally
            {
                _app.End();
            }
        }
        #endregion

        public bool CheckFeature(ControlledFeature f)
        {
            return _session.CheckFeature(f);
        }

        public Task RegisterApiAddress(string apiAddress)
        {
            OnEvent(new RegisterApiAddressEventModel(apiAddress));

            return Task.CompletedTask;
        }

        public DeviceLoadInfo[] AvailableDevices => _deviceHubManager.AvailableDevices;

        /// <summary>
        /// Returns null when the record type id cannot be decoded; otherwise returns a new empty
        /// record of that type from its add-in.
        /// </summary>
        public async Task<CrmAddressBookRecordModel> CreateNewRecord(string recordTypeUniqueId)
        {
            var recordType = await _crmAddinManager.DecodeRecordTypeUniqueId(recordTypeUniqueId);
            if (recordType == null)
            {
                return null;
            }
            return _crmAddinManager.CreateEmptyRecord(recordType.Addin, recordType.RecordTypeId);
        }

        /// <summary>
        /// Returns null when the record id cannot be decoded, without touching any field.
        /// </summary>
        public async Task<CrmAddressBookRecordModel> SaveRecord(string recordUniqueId, IEnumerable<KeyValuePair<FieldWellKnownName, object>> fields)
        {
            var model = await _crmAddinManager.DecodeRecordUniqueId(recordUniqueId);
            if (model == null)
            {
                return null;
            }

            // Values with the same well-known name fill that name's fields in order; surplus
            // values or fields are left alone. Example: two phone values and three phone fields
            // set only the first two fields.
            foreach (var f in fields.GroupBy(f => f.Key))
            {
                var values = f.Select(s => s.Value).ToArray();
                var viewFields = model.Fields.Where(w => w.WellKnownName == f.Key).ToArray();
                for (var i = 0; i < Math.Min(values.Length, viewFields.Length); i++)
                {
                    viewFields[i].Value = values[i];
                }
            }
            return await _crmAddinManager.SaveRecord(model);
        }

        /// <summary>
        /// The null-conditional call makes raising with no subscribers a no-op.
        /// </summary>
        private void OnEvent(EventModel em)
        {
            Event?.Raise(this, new AddinHostEventEventArgs(em));
        }

        public void UpdateCustomCallAction(CustomCallActionModel action)
        {
            _mergedCallHubManager.UpdateCustomCallAction(action);
        }

        public CustomCallActionModel[] GetCustomCallActions()
        {
            return _mergedCallHubManager.GetCustomCallActions();
        }

        public void RemoveCustomCallAction(string actionId)
        {
            _mergedCallHubManager.RemoveCustomCallAction(actionId);
        }
    }
}
