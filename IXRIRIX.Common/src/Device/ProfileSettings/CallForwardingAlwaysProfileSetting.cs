/*
 * Switchable always-forward setting: besides Enabled it has a ring splash toggle and a telephone
 * destination, at ordinals 1001 and 1002, after the inherited toggle.
 */
namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    [ProfileSettingDescription("Call forwarding", "Forwarding always")]
    public class CallForwardingAlwaysProfileSetting : ActiveProfileSetting
    {
        [SimpleProfileSettingProperty("Ring splash", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 1001)]
        public bool RingSplash { get; set; }
        [SimpleProfileSettingProperty("Destination", EditorType = ProfileSettingPropertyEditorType.Telephone, Ordinal = 1002)]
        public string Destination { get; set; }
    }
}
