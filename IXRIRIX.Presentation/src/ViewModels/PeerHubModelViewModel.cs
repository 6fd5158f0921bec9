#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.Extensions;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Services;

#endregion

namespace IXRIRIX.Presentation.ViewModels
{
    /// <summary>
    ///     PeerHubModelViewModel is a view model that abstracts a peer in the UC hub model.
    ///     It can contain the state of either a local peer, a local favorite peer or a remote peer.
    ///     The object may be in an inconsistent state when an update to peer presence happens.
    ///     At hook state transitions, UpdateFromPeerHubManager must be triggered, because there potentially
    ///     are changes in the state of the local peer and the item it is a favorite of.
    ///     As ViewModel instances are cached in PeersViewModel, this class should only track changes in the model (PeerHubModel)
    ///     and the connection state which is a platform/communication services notion,
    ///     not a presentation notion.
    ///     Changes in any other state have no effect on this object.
    ///     This class contains plain, simple properties for all items that could be shown in a list.
    ///     The main reason is to simplify searching and filtering.
    ///     Some items could be constructed lazily, on the other hand, on a 1000-item list composed of these objects
    ///     the memory impact by precalculation of the items should be minimal.
    /// </summary>
    public class PeerHubModelViewModel : TranslatableViewModel, IGlobalTimerHandler,
        ViewModelWithLifecycle.IOwner
    {
        public interface IServices : ContactViewModel.IServices, CrmAddinActionViewModel.IServices,
            AddressBookRecordTypeViewModel.IServices, CrmRelatedDataRecordViewModel.IServices,
            SearchAddressBookRecordViewModel.IServices
        {
            /// <summary>
            ///     Gets the agent manager that manages the agent state of the local peer.
            /// </summary>
            IAgentManager? AgentManager { get; }

            /// <summary>
            ///     Gets an availability image profile provider for instantiating availability images.
            /// </summary>
            Misc.IAvailabilityImageProfileProvider? AvailabilityImageProfileProvider { get; }
        }

        private readonly IServices? _services;

        private const string NoAcdStatus = "(No ACD Status)";
        private const string NoDepartment = "(No Department)";
        private const string NoCallCenter = "(No Call Center)";
        private const string NoGroup = "(No Group)";
        private const string NoLocation = "(No Location)";
        private const string Contacts = "(Contacts)";
        private const string NoneAvailabilityDescr = "Loading...";
        private const string Line2Offhook = "In a call";
        private const string Line2Held = "Held call";
        private const string Favorites = "Favorites";
        private const string Line2Ringing = "Ringing call";

        #region Initializing a ViewModel

        /// <summary>
        /// The inverse of CreateId; it expects an id with all three keys present, since each one is
        /// cast directly.
        /// </summary>
        public static void ParseId(string id,
            out string peerId,
            out bool isFavourite,
            out bool isAlwaysMonitor,
            out string ccId)
        {
            var so = StateObject.Load(id, addNew: false);
            peerId = so.Id;
            isFavourite = (bool) so["IsFavourite"];
            isAlwaysMonitor = (bool) so["IsAlwaysMonitor"];
            ccId = (string) so["CC"];
        }

        /// <summary>
        /// Packs the peer id, the favourite flags and the call-centre id into one string. The same
        /// peer shown as a favourite, as always monitored or in a different call centre therefore
        /// gets a distinct Id and a distinct cached instance.
        /// </summary>
        public static string CreateId(string peerId, bool isFavourite, bool isAlwaysMonitor, string ccId)
        {
            var so = StateObject.New(peerId);
            so.Add("IsFavourite", isFavourite);
            so.Add("IsAlwaysMonitor", isAlwaysMonitor);
            so.Add("CC", ccId);
            return so.Save(serializeJson: false);
        }

        public PeerHubModelViewModel(PeerHubPeerModel peer,
            bool isFavourite, bool isAlwaysMonitor, string ccId,
            IServices services)
        {
            HasAvailability = services.PeerHubManager.HasAvailability();
            _services = services;
            Id = CreateId(peer.Id, isFavourite, isAlwaysMonitor, ccId);
            IsFavourite = isFavourite;
            IsAlwaysMonitor = isAlwaysMonitor;

            // hack to work around the inherent change tracker (does not work properly for non-default contructors)
            UpdateFromPeer(peer);

            // Both ids are cut to the part before the email separator before they are compared, so
            // the same user matches whether or not a domain is present. The comparison ignores
            // case.
            var meUri = _services.Session.UserProfile.UserId;

            if (!meUri.IsNullOrEmpty() && meUri.IsEmailString())
                meUri.SplitEmailString(out meUri, out var _);

            var uri = peer.Id;

            if (uri.IsEmailString())
            {
                uri.SplitEmailString(out uri, out var _);
            }

            IsMe = meUri?.Equals(uri, StringComparison.OrdinalIgnoreCase) == true;

            if (IsMe)
            {
                CanMakeCall = false;
                CanIm = false;
            }
            else
            {
                CanMakeCall = !string.IsNullOrEmpty(DialString);
                CanIm = !string.IsNullOrEmpty(peer.ImAddress);

                if (CanIm)
                {
                    this.TeamsUrl = "msteams:/l/chat/0/0?users=" + this.ImAddress;

                    this.WebexUrl = $"webexteams://im?email={ImAddress}";
                }
            }

            // A peer starts in the "loading" state (None) when availability is supported; NotUsed
            // gives an empty description.
            Availability = HasAvailability ? Availability.None : Availability.NotUsed;

            UpdateAvailabilityOrAbsenceText();

            UpdateGrouping();

            UpdateIntegrations();
        }

        public void UpdateFromPeer(PeerHubPeerModel peer)
        {
            Tel = peer.Contact?.DisplayTel ?? string.Empty;
            Ddi = peer.Contact?.Ddi ?? string.Empty;
            Mobile = peer.Contact?.Mobile ?? string.Empty;
            var name = peer.Contact?.DisplayName ?? string.Empty;
            Line1 = name;
            Name = name;
            Department = peer.Contact?.Department ?? string.Empty;
            GroupId = peer.Contact?.GroupId;
            Location = peer.Contact?.Location ?? string.Empty;
            Initials = peer.Contact?.DisplayName.ExtractInitials();
            Email = peer.Contact?.Email;
            ImAddress = peer.ImAddress;
            Peer = peer;
        }

        #endregion

        #region UI Logic Properties

        private bool _isSignedOutOrNotJoined;

        public bool IsSignedOutOrNotJoined
        {
            get => _isSignedOutOrNotJoined;
            set => SetField(ref _isSignedOutOrNotJoined, value);
        }

        /// <summary>
        ///     Gets a value indicating if this peer has a modifiable availability.
        ///     This property is an infrastructure state and is configured once at construction.
        /// </summary>
        public bool HasAvailability { get; }

        private bool _isInFavourites;

        /// <summary>
        ///     Gets or sets a value indicating if the peer is part of the favourites.
        /// </summary>
        public bool IsInFavourites
        {
            get => _isInFavourites;
            set => SetField(ref _isInFavourites, value);
        }

        private bool _isInAlwaysMonitoredList;

        /// <summary>
        ///     Gets a value indicating if the peer is part of the per-peer flag in the settings
        ///     that controls if this peer should be always monitored
        /// </summary>
        public bool IsInAlwaysMonitoredList
        {
            get => _isInAlwaysMonitoredList;
            set => SetField(ref _isInAlwaysMonitoredList, value);
        }

        /// <summary>
        ///     Configures the Teams and Webex integration features
        /// </summary>
        private void UpdateIntegrations()
        {
            var cfg = _services.Session.GetConfigurationBlob();
            var isTeamsInstalled = Platform.Current.IsTeamsInstalled;

            // An integration is enabled only when the client is installed and its configuration
            // flag is true. A missing or unparsable flag counts as false.
            if (isTeamsInstalled)
                isTeamsInstalled = cfg.Items.GetValueOrDefault("ConfigurationItems.TeamsIntegrationEnabled", null)
                    .ToSafe(false);

            IsTeamsEnabled = isTeamsInstalled;

            var isWebexInstalled = Platform.Current.IsWebexInstalled;

            if (isWebexInstalled)
                isWebexInstalled = cfg.Items.GetValueOrDefault("ConfigurationItems.WebexIntegrationEnabled", null)
                    .ToSafe(false);

            IsWebexEnabled = isWebexInstalled;
        }

        /// <summary>
        ///     Gets a value indicating if this peer is the same as the local user.
        /// </summary>
        public bool IsMe { get; }

        private bool _isWebexEnabled;

        public bool IsWebexEnabled
        {
            get => _isWebexEnabled;
            set => SetField(ref _isWebexEnabled, value);
        }

        private bool _isTeamsEnabled;

        public bool IsTeamsEnabled
        {
            get => _isTeamsEnabled;
            set => SetField(ref _isTeamsEnabled, value);
        }

        public string? TeamsUrl { get; }

        public IList<PeerInfoViewModel> CreateInfos()
        {
            return new List<PeerInfoViewModel>
            {
               new PeerInfoViewModel(this, nameof(Name)) { Category = "Name" },
               new PeerInfoViewModel(this, nameof(DialString))
               {
                   Category = "Phone", Action = PeerInfoViewModel.PeerAction.Dial, ActionIconName = "ActionDialImage"
               },
               new PeerInfoViewModel(this, nameof(Mobile))
               {
                   Category = "Mobile", Action = PeerInfoViewModel.PeerAction.DialNoPrefix, ActionIconName = "ActionDialImage"
               },
               new PeerInfoViewModel(this, nameof(Ddi))
               {
                   Category = "Ddi", Action = PeerInfoViewModel.PeerAction.DialNoPrefix, ActionIconName = "ActionDialImage"
               },
               new PeerInfoViewModel(this, nameof(Department)) { Category = "Department" },
               new PeerInfoViewModel(this, nameof(Email))
               {
                   Category = "Email", Action = PeerInfoViewModel.PeerAction.Email, ActionIconName = "ActionEmailImage"
               },
               new PeerInfoViewModel(this, nameof(ImAddress)) { Category = "IM Address" }
            };
        }

        #endregion

        #region Data View Properties

        private string? _imAddress;

        public string? ImAddress
        {
            get => _imAddress;
            set => SetField(ref _imAddress, value);
        }

        public override string ToString()
        {
            return $"{DialString} {Name} {Department}";
        }

        #endregion

        #region View Model Lifecycle

        protected override void InnerActivate()
        {
            base.InnerActivate();

            _services.Session.ConfigurationUpdated += SessionOnConfigurationUpdated;
        }

        private void SessionOnConfigurationUpdated(object sender, System.EventArgs e)
        {
            // Configuration events may arrive off the UI thread; the update is marshalled so the
            // property changes run on the UI context.
            UiContext.Execute(UpdateIntegrations);
        }

        protected override void InnerDeactivate()
        {
            base.InnerDeactivate();

            _services.Session.ConfigurationUpdated -= SessionOnConfigurationUpdated;

            OtherParty?.Deactivate(this);

            // Removes timer subscriptions so a deactivated item stops receiving flash ticks even
            // while it is still ringing.
            GlobalTimerService.Default.UnsubscribeAll(this);
        }

        #endregion

        #region User Operations

        /// <summary>
        ///     Gets a value indicating if the peer supports instant messaging with the local user.
        /// </summary>
        public bool CanIm { get; }

        /// <summary>
        ///     Gets a value indicating if the peer supports making a call to it.
        /// </summary>
        public bool CanMakeCall { get; }
        #endregion

        #region Updating from the source model

        /// <summary>
        /// Pulls the latest presence info and profile from the manager. A null result from the
        /// manager leaves the current values in place instead of clearing them.
        /// </summary>
        public void UpdateFromPeerHubManager()
        {
            var info = _services.PeerHubManager.GetPeerInfo(Peer);
            if (info != null)
                UpdateFrom(info);

            var profile = _services.PeerHubManager.GetPeerProfile(Peer);
            if (profile != null)
                UpdateFromProfile(profile);
        }

        /// <summary>
        /// A null profile clears the avatar and full name and marks the profile as unavailable.
        /// </summary>
        public void UpdateFromProfile(PeerProfileModel? p)
        {
            Avatar = p?.Photo;
            IsAvailable = p != null;
            FullName = p?.Fullname;
        }

        public void UpdateFrom(PeerHubPeerInfoModel? mp)
        {
            if (mp != null)
            {
                if (mp.HookState != null)
                    HookState = mp.HookState.Value;

                // The call-centre id is not kept in a field; it is read back from the serialized
                // Id, so Id must always be built with CreateId.
                ParseId(Id, out _, out _, out _, out var ccId);

                // A peer counts as signed out or not joined when its agent is signed out or when
                // the call centre this item was created for is missing from the joined list. The
                // list comparison ignores case.
                IsSignedOutOrNotJoined = mp.AgentState.AgentState == AgentState.SignedOut ||
                                         !mp.JoinedCallCenters.Contains(ccId, StringComparer.OrdinalIgnoreCase);
                ImOnlineStatus = mp.IsOnline ? "Online" : "Offline";
                Availability = mp.Availability.Availability;
                AbsenceText = mp.Availability.AbsenceText;
                AgentState = mp.AgentState.AgentState;
                // A break reason with no match leaves the description null; a null list of
                // supported reasons is treated as empty.
                BreakReasonDescription = _services.AgentManager.SupportedBreakReasons
                    .ToEnumerableWithNullCheck().FirstOrDefault(f => f.Id == mp.AgentState.BreakReasonId)?.Description;

                var otherParty = mp.OtherParty;
                OtherParty?.Deactivate(this);
                // A contact view model for the other party is built only when the CRM screen-pop
                // feature is on. It is activated with this object as owner and deactivated when
                // replaced or in InnerDeactivate, and its CRM data is fetched on a background task.
                if (_services.Session.CheckFeature(ControlledFeature.CrmAutomaticScreenPopup) && otherParty != null)
                {
                    var opvm = new ContactViewModel(otherParty, _services).ActivateInline(owner: this);
                    Task.Run(() => opvm.FetchCrmInfo());
                    OtherParty = opvm;
                }
                else
                {
                    OtherParty = null;
                }

                DirectionState = mp.DirectionState.ToString();
            }
            else
            {
                IsSignedOutOrNotJoined = false;
                HookState = default(HookState);
                AgentState = default(AgentState);
                ImOnlineStatus = "Unknown";
                Availability = default(Availability);
                OtherParty?.Deactivate(this);
                OtherParty = null;
                BreakReasonDescription = null;
                DirectionState = CallDirection.None.ToString();
            }
        }

        #endregion

        #region Basic Peer information

        private string? _email;

        public string? Email
        {
            get => _email;
            set => SetField(ref _email, value);
        }

        private string? _location;

        public string? Location
        {
            get => _location;
            set => SetField(ref _location, value);
        }

        public bool IsFavourite { get; }

        public bool IsAlwaysMonitor { get; }

        private string? _groupId;

        public string? GroupId
        {
            get => _groupId;
            set => SetField(ref _groupId, value);
        }

        #endregion

        #region Grouping

        private PresenceGroupBy _groupBy;

        /// <summary>
        ///     Gets or sets the current grouping criterion for this peer.
        /// </summary>
        public PresenceGroupBy GroupBy
        {
            get => _groupBy;
            set
            {
                if (!SetField(ref _groupBy, value))
                    return;

                UpdateGrouping();
            }
        }

        private bool _isCallCenterView;

        /// <summary>
        ///     Gets a value indicating if this view model is currently displayed in the call center view.
        /// </summary>
        public bool IsCallCenterView
        {
            get => _isCallCenterView;
            set
            {
                if (!SetField(ref _isCallCenterView, value))
                    return;

                UpdateGrouping();
            }
        }

        /// <summary>
        /// Builds the display group and a separate sort key. Favourites sort first with "!". Empty
        /// buckets get a placeholder name and a "zzz_" prefix on the sort key so they sort after
        /// real names; for example an empty department yields "(No Department)" with the key
        /// "zzz_(No Department)". A call-centre view groups by call centre and overrides GroupBy;
        /// favourites override both.
        /// </summary>
        private void UpdateGrouping()
        {
            string groupName, groupNameForSorting;

            if (IsFavourite)
            {
                groupName = Favorites;
                groupNameForSorting = "!";
            }
            else if (IsCallCenterView)
            {
                groupName = string.IsNullOrEmpty(CallCenterName) ? NoCallCenter : CallCenterName;
                groupNameForSorting = string.IsNullOrEmpty(CallCenterName) ? "zzz_" + groupName : groupName;
            }
            else
            {
                switch (GroupBy)
                {
                    case PresenceGroupBy.Department:
                        // should be synced with IHubPeerExtensions::GroupBy cases
                        groupName = string.IsNullOrEmpty(Department) ? NoDepartment : Department;
                        groupNameForSorting = string.IsNullOrEmpty(Department) ? "zzz_" + groupName : groupName;
                        break;
                    case PresenceGroupBy.Group:
                        groupName = string.IsNullOrEmpty(GroupId) ? NoGroup : GroupId;
                        groupNameForSorting = string.IsNullOrEmpty(GroupId) ? "zzz_" + groupName : groupName;
                        break;
                    case PresenceGroupBy.Location:
                        groupName = string.IsNullOrEmpty(Location) ? NoLocation : Location;
                        groupNameForSorting = string.IsNullOrEmpty(Location) ? "zzz_" + groupName : groupName;
                        break;
                    // The ungrouped case uses "zzz(Contacts)" with no underscore as its sort key.
                    default:
                        groupName = Contacts;
                        groupNameForSorting = "zzz" + groupName;
                        break;
                }
            }

            GroupName = groupName;
            GroupNameForSorting = groupNameForSorting;
        }

        private string _groupNameForSorting;

        public string GroupNameForSorting
        {
            get => _groupNameForSorting;
            protected set => SetField(ref _groupNameForSorting, value);
        }

        private string? _callCenterName;

        public string? CallCenterName
        {
            get => _callCenterName;
            set
            {
                if (SetField(ref _callCenterName, value)) UpdateGrouping();
            }
        }

        private string? _groupName;

        [Translatable(nameof(TranslatedGroupName))]
        public string? GroupName
        {
            get => _groupName;
            // Fixed placeholder group names go through translation. Any other name (a real
            // department, queue, location or call centre) cancels the pending translation and is
            // copied to TranslatedGroupName verbatim, because data values must not be translated.
            // The cancel has to come before SetField, because SetField raises the change that
            // would queue a translation.
            protected set
            {
                var isUntranslatable = value == Favorites || value == Contacts ||
                                       value == NoDepartment ||
                                       value == NoGroup || value == NoLocation ||
                                       value == NoAcdStatus;
                if (!isUntranslatable)
                {
                    CancelNextTranslate();
                }

                SetField(ref _groupName, value);

                if (!isUntranslatable)
                {
                    TranslatedGroupName = value;
                }
            }
        }

        private string? _translatedGroupName;

        public string? TranslatedGroupName
        {
            get => _translatedGroupName;
            set => SetField(ref _translatedGroupName, value);
        }

        #endregion

        #region Display

        public bool CanShowHookState => GroupId != "(None)";

        /// <summary>
        /// Draws the hollow icon for the current hook state during the hollow flash phase and the
        /// default hook-state icon otherwise, so the state blinks in and out.
        /// </summary>
        public RawImage HookStateIcon => _services.HookStateImageProfileProvider?.HookStateImageProfile == null
            ? null
            : ImageService.Default.CreateImageForHookStateInPresence(_isHookStateHollow ? HookState : default,
                _services.HookStateImageProfileProvider.HookStateImageProfile);

        public RawImage ThumbnailWithHookStateUnselected
            => _services.HookStateThumbnailImageProfileProvider?.ThumbnailWithHookStateProfile == null
                ? null
                : ImageService.Default.CreateThumbnailWithHookState(
                    _services.HookStateThumbnailImageProfileProvider.ThumbnailWithHookStateProfile, Avatar,
                    Initials ?? "", HookState,
                    Availability, _isHollowThumbnail);

        public RawImage? InitialsThumbnailWithHookStateUnselected
            => _services.HookStateThumbnailImageProfileProvider?.ThumbnailWithHookStateProfile == null
                ? null
                : ImageService.Default.CreateThumbnailWithHookState(
                    _services.HookStateThumbnailImageProfileProvider.ThumbnailWithHookStateProfile, null,
                    Initials ?? "", HookState, Availability, _isHollowThumbnail);

        private string? _translatedHookStateDescr;

        public string? TranslatedHookStateDescr
        {
            get => _translatedHookStateDescr;
            protected set => SetField(ref _translatedHookStateDescr, value);
        }

        private HookState _hookState;

        public HookState HookState
        {
            get => _hookState;
            protected set
            {
                // Every derived value is computed from the incoming value before the backing field
                // is set. PrepareFlashing here still reads the old HookState, which is why
                // OnPropertyChanged calls it again once the field holds the new state.
                HookStateDescr = value.GetAttributeOfType<DescriptionAttribute>()?.Description ?? $"{value}";

                if (_services.HookStateImageProfileProvider?.HookStateImageProfile != null)
                    OnPropertyChanged(nameof(HookStateIcon));

                HookStateColor = ColorUtils.GetColorForHookStateAndAvailability(value, Availability, false);

                // Pickup is offered only while the peer is ringing and the pickup feature is
                // licensed; it is recomputed on every hook state change.
                CanPickup = value == HookState.Ringing && _services.Session.CheckFeature(ControlledFeature.PickupCalls);

                PrepareFlashing();

                SetField(ref _hookState, value);
            }
        }

        private bool _canPickup;

        public bool CanPickup
        {
            get => _canPickup;
            private set => SetField(ref _canPickup, value);
        }

        private string? _hookStateDescr;

        [Translatable(nameof(TranslatedHookStateDescr))]
        public string? HookStateDescr
        {
            get => _hookStateDescr;
            protected set => SetField(ref _hookStateDescr, value);
        }

        private string? _otherPartyLine;

        public string? OtherPartyLine
        {
            get => _otherPartyLine;
            protected set
            {
                // The formatted second line embeds the other party, so it is retranslated whenever
                // the other party changes.
                if (SetField(ref _otherPartyLine, value))
                    Translate(nameof(Line2));
            }
        }

        private ContactViewModel? _otherParty;

        public ContactViewModel? OtherParty
        {
            get => _otherParty;
            protected set
            {
                if (_otherParty != null) _otherParty.PropertyChanged -= OtherPartyOnPropertyChanged;

                if (SetField(ref _otherParty, value))
                {
                    // The handler is removed from the previous other party before it is replaced,
                    // so a discarded contact no longer updates this line.
                    OtherPartyLine = value?.TranslatedName;

                    if (_otherParty != null) _otherParty.PropertyChanged += OtherPartyOnPropertyChanged;
                }
            }
        }

        private void OtherPartyOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OtherPartyLine = OtherParty?.TranslatedName;
        }

        private string? _breakReasonDescription = null;

        public string? BreakReasonDescription
        {
            get => _breakReasonDescription;
            set => SetField(ref _breakReasonDescription, value);
        }

        private AgentState _agentState = default(AgentState);

        public AgentState AgentState
        {
            get => _agentState;
            set
            {
                if (SetField(ref _agentState, value))
                {
                    OnPropertyChanged(nameof(AgentStateDescription));

                    UpdateGrouping();
                }
            }
        }

        /// <summary>
        /// Peers with no agent state get int.MaxValue so they sort after every real agent state.
        /// </summary>
        public int AgentStateForSorting
        {
            get
            {
                if (AgentState == AgentState.None) return int.MaxValue;

                return (int) AgentState;
            }
        }

        public string? AgentStateDescription =>
            _services.AgentManager.SupportedAgentStates.FirstOrDefault(f => f.Info.State == AgentState)?.Description;

        private Availability _availability;

        public Availability Availability
        {
            get => _availability;
            set
            {
                if (!SetField(ref _availability, value)) return;
                // Changing availability also recolours the hook-state indicator, because the
                // colour depends on both values.
                if (value == Availability.None) AvailabilityDescr = NoneAvailabilityDescr;
                else if (value == Availability.NotUsed) AvailabilityDescr = string.Empty;
                else AvailabilityDescr =
                    value.GetAttributeOfType<DescriptionAttribute>()?.Description ?? $"{value}";
                HookStateColor = ColorUtils.GetColorForHookStateAndAvailability(HookState, value, false);
            }
        }

        private UcColor _avatarColor;

        public UcColor AvatarColor
        {
            get => _avatarColor;
            set => SetField(ref _avatarColor, value);
        }

        private UcColor? _hookStateColor;

        public UcColor? HookStateColor
        {
            get => _hookStateColor;
            private set => SetField(ref _hookStateColor, value);
        }

        public RawImage AgentStateImage => ImageService.Default.GetImageForAgentState(AgentState);

        public RawImage? AvailabilityImage
        {
            get
            {
                if (_services.AvailabilityImageProfileProvider?.AvailabilityImageProfile != null)
                    return ImageService.Default.GetImageForAvailability(Availability,
                        _services.AvailabilityImageProfileProvider.AvailabilityImageProfile);

                return null;
            }
        }

        private string? _directionState;

        public string? DirectionState
        {
            get => _directionState;
            protected set => SetField(ref _directionState, value);
        }

        private string? _translatedAvailability;

        public string? TranslatedAvailabilityDescr
        {
            get => _translatedAvailability;
            protected set => SetField(ref _translatedAvailability, value);
        }

        private string? _line1;

        /// <summary>
        ///     Gets the 1st line of text shown in lists.
        /// </summary>
        public string? Line1
        {
            get => _line1;
            private set => SetField(ref _line1, value);
        }

        private string? _line2;

        /// <summary>
        ///     Gets the 2nd line of text shown in lists.
        /// </summary>
        [Translatable(nameof(TranslatedLine2),
            FormattedString = "{Line2}{OtherPartyLine||null=><1>||=>: <1>}",
            ParameterProperties = new[] {nameof(OtherPartyLine)})]
        public string? Line2
        {
            get => _line2;
            private set => SetField(ref _line2, value);
        }

        private string? _translatedLine2;

        public string? TranslatedLine2
        {
            get => _translatedLine2;
            protected set => SetField(ref _translatedLine2, value);
        }

        private string? _availabilityDescr;

        /// <summary>
        ///     Gets the availability description.
        /// </summary>
        [Translatable(nameof(TranslatedAvailabilityDescr))]
        public string? AvailabilityDescr
        {
            get => _availabilityDescr;
            protected set => SetField(ref _availabilityDescr, value);
        }

        private string? _absenceText;

        /// <summary>
        ///     Gets the custom absence text description.
        /// </summary>
        public string? AbsenceText
        {
            get => _absenceText;
            protected set => SetField(ref _absenceText, value);
        }

        private string? _translatedImOnlineStatus;

        public string? TranslatedImOnlineStatus
        {
            get => _translatedImOnlineStatus;
            protected set => SetField(ref _translatedImOnlineStatus, value);
        }

        private string? _imOnlineStatus;

        /// <summary>
        ///     Gets a string describing the IM online status of the peer.
        /// </summary>
        [Translatable(nameof(TranslatedImOnlineStatus))]
        public string? ImOnlineStatus
        {
            get => _imOnlineStatus;
            protected set => SetField(ref _imOnlineStatus, value);
        }

        private string? _mobile;

        /// <summary>
        ///     Gets the peers mobile number.
        /// </summary>
        public string? Mobile
        {
            get => _mobile;
            set => SetField(ref _mobile, value);
        }

        private string? _ddi;

        /// <summary>
        ///     Gets the peers DDI
        /// </summary>
        public string? Ddi
        {
            get => _ddi;
            set => SetField(ref _ddi, value);
        }

        private string? _tel;

        /// <summary>
        ///     Gets the peers telephone number.
        /// </summary>
        public string? Tel
        {
            get => _tel;
            protected set => SetField(ref _tel, value);
        }

        private string? _department;

        /// <summary>
        ///     Gets the peers department.
        /// </summary>
        public string? Department
        {
            get => _department;
            protected set => SetField(ref _department, value);
        }

        /// <summary>
        ///     Gets the department name, replacing an empty department name with "ZZZZ" so that
        ///     an empty department name sorts last.
        /// </summary>
        public string? DepartmentSortKey => Department == string.Empty
            ? "ZZZZ"
            : Department;

        private string? _name;

        /// <summary>
        ///     Gets the name of the peer.
        /// </summary>
        public string? Name
        {
            get => _name;
            protected set
            {
                SetField(ref _name, value);
                AvatarColor = ColorUtils.GetColorByName(value);
            }
        }

        private string? _initials;

        /// <summary>
        ///     Gets the initials of the peer.
        /// </summary>
        public string? Initials
        {
            get => _initials;
            protected set => SetField(ref _initials, value);
        }

        private bool _isAvailable;

        /// <summary>
        ///     Gets a value indicating if a profile is available for this model.
        /// </summary>
        public bool IsAvailable
        {
            get => _isAvailable;
            set => SetField(ref _isAvailable, value);
        }

        private string? _fullName;

        /// <summary>
        ///     Gets the full name of the account holder.
        /// </summary>
        public string? FullName
        {
            get => _fullName;
            set => SetField(ref _fullName, value);
        }

        private RawImage? _avatar;

        /// <summary>
        ///     Gets the avatar of the account holder.
        /// </summary>
        public RawImage? Avatar
        {
            get => _avatar;
            set
            {
                if (SetField(ref _avatar, value)) UpdateThumbnailWithHookStateAndAvailability();
            }
        }

        /// <summary>
        ///     Gets the peer this object is based on.
        /// </summary>
        public PeerHubPeerModel Peer { get; private set; }

        public string? WebexUrl { get; }

        /// <summary>
        ///     Gets the number used to dial the peer.
        /// </summary>
        public string DialString => string.IsNullOrEmpty(Tel) ? Ddi : Tel;

        #endregion

        protected override void OnPropertyChanged(string propertyName)
        {
            // Runs after the HookState field has been written, so the flashing decision here sees
            // the new state; the call inside the setter alone would act on the previous state.
            if (propertyName == nameof(HookState))
                PrepareFlashing();

            // Any input to the thumbnail (avatar, initials, hook state, availability) raises
            // change notifications for both thumbnail properties so the bindings rebuild the
            // images.
            if (new[] {nameof(Avatar), nameof(Initials), nameof(HookState), nameof(Availability)}.Contains(
                propertyName))
                UpdateThumbnailWithHookStateAndAvailability();

            // Line2 depends on hook state, availability and absence text, so a change to any of
            // them recomputes it.
            if (new[] {nameof(AbsenceText), nameof(AvailabilityDescr), nameof(HookState)}.Contains(propertyName))
                UpdateAvailabilityOrAbsenceText();

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// A busy line outranks availability on the second line: in a call, held or ringing shows
        /// that state. Otherwise, without availability support the dial string is shown; with it, a
        /// non-empty absence text wins over the availability description.
        /// </summary>
        private void UpdateAvailabilityOrAbsenceText()
        {
            switch (HookState)
            {
                case HookState.OffHook:
                    Line2 = Line2Offhook;
                    break;
                case HookState.Held:
                    Line2 = Line2Held;
                    break;
                case HookState.Ringing:
                    Line2 = Line2Ringing;
                    break;
                default:
                    if (!HasAvailability) Line2 = DialString;
                    else Line2 = string.IsNullOrEmpty(AbsenceText) ? AvailabilityDescr : AbsenceText;
                    break;
            }
        }

        #region Icon caching

        private bool _isHollowThumbnail;

        /// <summary>
        /// Does nothing when no thumbnail profile is configured, which also keeps the hollow flag
        /// unchanged. Passing true draws the hollow phase of the flash; every other caller gets the
        /// solid image.
        /// </summary>
        private void UpdateThumbnailWithHookStateAndAvailability(bool isHollow = false)
        {
            if (_services.HookStateThumbnailImageProfileProvider?.ThumbnailWithHookStateProfile == null)
                return;

            _isHollowThumbnail = isHollow;
            OnPropertyChanged(nameof(ThumbnailWithHookStateUnselected));
            OnPropertyChanged(nameof(InitialsThumbnailWithHookStateUnselected));
        }

        #endregion

        #region Flashing icon

        private bool _isHookStateHollow;

        /// <summary>
        /// Subscribes to the global timer only while the line is ringing or held and unsubscribes
        /// otherwise, so idle peers in a long list cost no timer callbacks. A held call flashes
        /// twice as fast as a ringing one (250 ms against 500 ms).
        /// </summary>
        private void PrepareFlashing()
        {
            var ringing = HookState == HookState.Ringing;
            var held = HookState == HookState.Held;

            if (ringing || held)
            {
                GlobalTimerService.Default.Subscribe(this, ringing ? 500 : 250);
            }
            else
            {
                GlobalTimerService.Default.UnsubscribeAll(this);
            }
        }

        /// <summary>
        /// Called by the global timer while ringing or held; even iterations draw the hollow phase,
        /// so the icon alternates every tick. Ringing flashes red and held flashes yellow against
        /// white, and the timer period (500 ms ringing, 250 ms held) sets the flash rate.
        /// </summary>
        public void HandleTimer(int interval, long iteration)
        {
            _isHookStateHollow = iteration % 2 == 0;
            HookStateColor = _isHookStateHollow
                ? HookState == HookState.Ringing ? UcColor.Red : UcColor.Yellow
                : UcColor.White;

            if (_services.HookStateImageProfileProvider?.HookStateImageProfile != null)
            {
                OnPropertyChanged(nameof(HookStateIcon));
            }

            UpdateThumbnailWithHookStateAndAvailability(_isHookStateHollow);
        }

        #endregion

        #region Visual Search

        /// <summary>
        ///     Gets a value indicating if this view model should be matched by the fragment search text.
        ///     Fragment search text is a string where the components are separated by a space to delimit the search fragments.
        ///     A view model matches if all the search fragments match as far as presenter is concerned
        ///     (what, where..., not if), it can be a superset of the model's visual search display.
        /// </summary>
        /// <param name="fragmentSearchText">The text to match against.</param>
        /// <returns>true if the view model should be shown because the search text matches, otherwise false.</returns>
        public bool VisualSearch(string fragmentSearchText)
        {
            if (string.IsNullOrEmpty(fragmentSearchText))
                return true;

            var fragments = fragmentSearchText.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            // Line1 is set from the display name in UpdateFromPeer, which is never null, so the
            // split here receives a string.
            var fragments2 = Line1.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            var all = true;
            foreach (var fragment in fragments)
                if (!fragments2.Any(a => a.StartsWith(fragment, StringComparison.OrdinalIgnoreCase)))
                {
                    all = false;
                    break;
                }

            return all || Line2.Contains(fragmentSearchText, StringComparison.OrdinalIgnoreCase) ||
                   DialString.Contains(fragmentSearchText) ||
                   Department != null && Department.Contains(fragmentSearchText, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
