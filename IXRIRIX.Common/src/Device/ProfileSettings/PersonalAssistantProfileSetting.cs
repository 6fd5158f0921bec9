/*
 * Not a switchable setting, so it implements IProfileSetting directly, with its own fields ordered
 * from 10 to 60.
 */
using System;

namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    [ProfileSettingDescription("Broadworks", "Personal Assistant")]
    public class PersonalAssistantProfileSetting : IProfileSetting
    {
        /// <summary>
        /// Choice editor whose options come from the property named in ChoiceDataSource, here
        /// AvailabilityDataSource. Both are typed object, so whoever fills them decides their
        /// actual types.
        /// </summary>
        [SimpleProfileSettingProperty("Availability", EditorType = ProfileSettingPropertyEditorType.Choice, ChoiceDataSource = nameof(AvailabilityDataSource), Ordinal = 10)]
        public object Availability { get; set; }

        public object AvailabilityDataSource { get; set; }

        [SimpleProfileSettingProperty("No expiry", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 20)]
        public bool NoExpiry { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an unset value is DateTime's default, not null.
        /// </summary>
        [SimpleProfileSettingProperty("Until", EditorType = ProfileSettingPropertyEditorType.DateTime, Ordinal = 30)]
        public DateTime Until { get; set; }

        [SimpleProfileSettingProperty("Transfer enabled", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 40)]
        public bool EnabledTransferTo { get; set; }

        [SimpleProfileSettingProperty("Transfer to", EditorType = ProfileSettingPropertyEditorType.Text, Ordinal = 50)]
        public string TransferTo { get; set; }

        [SimpleProfileSettingProperty("Ring splash", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 60)]
        public bool RingSplash { get; set; }
    }
}
