using System.ComponentModel;

namespace IXRIRIX.Common
{
    public enum CallScopeMatch
    {
        [Description("Internal")]
        Internal,
        [Description("External")]
        External,
        [Description("All")]
        All,
    }
}
