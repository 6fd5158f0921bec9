namespace IXRIRIX.Common.Media
{
    // A camera as offered for selection.
    public interface IVideoDevice
    {
        string DisplayName { get; }
    }
}
