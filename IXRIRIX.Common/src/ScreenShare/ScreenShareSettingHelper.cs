using System.IO;

namespace IXRIRIX.Common.ScreenShare;

/// <summary>
///     ScreenShare setting helper
/// </summary>
public static class ScreenShareSettingHelper
{
    /// <summary>
    /// Fixed per-machine path; both methods throw FileNotFoundException when this file is absent
    /// instead of creating it.
    /// </summary>
    public const string ScreenShareGlobalSettingPath = @"C:\Users\Skype\AppData\Roaming\ExceedShareServer\setting.ini";

    /// <summary>
    /// Get the current selected camera device name from the global config file.
    /// </summary>
    /// <returns>The current selected camera device name, returns empty string if not set.</returns>
    /// <exception cref="FileNotFoundException">Thrown when the global config file does not exist.</exception>
    public static string GetByodSelectedCamera()
    {
        CheckIniFileExists(ScreenShareGlobalSettingPath);
        // Reads key ByomSelectedCamera in section General, with an empty string as the default
        // when the key is missing.
        return IniHelper.ReadIniValue("General", "ByomSelectedCamera", "", ScreenShareGlobalSettingPath);
    }

    /// <summary>
    /// Set the currently selected camera device name to the global config file.
    /// </summary>
    /// <param name="cameraName">The exact camera device name to save.</param>
    /// <returns>Returns true if the write succeeded, false otherwise.</returns>
    /// <exception cref="FileNotFoundException">Thrown when the global config file does not exist.</exception>
    public static bool SetByodSelectedCamera(string cameraName)
    {
        // The file must already exist; the existence check runs before any write, so a missing
        // file is never created here.
        CheckIniFileExists(ScreenShareGlobalSettingPath);
        return IniHelper.WriteIniValue("General", "ByomSelectedCamera", cameraName, ScreenShareGlobalSettingPath);
    }

    /// <summary>
    /// Check if the global config file exists.
    /// </summary>
    /// <param name="globalConfigPath">Global config file path to check.</param>
    private static void CheckIniFileExists(string globalConfigPath)
    {
        if (!File.Exists(globalConfigPath))
        {
            throw new FileNotFoundException($"ScreenShare global config file not found: {globalConfigPath}");
        }
    }
}
