/*
 * Gives an XSI provider whose operations each open a fresh CTI client from the given credentials,
 * send one request, and dispose the client through a using declaration when the method returns.
 * GetClient builds the client and hooks its traffic events, so every buffer sent or received along
 * the way goes to DataLogger under this provider's name.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common;
using Device.Xsi.Client;
using Device.Xsi.Client.Cti;
using Device.Xsi.Client.EventArgs;
using IXRIRIX.Common.Extensions;

#nullable enable

namespace Device.Xsi
{
	public class CtiXsiProvider : XsiProvider
	{
		public CtiXsiProvider() : base("CtiXsiProvider")
		{ }

		public override async Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
		{
			using XsiCtiClient client = await GetClient(creds);
			await client.ChangePassword(oldPassword, newPassword);
			// Reached only if the server-side change finished without throwing, so a rejected
			// change leaves the stored preference as it was.
			Preferences.Default.SetEncryptedString((PreferencesKey)"Login.NewPassword", newPassword);
		}


		protected override async Task<Services> InnerGetServices(LoginCredentials credentials)
		{
			using XsiCtiClient client = await GetClient(credentials);
			return await client.GetServices();
		}

		protected override async Task<Versions> InnerGetVersions(LoginCredentials credentials)
		{
			using XsiCtiClient client = await GetClient(credentials);
			return await client.GetVersions();
		}

		/// <summary>
		/// The result is nullable because T is unconstrained.
		/// </summary>
		protected override async Task<T?> InnerFetchService<T>(LoginCredentials credentials, string service) where T : default
		{
			using XsiCtiClient client = await GetClient(credentials);
			return await client.FetchServiceAs<T>(service);
		}

		protected override async Task<AccessDevices1> InnerGetDeviceProfiles(LoginCredentials credentials)
		{
			using XsiCtiClient client = await GetClient(credentials);
			return await client.GetDeviceProfile();
		}

		protected override async Task<Profile> InnerGetUserProfile(LoginCredentials credentials)
		{
			using XsiCtiClient client = await GetClient(credentials);
			return await client.GetProfile();
		}

		private async Task<XsiCtiClient> GetClient(LoginCredentials credentials)
		{
			XsiCtiClient client = await XsiCtiClient.FromBranding(credentials.Username, credentials.Password, credentials.Server);
			// Handlers are attached before the client is returned, so the caller's very first
			// request is already logged; nothing detaches them, and disposal ends their use.
			client.Received += OnReceived;
			client.Sent += OnSent;
			return client;
		}

		private void OnSent(object? sender, CtiDataEventArgs e)
		{
			DataLogger.Log("CtiXsiProvider", DataDirection.Sent, e.Buffer, e.Encoding);
		}

		private void OnReceived(object? sender, CtiDataEventArgs e)
		{
			DataLogger.Log("CtiXsiProvider", DataDirection.Received, e.Buffer, e.Encoding);
		}
	}
}
