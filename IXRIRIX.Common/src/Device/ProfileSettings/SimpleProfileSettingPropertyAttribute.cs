/*
 * Marks a property as a simple profile setting. Through its settable named properties it carries
 * editor type, required flag, editor behaviour, choice data source and integer bounds, and the
 * description is passed to the base attribute.
 */
using System;

namespace IXRIRIX.Common.Device.ProfileSettings
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class SimpleProfileSettingPropertyAttribute : ProfileSettingPropertyAttribute
    {
        public ProfileSettingPropertyEditorType EditorType { get; set; }

        public bool IsRequired { get; set; }

        public ProfileSettingPropertyEditorBehaviour EditorBehaviour { get; set; }

        public string ChoiceDataSource { get; set; }

        /// <summary>
        /// The defaults for both bounds cover the whole Int32 range unless they are set.
        /// </summary>
        public int MinIntValue { get; set; } = Int32.MinValue;

        public int MaxIntValue { get; set; } = Int32.MaxValue;

        public SimpleProfileSettingPropertyAttribute(string description)
            : base(description)
        {
        }
    }
}
