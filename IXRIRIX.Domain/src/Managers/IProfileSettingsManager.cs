/*
 * Pushes one profile setting and fetches all settings or the one matching a given type.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public interface IProfileSettingsManager
    {
        Task PushSetting(ProfileSettingModel setting);

        Task<ProfileSettingModel[]> FetchSettings();

        Task<ProfileSettingModel> FetchSetting(Type settingType);
    }
}
