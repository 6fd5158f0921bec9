/*
 * Base for settings that can be switched on and off: Enabled is a toggle at ordinal 1, before the
 * subclass fields, which start at 1001.
 */
using System;

namespace IXRIRIX.Common.Device.ProfileSettings
{
    [Serializable]
    public abstract class ActiveProfileSetting : IProfileSetting
    {
        [SimpleProfileSettingProperty("Enabled", EditorType = ProfileSettingPropertyEditorType.Toggle, Ordinal = 1)]
        public bool Enabled { get; set; }
    }
}
