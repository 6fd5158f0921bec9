/*
 * Base for setting property attributes: a fixed description and a settable Ordinal, which is 0
 * unless set.
 */
using System;

namespace IXRIRIX.Common.Device.ProfileSettings
{
    public abstract class ProfileSettingPropertyAttribute : Attribute
    {
        public string Description { get; }
        public int Ordinal { get; set; }

        public ProfileSettingPropertyAttribute(string description)
        {
            this.Description = description;
        }
    }
}
