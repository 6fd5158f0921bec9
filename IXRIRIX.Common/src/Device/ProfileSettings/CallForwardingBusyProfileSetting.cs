/*
 * Switchable forward-on-busy setting with one telephone destination, placed after the inherited
 * Enabled toggle.
 */
namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    [ProfileSettingDescription("Call forwarding", "Forwarding busy")]
    public class CallForwardingBusyProfileSetting : ActiveProfileSetting
    {
        [SimpleProfileSettingProperty("Destination", EditorType = ProfileSettingPropertyEditorType.Telephone, Ordinal = 1001)]
        public string Destination { get; set; }
    }
}
