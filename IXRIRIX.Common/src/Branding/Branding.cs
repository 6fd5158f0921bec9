using System;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Common.Branding
{
	/// <summary>
	/// Static entry point for all branding settings. Each nested class groups settings by area and
	/// names them with a key string, such as "SipProxyString". The key string, not the property
	/// name, decides which branding entry is read. Renaming a property is harmless, but editing a
	/// key points it at a different entry. Most keys end in a type suffix (Boolean, Integer,
	/// String, StringArray), but not all do: "GeneralLogLevel", "SipTransportType" and
	/// "DynamicSharedaddressbookAuthenticationType" have none.
	/// </summary>
	public static class Branding
	{
		/// <summary>
		/// Assigned only by Load, and only after the branding's own Load has returned. It is null
		/// before the first successful Load.
		/// </summary>
		private static IBranding _current;

		/// <summary>
		/// Gets the current branding object.
		/// </summary>
		public static IBranding Current
		{
			// _current stays null until Load has stored a branding. The message passed here
			// directs the caller to call Load first. Every nested settings class below that reads
			// Branding.Current depends on this.
			get { return _current.ThrowIfNull("Call Load() first!"); }
		}

		/// <summary>
		/// Loads the specified branding object.
		/// </summary>
		/// <param name="branding">The branding.</param>
		public static void Load(IBranding branding)
		{
			// Load on the branding runs before the assignment below. If it throws, _current keeps
			// whatever it held before, so Current never returns a branding whose Load did not
			// finish. A null argument fails on this call and also leaves _current unchanged.
			branding.Load();
			// A later call to Load replaces the branding seen by Current. The previous object is
			// not touched here.
			_current = branding;
		}

		/// <summary>
		/// Gets the other settings.
		/// </summary>
		/// <value>The other settings.</value>
		public static class Other
		{
			/// <summary>
			/// Gets the discovery URL.
			/// </summary>
			/// <value>The discovery URL.</value>
			public static LazyBrandingValue<string> DiscoveryUrl { get; } = LazyBrandingValue.Required<string>("DiscoveryUrlString");

			/// <summary>
			/// Gets the license release URL.
			/// </summary>
			/// <value>The license release URL.</value>
			public static LazyBrandingValue<string> LicenseReleaseUrl { get; } = LazyBrandingValue.Required<string>("LicenseReleaseUrlString");

			/// <summary>
			/// Gets a value indicating whether [certificate extra validation].
			/// </summary>
			/// <value><c>true</c> if [certificate extra validation]; otherwise, <c>false</c>.</value>
			public static bool CertificateExtraValidation
			{
				// This is read from Branding.Current on every access instead of through a
				// LazyBrandingValue, so each read reflects the branding loaded at that moment.
				// false is the fallback passed to ToSafe for the returned string.
				get { return Branding.Current.GetString("CertificateExtraValidationBoolean").ToSafe(false); }
			}

			/// <summary>
			/// Gets the authorized thumbprints.
			/// </summary>
			/// <value>The authorized thumbprints.</value>
			public static LazyBrandingValue<string[]> AuthorizedThumbprints { get; } = LazyBrandingValue.Required<string[]>("AuthorizedThumbprintsStringArray");

			/// <summary>
			/// Gets the smart busy as DND.
			/// </summary>
			/// <value>The smart busy as DND.</value>
			public static bool SmartBusyAsDnd
			{
				// Same pattern as CertificateExtraValidation: read through GetString on every
				// access, with false as the ToSafe fallback.
				get { return Branding.Current.GetString("SmartBusyAsDndBoolean").ToSafe(false); }
			}

			/// <summary>
			/// Gets the exclude telephony devices.
			/// </summary>
			/// <value>The exclude telephony devices.</value>
			public static LazyBrandingValue<DeviceType[]> ExcludeTelephonyDevices { get; } = LazyBrandingValue.Optional<DeviceType[]>("ExcludeTelephonyDevicesStringArray");

			/// <summary>
			/// Gets the dynamic shared address book.
			/// </summary>
			/// <value>The dynamic shared address book.</value>
			public static LazyBrandingValue<DynamicAddressBookAuthType> DynamicSharedaddressbookAuthenticationType { get; } = LazyBrandingValue.Optional<DynamicAddressBookAuthType>("DynamicSharedaddressbookAuthenticationType", DynamicAddressBookAuthType.None);

			/// <summary>
			/// Gets the dynamic shared address book URL.
			/// </summary>
			/// <value>The dynamic shared address book URL.</value>
			public static LazyBrandingValue<string> DynamicSharedAddressbookUrl { get; } = LazyBrandingValue.Optional<string>("DynamicSharedaddressbookURLString");

			/// <summary>
			/// Gets the partner public key.
			/// </summary>
			/// <value>The partner public key.</value>
			public static LazyBrandingValue<string> PartnerPublicKey { get; } = LazyBrandingValue.Optional<string>("PartnerPublicKeyString");

			/// <summary>
			/// Gets the password expires warning days.
			/// </summary>
			/// <value>The password expires warning days.</value>
			public static LazyBrandingValue<int> PasswordExpiresWarningDays { get; } = LazyBrandingValue.Optional<int>("PasswordExpiresWarningDaysInteger");

			/// <summary>
			/// Gets the import credentials.
			/// </summary>
			/// <value>The import credentials.</value>
			public static LazyBrandingValue<bool> ImportCredentials { get; } = LazyBrandingValue.Optional<bool>("ImportCredentialsBoolean");

			/// <summary>
			/// Gets the import events.
			/// </summary>
			/// <value>The import events.</value>
			public static LazyBrandingValue<bool> ImportEvents { get; } = LazyBrandingValue.Optional<bool>("ImportEventsBoolean");

			/// <summary>
			/// Gets the import CRM configuraton directory.
			/// </summary>
			/// <value>The import CRM configuraton directory.</value>
			public static LazyBrandingValue<string[]> ImportCrmConfiguratonDirectory { get; } = LazyBrandingValue.Optional<string[]>("ImportCrmConfigurationDirectoryStringArray");
		}

		/// <summary>
		/// Gets the CRM.
		/// </summary>
		/// <value>The CRM.</value>
		public static class Crm
		{
			/// <summary>
			/// Gets the information URL.
			/// </summary>
			/// <value>The information URL.</value>
			public static LazyBrandingValue<string> InfoUrl
			{
				// This getter builds a new LazyBrandingValue on every read. The other settings use
				// auto-properties with initializers, which create their value once when the
				// enclosing class is initialized. Anything held inside the LazyBrandingValue
				// returned here is therefore not shared between two reads of InfoUrl.
				get { return LazyBrandingValue.Optional<string>("CrmInfoUrlString"); }
			}
		}

		/// <summary>
		/// Gets the general.
		/// </summary>
		/// <value>The general.</value>
		public static class General
		{
			/// <summary>
			/// Gets the dialpad enabled.
			/// </summary>
			/// <value>The dialpad enabled.</value>
			public static LazyBrandingValue<bool> DialpadEnabled { get; } = LazyBrandingValue.Optional<bool>("GeneralDialpadEnabledBoolean");

			/// <summary>
			/// Gets a value indicating whether [call settings velnorel enabled].
			/// </summary>
			/// <value><c>true</c> if [call settings velnorel enabled]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> CallSettingsVelnoRelEnabled { get; } = LazyBrandingValue.Optional<bool>("GeneralCallSettingsVelnoRelEnabledBoolean");

			/// <summary>
			/// Gets the default country code.
			/// </summary>
			/// <value>The default country code.</value>
			public static LazyBrandingValue<string> DefaultCountryCode { get; } = LazyBrandingValue.Optional<string>("GeneralDefaultCountryCodeString");

			/// <summary>
			/// Gets the change password.
			/// </summary>
			/// <value>The change password.</value>
			public static LazyBrandingValue<bool> ChangePasswordEnabled { get; } = LazyBrandingValue.Optional<bool>("GeneralChangePasswordEnabledBoolean");

			/// <summary>
			/// Gets the log level.
			/// </summary>
			/// <value>The log level.</value>
			public static LazyBrandingValue<LogLevel> LogLevel { get; } = LazyBrandingValue.Optional<LogLevel>("GeneralLogLevel", IXRIRIX.Common.LogLevel.Debug);

			/// <summary>
			/// Gets a value indicating whether [data logging enabled].
			/// </summary>
			/// <value><c>true</c> if [data logging enabled]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> DataLoggingEnabled { get; } = LazyBrandingValue.Optional<bool>("GeneralDataLoggingEnabledBoolean", true);

			/// <summary>
			/// Gets a value indicating whether [ignore invalid certificates].
			/// </summary>
			/// <value><c>true</c> if [ignore invalid certificates]; otherwise, <c>false</c>.</value>
			public static bool IgnoreInvalidCertificates
			{
				// This reads through TryGetStringOrDefault, while CertificateExtraValidation and
				// SmartBusyAsDnd read through GetString. Whatever string comes back is handed to
				// ToSafe with false as the fallback. The read happens on every access and is not
				// held in a LazyBrandingValue.
				get { return Branding.Current.TryGetStringOrDefault("GeneralIgnoreInvalidCertificatesBoolean").ToSafe(false); }
			}

			/// <summary>
			/// Gets the maximum CRM addins.
			/// </summary>
			/// <value>The maximum CRM addins.</value>
			public static LazyBrandingValue<int> MaxCrmAddins { get; } = LazyBrandingValue.Required<int>("GeneralMaxCrmAddinsInteger");

			/// <summary>
			/// Gets a value indicating whether [default policy others calls].
			/// </summary>
			/// <value><c>true</c> if [default policy others calls]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> DefaultPolicyOthersCalls { get; } = LazyBrandingValue.Required<bool>("GeneralDefaultPolicyOthersCallsBoolean");

			/// <summary>
			/// Gets the local dialing.
			/// </summary>
			/// <value>The local dialing.</value>
			public static LazyBrandingValue<bool> LocalDialing { get; } = LazyBrandingValue.Required<bool>("LocalDialingBoolean");

			/// <summary>
			/// Gets the hotkey addin enabled.
			/// </summary>
			/// <value>The hotkey addin enabled.</value>
			public static LazyBrandingValue<bool> HotkeyAddinEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralHotkeyAddinEnabledBoolean");

			/// <summary>
			/// Gets the headset addin enabled.
			/// </summary>
			/// <value>The headset addin enabled.</value>
			public static LazyBrandingValue<bool> HeadsetAddinEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralHeadsetAddinEnabledBoolean");

			/// <summary>
			/// Gets the bluetooth addin enabled.
			/// </summary>
			/// <value>The bluetooth addin enabled.</value>
			public static LazyBrandingValue<bool> BluetoothAddinEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralBluetoothAddinEnabledBoolean");

			/// <summary>
			/// Gets the busylight addin enabled.
			/// </summary>
			/// <value>The busylight addin enabled.</value>
			public static LazyBrandingValue<bool> BusylightAddinEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralBusylightAddinEnabledBoolean");

			/// <summary>
			/// Gets the events addin enabled.
			/// </summary>
			/// <value>The events addin enabled.</value>
			public static LazyBrandingValue<bool> EventsAddinEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralEventsAddinEnabledBoolean");

			/// <summary>
			/// Gets the call sounds addin enabled.
			/// </summary>
			/// <value>The call sounds addin enabled.</value>
			public static LazyBrandingValue<bool> CallSoundsAddinEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralCallSoundsAddinEnabledBoolean");

			/// <summary>
			/// Gets the smart busy addin enabled.
			/// </summary>
			/// <value>The smart busy addin enabled.</value>
			public static LazyBrandingValue<bool> SmartBusyAddinEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralSmartBusyAddinEnabledBoolean");

			/// <summary>
			/// Gets the meeting detection addin enabled.
			/// </summary>
			/// <value>The meeting detection addin enabled.</value>
			public static LazyBrandingValue<bool> MeetingDetectionAddinEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralMeetingDetectionAddinEnabledBoolean");

			/// <summary>
			/// Gets the update software enabled.
			/// </summary>
			/// <value>The update software enabled.</value>
			public static LazyBrandingValue<bool> UpdateSoftwareEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralUpdateEnabledBoolean");

			/// <summary>
			/// Gets the appbar enabled.
			/// </summary>
			/// <value>The appbar enabled.</value>
			public static LazyBrandingValue<bool> AppBarEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralAppBarEnabledBoolean");

			/// <summary>
			/// Gets the assisted dialing enabled.
			/// </summary>
			/// <value>The assisted dialing enabled.</value>
			public static LazyBrandingValue<bool> AssistedDialingEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralAssistedDialingEnabledBoolean");

			/// <summary>
			/// Gets the auto number presentation enabled.
			/// </summary>
			/// <value>The auto number presentation enabled.</value>
			public static LazyBrandingValue<bool> AutoNumberPresentationEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralAutoNumberPresentationEnabledBoolean");

			/// <summary>
			/// Gets the analytics enabled.
			/// </summary>
			/// <value>The analytics enabled.</value>
			public static LazyBrandingValue<bool> AnalyticsEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralAnalyticsEnabledBoolean");

			/// <summary>
			/// Gets the missed calls enabled.
			/// </summary>
			/// <value>The missed calls enabled.</value>
			public static LazyBrandingValue<bool> MissedCallsEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralMissedCallsEnabledBoolean");

			/// <summary>
			/// Gets the licensing information enabled.
			/// </summary>
			/// <value>The licensing information enabled.</value>
			public static LazyBrandingValue<bool> LicensingInfoEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralLicensingInfoEnabledBoolean");

			/// <summary>
			/// Gets the policy information enabled.
			/// </summary>
			/// <value>The policy information enabled.</value>
			public static LazyBrandingValue<bool> PolicyInfoEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralPolicyInfoEnabledBoolean");

			/// <summary>
			/// Gets the pickup enabled.
			/// </summary>
			/// <value>The pickup enabled.</value>
			public static LazyBrandingValue<bool> PickupEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralPickupEnabledBoolean");

			/// <summary>
			/// Gets the callback email enabled.
			/// </summary>
			/// <value>The callback email enabled.</value>
			public static LazyBrandingValue<bool> CallbackEmailEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralCallbackEmailEnabledBoolean");

			/// <summary>
			/// Gets the legacy name lookup.
			/// </summary>
			/// <value>The legacy name lookup.</value>
			public static LazyBrandingValue<bool> LegacyNameLookup { get; } = LazyBrandingValue.Required<bool>("GeneralLegacyNameLookupBoolean");

			/// <summary>
			/// Gets the aka string.
			/// </summary>
			/// <value>The aka string.</value>
			public static LazyBrandingValue<string> AkaString { get; } = LazyBrandingValue.Required<string>("GeneralAkaString");

			/// <summary>
			/// Gets the show aka.
			/// </summary>
			/// <value>The show aka.</value>
			public static LazyBrandingValue<bool> ShowAka { get; } = LazyBrandingValue.Required<bool>("GeneralShowAkaBoolean");

			/// <summary>
			/// Gets the offhook dialing enabled.
			/// </summary>
			/// <value>The offhook dialing enabled.</value>
			public static LazyBrandingValue<bool> OffhookDialingEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralOffhookDialingEnabledBoolean");

			/// <summary>
			/// Gets the dynamic shortcut.
			/// </summary>
			/// <value>The dynamic shortcut.</value>
			public static LazyBrandingValue<bool> DynamicShortcut { get; } = LazyBrandingValue.Optional<bool>("GeneralDynamicShortcutBoolean");

			/// <summary>
			/// Gets a value indicating whether [show conference users].
			/// </summary>
			/// <value><c>true</c> if [show conference users]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> ConferenceShowParticipants { get; } = LazyBrandingValue.Optional<bool>("GeneralConferenceShowParticipantsBoolean");

			/// <summary>
			/// Gets the dns server.
			/// </summary>
			/// <value>The dns server.</value>
			public static LazyBrandingValue<string> DnsServer { get; } = LazyBrandingValue.Optional<string>("GeneralDnsServerString");

			/// <summary>
			/// Gets the presence enabled.
			/// </summary>
			/// <value>The presence enabled.</value>
			public static LazyBrandingValue<bool> PresenceEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralPresenceEnabledBoolean");

			/// <summary>
			/// Gets the related data enabled.
			/// </summary>
			/// <value>The related data enabled.</value>
			public static LazyBrandingValue<bool> RelatedDataEnabled { get; } = LazyBrandingValue.Required<bool>("GeneralRelatedDataEnabledBoolean");

			/// <summary>
			/// Gets the supported audio codecs.
			/// </summary>
			/// <value>The supported audio codecs.</value>
			public static LazyBrandingValue<string[]> SupportedAudioCodecs { get; } = LazyBrandingValue.Required<string[]>("GeneralSupportedAudioCodecsStringArray");

			/// <summary>
			/// Gets the disabled fragment types.
			/// </summary>
			/// <returns>ConfigFragmentType[].</returns>
			public static ConfigFragmentType[] GetDisabledFragmentTypes()
			{
				// Only these eight General flags feed this list. DialpadEnabled,
				// MissedCallsEnabled, PickupEnabled and the other flags never appear here. The
				// HashSet keeps each type at most once. Its enumeration order is not defined, so
				// callers should not depend on the order of the returned array. For example,
				// UpdateSoftwareEnabled false and AnalyticsEnabled false give a two-element array
				// holding Update and Analytics. When all eight flags are true the result is empty,
				// not null.
				var arrayList = new System.Collections.Generic.HashSet<ConfigFragmentType>();
				// The property is UpdateSoftwareEnabled, but the key it reads is
				// "GeneralUpdateEnabledBoolean". A false value there disables the Update fragment.
				if (!UpdateSoftwareEnabled.Value) arrayList.Add(ConfigFragmentType.Update);
				if (!AppBarEnabled.Value) arrayList.Add(ConfigFragmentType.AppBar);
				if (!AutoNumberPresentationEnabled.Value) arrayList.Add(ConfigFragmentType.AutoNumberPresentation);
				if (!AssistedDialingEnabled.Value) arrayList.Add(ConfigFragmentType.AssistedDialing);
				if (!AnalyticsEnabled.Value) arrayList.Add(ConfigFragmentType.Analytics);
				// PolicyInfoEnabled maps to the PoliciesInfo fragment type. The two names differ
				// in form, so renaming either one must keep this pairing.
				if (!PolicyInfoEnabled.Value) arrayList.Add(ConfigFragmentType.PoliciesInfo);
				// LicensingInfoEnabled maps to LicensingInfo. It is independent of the License
				// settings class, which this method does not read.
				if (!LicensingInfoEnabled.Value) arrayList.Add(ConfigFragmentType.LicensingInfo);
				// OffhookDialingEnabled is the last flag checked. Because the HashSet does not
				// keep insertion order, placing a new check after this line does not guarantee it
				// lands last in the returned array.
				if (!OffhookDialingEnabled.Value) arrayList.Add(ConfigFragmentType.OffhookDialing);
				// Enumerable.ToArray copies the set into a new array, so each call returns a
				// separate array that callers may change freely.
				return arrayList.ToArray();
			}

			/// <summary>
			/// Gets the disabled addins.
			/// </summary>
			/// <returns>System.String[].</returns>
			public static string[] GetDisabledAddins()
			{
				// Each disabled addin is reported by a fixed string literal. The HashSet<string>
				// uses the default ordinal, case-sensitive equality, so any code comparing against
				// these names must use exactly this spelling and casing. Changing a literal here
				// changes which name is reported as disabled.
				var arrayList = new System.Collections.Generic.HashSet<string>();
				// The set holds one entry per addin flag that is false. Each literal is added at
				// most once, because each flag is checked once per call.
				if (!HotkeyAddinEnabled.Value) arrayList.Add("HotkeyAddin");
				if (!HeadsetAddinEnabled.Value) arrayList.Add("HeadsetAddin");
				if (!BluetoothAddinEnabled.Value) arrayList.Add("BluetoothAddin");
				// EventsAddin is checked before BusylightAddin, which is not the order the
				// properties are declared in. This has no effect on the result, because the set
				// has no defined order.
				if (!EventsAddinEnabled.Value) arrayList.Add("EventsAddin");
				if (!BusylightAddinEnabled.Value) arrayList.Add("BusylightAddin");
				// MeetingDetectionAddinEnabled reads "GeneralMeetingDetectionAddinEnabledBoolean";
				// its disabled name is "MeetingDetectionAddin".
				if (!MeetingDetectionAddinEnabled.Value) arrayList.Add("MeetingDetectionAddin");
				// SmartBusyAddinEnabled controls only this entry. Other.SmartBusyAsDnd is a
				// separate setting and does not feed this list.
				if (!SmartBusyAddinEnabled.Value) arrayList.Add("SmartBusyAddin");
				// CallSoundsAddinEnabled reads "GeneralCallSoundsAddinEnabledBoolean"; its
				// disabled name is "CallSoundsAddin".
				if (!CallSoundsAddinEnabled.Value) arrayList.Add("CallSoundsAddin");
				// This returns a new array on each call. It is empty when all eight addin flags
				// are true.
				return arrayList.ToArray();
			}
		}

		/// <summary>
		/// Gets the SIP.
		/// </summary>
		/// <value>The SIP.</value>
		public static class Sip
		{
			/// <summary>
			/// Gets a value indicating whether [use video call].
			/// </summary>
			/// <value><c>true</c> if [use video call]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> UseVideoCall { get; } = LazyBrandingValue.Optional<bool>("SipUseVideoCallBoolean");

			/// <summary>
			/// Gets the default user agent.
			/// </summary>
			/// <value>The default user agent.</value>
			public static LazyBrandingValue<string> DefaultUserAgent { get; } = LazyBrandingValue.Optional<string>("SipDefaultUserAgentString");

			/// <summary>
			/// Gets the license key19.
			/// </summary>
			/// <value>The license key19.</value>
			public static LazyBrandingValue<string> LicenseKey19 { get; } = LazyBrandingValue.Required<string>("SipLicenseKey19String");

			/// <summary>
			/// Gets the reject method.
			/// </summary>
			/// <value>The reject method.</value>
			public static LazyBrandingValue<string> RejectMethod { get; } = LazyBrandingValue.Optional<string>("SipRejectMethodString", "Decline");

			/// <summary>
			/// Gets a value indicating whether [use deflect].
			/// </summary>
			/// <value><c>true</c> if [use deflect]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> UseDeflect { get; } = LazyBrandingValue.Optional<bool>("SipUseDeflectBoolean");

			/// <summary>
			/// Gets a value indicating whether [use reject].
			/// </summary>
			/// <value><c>true</c> if [use reject]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> UseReject { get; } = LazyBrandingValue.Optional<bool>("SipUseRejectBoolean");

			/// <summary>
			/// Gets the proxy.
			/// </summary>
			/// <value>The proxy.</value>
			public static LazyBrandingValue<string> Proxy { get; } = LazyBrandingValue.Required<string>("SipProxyString");

			/// <summary>
			/// Gets the port.
			/// </summary>
			/// <value>The port.</value>
			public static LazyBrandingValue<int?> Port { get; } = LazyBrandingValue.Optional<int?>("SipProxyPortInteger");

			/// <summary>
			/// Gets the type of the transport.
			/// </summary>
			/// <value>The type of the transport.</value>
			public static LazyBrandingValue<SipTransportType?> TransportType { get; } = LazyBrandingValue.Optional<SipTransportType?>("SipTransportType");

			/// <summary>
			/// Gets the license key.
			/// </summary>
			/// <value>The license key.</value>
			public static LazyBrandingValue<string> LicenseKey { get; } = LazyBrandingValue.Optional<string>("SipLicenseKeyString");
		}

		/// <summary>
		/// Gets the behaviour.
		/// </summary>
		/// <value>The behaviour.</value>
		public static class Behaviour
		{
			/// <summary>
			/// Gets the authentication timeout seconds.
			/// </summary>
			/// <value>The authentication timeout seconds.</value>
			public static LazyBrandingValue<int> AuthTimeoutSeconds { get; } = LazyBrandingValue.Optional<int>("BehaviorAuthTimeoutSecondsInteger", -1);

			/// <summary>
			/// Gets a value indicating whether [CRM activity].
			/// </summary>
			/// <value><c>true</c> if [CRM activity]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> CrmActivity { get; } = LazyBrandingValue.Optional<bool>("BehaviorCrmActivityBoolean");

			/// <summary>
			/// Gets a value indicating whether [automatic consult hold].
			/// </summary>
			/// <value><c>true</c> if [automatic consult hold]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> AutoConsultHold { get; } = LazyBrandingValue.Optional<bool>("BehaviorAutoConsultHoldBoolean");

			/// <summary>
			/// Gets a value indicating whether [push preferred endpoint].
			/// </summary>
			/// <value><c>true</c> if [push preferred endpoint]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> PushPreferredEndpoint { get; } = LazyBrandingValue.Optional<bool>("BehaviorPushPreferredEndpointBoolean");

			/// <summary>
			/// Gets a value indicating whether [allow mac].
			/// </summary>
			/// <value><c>true</c> if [allow mac]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> AllowMac { get; } = LazyBrandingValue.Optional<bool>("BehaviorAllowMacBoolean");

			/// <summary>
			/// Gets a value indicating whether [hide activity control].
			/// </summary>
			/// <value><c>true</c> if [hide activity control]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> HideCrmActivityControl { get; } = LazyBrandingValue.Optional<bool>("BehaviorHideCrmActivityControlBoolean");

			/// <summary>
			/// Gets a value indicating whether [only use preferred actions].
			/// </summary>
			/// <value><c>true</c> if [only use preferred actions]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> OnlyUsePreferredActions { get; } = LazyBrandingValue.Optional<bool>("BehaviorOnlyUsePreferredActionsBoolean");

			/// <summary>
			/// Gets a value indicating whether [show activity internal].
			/// </summary>
			/// <value><c>true</c> if [show activity internal]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> ShowActivityInternal { get; } = LazyBrandingValue.Optional<bool>("BehaviorShowActivityInternalBoolean");
		}

		/// <summary>
		/// Gets the addin.
		/// </summary>
		/// <value>The addin.</value>
		public static class Addin
		{
			/// <summary>
			/// Gets a value indicating whether [create activity default].
			/// </summary>
			/// <value><c>true</c> if [create activity default]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> CreateActivityDefault { get; } = LazyBrandingValue.Optional<bool>("AddinsCreateActivityDefaultBoolean");

			/// <summary>
			/// Gets a value indicating whether [hide only aw enable].
			/// </summary>
			/// <value><c>true</c> if [hide only aw enable]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> HideOnlyAwe { get; } = LazyBrandingValue.Optional<bool>("AddinsHideOnlyAWEBoolean");

			/// <summary>
			/// Gets a value indicating whether [show venus].
			/// </summary>
			/// <value><c>true</c> if [show venus]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> ShowVenus { get; } = LazyBrandingValue.Optional<bool>("AddinsShowVenusBoolean");

			/// <summary>
			/// Gets a value indicating whether [show legacy].
			/// </summary>
			/// <value><c>true</c> if [show legacy]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> ShowLegacy { get; } = LazyBrandingValue.Optional<bool>("AddinsShowLegacyBoolean");

			/// <summary>
			/// Gets the show only.
			/// </summary>
			/// <value>The show only.</value>
			public static LazyBrandingValue<string[]> ShowOnly { get; } = LazyBrandingValue.Optional<string[]>("AddinsShowOnlyStringArray");

			/// <summary>
			/// Gets the hide only.
			/// </summary>
			/// <value>The hide only.</value>
			public static LazyBrandingValue<string[]> HideOnly { get; } = LazyBrandingValue.Optional<string[]>("AddinsHideOnlyStringArray");

			/// <summary>
			/// Gets the API exclude CRM addins.
			/// </summary>
			/// <value>The API exclude CRM addins.</value>
			public static LazyBrandingValue<string[]> ApiExcludeCrmAddins { get; } = LazyBrandingValue.Optional<string[]>("AddinApiExcludeCrmAddinsStringArray");

			/// <summary>
			/// Gets the API whitelist.
			/// </summary>
			/// <value>The API whitelist.</value>
			public static LazyBrandingValue<string[]> ApiWhitelist { get; } = LazyBrandingValue.Optional<string[]>("AddinApiWhitelistStringArray");

			/// <summary>
			/// Gets the API require application identifier.
			/// </summary>
			/// <value>The API require application identifier.</value>
			public static LazyBrandingValue<bool> ApiRequireApplicationId { get; } = LazyBrandingValue.Optional<bool>("AddinApiRequireApplicationIdBoolean");

			/// <summary>
			/// Gets the api require login.
			/// </summary>
			/// <value>The api require login.</value>
			public static LazyBrandingValue<bool> ApiRequireLoginBoolean { get; } = LazyBrandingValue.Optional<bool>("AddinApiRequireLoginBoolean");
		}

		/// <summary>
		/// Gets the call history.
		/// </summary>
		/// <value>The call history.</value>
		public static class CallHistory
		{
			/// <summary>
			/// Gets the refresh delay seconds.
			/// </summary>
			/// <value>The refresh delay seconds.</value>
			public static LazyBrandingValue<int> RefreshDelaySeconds { get; } = LazyBrandingValue.Optional<int>("CallHistoryRefreshDelaySecondsInteger");
		}

		/// <summary>
		/// Gets the cloud contacts.
		/// </summary>
		/// <value>The cloud contacts.</value>
		public static class CloudContacts
		{
			/// <summary>
			/// Gets the base URL.
			/// </summary>
			/// <value>The base URL.</value>
			public static LazyBrandingValue<string> BaseUrl { get; } = LazyBrandingValue.Required<string>("CloudContactsBaseUrlString");

			/// <summary>
			/// Gets the login URL.
			/// </summary>
			/// <value>The login URL.</value>
			public static LazyBrandingValue<string> LoginUrl { get; } = LazyBrandingValue.Required<string>("CloudServicesLoginUrlString");

			/// <summary>
			/// Gets the override partner.
			/// </summary>
			/// <value>The override partner.</value>
			public static LazyBrandingValue<string> OverridePartner { get; } = LazyBrandingValue.Optional<string>("CloudContactsOverridePartnerString");
		}

		/// <summary>
		/// Gets the preview.
		/// </summary>
		/// <value>The preview.</value>
		public static class Preview
		{
			/// <summary>
			/// Gets the compose call time to live seconds.
			/// </summary>
			/// <value>The compose call time to live seconds.</value>
			public static LazyBrandingValue<int> ComposeCallTtlSeconds { get; } = LazyBrandingValue.Optional<int>("PreviewComposeCallTtlSecondsInteger");
		}

		/// <summary>
		/// Gets the license.
		/// </summary>
		/// <value>The license.</value>
		public static class License
		{
			/// <summary>
			/// Gets the user agent.
			/// </summary>
			/// <value>The user agent.</value>
			public static string UserAgent => UserAgentString.Value.IfNull(() => null, f => "{0} {1}".FormatWith(f, UcEnvironment.Version));

			/// <summary>
			/// Gets the user agent.
			/// </summary>
			/// <value>The user agent.</value>
			private static LazyBrandingValue<string> UserAgentString { get; } = LazyBrandingValue.Optional<string>("LicenseWebServiceUserAgentString");

			/// <summary>
			/// Gets a value indicating whether [send password].
			/// </summary>
			/// <value><c>true</c> if [send password]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> SendPassword { get; } = LazyBrandingValue.Optional<bool>("LicenseSendPasswordBoolean", true);

			/// <summary>
			/// Gets the license server.
			/// </summary>
			/// <value>The license server.</value>
			public static LazyBrandingValue<string> Server { get; } = LazyBrandingValue.Optional<string>("LicenceServerString");

			/// <summary>
			/// Gets the license web service URL.
			/// </summary>
			/// <value>The license web service URL.</value>
			public static LazyBrandingValue<string> WebServiceUrl { get; } = LazyBrandingValue.Required<string>("LicenseWebServiceUrlString");

			/// <summary>
			/// Gets the license names.
			/// </summary>
			/// <value>The license names.</value>
			public static LazyBrandingValue<System.Collections.Specialized.NameValueCollection> LicensesNames { get; } = LazyBrandingValue.Optional<System.Collections.Specialized.NameValueCollection>("LicensesNamesStringArray");

			/// <summary>
			/// Gets the licenses maps.
			/// </summary>
			/// <value>The licenses maps.</value>
			public static LazyBrandingValue<System.Collections.Specialized.NameValueCollection> LicensesMap { get; } = LazyBrandingValue.Required<System.Collections.Specialized.NameValueCollection>("LicensesMapStringArray");

			/// <summary>
			/// Gets the license validations.
			/// </summary>
			/// <value>The license validations.</value>
			public static LazyBrandingValue<string[]> Valid { get; } = LazyBrandingValue.Required<string[]>("LicenseValidStringArray");

			/// <summary>
			/// Gets a value indicating whether [always allow login even if License Manager is unavailable].
			/// </summary>
			/// <value><c>true</c> if [always allow login]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> AlwaysAllowLogin { get; } = LazyBrandingValue.Optional<bool>("LicenseAlwaysAllowLoginBoolean", false);
		}

		/// <summary>
		/// Gets the login.
		/// </summary>
		/// <value>The login.</value>
		public static class Login
		{
			/// <summary>
			/// Gets the server.
			/// </summary>
			/// <value>The server.</value>
			public static LazyBrandingValue<string> Server { get; } = LazyBrandingValue.Required<string>("ProfileServerString");

			/// <summary>
			/// Gets a value indicating whether [show country].
			/// </summary>
			/// <value><c>true</c> if [show country]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> ShowCountry { get; } = LazyBrandingValue.Required<bool>("LoginWindowShowCountryBoolean");

			/// <summary>
			/// Gets a value indicating whether [show extension].
			/// </summary>
			/// <value><c>true</c> if [show extension]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> ShowExtension { get; } = LazyBrandingValue.Required<bool>("LoginWindowShowExtensionBoolean");

			/// <summary>
			/// Gets a value indicating whether [show client identifier].
			/// </summary>
			/// <value><c>true</c> if [show client identifier]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> ShowClientId { get; } = LazyBrandingValue.Required<bool>("LoginWindowShowClientIdBoolean");

			/// <summary>
			/// Gets a value indicating whether [show client secret].
			/// </summary>
			/// <value><c>true</c> if [show client secret]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> ShowClientSecret { get; } = LazyBrandingValue.Required<bool>("LoginWindowShowClientSecretBoolean");

			/// <summary>
			/// Gets a value indicating whether [show user].
			/// </summary>
			/// <value><c>true</c> if [show user]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> ShowUser { get; } = LazyBrandingValue.Required<bool>("LoginWindowShowUserBoolean");

			/// <summary>
			/// Gets the partner identifier.
			/// </summary>
			/// <value>The partner identifier.</value>
			public static LazyBrandingValue<string> PartnerId { get; } = LazyBrandingValue.Required<string>("PartnerIdString");

			/// <summary>
			/// Gets the alternate partner identifier that can be entered during the login.
			/// </summary>
			/// <value>The partner identifier.</value>
			public static LazyBrandingValue<string> PartnerIdAlternate { get; } = LazyBrandingValue.Optional<string>("PartnerIdAlternateString");

			/// <summary>
			/// Gets the access code map.
			/// </summary>
			/// <value>The access code map.</value>
			public static LazyBrandingValue<System.Collections.Specialized.NameValueCollection> AccessCodeMap { get; } = LazyBrandingValue.Optional<System.Collections.Specialized.NameValueCollection>("LoginAccessCodeMapStringArray");

			/// <summary>
			/// Gets the websocket server.
			/// </summary>
			/// <value>The websocket server.</value>
			public static LazyBrandingValue<string> WebsocketServer { get; } = LazyBrandingValue.Required<string>("WebsocketServerString");

			/// <summary>
			/// Gets a value that determines whether or not the login window is portrait.
			/// </summary>
			/// <value>The window portrait boolean.</value>
			public static LazyBrandingValue<bool> WindowPortraitBoolean { get; } = LazyBrandingValue.Required<bool>("LoginWindowPortraitBoolean");
		}

		/// <summary>
		/// Gets the OAuth.
		/// </summary>
		/// <value>The OAuth.</value>
		public static class OAuth
		{
			/// <summary>
			/// Gets a value indicating whether this instance is oauth enabled.
			/// </summary>
			/// <value><c>true</c> if this instance is oauth enabled; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> IsOauthEnabled { get; } = LazyBrandingValue.Required<bool>("OAuthEnabledBoolean");
		}

		/// <summary>
		/// Gets the VelnoRel settings.
		/// </summary>
		/// <value>The VelnoRel settings.</value>
		public static class VelnoRel
		{
			/// <summary>
			/// Gets the endpoint for VelnoRel RPC call data.
			/// </summary>
			/// <value>The call settings URL.</value>
			public static LazyBrandingValue<string> CallSettingsUrl { get; } = LazyBrandingValue.Optional<string>("VelnoRelCallSettingsUrlString");

			/// <summary>
			/// Gets the endpoint for lookup up the VelnoRel backend server for the requested domain.
			/// </summary>
			/// <value>The server lookup URL.</value>
			public static LazyBrandingValue<string> ServerLookup { get; } = LazyBrandingValue.Optional<string>("VelnoRelServerLookupString");
		}

		/// <summary>
		/// Gets the CalneTo settings.
		/// </summary>
		/// <value>The CalneTo.</value>
		public static class CalneTo
		{
			/// <summary>
			/// Gets the user agent with version.
			/// </summary>
			/// <value>The user agent with version.</value>
			public static string UserAgentWithVersion => UserAgentString.Value.IfNull(() => null, f => "{0} {1}".FormatWith(f, UcEnvironment.Version));

			/// <summary>
			/// Gets the user agent string.
			/// </summary>
			/// <value>The user agent string.</value>
			public static LazyBrandingValue<string> UserAgentString { get; } = LazyBrandingValue.Optional<string>("CalneToUserAgentString");
		}

		/// <summary>
		/// Gets the partner.
		/// </summary>
		/// <value>The partner.</value>
		public static class Partner
		{
			/// <summary>
			/// Gets a value indicating whether [use machine name for licensing].
			/// </summary>
			/// <value><c>true</c> if [use machine name for licensing]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> UseMachineNameForLicensing { get; } = LazyBrandingValue.Optional<bool>("PartnerUseMachineNameForLicensingBoolean");
		}

		/// <summary>
		/// Gets the XSI.
		/// </summary>
		/// <value>The XSI.</value>
		public static class Xsi
		{
			/// <summary>
			/// Gets the user agent.
			/// </summary>
			/// <value>The user agent.</value>
			public static string UserAgent => UserAgentString.Value.IfNull(() => null, f => "{0} / {1}".FormatWith(f, UcEnvironment.Version));

			/// <summary>
			/// Gets the XSI events URL.
			/// </summary>
			/// <value>The XSI events URL.</value>
			public static LazyBrandingValue<string> XsiEventsUrl { get; } = LazyBrandingValue.Optional<string>("XsiEventsUrlString");

			/// <summary>
			/// Gets a value that determines whether or not the CTI connection is TLS-enabled.
			/// </summary>
			/// <value>The CTI TLS boolean.</value>
			public static LazyBrandingValue<bool> CtiTls { get; } = LazyBrandingValue.Optional<bool>("XsiCtiTlsBoolean", false);

			/// <summary>
			/// Gets the server lookup.
			/// </summary>
			/// <value>The server lookup.</value>
			public static LazyBrandingValue<string> ServerLookup { get; } = LazyBrandingValue.Optional<string>("XsiServerLookupString");

			/// <summary>
			/// Gets the IM address field.
			/// </summary>
			/// <value>The IM address field.</value>
			public static LazyBrandingValue<XsiImAddressField> ImAddressField { get; } = LazyBrandingValue.Optional<XsiImAddressField>("XsiImAddressFieldString", XsiImAddressField.EmailAddress);

			/// <summary>
			/// Gets the user agent string.
			/// </summary>
			/// <value>The user agent string.</value>
			public static LazyBrandingValue<string> UserAgentString { get; } = LazyBrandingValue.Required<string>("XsiUserAgentString");

			/// <summary>
			/// Gets the fmc name string.
			/// </summary>
			/// <value>The FMC name string.</value>
			public static LazyBrandingValue<string> FmcNameString { get; } = LazyBrandingValue.Required<string>("XsiFmcNameString");

			/// <summary>
			/// Gets the make call retry delay milliseconds.
			/// </summary>
			/// <value>The make call retry delay milliseconds.</value>
			public static LazyBrandingValue<int> MakeCallRetryDelayMilliseconds { get; } = LazyBrandingValue.Required<int>("XsiMakeCallRetryDelayMillisecondsInteger");

			/// <summary>
			/// Gets if the all devices endpoint should be used.
			/// </summary>
			/// <value>The all devices endpoint.</value>
			public static LazyBrandingValue<bool> AllDevicesEndpoint { get; } = LazyBrandingValue.Optional<bool>("XsiAllDevicesEndpointBoolean", false);

			/// <summary>
			/// Allow action "Send DTMF".
			/// </summary>
			/// <value>Send DTMF.</value>
			public static LazyBrandingValue<bool> AllowSendDtmfAction { get; } = LazyBrandingValue.Optional<bool>("XsiAllowSendDtmfActionBoolean", false);

			/// <summary>
			/// Action Ring All Devices specifies which configured device to ring.
			/// </summary>
			/// <value>Ring all devices.</value>
			public static LazyBrandingValue<string> RingAllDevices { get; } = LazyBrandingValue.Required<string>("XsiRingAllDevicesString");

			/// <summary>
			/// Allow to turn supervision on remote device for the consultative call type that we initiate.
			/// </summary>
			/// <value>Remote device consult.</value>
			public static LazyBrandingValue<bool> AllowRemoteDeviceConsult { get; } = LazyBrandingValue.Optional<bool>("XsiAllowRemoteDeviceConsultBoolean", false);

			/// <summary>
			/// Gets a value indicating whether the static directory monitor is used for large directories.
			/// </summary>
			/// <value>The static directory monitor.</value>
			public static LazyBrandingValue<bool> LargeDirectoryStaticMonitor { get; } = LazyBrandingValue.Optional<bool>("XsiLargeDirectoryStaticMonitorBoolean", false);

			/// <summary>
			/// Excludes certain call settings from the request.
			/// </summary>
			/// <value>Exclude call Settings.</value>
			public static LazyBrandingValue<string[]> ExcludeCallSettingsStringArray { get; } = LazyBrandingValue.Optional<string[]>("XsiExcludeCallSettingsStringArray");

			/// <summary>
			/// Gets the OCI server.
			/// </summary>
			/// <value>The OCI server.</value>
			public static LazyBrandingValue<string> OciServer { get; } = LazyBrandingValue.Required<string>("XsiOciServerString");
		}

		/// <summary>
		/// Gets the Graph.
		/// </summary>
		/// <value>The Graph.</value>
		public static class Graph
		{
			/// <summary>
			/// Gets the client identifier.
			/// </summary>
			/// <value>The client identifier.</value>
			public static LazyBrandingValue<string> ClientId { get; } = LazyBrandingValue.Optional<string>("GraphClientIdString");

			/// <summary>
			/// Gets the client secret.
			/// </summary>
			/// <value>The client secret.</value>
			public static LazyBrandingValue<string> ClientSecret { get; } = LazyBrandingValue.Optional<string>("GraphClientSecretString");

			/// <summary>
			/// Gets the scope.
			/// </summary>
			/// <value>The scope.</value>
			public static LazyBrandingValue<string> Scope { get; } = LazyBrandingValue.Optional<string>("GraphScopeString");

			/// <summary>
			/// Gets the scope list.
			/// </summary>
			/// <value>The scope list.</value>
			public static LazyBrandingValue<string[]> Scopes { get; } = LazyBrandingValue.Optional<string[]>("GraphScopesStringArray");

			/// <summary>
			/// Gets the session identifier.
			/// </summary>
			/// <value>The session identifier.</value>
			public static LazyBrandingValue<string> SessionId { get; } = LazyBrandingValue.Optional<string>("GraphSessionIdString");

			/// <summary>
			/// Gets the redirect URL.
			/// </summary>
			/// <value>The redirect URL.</value>
			public static LazyBrandingValue<string> RedirectUrl { get; } = LazyBrandingValue.Optional<string>("GraphRedirectUrlString");

			/// <summary>
			/// Gets a value that determines whether or not the beta Graph endpoint should be used.
			/// </summary>
			/// <value>The use beta boolean.</value>
			public static LazyBrandingValue<bool> UseBeta { get; } = LazyBrandingValue.Optional<bool>("GraphBetaBoolean", false);

			/// <summary>
			/// Gets a value whether we should use MS Graph only for calling: RestCall instead of RestCallEvent.
			/// </summary>
			/// <value>The calling only boolean.</value>
			public static LazyBrandingValue<bool> CallingOnly { get; } = LazyBrandingValue.Optional<bool>("GraphCallingOnlyBoolean", false);
		}

		/// <summary>
		/// Gets the daldevan.
		/// </summary>
		/// <value>The DALDEVAN.</value>
		public static class Daldevan
		{
			/// <summary>
			/// Gets the base URL.
			/// </summary>
			/// <value>The base URL.</value>
			public static LazyBrandingValue<string> BaseUrl { get; } = LazyBrandingValue.Required<string>("DaldevanApiBaseURLString");

			/// <summary>
			/// Gets the event proxy URL.
			/// </summary>
			/// <value>The event proxy URL.</value>
			public static LazyBrandingValue<string> EventProxyUrl { get; } = LazyBrandingValue.Required<string>("DaldevanEventProxyUrlString");
		}

		/// <summary>
		/// Gets the analytics.
		/// </summary>
		/// <value>The analytics.</value>
		public static class Analytics
		{
			/// <summary>
			/// Gets the prefix.
			/// </summary>
			/// <value>The prefix.</value>
			public static LazyBrandingValue<string> Prefix { get; } = LazyBrandingValue.Optional<string>("AnalyticsPrefixString");

			/// <summary>
			/// Gets a value indicating whether [send default value].
			/// </summary>
			/// <value><c>true</c> if [send default value]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> SendDefaultValue { get; } = LazyBrandingValue.Optional<bool>("AnalyticsSendDefaultValueBoolean", true);
		}

		/// <summary>
		/// Gets the peers.
		/// </summary>
		/// <value>The peers.</value>
		public static class Peers
		{
			/// <summary>
			/// Gets the maximum favorites.
			/// </summary>
			/// <value>The maximum favorites.</value>
			public static LazyBrandingValue<int> MaximumFavorites { get; } = LazyBrandingValue.Optional<int>("PeersMaximumFavoritesInteger");
		}

		/// <summary>
		/// Gets the preview window.
		/// </summary>
		/// <value>The preview window.</value>
		public static class PreviewWindow
		{
			/// <summary>
			/// Gets a value indicating whether [show call state].
			/// </summary>
			/// <value><c>true</c> if [show call state]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> ShowCallState { get; } = LazyBrandingValue.Optional<bool>("PreviewWindowShowCallStateBoolean", false);
		}

		/// <summary>
		/// Gets the related data.
		/// </summary>
		/// <value>The related data.</value>
		public static class RelatedData
		{
			/// <summary>
			/// Gets the backward days.
			/// </summary>
			/// <value>The backward days.</value>
			public static LazyBrandingValue<int> BackwardDays { get; } = LazyBrandingValue.Optional<int>("RelatedDataBackwardDaysInteger", 365);

			/// <summary>
			/// Gets the forward days.
			/// </summary>
			/// <value>The forward days.</value>
			public static LazyBrandingValue<int> ForwardDays { get; } = LazyBrandingValue.Optional<int>("RelatedDataForwardDaysInteger", 30);

			/// <summary>
			/// Gets the size of the page.
			/// </summary>
			/// <value>The size of the page.</value>
			public static LazyBrandingValue<int> PageSize { get; } = LazyBrandingValue.Optional<int>("RelatedDataPageSizeInteger", 25);

			/// <summary>
			/// Gets a value indicating whether [email search].
			/// </summary>
			/// <value><c>true</c> if [email search]; otherwise, <c>false</c>.</value>
			public static LazyBrandingValue<bool> EmailSearch { get; } = LazyBrandingValue.Optional<bool>("RelatedDataEmailSearchBoolean", true);

			/// <summary>
			/// Gets the fetch maximum rows.
			/// </summary>
			/// <value>The fetch maximum rows.</value>
			public static LazyBrandingValue<int> FetchMaxRows { get; } = LazyBrandingValue.Optional<int>("RelatedDataFetchMaxRowsInteger", 1000);
		}
	}
}
