using IXRIRIX.Common.Branding;

namespace IXRIRIX.Common.X.Extensions
{
    public static class BrandingExtensions
    {
        // Fills obj's [Brandable] members from the current branding; a null converter means BrandingValueConverter.Current.
        public static void ApplyBranding<T>(this T obj, IBrandingValueConverter converter = null)
        {
            BrandingHelper.ApplyBranding(obj, Branding.Branding.Current, converter);
        }
    }
}
