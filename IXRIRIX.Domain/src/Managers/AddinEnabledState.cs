namespace IXRIRIX.Domain.Managers
{
    public enum AddinEnabledState
    {
        Disabled,
        Enabled
    }
}
