/*
 * Switchable forward-when-unreachable setting with one telephone destination, placed after the
 * inherited Enabled toggle.
 */
namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    [ProfileSettingDescription("Call forwarding", "Forwarding not reachable")]
    public class CallForwardingNotReachableProfileSetting : ActiveProfileSetting
    {
        [SimpleProfileSettingProperty("Destination", EditorType = ProfileSettingPropertyEditorType.Telephone, Ordinal = 1001)]
        public string Destination { get; set; }
    }
}
