namespace IXRIRIX.Common.Platform
{
    public enum AudioDeviceKind
    {
        Input,
        Output
    }
}
