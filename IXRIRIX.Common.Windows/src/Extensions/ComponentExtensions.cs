using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Windows.Extensions
{
    public static class ComponentExtensions
    {
        // Fills the control's [Brandable] members from the current branding; WinForms colours and images are made from their values.
        public static void ApplyBranding(this Component component)
        {
            BrandingHelper.ApplyBranding(component, Branding.Branding.Current, FormsConverter.Default);
        }

        private class FormsConverter : BrandingValueConverter
        {
            public static readonly FormsConverter Default = new FormsConverter();

            protected override object ConvertValue(Type propertyType, object brandingValue)
            {
                if (brandingValue != null && propertyType == typeof(Color))
                {
                    var c = UcColor.Parse((string)brandingValue);
                    return Color.FromArgb(c.A, c.R, c.G, c.B);
                }
                return brandingValue != null && propertyType == typeof(Image)
                    ? Image.FromStream(new MemoryStream((byte[])brandingValue))
                    : base.ConvertValue(propertyType, brandingValue);
            }
        }
    }
}
