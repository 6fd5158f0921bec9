using System.ComponentModel;
using IXRIRIX.Common.Branding;

namespace IXRIRIX.Common.Windows.Extensions
{
    public static class ComponentExtensions
    {
        // Fills the control's [Brandable] members from the current branding with the current converter.
        public static void ApplyBranding(this Component component)
        {
            BrandingHelper.ApplyBranding(component, Branding.Branding.Current);
        }
    }
}
