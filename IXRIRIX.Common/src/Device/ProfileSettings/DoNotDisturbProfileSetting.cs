/*
 * Switchable do-not-disturb setting with one extra ring splash toggle, placed after the inherited
 * Enabled toggle.
 */
namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    [ProfileSettingDescription("Incoming calls", "Do not disturb")]
    public class DoNotDisturbProfileSetting : ActiveProfileSetting
    {
        [SimpleProfileSettingProperty("Ring splash", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 1001)]
        public bool RingSplash { get; set; }
    }
}
