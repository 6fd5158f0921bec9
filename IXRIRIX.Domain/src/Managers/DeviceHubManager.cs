using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    /// <summary>
    /// On login, creates a device for each of the session's device profiles (and the demo device
    /// when asked for) and loads it into the session's DeviceHub.
    /// </summary>
    public class DeviceHubManager : IDeviceHubManager
    {
        private const string DemoDeviceId = "Demo-Device";
        private readonly UcSession _session;
        private readonly IDeviceFactory _deviceFactory;
        private readonly List<IDevice> _devices = new List<IDevice>();
        private DeviceLoadInfo[] _availableDevices = new DeviceLoadInfo[0];

        public DeviceHubManager(UcSession session, IDeviceFactory deviceFactory)
        {
            _session = session;
            _deviceFactory = deviceFactory;
            session.LoggedIn += SessionOnLoggedIn;
            session.DeviceHub.DeviceRemoved += DeviceHubOnDeviceRemoved;
        }

        public event EventHandler DevicesLoaded;

        public DeviceLoadInfo[] AvailableDevices => _availableDevices;

        public DeviceModel[] LoadedDevices
        {
            get
            {
                lock (_devices) return _devices.Where(w => w.IsLoaded).Select(DeviceModel.FromDevice).ToArray();
            }
        }

        public DeviceModel[] AllLoadedDevices => _session.DeviceHub.AllDevices.Where(w => w.IsLoaded).Select(DeviceModel.FromDevice).ToArray();

        public DeviceModel[] AllLoadedTelephonyDevices => AllLoadedDevices.Where(w => !w.IsVirtual && w.Features.Contains(FeatureType.Telephony)).ToArray();

        public bool IsDeviceLoaded(string id) => _session.DeviceHub.AllDevices.Any(a => a.Id == id && a.IsLoaded);

        public bool IsDeviceReady(string id) => _session.DeviceHub.AllDevices.Any(a => a.Id == id && a.IsReady);

        // A loaded device gives the endpoints it reports, one not loaded those of its profile.
        public DialingEndpointModel[] GetAvailableEndpoints(out bool hasTeams)
        {
            var loaded = AllLoadedTelephonyDevices.ToSafeDictionary(d => d.Id, d => d.First());
            var endpoints = _availableDevices.SelectMany(s => loaded.TryGetValue(s.Id, out var device) && device.DialingEndpoints.IsNotNullOrEmpty()
                ? device.DialingEndpoints
                : DialingEndpointModel.FromDeviceLoadInfo(s)).ToArray();
            hasTeams = endpoints.Any(a => a.DeviceClass == DeviceClass.Teams);
            return endpoints;
        }

        private async void SessionOnLoggedIn(object sender, System.EventArgs e)
        {
            try
            {
                await LoadDevices();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        private async Task LoadDevices()
        {
            var user = _session.UserProfile;
            var infos = _session.DeviceProfiles.ToEnumerableWithNullCheck().Select(s => CreateLoadInfo(s, user)).ToList();
            if (UcEnvironment.WithDemoDevice)
            {
                infos.Add(new DeviceLoadInfo
                {
                    Id = DemoDeviceId,
                    DeviceType = DeviceType.Demo,
                    DeviceClass = DeviceClass.Softphone,
                    DeviceName = "Demo device",
                    // The line its calls ring on (DemoTelephonyFeature's first endpoint), so a ringing call is on the preferred endpoint.
                    DialingEndpoints = new[] { new DialingEndpointInfo("sip:1007@galnotec", "sip:1007@galnotec", null, DeviceClass.Softphone, true) },
                    OwnerName = user?.Name,
                    InternalTel = user?.InternalTel,
                    ExternalTel = user?.ExternalTel,
                    Email = user?.Email
                });
            }

            _availableDevices = infos.ToArray();
            await Task.WhenAll(infos.Select(LoadDevice));
            Logger.Info($"Devices loaded: {string.Join(", ", LoadedDevices.Select(s => $"{s.Id} ({s.DeviceType})"))}");
            DevicesLoaded?.Invoke(this, System.EventArgs.Empty);
        }

        private async Task LoadDevice(DeviceLoadInfo info)
        {
            IDevice device;
            try
            {
                device = _deviceFactory.CreateDeviceByType(info.DeviceType);
            }
            catch (Exception e)
            {
                Logger.Warning($"No device for {info.Id} ({info.DeviceType}): {e.Message}");
                return;
            }

            lock (_devices) _devices.Add(device);
            try
            {
                await _session.DeviceHub.LoadDevice(device, info);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }

        private static DeviceLoadInfo CreateLoadInfo(DeviceProfile p, UserProfile user)
        {
            return new DeviceLoadInfo
            {
                Id = p.Id,
                DeviceClass = p.DeviceClass,
                DeviceType = p.DeviceType,
                DeviceName = p.DeviceName,
                PlatformVersion = p.PlatformVersion,
                Domain = p.Domain,
                Host = p.Server,
                Port = p.Port,
                Path = p.Path,
                Username = p.Username,
                Extension = p.Extension,
                Password = p.Password,
                AccessToken = p.AccessToken,
                AccessTokenProviderId = p.AccessTokenProviderId,
                Restricted = p.Restricted,
                AudioInfo = p.AudioInfo,
                NetworkInfo = p.NetworkInfo,
                DialingEndpoints = p.DialingEndpoints,
                CustomData = p.CustomData,
                UserId = user?.UserId,
                OwnerName = user?.Name,
                InternalTel = user?.InternalTel,
                ExternalTel = user?.ExternalTel,
                Email = user?.Email,
                Department = user?.Department
            };
        }

        private void DeviceHubOnDeviceRemoved(object sender, DeviceLoadedEventArgs e)
        {
            lock (_devices) _devices.Remove(e.Device);
        }
    }
}
