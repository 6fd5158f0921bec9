/*
 * Extension methods that read an addin's optional features and metadata. CursorFeature casts the
 * addin to its cursor interface. GetDescription takes text from a class attribute, with an
 * optional branding override. GetIcons loads images from resources named after the concrete type,
 * and GetActions collects a record's actions.
 */
using System.Reflection;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;

// ReSharper disable once CheckNamespace
namespace IXRIRIX.Common.Extensions
{
    public static class AddinExtensions
    {
        /// <summary>
        /// Returns the CursorFeature of the addin. Namespace causes this to work with the UC.Common.CrmAddin namespace.
        /// </summary>
        public static ICursorFeature CursorFeature(this ICrmAddin addin) => (ICursorFeature)addin;

        public static string GetDescription(this ICrmAddin addin)
        {
            var customAttribute = addin.GetType().GetCustomAttribute<CrmAddinDescriptionAttribute>();

            if (customAttribute == null)
                return null;

            // A branding key takes precedence, and the plain Description is the fallback when
            // branding has no string for that key.
            if (!customAttribute.BrandingDescription.IsNullOrEmpty())
                return Branding.Branding.Current.TryGetStringOrDefault(customAttribute.BrandingDescription,
                    customAttribute.Description);

            return customAttribute.Description;
        }

        public static ImageSet GetIcons(this ICrmAddin addin)
        {
            var type = addin.GetType();
            // Resources are looked up in the assembly of the runtime addin type, keyed by its
            // short type name.
            return ImageSet.FromResources(type.Assembly, type.Name);
        }
    }

    public static class AddinRecordExtensions
    {
        public static AddinAction[] GetActions(this AddinRecord ar)
            => (ar.CrmAddin as IActionFeature)?.GetActions(ar) ?? new AddinAction[] { };
    }
}
