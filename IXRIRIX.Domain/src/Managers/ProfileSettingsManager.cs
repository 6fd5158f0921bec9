/*
 * Wraps the device hub's profile-settings feature and maps the remote-office number against the
 * user's own number in "PersonalDetails.MyNumber". Before a push, an empty remote-office number is
 * filled with the own number. After a fetch, and after every push, a number equal to the own
 * number is shown as empty. The model therefore sees an empty value where the device holds the
 * user's own number. Other setting types pass through unchanged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Device.ProfileSettings;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public class ProfileSettingsManager : IProfileSettingsManager
    {
        private readonly IProfileSettingsFeature _profileSettingsFeature;

        public ProfileSettingsManager(UcSession session)
        {
            // Fails at construction when the device hub has no such feature, so the methods below
            // use the field without null checks.
            _profileSettingsFeature = session.DeviceHub.ProfileSettingsFeature();
            if (_profileSettingsFeature == null)
                throw new InvalidOperationException("Call settings!");
        }
        /// <summary>
        /// Changes the model's setting object in place; the finally block restores the display form
        /// whether UpdateSetting succeeds or throws. E.g. own number "100": empty is sent as "100",
        /// then shown as empty again.
        /// </summary>
        public async Task PushSetting(ProfileSettingModel s)
        {
            try
            {
                PatchSettingForUpdate(s.Setting);
                await _profileSettingsFeature.UpdateSetting(s.Setting);
            }
            finally
            {
                PatchSettingAfterFetch(s.Setting);
            }
        }

        public async Task<ProfileSettingModel[]> FetchSettings()
        {
            var cs = await _profileSettingsFeature.FetchSettings();
            return cs.Select(s =>
            {
                PatchSettingAfterFetch(s);
                return ProfileSettingModel.FromSetting(s);
            }).ToArray();
        }

        public async Task<ProfileSettingModel> FetchSetting(Type settingType)
        {
            var item = await _profileSettingsFeature.FetchSetting(settingType);
            PatchSettingAfterFetch(item);

            return ProfileSettingModel.FromSetting(item);
        }

        private void PatchSettingAfterFetch(IProfileSetting s)
        {
            if (s is RemoteOfficeProfileSetting remoteOfficeProfileSetting)
            {
                var myNumber =
                    Preferences.Default.GetStringOrDefault("PersonalDetails.MyNumber", "");
                // Only a non-empty exact match is cleared. E.g. remote "200" with own "100" is
                // kept, and an unset own number ("") changes nothing.
                if (remoteOfficeProfileSetting.RemoteOfficeNumber.IsNullOrEmpty() == false &&
                    remoteOfficeProfileSetting.RemoteOfficeNumber == myNumber)
                    remoteOfficeProfileSetting.RemoteOfficeNumber = string.Empty;
            }
        }

        private void PatchSettingForUpdate(IProfileSetting s)
        {
            if (s is RemoteOfficeProfileSetting remoteOfficeProfileSetting)
            {
                if (remoteOfficeProfileSetting.RemoteOfficeNumber.IsNullOrEmpty())
                {
                    // When no own number is stored, the current empty value is the default, so the
                    // setting stays empty.
                    remoteOfficeProfileSetting.RemoteOfficeNumber = Preferences.Default.GetStringOrDefault(
                        "PersonalDetails.MyNumber",
                        remoteOfficeProfileSetting.RemoteOfficeNumber);
                }
            }
        }
    }
}
