using System.Reflection;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Device
{
    public static class DeviceExtensions
    {
        public static ITelephonyFeature TelephonyFeature(this IDevice device) => device?.GetFeature(FeatureType.Telephony) as ITelephonyFeature;

        public static IPeerFeature PeerFeature(this IDevice device) => device?.GetFeature(FeatureType.Peer) as IPeerFeature;

        public static IProfileSettingsFeature ProfileSettingsFeature(this IDevice device) => device?.GetFeature(FeatureType.ProfileSettings) as IProfileSettingsFeature;

        // The [DeviceDescription] text, a branding string preferred when named; null without the attribute.
        public static string GetDescription(this IDevice device)
        {
            var a = device.GetType().GetCustomAttribute<DeviceDescriptionAttribute>();
            if (a == null)
                return null;
            return a.BrandingDescription.IsNullOrEmpty() ? a.Description : Branding.Branding.Current.TryGetStringOrDefault(a.BrandingDescription, a.Description);
        }
    }
}
