/*
 * Fetches a user's record from the CalneTo REST service and turns it into device profiles, a user
 * profile, feature policies and adjusted login credentials. GetUserData is the shared entry point
 * for GetDeviceProfiles, GetUserProfile and ProvideCredentials: it caches each fetched user per
 * credential key and takes a keyed async lock around the check and fetch. Nothing in this class
 * removes cache entries. GetPolicies does not use the cache and opens its own authenticated client
 * on each call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.CalneTo.Client;
using Device.CalneTo.Client.Exceptions;
using Device.CalneTo.Client.RestDTO;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;

namespace Device.CalneTo
{
	public class CalneToProvider : IProfileProvider, IPolicyProvider, ICredentialsProvider
	{
		/// <summary>
		/// Taken per cache key in GetUserData around the cache lookup and the remote fetch.
		/// </summary>
		private readonly AsyncDuplicateLock _lock = new AsyncDuplicateLock();
		public string Id => nameof(CalneToProvider);
		/// <summary>
		/// Fetched users keyed by username, server and password; only written after a successful
		/// fetch, so failed logins are never cached.
		/// </summary>
		private readonly ConcurrentDictionary<string, UserDto> _sessions = new ConcurrentDictionary<string, UserDto>();
		public event EventHandler PoliciesChanged;
		public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
		{
			throw new NotImplementedException();
		}

		private async Task<UserDto> GetUserData(LoginCredentials credentials)
		{
			try
			{
				// Cache and lock key combine username, server and password, so the same user on two
				// servers gets separate entries and a cached user is only returned for the same password.
				var key = credentials.Username + "_" + credentials.Server + "_" + credentials.Password;
				// The cache is checked inside the lock, so a caller waiting on the same key finds
				// the entry stored by the first caller instead of fetching again.
				using (await _lock.LockAsync(key))
				{
					if (_sessions.TryGetValue(key, out var user))
					{
						return user;
					}

					// The credential password is passed to the client as its API key; the client
					// is authenticated by Create and disposed as soon as the user is read.
					using (var client = await RestClient.Create(credentials.Password, credentials.Server, Branding.CalneTo.UserAgentWithVersion))
					{
						user = await client.GetUserData();
						_sessions[key] = user;
					}
					return user;
				}



			}
			catch (Exception e)
			{
				// Only the two login and auth failure codes become an Unauthorized
				// AuthoritiveFailureException; every other exception, including client errors with
				// other codes, is rethrown unchanged by the bare throw.
				if (e is CalneToClientException)
				{
					var cliEx = (CalneToClientException)e;
					if (cliEx.Error.Code.Equals("server.session.login.failed", StringComparison.OrdinalIgnoreCase) || cliEx.Error.Code.Equals("server.session.auth_failed", StringComparison.OrdinalIgnoreCase))
					{
						throw new AuthoritiveFailureException(AuthoritiveFailureException.FailureType.Unauthorized, cliEx);
					}
				}

				throw;
			}
		}

		/// <summary>
		/// Returns at most one SIP softphone profile, followed by exactly one CalneTo profile whose
		/// dialing endpoints are the user's other registered phones.
		/// </summary>
		public async Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
		{
			var user = await GetUserData(credentials);
			var index = 0;
			var list = new Dictionary<string, DialingEndpointInfo>();
			// Taken from the first entry of the Numbers dictionary; empty when Numbers is null or
			// has no entries.
			var extension = user.Numbers?.FirstOrDefault().Value?.NumberNumber ?? "";
			var profiles = new List<DeviceProfile>();
			var haveSoftphone = false;
			var phones = user.Phones?.Values.ToArray();

			PhoneDto sipPhone = null;
			// The softphone is picked in three tiers: a user agent starting with the branded user
			// agent string (only when branding defines one), then one starting with "SIP
			// Softphone", then the first phone with no user agent.
			if (!Branding.CalneTo.UserAgentString.Value.IsNullOrEmpty())
			{
				sipPhone = phones?.FirstOrDefault(f =>
					!f.UserAgent.IsNullOrEmpty() && f.UserAgent.StartsWith(Branding.CalneTo.UserAgentString.Value, StringComparison.OrdinalIgnoreCase));
			}

			if (sipPhone == null)
			{
				sipPhone = phones?.FirstOrDefault(f =>
					!f.UserAgent.IsNullOrEmpty() && f.UserAgent.StartsWith("SIP Softphone", StringComparison.OrdinalIgnoreCase));
			}

			if (sipPhone == null)
			{
				sipPhone = phones?.FirstOrDefault(f =>
				   f.UserAgent.IsNullOrEmpty());
			}

			foreach (var phone in phones.ToEnumerableWithNullCheck())
			{
				// The chosen phone becomes the softphone profile, with its SIP username also used
				// as the extension; haveSoftphone limits this to a single profile.
				if (!haveSoftphone && phone != null && ReferenceEquals(phone, sipPhone))
				{
					var sipProfile = new DeviceProfile("Softphone")
					{
						Username = phone.Username,
						Password = phone.Password,
						DeviceType = DeviceType.Sip,
						DeviceClass = DeviceClass.SipEndPoint,
						Extension = phone.Username,
						Server = phone.SipEndpoint
					};

					if (!Branding.CalneTo.UserAgentString.Value.IsNullOrEmpty())
					{
						sipProfile.CustomData = new Dictionary<string, string> { { "SipUserAgent", Branding.CalneTo.UserAgentWithVersion } };
					}
					profiles.Add(sipProfile);

					haveSoftphone = true;
				}
				else
				{
					// Unregistered phones are skipped, and Ordinal counts only the phones added:
					// registered A, unregistered B and registered C get ordinals 0 and 1. PhoneId
					// must not repeat, because Dictionary.Add rejects a duplicate key.
					if (phone.Registered != 0)
					{
						list.Add(phone.PhoneId, new DialingEndpointInfo(phone.PhoneId, phone.PhoneId, phone.Description ?? phone.HumanName, DeviceClass.PhysicalDevice, false) { Ordinal = index++ });
					}
				}

			}

			// This profile carries the caller's own credentials and server rather than any phone's
			// SIP details.
			profiles.Add(new DeviceProfile("CalneTo")
			{
				Username = credentials.Username,
				Password = credentials.Password,
				AccessToken = credentials.AccessToken,
				DeviceType = DeviceType.CalneTo,
				DeviceClass = DeviceClass.Mobile,
				Extension = extension,
				Server = credentials.Server,
				DialingEndpoints = list.Values.ToArray()
			});
			return profiles.ToArray();
		}

		public async Task<UserProfile> GetUserProfile(LoginCredentials credentials)
		{
			var user = await GetUserData(credentials);

			// The branded default country code, without its leading "+", is the fallback number.
			// For example, "+44" becomes "44", and ExternalTel is then "+44"; if the branding key
			// is missing, ExternalTel is just "+".
			var countryCode = Branding.Current.TryGetStringOrDefault("GeneralDefaultCountryCodeString", "");
			countryCode = countryCode.StripPrefix("+", StringComparison.OrdinalIgnoreCase);
			var userId = CalneToDevice.BuildUserId(user, out var internalTel, out var number);
			if (number.IsNullOrEmpty())
				number = countryCode;
			return new UserProfile
			{
				UserId = userId,
				Name = user.FullName,
				Email = user.Email,
				Department = user.Department,
				InternalTel = internalTel,
				ExternalTel = "+" + number
			};
		}

		/// <summary>
		/// Conference, Acd and Pickup are always reported inactive. Presence is active only when
		/// the contact list can be read.
		/// </summary>
		public async Task<Policy[]> GetPolicies(LoginCredentials credentials, string partnerId)
		{
			var res = new List<Policy>
			{
				new Policy
				{
					Id = "Conference",
					PolicyFeature = ControlledFeature.Conference,
					IsActive = false
				},
				new Policy
				{
					Id = "Acd",
					PolicyFeature = ControlledFeature.Acd,
					IsActive = false
				},
				new Policy
				{
					Id = "Pickup",
					PolicyFeature = ControlledFeature.Pickup,
					IsActive = false
				}
			};
			using (var client = await RestClient.Create(credentials.Password, credentials.Server, Branding.CalneTo.UserAgentWithVersion))
			{
				ContactDataContactDto[] contacts = null;
				// Any failure while reading contacts, including a response without Data, is
				// swallowed and leaves Presence inactive. Authentication failures from Create
				// above still propagate.
				try
				{
					var presence = await client.GetContacts();
					contacts = presence.Data.Contacts;
				}
				catch (Exception)
				{
				}

				res.Add(new Policy
				{
					Id = "Presence",
					PolicyFeature = ControlledFeature.Presence,
					IsActive = contacts != null
				});
			}


			return res.ToArray();
		}

		public async Task<LoginCredentials> ProvideCredentials(LoginCredentials credentials, string providerId,
			   bool auto)
		{
			var user = await GetUserData(credentials);
			// Username is replaced with the server's UserId on the object returned by Clone, not
			// on the passed credentials; all other fields are kept.
			var creds = (LoginCredentials)credentials.Clone();
			creds.Username = user.UserId;
			return creds;

		}

	}

}
