namespace IXRIRIX.Common
{
    public enum AutoGain
    {
        None,
        Low,
        Medium,
        High,
        Default = Medium
    }
}
