/*
 * Switchable forward-on-no-answer setting with a ring cycle count and a destination.
 */
namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    [ProfileSettingDescription("Call forwarding", "Forwarding no answer")]
    public class CallForwardingNoAnswerProfileSetting : ActiveProfileSetting
    {
        /// <summary>
        /// Numeric editor with MaxIntValue 20; the attribute sets no minimum.
        /// </summary>
        [SimpleProfileSettingProperty("Number of ring cycles", EditorType = ProfileSettingPropertyEditorType.Numeric, Ordinal = 1001, MaxIntValue = 20)]
        public int NumRings { get; set; }
        [SimpleProfileSettingProperty("Destination", EditorType = ProfileSettingPropertyEditorType.Telephone, Ordinal = 1002)]
        public string Destination { get; set; }
    }
}
