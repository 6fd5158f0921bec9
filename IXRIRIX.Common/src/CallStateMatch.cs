using System.ComponentModel;

namespace IXRIRIX.Common
{
    public enum CallStateMatch
    {
        [Description("Ringing")]
        Ringing,
        [Description("Connected")]
        Connected,
        [Description("Completed")]
        Completed,
        [Description("Missed")]
        Missed,
        [Description("All")]
        All,
    }
}
