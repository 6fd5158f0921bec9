/*
 * Switchable remote office setting with one alternate telephone number, placed after the inherited
 * Enabled toggle.
 */
namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    [ProfileSettingDescription("Broadworks", "Remote Office")]
    public class RemoteOfficeProfileSetting : ActiveProfileSetting
    {
        [SimpleProfileSettingProperty("Alternate number", EditorType = ProfileSettingPropertyEditorType.Telephone, Ordinal = 1001)]
        public string RemoteOfficeNumber { get; set; }
    }
}
