using System;
using System.Drawing;
using System.IO;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Presentation.X.Misc
{
    // Branding converter of the web-UI program; also fills WinForms Color and Image members of the hosted forms.
    public class XBrandingConverter : BrandingValueConverter
    {
        public static XBrandingConverter Default { get; } = new XBrandingConverter();

        protected override object ConvertValue(Type propertyType, object brandingValue)
        {
            if (brandingValue != null && propertyType == typeof(Color))
            {
                var c = UcColor.Parse((string)brandingValue);
                return Color.FromArgb(c.A, c.R, c.G, c.B);
            }

            if (brandingValue != null && propertyType == typeof(Image))
            {
                return Image.FromStream(new MemoryStream((byte[])brandingValue));
            }

            return base.ConvertValue(propertyType, brandingValue);
        }
    }
}
