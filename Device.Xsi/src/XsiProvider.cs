using System.Linq;
using System.Threading.Tasks;
using Device.Xsi.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;

namespace Device.Xsi
{
    // Profile provider of the XSI connections: the user's profile and one XSI device profile whose dialing endpoints
    // are the user's access devices (phones).
    public abstract class XsiProvider : IProfileProvider
    {
        protected XsiProvider(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public abstract Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword);
        protected abstract Task<Services> InnerGetServices(LoginCredentials credentials);
        protected abstract Task<Versions> InnerGetVersions(LoginCredentials credentials);
        protected abstract Task<T> InnerFetchService<T>(LoginCredentials credentials, string service);
        protected abstract Task<AccessDevices1> InnerGetDeviceProfiles(LoginCredentials credentials);
        protected abstract Task<Profile> InnerGetUserProfile(LoginCredentials credentials);

        public async Task<UserProfile> GetUserProfile(LoginCredentials credentials)
        {
            var p = await InnerGetUserProfile(credentials);
            return new UserProfile
            {
                UserId = p.details.userId,
                Name = string.Join(" ", new[] { p.details.firstName, p.details.lastName }.Where(w => !w.IsNullOrEmpty())),
                InternalTel = p.details.extension,
                ExternalTel = p.details.number,
                Email = p.additionalDetails?.emailAddress
            };
        }

        public async Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
        {
            var devices = await InnerGetDeviceProfiles(credentials);
            var endpoints = (devices?.accessDevice ?? new AccessDevice[0])
                .Select(d => new DialingEndpointInfo(d.deviceLinePort, d.deviceLinePort, d.deviceName ?? d.deviceLinePort, DeviceClass.Deskphone))
                .Prepend(new DialingEndpointInfo("xsi:", "", "XSI", DeviceClass.Multi, true))
                .ToArray();
            return new[]
            {
                new DeviceProfile(Id + ":" + credentials.Username)
                {
                    DeviceType = Id == "CtiXsiProvider" ? DeviceType.XsiCti : DeviceType.XsiHttp,
                    DeviceClass = DeviceClass.Multi,
                    Username = credentials.Username,
                    Password = credentials.Password,
                    Server = credentials.ServerOrDefault,
                    Path = credentials.Path,
                    AccessToken = credentials.AccessToken,
                    AccessTokenProviderId = credentials.AccessTokenProviderId,
                    DialingEndpoints = endpoints
                }
            };
        }
    }
}
