/*
 * Describes a serializable simultaneous-ring profile setting whose attributes label it and choose
 * its editors: a toggle for ringing while on a call, plus editable lists of ring locations and
 * activation criteria. Ordinal values set the display order, and each list's FormatString names
 * the item properties shown for an entry.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common.Attributes;
using IXRIRIX.Common.EventArgs;

namespace IXRIRIX.Common.Device.ProfileSettings
{
    [Serializable]
    [ProfileSettingDescription("Incoming calls", "Simultaneous ring")]
    public class SimultaneousRingPersonalProfileSetting : ActiveProfileSetting
    {
        /// <summary>
        /// Ordinals 1001 to 1003 order this setting's three properties among themselves and against
        /// any other ordinals.
        /// </summary>
        [SimpleProfileSettingProperty("Ring if on a call", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 1001)]
        public bool RingIfOnACall { get; set; }

        /// <summary>
        /// Initialized empty, so the list is not null after construction unless it is reassigned.
        /// </summary>
        [ListProfileSettingProperty("Locations", Ordinal = 1002, FormatString = "{Destination}", AddString = "Add location")]
        public List<SimultaneousRingLocationListItem> SimultaneousRingLocations { get; set; } = new List<SimultaneousRingLocationListItem>();

        [ListProfileSettingProperty("Activation list", Ordinal = 1003, FormatString = "{Name} - {Enabled}", AddString = "Add criteria")]
        public List<CriteriaActivationListItem> CriteriaActivationList { get; set; } = new List<CriteriaActivationListItem>();

        /// <summary>
        /// The nested item types are also marked Serializable, because serializing the setting
        /// includes its list elements.
        /// </summary>
        [Serializable]
        public class SimultaneousRingLocationListItem : ProfileSettingListItem
        {
            [SimpleProfileSettingProperty("Confirmation required", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 1)]
            public bool AnswerConfirmationRequired { get; set; }

            [SimpleProfileSettingProperty("Destination", EditorType = ProfileSettingPropertyEditorType.Telephone, Ordinal = 2)]
            public string Destination { get; set; }

            /// <summary>
            /// A public parameterless constructor lets new items be created without arguments.
            /// </summary>
            public SimultaneousRingLocationListItem()
            {
            }
        }

        [Serializable]
        public class CriteriaActivationListItem : ProfileSettingListItem
        {
            [SimpleProfileSettingProperty("Active", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 1)]
            public bool Enabled { get; set; }

            [SimpleProfileSettingProperty("Name", EditorType = ProfileSettingPropertyEditorType.Text, Ordinal = 2)]
            public string Name { get; set; }

            /// <summary>
            /// Ordinals restart at 1 here because they order the fields inside a single list item.
            /// </summary>
            [SimpleProfileSettingProperty("Uri", EditorType = ProfileSettingPropertyEditorType.Uri, Ordinal = 3)]
            public string Uri { get; set; }

            public CriteriaActivationListItem()
            {
            }
        }
    }
}
