/*
 * Attribute placed on classes to give a device its description, plus optional branding text,
 * device type and author.
 */
using System;

namespace IXRIRIX.Common.Device
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DeviceDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Description is required; the rest are optional named arguments.
        /// </summary>
        public DeviceDescriptionAttribute(string description)
        {
            this.Description = description;
        }

        public string BrandingDescription { get; set; }

        public string Description { get; }

        public DeviceType DeviceType { get; set; }

        public string Author { get; set; }
    }
}
