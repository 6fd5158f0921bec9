using IXRIRIX.Common.Device.Features;

namespace IXRIRIX.Common.Device
{
    public static class DeviceExtensions
    {
        public static ITelephonyFeature TelephonyFeature(this IDevice device) => device?.GetFeature(FeatureType.Telephony) as ITelephonyFeature;

        public static IPeerFeature PeerFeature(this IDevice device) => device?.GetFeature(FeatureType.Peer) as IPeerFeature;

        public static IProfileSettingsFeature ProfileSettingsFeature(this IDevice device) => device?.GetFeature(FeatureType.ProfileSettings) as IProfileSettingsFeature;
    }
}
