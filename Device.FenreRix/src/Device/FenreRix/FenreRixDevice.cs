/*
 * Adapts a telephony server to the common device model. InnerLoad creates the main and
 * supplementary clients. The periodic KeepAliveProc loads the owner's details on its first pass,
 * then has the telephony feature process current calls. ParseViews, used by the call history
 * feature, turns the server's phone-call views into a CallUpdateInfo, and outside history mode it
 * uses OwnerContactInt to pick the owner's own leg. The three feature objects are created once in
 * the constructor and handed out by GetFeature, and InnerUnload disposes both clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.FenreRix.Client;
using Device.FenreRix.Client.DTO;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;

namespace Device.FenreRix
{
	[DeviceDescription("4psa", DeviceType = DeviceType.FenreRix, Author = "Jane Roe")]
	public partial class FenreRixDevice : DeviceBase, IDisposable
	{
		private readonly FenreRixTelephonyFeature _telephonyFeature;
		private readonly OAuthParams _oauthParams;
		private readonly FenreRixPeerFeature _peerFeature;
		private readonly FenreRixCallHistoryFeature _callHistoryFeature;

		/// <summary>
		/// Status codes reported by the server for a call leg; any code not listed maps to
		/// CallState.None.
		/// </summary>
		private static readonly Dictionary<string, CallState> StringToCallStateMap = new Dictionary<string, CallState>(StringComparer.OrdinalIgnoreCase)
		{
			{ "1", CallState.Disconnected },
			{ "2", CallState.Dialing },
			{ "3", CallState.Connected },
			{ "4", CallState.Ringing },
			{ "5", CallState.Held }
		};

		private const string DefaultCountry = "1";

		/// <summary>
		/// Keys are the owner's country value. Any key not listed, including the DefaultCountry
		/// fallback itself, resolves to DefaultCountry in UpdateOwnerContact.
		/// </summary>
		private static readonly Dictionary<string, string> CountryToCodeMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "GB", "44" },
			{ "NL", "31" },
			{ "BE", "32" },
			{ "FR", "33" },
			{ "DE", "49" },
			{ "ES", "34" }
		};

		/// <summary>
		/// It is static and lazy, so the branding string is read once per process, on the first
		/// InnerLoad.
		/// </summary>
		private static Lazy<string> SupplementaryUrl { get; } = new Lazy<string>(() =>
		{
			return Branding.Current.TryGetStringOrDefault("FenreRixSupplementaryClientString");
		});

		/// <summary>
		/// Returns the text after the first '*', or the input unchanged when there is none:
		/// "100*205" gives "205", while "205" stays "205".
		/// </summary>
		private static string GetTel(string str)
		{
			if (str == null)
			{
				return null;
			}

			int idx = str.IndexOf('*');
			if (idx >= 0)
			{
				return str.Substring(idx + 1);
			}

			return str;
		}

		/// <summary>
		/// Builds the update from the first view that qualifies and returns null when none does.
		/// Outside history mode a view qualifies only if its Extension equals the owner's internal
		/// dial string. History mode accepts every view but walks them in reverse, so the last one
		/// is used.
		/// </summary>
		private CallUpdateInfo ParseViews(string id, IEnumerable<PhoneCallViewDto> views, bool isCallHistory = false)
		{
			foreach (var view in isCallHistory ? views.Reverse() : views)
			{
				if (!isCallHistory)
				{
					if (view.Extension != OwnerContactInt?.Cast<InternalContact>().DialString)
						continue;
				}

				var callState = isCallHistory
					? CallState.None
					: StringToCallStateMap.GetValueOrDefault(view.Status, CallState.None);

				var extensionOrdinal = view.Extension;
				// Flow "2" marks the call as incoming; any other flow is reported as outgoing.
				var direction = view.Flow == "2";

				if (callState == CallState.Ringing && view.Flow == "8")
				{
					callState = CallState.Connected;
				}
				else if (callState == CallState.Held && !view.Holder.IsNullOrEmpty())
				{
					callState = CallState.Held;
				}

				string source = view.Source.Optional(0);
				string destination = view.Destination.Optional(0);

				// A "System internal" source is treated as a call dialled from the view's
				// extension with no known destination, and a connected state is reported as
				// Dialing instead.
				if (string.Equals(source, "System internal", StringComparison.OrdinalIgnoreCase))
				{
					source = extensionOrdinal;
					destination = null;

					if (callState == CallState.Connected)
					{
						callState = CallState.Dialing;
					}
				}

				string callerId = view.CallerId;
				
				// For inbound-number caller IDs the previous source becomes the destination and
				// the first space-separated token becomes the source. For example, "12345 Inbound
				// Number <x>" makes the source "12345".
				if (callerId.Contains("Inbound Number <", StringComparison.OrdinalIgnoreCase))
				{
					destination = source;
					source = callerId.Split(' ')[0];
				}
				
				// Both numbers lose any prefix up to the first '*'; a null destination stays null.
				var sourceTel = GetTel(source);
				var destinationTel = GetTel(destination);

				var contactA = new ContactInfo(sourceTel, null, null);
				var contactB = new ContactInfo(destinationTel, null, null);

				return new CallUpdateInfo(id, callState)
				{
					Direction = direction ? CallDirection.Incoming : CallDirection.Outgoing,
					Caller = CreateContact(contactA),
					Called = CreateContact(contactB)
				};
			}

			return null;
		}

		public FenreRixDevice() : base(DeviceType.FenreRix)
		{
			_oauthParams = OAuthParams.FromBranding();
			_telephonyFeature = new FenreRixTelephonyFeature(this);
			_peerFeature = new FenreRixPeerFeature(this);
			_callHistoryFeature = new FenreRixCallHistoryFeature(this);
		}

		FenreRixClient Client { get; set; }
		
		FenreRixSupplementaryClient SupplementaryClient { get; set; }

		public override IFeature GetFeature(FeatureType type)
		{
			switch (type)
			{
				case FeatureType.Telephony:
					return _telephonyFeature;
				case FeatureType.Peer:
					return _peerFeature;
				case FeatureType.CallHistory:
					return _callHistoryFeature;
			}

			// Any feature type other than telephony, peer and call history yields null.
			return null;
		}

		protected override async Task KeepAliveProc(KeepAliveState arg)
		{
			try
			{
				// Owner details are loaded once, on the first pass, before calls are processed,
				// because ParseViews compares against OwnerContactInt and dialing needs FenreRixId.
				if (arg.IsFirstTime)
				{
					var tPresence = Client.GetPresence();
					var tUserDetails = Client.GetUserDetails();

					// Presence and user details are requested concurrently. If either request
					// fails, WhenAll throws and the catch below marks the device not ready.
					await Task.WhenAll(tPresence, tUserDetails);

					UpdateOwnerContact(tPresence.Result, tUserDetails.Result);
				}

				await _telephonyFeature.ProcessPhoneCalls();

				if (_telephonyFeature.HookState == HookState.Unknown || _telephonyFeature.HookState == HookState.OffHook)
				{
					_telephonyFeature.HookState = HookState.OnHook;
				}
				
				// This is reached only when the whole pass, including the first-time owner load,
				// finished without an exception.
				IsReady = true;
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				ReadyState(false);
			}
		}

		private string FenreRixId { get; set; }

		/// <summary>
		/// Builds two owner contacts. The external one is dialled as "+", then the country code,
		/// then the phone number without its first character. The internal one uses the first
		/// presence entry's extension, which ParseViews matches against. An empty presence entry
		/// list makes First throw, which KeepAliveProc catches.
		/// </summary>
		private void UpdateOwnerContact(
			PresenceDto internalInfo,
			ValdaRia.GetUserDetailsResponse1 externalInfo)
		{
			var intEntry = internalInfo.Entry.First();

			FenreRixId = intEntry.Extension;

			var ownerInfo = externalInfo.GetUserDetailsResponse;
			// For example, phone "0123" with country "DE" gives "+49123". A missing or unlisted
			// country gives "+1123", and an empty phone leaves only "+" and the code.
			var phone = (ownerInfo.phone.IsNullOrEmpty()) ? "" : ownerInfo.phone.Substring(1);
			var countryKey = (ownerInfo.country.IsNullOrEmpty()) ? DefaultCountry : ownerInfo.country;
			var country = CountryToCodeMap.GetValueOrDefault(countryKey, DefaultCountry);
			var name = ownerInfo.name;
			var dialString = $"+{country}{phone}";

			OwnerContactExt = CreateContact(new ContactInfo(dialString, name, null)
			{
				FirstName	= ownerInfo.firstName,
				LastName	= ownerInfo.lastName
			});

			OwnerContactInt = CreateContact(new ContactInfo(intEntry.Extension, name, null)
			{
				FirstName = ownerInfo.firstName,
				LastName = ownerInfo.lastName,
				InternalInfo = new ContactInfo.InternalContactInfo()
				{
					Email = ownerInfo.email,
					Department = ""
				}
			});
		}

		protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
		{
			// Client must exist before the first keep-alive pass and before any feature call; it
			// receives TokenRefresher for renewing the access token.
			Client = new FenreRixClient(cfg.AccessToken, TokenRefresher, cfg.Host, null);
			SupplementaryClient = new FenreRixSupplementaryClient(cfg.Host, SupplementaryUrl.Value);

			return Task.FromResult<object>(null);
		}

		private async Task<AccessToken> TokenRefresher(AccessToken token)
		{
			// Exchanges the token's refresh token using the OAuth parameters read from branding in
			// the constructor, then wraps the result as a new AccessToken.
			return AccessToken.FromOAuthResult(await OAuthProvider.Default.RequestRefreshToken(_oauthParams, token.RefreshToken));
		}

		protected override Task InnerUnload(bool reset)
		{
			// The null-conditional calls avoid a null reference when InnerLoad never ran.
			Client?.Dispose();
			SupplementaryClient?.Dispose();
			return Task.CompletedTask;
		}

		public void Dispose()
		{
			Client?.Dispose();
			_peerFeature?.Dispose();
		}
	}
}
