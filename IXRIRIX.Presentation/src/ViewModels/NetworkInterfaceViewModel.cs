/*
 * Wraps a platform network interface for display, where a null interface (see CreateAutoDetect)
 * stands for automatic detection and takes the AutoDetectId sentinel as its Id.
 */
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
    public class NetworkInterfaceViewModel : ViewModel
    {
        public const string AutoDetectId = "{00000000-0000-0000-0000-000000000000}";

        public static NetworkInterfaceViewModel CreateAutoDetect()
        {
            return new NetworkInterfaceViewModel(null);
        }

        public NetworkInterfaceViewModel(NetworkInterface n)
        {
            Id = n?.Id ?? AutoDetectId;
            // Any interface whose own Id equals AutoDetectId also shows the translated auto-detect
            // label instead of its description and address.
            if (Id == AutoDetectId)
                Description = (string)(TranslatedString)"Auto detect";
            else
                Description = n?.Description + " [" + n?.IpAddress + "]";
        }

        public string Description { get; }
    }
}
