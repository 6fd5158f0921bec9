/*
 * Applies the current branding to any object by handing it, the active branding set and the
 * default converter to the shared branding helper.
 */
using IXRIRIX.Common; 
using IXRIRIX.Common.Branding;
using IXRIRIX.Presentation.X.Misc;
 
namespace IXRIRIX.Presentation.X.Extensions 
{ 
    public static class ObjectExtensions
    { 
        public static void ApplyBranding(this object c) 
        { 
            BrandingHelper.ApplyBranding(c, Branding.Current, XBrandingConverter.Default); 
        } 
    } 
}
