/*
 * Supplies fixed profile data for the UcOne device without using the credentials: an empty
 * department and user id, and a single device profile created with "UC-One" and type UcOne.
 * Changing a password throws NotImplementedException. Dispose releases the client built in the
 * constructor.
 */
using System;
using System.Threading.Tasks;
using Device.UcOne.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Utils;

namespace Device.UcOne
{
	public class UcOneProvider : IProfileProvider
	{
		public string Id { get; } = "UcOneProvider";

		public UcOneProvider()
		{
			_ucOneClient = new UcOneClient(HttpClientFactory.Default.CreateHttpClient());
		}

		private readonly UcOneClient _ucOneClient;

		public Task<UserProfile> GetUserProfile(LoginCredentials credentials)
		{
			return Task.FromResult(new UserProfile
			{
				Department = "", UserId = ""
			});
		}

		public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
		{
			DeviceProfile deviceProfile = new DeviceProfile("UC-One")
			{
				DeviceType = DeviceType.UcOne
			};
			return Task.FromResult(
				new[]
				{
					deviceProfile
				});
		}

		public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
		{
			throw new NotImplementedException();
		}

		public void Dispose()
		{
			_ucOneClient?.Dispose();
		}
	}
}
