/*
 * Marks a list-valued property, with a FormatString for its items and an AddString, "Add" by
 * default, as the label for adding one.
 */
using System;

namespace IXRIRIX.Common.Device.ProfileSettings
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ListProfileSettingPropertyAttribute : ProfileSettingPropertyAttribute
    {
        public string FormatString { get; set; }
        public string AddString { get; set; } = "Add";
        public ListProfileSettingPropertyAttribute(string description) : base(description)
        {
        }
    }
}
