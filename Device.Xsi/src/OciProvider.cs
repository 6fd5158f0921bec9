/*
 * Logs in to the branded license server over SSL with the user's credentials and turns the user's
 * service assignments into licenses. Only services found in the branded license map whose second
 * column parses as true are kept, each with a count of 1. The connection is closed in a finally
 * block, even when a step fails.
 */
namespace Device.Xsi
{
	using Client;
	using System;
	using System.Linq;
	using System.Threading.Tasks;
	using IXRIRIX.Common.Branding;
	using IXRIRIX.Common.Core;
	using IXRIRIX.Common.Utils;

	public class OciProvider : ILicenseProvider
	{
		public string Id { get; } = "OciProvider";

		public async Task<License[]> GetLicences(LoginCredentials credentials, string providerId)
		{
			using (var oci = new OciClient())
			{
				oci.Server = Branding.License.Server.Value;
				oci.User = credentials.Username;
				oci.Password = credentials.Password;
				oci.UseSsl = true;
				try
				{
					await oci.Connect();
					await oci.Authenticate();
					var map = Branding.License.LicensesMap.Value;
					var res = await oci.GetUserServiceAssignmentList();
					return res.Rows.Select(s =>
					{
						var serviceName = s[0];
						// A service that maps to null is dropped.
						var type = map[serviceName];
						if (type == null) return null;
						// A second column that isn't "true" or "false" (ignoring case) counts as
						// unauthorized.
						if (!bool.TryParse(s[1], out bool authorized) || !authorized) return null;
						return new License(type, serviceName, 1);
					}).Where(w => w != null).ToArray();
				}
				finally
				{
					await oci.Disconnect();
				}
			}
		}
	}
}
