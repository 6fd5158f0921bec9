/*
 * Field attribute whose description text is looked up by its branding key in Branding.Current each
 * time GetDescription is called, so it follows branding changes.
 */
using System;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Branding
{
    [AttributeUsage(AttributeTargets.Field)]
    public class DescriptionFromBrandingAttribute : Attribute
    {
        public string BrandingKey { get; }

        public DescriptionFromBrandingAttribute(string brandingKey)
        {
            BrandingKey = brandingKey;
        }

        public string GetDescription()
        {
            return Branding.Current.GetString(BrandingKey);
        }
    }
}
