namespace IXRIRIX.Common
{
    public enum AudioConfigurationChangeKind
    {
        Unknown,
        Enumeration,
        DeviceAdded
    }
}
