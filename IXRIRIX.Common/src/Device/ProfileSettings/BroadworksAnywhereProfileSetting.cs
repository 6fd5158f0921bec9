/*
 * Describes a setting with two account-wide toggles and a list of alternate locations, each an
 * editable list item. The attributes give each property its label, editor type and ordinal. The
 * list attribute also gives a format string for its entries and its own label for adding one.
 */
using System.Collections.Generic;

namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    [ProfileSettingDescription("Broadworks", "Anywhere")]
    public class BroadworksAnywhereProfileSetting : IProfileSetting
    {
        [SimpleProfileSettingProperty("Alert all locations for click-to-dial", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 1)]
        public bool AlertAllLocationsForClickToDialCalls { get; set; }

        [SimpleProfileSettingProperty("Alert all locations for group paging calls", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 2)]
        public bool AlertAllLocationsForGroupPagingCalls { get; set; }

        /// <summary>
        /// Ordinal 1000 places the list after the two toggles at 1 and 2. The format string refers
        /// to an item's Description and Active fields, with labels for Active false and true.
        /// </summary>
        [ListProfileSettingProperty("Locations", Ordinal = 1000, FormatString = "{Description} - {Active||false => Disabled||true => Enabled}", AddString = "Add location")]
        public List<LocationListItem> Locations { get; set; } = new List<LocationListItem>();

        [System.Serializable]
        public class LocationListItem : ProfileSettingListItem
        {
            [SimpleProfileSettingProperty("Enable service", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 1)]
            public bool Active { get; set; }
            /// <summary>
            /// Required, with the DisabledOnEdit editor behaviour; Description below is required as
            /// well.
            /// </summary>
            [SimpleProfileSettingProperty("Number", EditorType = ProfileSettingPropertyEditorType.Telephone, Ordinal = 2, EditorBehaviour = ProfileSettingPropertyEditorBehaviour.DisabledOnEdit, IsRequired = true)]
            public string Number { get; set; }
            [SimpleProfileSettingProperty("Description", EditorType = ProfileSettingPropertyEditorType.Text, Ordinal = 3, IsRequired = true)]
            public string Description { get; set; }
            [SimpleProfileSettingProperty("Call control", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 4)]
            public bool BroadworksCallControl { get; set; }
            [SimpleProfileSettingProperty("Diversion inhibit", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 5)]
            public bool UseDiversionInhibitor { get; set; }
            [SimpleProfileSettingProperty("Answer confirm", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 6)]
            public bool AnswerConfirmationRequired { get; set; }
        }
    }
}
