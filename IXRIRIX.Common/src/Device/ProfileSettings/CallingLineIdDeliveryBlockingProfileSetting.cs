/*
 * Withhold-number setting whose only field is the inherited Enabled toggle.
 */
namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    [ProfileSettingDescription("Calling line", "Withhold number")]
    public class CallingLineIdDeliveryBlockingProfileSetting : ActiveProfileSetting
    {
    }
}
