namespace IXRIRIX.Common.Platform
{
    // Marker for the optional features that IPlatform.GetCapability hands out.
    public interface ICapability
    {
    }
}
