/*
 * Property attribute that adds an optional format string to the inherited description and ordinal.
 */
using System;

namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class ComplexProfileSettingPropertyAttribute : ProfileSettingPropertyAttribute
    {
        public string FormatString { get; set; }

        public ComplexProfileSettingPropertyAttribute(string description) : base(description)
        {
        }
    }
}
