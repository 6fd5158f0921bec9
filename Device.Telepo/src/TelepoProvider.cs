/*
 * Supplies login-time profiles for Telepo: a user profile built from REST contact info, and one
 * phone device profile built from the credentials alone. Usernames must be in e-mail form and are
 * split into user and domain. AccessToken keeps the REST token in preferences under the Telepo
 * tag, where TelepoDevice also reads and clears it.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Core.Configuration;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc.Activation.Data;
using IXRIRIX.Common.Preferences;
using RestClient = Device.Telepo.Client.TelepoRestClient;

namespace Device.Telepo
{
	public class TelepoProvider : IProfileProvider
	{
		public string Id => "TelepoProvider";

		public const string Tag = "Telepo";

		public static string AccessToken
		{
			get => Preferences.Default.GetString("Login.AccessToken", Tag);
			set => Preferences.Default.SetString("Login.AccessToken", value, Tag);
		}

		/// <summary>
		/// The client is created with a null token; SplitEmailString must succeed or
		/// InvalidOperationException is thrown.
		/// </summary>
		static RestClient CreateClient(string server, string userWithDomain, string password)
		{
			if (!userWithDomain.SplitEmailString(out var user, out var domain))
				throw new InvalidOperationException("Not an e-mail string");

			return new RestClient(null, server)
			{
				User = user,
				Domain = domain,
				Password = password
			};
		}

		public async Task<UserProfile> GetUserProfile(LoginCredentials credentials)
		{
			return await ExecuteWithAccessToken(credentials, async c =>
			{
				var contactInfo = await c.GetContactInfo();

				var profile = new UserProfile();
				profile.UserId = contactInfo.Id;
				profile.Department = contactInfo.Company;
				profile.InternalTel = contactInfo.PreferredNumber;
				profile.ExternalTel = contactInfo.PreferredNumber;
				// Join keeps the separator when a part is empty: "Ann" and "" give "Ann ".
				profile.Name = string.Join(" ", contactInfo.Firstname, contactInfo.Lastname);
				return profile;
			});
		}

		/// <summary>
		/// No network request is made; a username that is not an e-mail throws synchronously
		/// instead of returning a faulted task.
		/// </summary>
		public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials creds)
		{
			if (!creds.Username.SplitEmailString(out var user, out var domain))
				throw new InvalidOperationException("Not an e-mail string");

			DeviceProfile profile = new DeviceProfile(Tag)
			{
				Username = user,
				Server = creds.Server,
				Password = creds.Password,
				Domain = domain,
				DeviceClass = DeviceClass.Phone,
				DeviceType = DeviceType.Telepo
			};

			return Task.FromResult(new[] { profile });
		}

		public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// When forced, or when the client has no token, the method authenticates, stores the new
		/// token and runs the callback once, and errors on this path propagate. Otherwise any
		/// callback exception triggers one retry with forceOAuth true, so there are at most two
		/// attempts. Each attempt creates and disposes its own client.
		/// </summary>
		static async Task<T> ExecuteWithAccessToken<T>(LoginCredentials creds, Func<RestClient, Task<T>> callback, bool forceOAuth = false)
		{
			using (var telepoClient = CreateClient(creds.ServerOrDefault, creds.Username, creds.Password))
			{
				if (forceOAuth || telepoClient.Token.IsNullOrEmpty())
				{
					await telepoClient.Authenticate();
					AccessToken = telepoClient.Token;
					return await callback(telepoClient);
				}
				try
				{
					return await callback(telepoClient);
				}
				catch
				{
					return await ExecuteWithAccessToken(creds, callback, forceOAuth: true);
				}
			}
		}
	}
}
