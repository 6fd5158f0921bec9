/*
 * Class attribute that gives a setting a category and a description, for example "Call forwarding"
 * and "Forwarding busy".
 */
using System;

namespace IXRIRIX.Common.Device.ProfileSettings
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ProfileSettingDescriptionAttribute : Attribute
    {
        public string Category { get; }
        public string Description { get; }
        public ProfileSettingDescriptionAttribute(string category, string description)
        {
            Category = category;
            Description = description;
        }
    }
}
