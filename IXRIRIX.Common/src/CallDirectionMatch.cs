using System.ComponentModel;

namespace IXRIRIX.Common
{
    public enum CallDirectionMatch
    {
        [Description("Inbound")]
        Inbound,
        [Description("Outbound")]
        Outbound,
        [Description("All")]
        All,
    }
}
