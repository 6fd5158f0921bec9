using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Device.ProfileSettings;

namespace IXRIRIX.Domain
{
    // Profile settings of the first ready device that has them.
    public sealed class DeviceHubProfileSettingsFeature : IFeature, IProfileSettingsFeature
    {
        private readonly DeviceHub _hub;

        public DeviceHubProfileSettingsFeature(DeviceHub hub)
        {
            _hub = hub;
        }

        public IDevice Device => _hub;

        private IProfileSettingsFeature Feature => _hub.AllDevices.Where(w => w.IsReady).Select(s => s.ProfileSettingsFeature()).FirstOrDefault(f => f != null)
                                                   ?? throw new InvalidOperationException("No device with profile settings is ready");

        public Task<IProfileSetting> FetchSetting(Type settingType) => Feature.FetchSetting(settingType);
        public Task<IProfileSetting[]> FetchSettings() => Feature.FetchSettings();
        public Task UpdateSetting(IProfileSetting callSetting) => Feature.UpdateSetting(callSetting);
    }
}
