using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Device.ProfileSettings;

namespace Device.Xsi
{
    // The user's service settings (forwarding, do not disturb, remote office, ...) read and written as XSI services
    // through the mappings of XsiProfileSettingsMaps.
    public class XsiProfileSettingsFeature : Feature<XsiDevice>, IProfileSettingsFeature, XsiProfileSettingsMaps.ISettingsProvider
    {
        public XsiProfileSettingsFeature(XsiDevice device) : base(device)
        {
        }

        public Task<IProfileSetting> FetchSetting(Type settingType) => XsiProfileSettingsMaps.SettingsMap[settingType].FetchingCallback(this);

        public Task<IProfileSetting[]> FetchSettings() => Task.WhenAll(XsiProfileSettingsMaps.SettingsInfos.Select(i => i.FetchingCallback(this)));

        public Task UpdateSetting(IProfileSetting callSetting) => XsiProfileSettingsMaps.SettingsMap[callSetting.GetType()].SavingCallback(this, callSetting);

        Task XsiProfileSettingsMaps.ISettingsProvider.Delete(string xsiName) => Device.DeleteServiceInternal(xsiName);
        Task XsiProfileSettingsMaps.ISettingsProvider.Add(string xsiName, object setting) => Device.AddServiceInternal(xsiName, setting);
        Task<object> XsiProfileSettingsMaps.ISettingsProvider.Fetch(string xsiName, Type xsiType) => Device.FetchServiceInternal(xsiName, xsiType);
        Task XsiProfileSettingsMaps.ISettingsProvider.Update(string xsiName, object setting) => Device.UpdateServiceInternal(xsiName, setting);
    }
}
