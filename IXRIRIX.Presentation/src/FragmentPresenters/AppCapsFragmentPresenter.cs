/*
 * Works out which application capabilities the caps fragment shows. It starts from every AppCap
 * value and removes caps turned off by branding, which is fixed at construction. It also removes
 * caps whose controlled features the session lacks, which is recomputed on each reload. It then
 * trims the result by the peer hub's availability and profile read/write flags. Caps mapped to a
 * peer feature take their ready state from the peer hub. Monitoring is ready only when more than
 * one enabled dialing endpoint exists. A full reload runs on attach, device load, agent reload,
 * policy updates and configuration updates, while a peer cap-ready event updates one cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters {
	public class AppCapsFragmentPresenter : FragmentPresenter<IAppCapsFragment> {
		private readonly IPeerHubManager _peerHubManager;
		private readonly IAgentManager _agentManager;
		private readonly IDeviceHubManager _deviceHubManager;
		/// <summary>
		/// Gives each cap its branding key, and a cap is branding-forbidden when its key does not
		/// read as true. Some keys are shared, such as Calllist and Callhistory. Caps not in this
		/// map are never branding-forbidden.
		/// </summary>
		private static readonly Dictionary<AppCap, string> BrandingStringToAppCapMap = new() {
			{AppCap.PhoneContacts, "GeneralCallSettingsEnabledBoolean"},
			{AppCap.Calllist, "GeneralCallHistoryEnabledBoolean"},
			{AppCap.Callhistory, "GeneralCallHistoryEnabledBoolean"},
			{AppCap.Presence, "GeneralPresenceEnabledBoolean"},
			{AppCap.Pickup, "GeneralPickupEnabledBoolean"},
			{AppCap.Toolbar, "GeneralToolbarEnabledBoolean" },
			{AppCap.MyAvailability, "GeneralAvailabilityEnabledBoolean" },
			{AppCap.Peervoice, "GeneralAvailabilityEnabledBoolean" },
			{AppCap.Addressbook, "GeneralAddressBookEnabledBoolean" },
			{AppCap.UserManagedContacts, "GeneralNotesEnabledBoolean" },
			{AppCap.Help, "GeneralHelpEnabledBoolean"},
			{AppCap.Configuration, "GeneralConfigurationEnabledBoolean" },
			{AppCap.Agent, "GeneralCallCenterEnabledBoolean" },
			{AppCap.Mute, "GeneralMuteEnabledBoolean" },
			{AppCap.UpdatePassword, "GeneralChangePasswordEnabledBoolean" },
			{AppCap.Callback, "GeneralCallbackEmailEnabledBoolean" },
			{AppCap.DialPad, "GeneralDialpadEnabledBoolean" },
			{AppCap.Relateddata, "GeneralRelatedDataEnabledBoolean" },
		};
		/// <summary>
		/// A cap is dynamically forbidden when the session lacks any one of its listed features.
		/// Caps not in this map are never dynamically forbidden.
		/// </summary>
		private static readonly Dictionary<AppCap, ControlledFeature[]> AppCapToControlledFeatureMap = new() {
			{AppCap.Relateddata, new [] { ControlledFeature.RelatedData } },
			{AppCap.Presence, new [] { ControlledFeature.Presence } },
			{AppCap.Calllist, new [] { ControlledFeature.OldCallList } },
			{AppCap.Callhistory, new [] { ControlledFeature.OldCallList } },
			{AppCap.PhoneContacts, new [] { ControlledFeature.Directories } },
			{AppCap.Toolbar, new [] { ControlledFeature.Toolbar } },
			{AppCap.MyAvailability, new [] { ControlledFeature.Peervoice } },
			{AppCap.ProfileEditor, new [] { ControlledFeature.Profile } },
			{AppCap.Peervoice, new [] { ControlledFeature.Peervoice } },
			{AppCap.PeerProfile, new [] { ControlledFeature.Profile } },
			{AppCap.ProfileView, new [] { ControlledFeature.Profile } },
			{AppCap.DnaPeer, new [] { ControlledFeature.DND } },
			{AppCap.Addressbook, new [] { ControlledFeature.AddressBook } },
			{AppCap.UpdatePassword, new [] { ControlledFeature.LocalUser } },
			{AppCap.Agent, new [] { ControlledFeature.Outbound } },
			{AppCap.Pickup, new [] { ControlledFeature.DirectInward } },
			{AppCap.BergeinForceMonitoring, new [] { ControlledFeature.Monitoring } },
			{AppCap.BargeIn, new [] { ControlledFeature.BargeIn } },
			{AppCap.Whisper, new [] { ControlledFeature.Whisper } },
			{AppCap.Recording, new [] { ControlledFeature.Recording } },
			{AppCap.Configuration, new [] { ControlledFeature.Configuration } },
		};
		/// <summary>
		/// Links the four peer feature caps to the app caps whose ready state follows them. It is
		/// also used in reverse to find the peer feature for a given app cap.
		/// </summary>
		private static readonly Dictionary<PeerFeatureCap, AppCap> PeerFeatureCapToAppCapMap = new() {
			{PeerFeatureCap.ReadMyAvailability, AppCap.Peervoice},
			{PeerFeatureCap.ReadMyProfile, AppCap.PeerProfile },
			{PeerFeatureCap.WriteMyAvailability, AppCap.MyAvailability },
			{PeerFeatureCap.WriteMyProfile, AppCap.ProfileEditor },
		};
		/// <summary>
		/// These caps are added to the branding-forbidden set when UcEnvironment.IsX is set.
		/// </summary>
		private static readonly AppCap[] XForbiddenCaps = new[] { AppCap.PhoneContacts, AppCap.Toolbar };
		private readonly HashSet<AppCap> _forbiddenBrandingCaps;
		private readonly UcSession _session;

		/// <summary>
		/// Caps that will be forbidden based on session state;
		/// </summary>
		private HashSet<AppCap> _dynamicForbiddenCaps = new HashSet<AppCap>();
		private static readonly Dictionary<AppCap, PeerFeatureCap> AppCapToPeerFeatureCapsMap = PeerFeatureCapToAppCapMap.InvertDictionary();

		public AppCapsFragmentPresenter(IPeerHubManager peerHubManager, IAgentManager agentManager, IDeviceHubManager deviceHubManager, UcSession session, IViewPresenter parent) : base(parent) {
			_session = session;
			_peerHubManager = peerHubManager;
			_agentManager = agentManager;
			_deviceHubManager = deviceHubManager;
			// Each cap with a branding key is forbidden when its branding string, read through
			// ToSafe(false), yields false.
			_forbiddenBrandingCaps = Enum.GetValues(typeof(AppCap)).Cast<AppCap>().Where(
				w => {
					if (BrandingStringToAppCapMap.TryGetValue(w, out var k)) {
						var g = IXRIRIX.Common.Branding.Branding.Current.TryGetStringOrDefault(k)
							.ToSafe(false);
						if (!g)
							return true;
					}
					return false;
				}
			)
				.ToSet();
			if (UcEnvironment.IsX) {
				foreach (var forbiddenCap in XForbiddenCaps) {
					_forbiddenBrandingCaps.Add(forbiddenCap);
				}
			}
		}

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for a peer cap outside the four
		/// mapped ones.
		/// </summary>
		private void OnCapReadyChanged(object sender, IXRIRIX.Domain.EventArgs.PeerCapReadyChangedEventArgs e) {
			OnFragment(f => {
				HandleCapReady(f, PeerFeatureCapToAppCapMap[e.Cap], e.IsReady);
			});
		}

		protected override void OnDetachFragment() {
			base.OnDetachFragment();
			_peerHubManager.CapReadyChanged -= OnCapReadyChanged;
			_deviceHubManager.DevicesLoaded -= DeviceHubManagerOnDevicesLoaded;
			_agentManager.Reloaded -= AgentManagerOnReloaded;
			_session.PoliciesUpdated -= SessionOnPoliciesUpdated;
			_session.ConfigurationUpdated -= SessionOnConfigurationUpdated;
		}

		private void DeviceHubManagerOnDevicesLoaded(object sender, System.EventArgs e) {
			OnFragment(HandleDevicesChanged);
		}

		protected override void OnAttachFragment() {
			base.OnAttachFragment();
			ReloadCaps(Fragment);
			_peerHubManager.CapReadyChanged += OnCapReadyChanged;
			_deviceHubManager.DevicesLoaded += DeviceHubManagerOnDevicesLoaded;
			_agentManager.Reloaded += AgentManagerOnReloaded;
			_session.PoliciesUpdated += SessionOnPoliciesUpdated;
			_session.ConfigurationUpdated += SessionOnConfigurationUpdated;
		}

		private void SessionOnConfigurationUpdated(object sender, System.EventArgs e) {
			OnFragment(ReloadCaps);
		}

		private void AgentManagerOnReloaded(object sender, System.EventArgs e) {
			OnFragment(f => ReloadCaps(f));
		}

		private void SessionOnPoliciesUpdated(object sender, System.EventArgs e) {
			OnFragment(ReloadCaps);
		}

		private void ReloadCaps(IAppCapsFragment fr) {
			ReloadDynamicCaps();
			var caps = new HashSet<AppCap>(_peerHubManager.AvailableCaps.Select(s=>PeerFeatureCapToAppCapMap[s]));
			// After this line the set holds every AppCap value, so only the removals below decide
			// the result.
			Enum.GetValues(typeof(AppCap)).Cast<AppCap>().ForEach(f => caps.Add(f));
			_forbiddenBrandingCaps.ForEach(f => caps.Remove(f));
			_dynamicForbiddenCaps.ForEach(f => caps.Remove(f));
			// MyAvailability is kept only while the availability state has the Write flag, and
			// Peervoice only while both the availability and profile states have the Read flag.
			if (!_peerHubManager.MyAvailabilityState.HasFlag(MyState.Write))
				caps.Remove(AppCap.MyAvailability);
			if (!_peerHubManager.MyAvailabilityState.HasFlag(MyState.Read))
				caps.Remove(AppCap.Peervoice);
			if (!_peerHubManager.MyProfileState.HasFlag(MyState.Write))
				caps.Remove(AppCap.ProfileEditor);
			if (!_peerHubManager.MyProfileState.HasFlag(MyState.Read))
				caps.Remove(AppCap.Peervoice);
			fr.ApplyCaps(caps);
			// Pushes the current peer readiness for each remaining cap that has a peer feature.
			// Forbidden caps are already gone from the set by this point.
			foreach (var cap in caps) {
				if(AppCapToPeerFeatureCapsMap.TryGetValue(cap, out var peerFeature))
					HandleCapReady(fr, cap, _peerHubManager.IsCapReady(peerFeature));
			}
			// A device with endpoints adds its endpoints that are not disabled. A device without
			// endpoints adds 1, unless the id built for it with a null endpoint is disabled. The
			// loop stops once the count passes 1. For example, one device with two enabled
			// endpoints gives 2, so monitoring is allowed; a lone device without endpoints gives
			// 1, so it is not.
			int i = 0;
			var allowMonitoring = false;
			var cfg = _session.GetConfigurationBlob();
			foreach (var d in _deviceHubManager.AllLoadedTelephonyDevices) {
				i += d.DialingEndpoints.Any()
						? d.DialingEndpoints.Count(w => !cfg.DisabledEndpoints.Contains(w.UniqueId))
						: cfg.DisabledEndpoints.Contains(new DialingEndpointModel(d, null).UniqueId)
							? 0
							: 1;
				if (i > 1) {
					allowMonitoring = true;
					break;
				}
			}

			// Monitoring is in neither map nor in XForbiddenCaps, so this call is never filtered
			// out.
			HandleCapReady(fr, AppCap.Monitoring, allowMonitoring);
		}

		private void HandleDevicesChanged(IAppCapsFragment f) {
			ReloadCaps(f);
		}

		/// <summary>
		/// Keeps ready-state updates for forbidden caps, including those from peer events, from
		/// reaching the fragment.
		/// </summary>
		private void HandleCapReady(IAppCapsFragment f, AppCap appCap, bool isReady) {
			if (_forbiddenBrandingCaps.Contains(appCap)   || _dynamicForbiddenCaps.Contains(appCap))
				return;
			f.HandleCapReady(appCap, isReady);
		}

		/// <summary>
		/// Replaces the set with a new one on each reload, so features the session regains stop
		/// being forbidden.
		/// </summary>
		private void ReloadDynamicCaps() {
			_dynamicForbiddenCaps = new HashSet<AppCap>(Enum.GetValues(typeof(AppCap)).Cast<AppCap>().Where(appCap => {
				if (AppCapToControlledFeatureMap.TryGetValue(appCap, out var requiredFeatures)) {
					foreach (var requiredFeature in requiredFeatures) {
						var hasFeature = _session.CheckFeature(requiredFeature);
						if (!hasFeature) {
							return true;
						}
					}
				}
				return false;
			}));
		}
	}
}
