using IXRIRIX.Common.X.ConfigContent;

namespace Addin.MeetingDetection.X
{
    // The two fields of the settings page, built in the constructor.
    public partial class ConfigControl
    {
        private readonly ContentElementWrapper _inProgrCheckBox;
        private readonly ContentElementWrapper _dstTextBox;
    }
}
