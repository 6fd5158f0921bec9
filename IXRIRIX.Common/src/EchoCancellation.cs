namespace IXRIRIX.Common
{
    public enum EchoCancellation
    {
        None,
        Low,
        Medium,
        High,
        Default = Medium
    }
}
